using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pool of copies of the floating text, made on demand under this object; a copy is free again once
/// it is inactive. CallBackScript.Tween activates a copy and returns it here a second later.
/// </summary>
public class MessagePool : MonoBehaviour
{
    private static MessagePool _instance;

    [SerializeField]
    private CallBackScript pooledObject;

    private List<CallBackScript> pool = new List<CallBackScript>();

    public static MessagePool Instance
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
    /// The caller sets the position and calls Tween(text).
    /// </summary>
    public CallBackScript GetPooledObject()
    {
        foreach (CallBackScript message in pool)
        {
            if (message != null && !message.gameObject.activeSelf)
            {
                return message;
            }
        }

        CallBackScript copy = Instantiate(pooledObject, transform);
        pool.Add(copy);
        return copy;
    }

    public void DestroyPooledObject(CallBackScript message)
    {
        if (message != null)
        {
            message.gameObject.SetActive(false);
        }
    }
}
