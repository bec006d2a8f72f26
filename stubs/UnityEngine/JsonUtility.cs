// Stand-in for UnityEngine.JsonUtility, handing the work on to Newtonsoft.Json with Unity's
// rules: the public fields and [SerializeField] fields, no properties and no dictionaries; a
// null string is written as "".
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        sealed class UnityFields : DefaultContractResolver
        {
            /// <summary>As Unity's serializer, an object is made without its constructors when it has no parameterless one.</summary>
            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                if (objectType.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) == null)
                {
                    contract.CreatorParameters.Clear();
                    contract.OverrideCreator = null;
                    contract.DefaultCreator = () => System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(objectType);
                }
                return contract;
            }

            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
                // GetFields on the derived type does not return private fields declared in a base
                // class. So a private [SerializeField] field of a base class is skipped here,
                // whereas Unity's serializer writes and reads it.
                return type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && !typeof(IDictionary).IsAssignableFrom(f.FieldType))
                    .Select(f =>
                    {
                        JsonProperty property = CreateProperty(f, memberSerialization);
                        property.Readable = true;
                        property.Writable = true;
                        if (f.FieldType == typeof(string))
                            property.ValueProvider = new EmptyForNull(property.ValueProvider);
                        return property;
                    })
                    .ToList();
            }
        }

        sealed class EmptyForNull : IValueProvider
        {
            readonly IValueProvider inner;

            public EmptyForNull(IValueProvider inner)
            {
                this.inner = inner;
            }

            public object GetValue(object target)
            {
                return inner.GetValue(target) ?? "";
            }

            public void SetValue(object target, object value)
            {
                inner.SetValue(target, value);
            }
        }

        static readonly JsonSerializerSettings settings = new JsonSerializerSettings
        {
            ContractResolver = new UnityFields(),
            ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor
        };

        public static string ToJson(object obj)
        {
            return obj == null ? "" : JsonConvert.SerializeObject(obj, settings);
        }

        /// <summary>
        /// Null or empty JSON gives no object. As Unity's serializer never leaves a field of a
        /// [Serializable] class null, a missing one gets an empty object (a few levels deep).
        /// </summary>
        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
                return default(T);
            // Unity's FromJson accepts only an object at the top level and fails on a bare array
            // or primitive. Newtonsoft reads those here, so such JSON still gives a result in this
            // stub.
            T result = JsonConvert.DeserializeObject<T>(json, settings);
            FillEmpty(result, 7);
            return result;
        }

        static void FillEmpty(object target, int depth)
        {
            if (target == null || depth == 0)
                return;
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                Type type = f.FieldType;
                if (!(f.IsPublic || f.IsDefined(typeof(SerializeField))) || f.IsNotSerialized || !type.IsClass || type == typeof(string)
                    || typeof(Object).IsAssignableFrom(type) || typeof(IEnumerable).IsAssignableFrom(type) || !type.IsDefined(typeof(SerializableAttribute), false))
                    continue;
                if (f.GetValue(target) == null)
                    f.SetValue(target, type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type));
                FillEmpty(f.GetValue(target), depth - 1);
            }
        }
    }
}
