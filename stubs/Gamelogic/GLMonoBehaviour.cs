// Stand-in for the Gamelogic Extensions library's GLMonoBehaviour: a MonoBehaviour with helpers.
using UnityEngine;

namespace Gamelogic
{
    public class GLMonoBehaviour : MonoBehaviour
    {
        /// <summary>A copy of the prefab as a child of root, placed at the root's origin.</summary>
        public T Instantiate<T>(T prefab, GameObject root) where T : Component
        {
            T copy = Instantiate(prefab, root.transform);
            copy.transform.localPosition = Vector3.zero;
            copy.transform.localRotation = Quaternion.identity;
            copy.transform.localScale = Vector3.one;
            return copy;
        }
    }
}
