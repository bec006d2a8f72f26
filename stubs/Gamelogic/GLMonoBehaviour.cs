// Stand-in for the Gamelogic Extensions library's GLMonoBehaviour: a MonoBehaviour with a helper
// that makes a copy of a prefab as a child of a given object.
namespace Gamelogic
{
    public class GLMonoBehaviour : UnityEngine.MonoBehaviour
    {
        /// <summary>A copy of prefab under parent, at the parent's origin with unit scale.</summary>
        public static T Instantiate<T>(T prefab, UnityEngine.GameObject parent) where T : UnityEngine.Component
        {
            T copy = UnityEngine.Object.Instantiate(prefab, parent.transform);
            copy.transform.localPosition = UnityEngine.Vector3.zero;
            copy.transform.localRotation = UnityEngine.Quaternion.identity;
            copy.transform.localScale = UnityEngine.Vector3.one;
            return copy;
        }
    }
}
