/*
 * Helper for pooled or spawned objects. It removes them by destroying or by returning them to one
 * of two pools, shows a text popup raised one unit above its position, and forwards weapon icon
 * clicks through the static CallBack event.
 */
using UnityEngine;
using DG.Tweening;


public delegate void CallBackEvent(string functionName, string param);


public class CallBackScript : MonoBehaviour
{
    public static event CallBackEvent CallBack;

    public void KillMe()
    {
        Destroy(gameObject);
    }

    public void Release()
    {
        TapObjectPool.Instance.DestroyPooledObject(gameObject);
    }

    public void Tween(string text = "")
    {
        gameObject.SetActive(true);
        transform.GetComponentInChildren<TextMesh>().text = text;
        transform.position = new Vector3(transform.position.x, transform.position.y + 1f, transform.position.z);
        // Moving to the current x changes nothing visible, so this acts as a one-second timer that
        // returns the popup to MessagePool.
        transform.DOMoveX(transform.position.x, 1.0f).OnComplete(ReleaseMessage);
    }

    void ReleaseMessage()
    {
        MessagePool.Instance.DestroyPooledObject(this);
    }

    public void OnWeaponIconClick(string buttonName)
    {
        if(CallBack != null)
        {
            CallBack("OnWeaponIconClick", buttonName);
        }
    }
}
