// Stand-in for the Gamelogic Extensions library's Singleton<T>: the one object of type T in the
// scene, found when first asked for (and again once it is destroyed).
using UnityEngine;

namespace Gamelogic
{
    public class Singleton<T> : GLMonoBehaviour where T : MonoBehaviour
    {
        static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null && (instance = FindObjectOfType<T>()) == null)
                    Debug.LogError("No instance of " + typeof(T).Name + " in the scene.");
                return instance;
            }
        }
    }
}
