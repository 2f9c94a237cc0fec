using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of copies of the hit effect, made on demand under this object; a copy is free again once it
/// is inactive. The effect returns itself through CallBackScript.Release (an animation event). Also
/// holds the multikill prefab that MainChar instantiates.
/// </summary>
public class TapObjectPool : MonoBehaviour
{
    private static TapObjectPool _instance;

    public GameObject multikillObject;

    [SerializeField]
    private GameObject pooledObject;

    private List<GameObject> pool = new List<GameObject>();

    public static TapObjectPool Instance
    {
        get
        {
            return _instance;
        }
    }

    private void Awake()
    {
        _instance = this;
    }

    /// <summary>
    /// The caller activates the copy and sets its position.
    /// </summary>
    public GameObject GetPooledObject()
    {
        for (int i = 0; i < pool.Count; i++)
        {
            if (pool[i] != null && !pool[i].activeSelf)
            {
                return pool[i];
            }
        }

        GameObject copy = Instantiate(pooledObject, transform);
        pool.Add(copy);
        return copy;
    }

    public void DestroyPooledObject(GameObject pooled)
    {
        if (pooled != null)
        {
            pooled.SetActive(false);
        }
    }
}
