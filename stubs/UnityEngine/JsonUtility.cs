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
            protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
            {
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

        public static T FromJson<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, settings);
        }
    }
}
