// Plain stand-in for the BitStrap utility library: only its Singleton<T> base class.
using UnityEngine;

namespace BitStrap
{
    /// <summary>Instance is the active scene object of type T, found on first use and kept until it is destroyed.</summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null) instance = (T)Object.FindObjectOfType(typeof(T));
                return instance;
            }
        }

        public virtual void OnDestroy()
        {
            if (ReferenceEquals(instance, this)) instance = null;
        }
    }
}
