// Plain stand-in for the Unity engine's UI, events, event system and scene manager
// (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems, UnityEngine.SceneManagement).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        /// <summary>A copy for Instantiate, listeners whose target is inside the original re-pointed.</summary>
        internal abstract UnityEventBase CloneFor(Dictionary<Object, Object> map);
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction call) { calls.Add(call); }
        public void RemoveListener(UnityAction call) { calls.Remove(call); }
        public void RemoveAllListeners() { calls.Clear(); }
        public void Invoke() { foreach (UnityAction a in calls.ToArray()) a(); }
        internal override UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var e = (UnityEvent)Activator.CreateInstance(GetType(), true);
            foreach (UnityAction a in calls) e.calls.Add((UnityAction)Cloner.Repoint(a, map));
            return e;
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { calls.Add(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in calls.ToArray()) a(arg0); }
        internal override UnityEventBase CloneFor(Dictionary<Object, Object> map)
        {
            var e = (UnityEvent<T0>)Activator.CreateInstance(GetType(), true);
            foreach (UnityAction<T0> a in calls) e.calls.Add((UnityAction<T0>)Cloner.Repoint(a, map));
            return e;
        }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : MonoBehaviour
    {
        /// <summary>
        /// A plain flag here; in Unity, setting it also updates the selectable's visual transition.
        /// </summary>
        public bool interactable { get; set; } = true;
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        /// <summary>Setting a new value raises onValueChanged, as in Unity.</summary>
        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Graphic : MonoBehaviour
    {
        public Color color { get; set; } = Color.white;
        public RectTransform rectTransform => transform as RectTransform ?? gameObject.MakeRect();
    }

    public class Image : Graphic
    {
        /// <summary>
        /// Stored unclamped; Unity clamps fillAmount to 0 to 1.
        /// </summary>
        public float fillAmount { get; set; } = 1f;
    }

    public class Text : Graphic
    {
        /// <summary>
        /// Null is stored as null; Unity's Text turns it into an empty string.
        /// </summary>
        public string text { get; set; } = "";
    }

    /// <summary>
    /// Empty: nothing scrolls, unlike Unity's ScrollRect.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : MonoBehaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static EventSystem fallback;
        /// <summary>The first active EventSystem, or a default one.</summary>
        public static EventSystem current
        {
            get
            {
                foreach (Object o in Engine.FindAll(typeof(EventSystem))) return (EventSystem)o;
                // Without any EventSystem a shared fallback is returned; Unity's
                // EventSystem.current gives null.
                return fallback ?? (fallback = new EventSystem());
            }
        }
        /// <summary>True only from a Host.Click until the end of the next frame.</summary>
        public bool IsPointerOverGameObject() => Host.Frames <= Host.clickFrame;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>The host raises Host.SceneLoadRequested at the end of this frame. A scene not in
        /// Host.BuildScenes is not loaded: the error is logged and the current scene goes on.</summary>
        public static void LoadScene(string sceneName)
        {
            if (Host.BuildScenes != null && Array.IndexOf(Host.BuildScenes, sceneName) < 0)
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            Host.sceneRequest = sceneName;
        }
    }
}
