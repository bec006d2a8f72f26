/*
 * Map feature records come in two shapes: FeatureData stores each vertex list as a VectorList, a
 * serializable wrapper implementing IList<Vector3>, while SerializableFeatureData holds the same
 * fields with plain nested lists. ToSerializable converts the first shape into the second.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DrasaNia
{

    [Serializable]
    public class FeatureData
    {
        public int id;
        public float height;
        public List<VectorList> vertexList;
        public FeatureType type;
        public GeometricType geometricType;
        public String kind;

        public SerializableFeatureData ToSerializable()
        {
            SerializableFeatureData serializableFeatureData = new SerializableFeatureData();
            serializableFeatureData.id = id;
            serializableFeatureData.height = height;
            if (vertexList != null)
            {
                // Each inner list is copied into a new List<Vector3>, so the result shares no list
                // with this feature; null entries stay null, and a null vertexList leaves the
                // copy's field null.
                serializableFeatureData.vertexList = vertexList.ConvertAll(v => v == null ? null : new List<Vector3>(v));
            }
            serializableFeatureData.type = type;
            serializableFeatureData.geometricType = geometricType;
            serializableFeatureData.kind = kind;
            return serializableFeatureData;
        }
    }

    [Serializable]
    public class VectorList : IList<Vector3>
    {
        [SerializeField]
        private List<Vector3> values = new List<Vector3>();

        IEnumerator IEnumerable.GetEnumerator()
        {
            return values.GetEnumerator();
        }

        public bool Remove(Vector3 item)
        {
            return this.values.Remove(item);
        }

        public int Count
        {
            get
            {
                return this.values.Count;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return false;
            }
        }

        public void RemoveAt(int index)
        {
            this.values.RemoveAt(index);
        }

        public Vector3 this[int index]
        {
            get
            {
                return this.values[index];
            }
            set
            {
                this.values[index] = value;
            }
        }

        public void Add(Vector3 item)
        {
            this.values.Add(item);
        }

        public void Clear()
        {
            this.values.Clear();
        }

        /// <summary>
        /// Contains, IndexOf and Remove use Vector3 equality on the inner list, so a point must
        /// match exactly, not nearly.
        /// </summary>
        public bool Contains(Vector3 item)
        {
            return this.values.Contains(item);
        }

        public void CopyTo(Vector3[] array, int arrayIndex)
        {
            this.values.CopyTo(array, arrayIndex);
        }

        public int IndexOf(Vector3 item)
        {
            return this.values.IndexOf(item);
        }

        public void Insert(int index, Vector3 item)
        {
            this.values.Insert(index, item);
        }

        public IEnumerator<Vector3> GetEnumerator()
        {
            return this.values.GetEnumerator();
        }
    }

    /// <summary>
    /// Mirrors FeatureData field for field, with vertexList as List&lt;List&lt;Vector3&gt;&gt;
    /// instead of VectorList wrappers.
    /// </summary>
    [Serializable]
    public class SerializableFeatureData
    {
        public int id;
        public float height;
        public List<List<Vector3>> vertexList;
        public FeatureType type;
        public GeometricType geometricType;
        public String kind;
    }
}
