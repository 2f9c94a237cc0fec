/*
 * A splash sequence. It logs an analytics event with the user level and app version, then fades
 * the logo in over one second. After three seconds it fades the logo out, swaps in the makeInIndia
 * sprite, fades that in and holds it for two seconds. It then fades out and loads the "loading"
 * scene. It also logs local notification events while active.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;

[RequireComponent (typeof (SpriteRenderer))]
public class Preloader : MonoBehaviour
{
  SpriteRenderer sprite;

  [SerializeField]
  Sprite makeInIndia;

  void Start ()
  {
    string eventName = "Preloader"; 
    Dictionary<string, object> eventParameters = new Dictionary<string, object>();
    eventParameters.Add("level", GameData.Instance.UserLevel);
    eventParameters.Add("version", Application.version);
    Analytics.CustomEvent(eventName, eventParameters);

    sprite = GetComponent<SpriteRenderer>();
    DOTween.Init();
    FadeIn();

    // The logo reaches full alpha at 1 s and stays until 3 s.
    Invoke("FadeOutLogo", 3f);
    // This is a global screen setting that persists after this object is destroyed.
    Screen.sleepTimeout = SleepTimeout.NeverSleep;
  }

  public void FadeOutLogo ()
  {
    sprite.DOFade(0f, .25f).OnComplete(ShowMakeInIndia);
  }

  void ShowMakeInIndia ()
  {
    sprite.sprite = makeInIndia;
    sprite.DOFade(1f, .25f);
    Invoke("HideMakeInIndia", 2f);
  }

  void HideMakeInIndia ()
  {
    sprite.DOFade(0f, .25f).OnComplete(Complete);
  }

  void Complete ()
  {
    // Unity defers the destruction, so the scene load below still runs.
    Destroy(gameObject);
    SceneManager.LoadScene("loading");
  }

  public void FadeIn ()
  {
    // The instant fade to zero makes the logo start invisible before the one-second fade in.
    sprite.DOFade(0f, 0f);
    sprite.DOFade(1f, 1f);
  }

  void DidLaunchWithLocalNotificationEvent (CrossPlatformNotification _notification)
  {
    print("Application did launch with local notification." + _notification.UserInfo);

    print("clearing all nitifications");
  }

  void DidReceiveLocalNotificationEvent (CrossPlatformNotification _notification)
  {
    print("Application received local notification.");
  }

  void OnEnable ()
  {
    print("registering notification invoke");
    // Subscribed in OnEnable and removed in OnDestroy.
    NotificationService.DidLaunchWithLocalNotificationEvent += DidLaunchWithLocalNotificationEvent;
    NotificationService.DidReceiveLocalNotificationEvent += DidReceiveLocalNotificationEvent;
  }

  void OnDestroy ()
  {
    NotificationService.DidLaunchWithLocalNotificationEvent -= DidLaunchWithLocalNotificationEvent;
    NotificationService.DidReceiveLocalNotificationEvent -= DidReceiveLocalNotificationEvent;
  }
}
