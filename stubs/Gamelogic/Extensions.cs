// Stand-in for the Gamelogic Extensions library's extension methods on transforms, vectors,
// collections and MonoBehaviours (those the scripts call).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Gamelogic
{
    public static class TransformExtensions
    {
        public static void SetY(this Transform transform, float y)
        {
            Vector3 p = transform.position;
            transform.position = new Vector3(p.x, y, p.z);
        }

        public static void SetXZ(this Transform transform, float x, float z)
        {
            transform.position = new Vector3(x, transform.position.y, z);
        }

        public static void SetXYZ(this Transform transform, float x, float y, float z)
        {
            transform.position = new Vector3(x, y, z);
        }

        public static void SetRotationY(this Transform transform, float angle)
        {
            Vector3 e = transform.eulerAngles;
            transform.eulerAngles = new Vector3(e.x, angle, e.z);
        }
    }

    public static class VectorExtensions
    {
        /// <summary>The vector's x and z, as a 2D vector.</summary>
        public static Vector2 To2DXZ(this Vector3 v)
        {
            return new Vector2(v.x, v.z);
        }
    }

    public static class CollectionExtensions
    {
        public static bool IsEmpty<T>(this ICollection<T> collection)
        {
            return collection.Count == 0;
        }

        public static void AddRange<T>(this ICollection<T> collection, IEnumerable<T> items)
        {
            foreach (T item in items)
                collection.Add(item);
        }

        /// <summary>All items but the last one.</summary>
        public static IEnumerable<T> ButLast<T>(this IEnumerable<T> source)
        {
            List<T> list = source.ToList();
            return list.Take(list.Count - 1);
        }

        /// <summary>The items rotated left by n places: item n comes first.</summary>
        public static IEnumerable<T> RotateLeft<T>(this IEnumerable<T> source, int n)
        {
            List<T> list = source.ToList();
            return list.Skip(n).Concat(list.Take(n));
        }
    }

    public static class MonoBehaviourExtensions
    {
        /// <summary>Calls action after time seconds.</summary>
        public static void Invoke(this MonoBehaviour behaviour, Action action, float time)
        {
            behaviour.StartCoroutine(InvokeAfter(action, time));
        }

        static IEnumerator InvokeAfter(Action action, float time)
        {
            yield return new WaitForSeconds(time);
            action();
        }
    }
}
