// Plain stand-in for the DragonBones skeletal-animation renderer: no art and no drawing. Each animation
// state is a fixed 1-second cycle (scaled by Animation.timeScale and Time.timeScale) that raises the
// events the game listens to. "start" is raised at the next update after Play, so a listener added
// right after Play hears it.
using System.Collections.Generic;
using UnityEngine;

namespace DragonBones
{
    public delegate void ListenerDelegate<T>(string type, T eventObject);

    public class AnimationState
    {
        public string name;
        internal int playTimes;
        internal int currentPlayTimes;
        internal float currentTime;
        internal bool started;
    }

    public class EventObject
    {
        public const string START = "start";
        public const string LOOP_COMPLETE = "loopComplete";

        public AnimationState animationState;
    }

    public class Armature
    {
        internal readonly UnityArmatureComponent owner;
        internal Armature(UnityArmatureComponent owner) { this.owner = owner; animation = new Animation(owner); }
        public Animation animation { get; private set; }
    }

    /// <summary>Plays one state at a time; every cycle lasts 1 second.</summary>
    public class Animation
    {
        const float CycleSeconds = 1f;
        readonly UnityArmatureComponent owner;
        internal Animation(UnityArmatureComponent owner) { this.owner = owner; }

        public float timeScale = 1f;
        bool isPlaying;
        AnimationState lastAnimationState;
        public string lastAnimationName { get { return lastAnimationState == null ? null : lastAnimationState.name; } }

        /// <summary>Starts the named state; playTimes 0 or -1 loops forever.</summary>
        public AnimationState Play(string animationName, int playTimes = -1)
        {
            AnimationState state = new AnimationState { name = animationName, playTimes = playTimes };
            lastAnimationState = state;
            isPlaying = true;
            return state;
        }

        /// <summary>The game calls it without a name: the state that plays stops.</summary>
        public void Stop(string animationName = null)
        {
            isPlaying = false;
        }

        internal void Advance(float dt)
        {
            AnimationState state = lastAnimationState;
            if (!isPlaying || state == null) return;
            if (!state.started)
            {
                state.started = true;
                owner.Dispatch(EventObject.START, state);
                if (!isPlaying || lastAnimationState != state) return;
            }
            state.currentTime += dt * timeScale;
            // A listener may play another state, stop, or deactivate the object: stop looping then.
            while (state.currentTime >= CycleSeconds - 1e-4f && isPlaying && lastAnimationState == state)
            {
                state.currentTime -= CycleSeconds;
                state.currentPlayTimes++;
                bool last = state.playTimes > 0 && state.currentPlayTimes >= state.playTimes;
                if (last) { isPlaying = false; state.currentTime = CycleSeconds; }
                owner.Dispatch(EventObject.LOOP_COMPLETE, state);
            }
        }
    }

    public class UnityArmatureComponent : MonoBehaviour
    {
        // Instantiate copies fields: a copy sees that the armature's owner is another component and
        // starts with its own armature and no listeners.
        Armature _armature;
        Dictionary<string, List<ListenerDelegate<EventObject>>> listeners;

        void Ensure()
        {
            if (_armature != null && ReferenceEquals(_armature.owner, this)) return;
            _armature = new Armature(this);
            listeners = new Dictionary<string, List<ListenerDelegate<EventObject>>>();
        }

        public Armature armature { get { Ensure(); return _armature; } }
        public Animation animation { get { return armature.animation; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";

        public void AddEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            Ensure();
            if (!listeners.TryGetValue(type, out var list)) listeners[type] = list = new List<ListenerDelegate<EventObject>>();
            list.Add(listener);
        }

        public void RemoveEventListener(string type, ListenerDelegate<EventObject> listener)
        {
            Ensure();
            if (listeners.TryGetValue(type, out var list)) list.Remove(listener);
        }

        public bool HasEventListener(string type)
        {
            Ensure();
            return listeners.TryGetValue(type, out var list) && list.Count > 0;
        }

        // Listeners hear events only while the object is active; they may remove themselves or
        // destroy the object while being called, so a copy of the list is walked.
        internal void Dispatch(string type, AnimationState state)
        {
            Ensure();
            if (this == null || !gameObject.activeInHierarchy) return;
            if (!listeners.TryGetValue(type, out var list) || list.Count == 0) return;
            EventObject e = new EventObject { animationState = state };
            foreach (ListenerDelegate<EventObject> l in list.ToArray()) l(type, e);
        }

        void Update()
        {
            animation.Advance(Time.deltaTime);
        }
    }
}
