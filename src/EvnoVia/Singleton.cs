/*
 * Generic base that keeps one live instance per type T in a static Instance. The first object to
 * awake registers itself, and any later duplicate destroys its whole GameObject. OnDestroy clears
 * Instance only when this object holds it, so a destroyed duplicate leaves the registered instance
 * in place.
 */
using UnityEngine;

namespace EvnoVia
{
    public class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        public static T Instance { get; private set; }

        protected void Awake()
        {
            RegisterSingleton();
        }

        protected void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        protected bool RegisterSingleton()
        {
            if (Instance == null)
            {
                Instance = (T)this;
                return true;
            }

            Debug.Log("Destroying duplicate singleton '" + gameObject.name + "'.");
            Destroy(gameObject);
            return false;
        }
    }
}
