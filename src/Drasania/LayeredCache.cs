using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using UnityEngine;

namespace DrasaNia
{
	/// <summary>
	/// A cache in two layers: the entries used most recently in memory (memoryCapacity of them),
	/// and, under Application.persistentDataPath, the hardwareCapacity last stored on the device.
	/// An entry forgotten by memory is read back from the device; the files an earlier start stored
	/// are known to a new one. Entries are stored as Unity serializes them: their fields (public or
	/// [SerializeField]), not their properties.
	/// </summary>
	public class LayeredCache<TKey, TValue> : ICache<TKey, TValue>
	{
		readonly FixedSizeMemoryCache<TKey, TValue> memory;
		readonly FixedSizeMemoryCache<string, string> stored;
		readonly string folder;

		static readonly JsonSerializerSettings Settings = new JsonSerializerSettings { ContractResolver = new FieldsResolver() };

		class FieldsResolver : DefaultContractResolver
		{
			protected override List<MemberInfo> GetSerializableMembers(System.Type objectType)
			{
				var fields = new List<MemberInfo>();
				foreach (var field in objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (field.IsPublic || field.IsDefined(typeof(SerializeField), false))
						fields.Add(field);
				return fields;
			}

			protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
			{
				var property = base.CreateProperty(member, memberSerialization);
				property.Readable = property.Writable = true;
				return property;
			}
		}

		public LayeredCache(int memoryCapacity, int hardwareCapacity)
		{
			memory = new FixedSizeMemoryCache<TKey, TValue>(memoryCapacity);
			stored = new FixedSizeMemoryCache<string, string>(hardwareCapacity);
			folder = Path.Combine(Application.persistentDataPath, "cache-" + typeof(TValue).Name.Split('`')[0]);
			Directory.CreateDirectory(folder);
			foreach (var file in Directory.GetFiles(folder).OrderBy(File.GetLastWriteTimeUtc))
				stored[file] = file;
		}

		string FileOf(TKey key)
		{
			var name = new StringBuilder();
			foreach (char c in key.ToString())
				name.Append(char.IsLetterOrDigit(c) ? c : '_');
			return Path.Combine(folder, name + ".json");
		}

		public bool ContainsKey(TKey key)
		{
			return memory.ContainsKey(key) || (stored.ContainsKey(FileOf(key)) && File.Exists(FileOf(key)));
		}

		public TValue this[TKey key]
		{
			get
			{
				if (!memory.ContainsKey(key))
					memory[key] = JsonConvert.DeserializeObject<TValue>(File.ReadAllText(stored[FileOf(key)]), Settings);
				return memory[key];
			}
			set
			{
				memory[key] = value;
				stored[FileOf(key)] = FileOf(key);
				File.WriteAllText(FileOf(key), JsonConvert.SerializeObject(value, Settings));
			}
		}
	}
}
