// Stand-in for the Gamelogic Extensions library's Transform extensions.
using UnityEngine;

namespace Gamelogic
{
    public static class TransformExtensions
    {
        /// <summary>Moves the transform to the world height y, keeping x and z.</summary>
        public static void SetY(this Transform transform, float y)
        {
            Vector3 position = transform.position;
            transform.position = new Vector3(position.x, y, position.z);
        }
    }
}
