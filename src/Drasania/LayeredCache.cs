using System.IO;
using System.Text;
using Newtonsoft.Json;
using UnityEngine;

namespace DrasaNia
{
	/// <summary>
	/// A cache in two layers: the entries used most recently in memory (memoryCapacity of them),
	/// and, under Application.persistentDataPath, the hardwareCapacity last stored on the device.
	/// An entry forgotten by memory is read back from the device.
	/// </summary>
	public class LayeredCache<TKey, TValue> : ICache<TKey, TValue>
	{
		readonly FixedSizeMemoryCache<TKey, TValue> memory;
		readonly FixedSizeMemoryCache<TKey, string> stored;
		readonly string folder;

		public LayeredCache(int memoryCapacity, int hardwareCapacity)
		{
			memory = new FixedSizeMemoryCache<TKey, TValue>(memoryCapacity);
			stored = new FixedSizeMemoryCache<TKey, string>(hardwareCapacity);
			folder = Path.Combine(Application.persistentDataPath, "cache-" + typeof(TValue).Name.Split('`')[0]);
			Directory.CreateDirectory(folder);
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
			return memory.ContainsKey(key) || (stored.ContainsKey(key) && File.Exists(stored[key]));
		}

		public TValue this[TKey key]
		{
			get
			{
				if (!memory.ContainsKey(key))
					memory[key] = JsonConvert.DeserializeObject<TValue>(File.ReadAllText(stored[key]));
				return memory[key];
			}
			set
			{
				memory[key] = value;
				stored[key] = FileOf(key);
				File.WriteAllText(stored[key], JsonConvert.SerializeObject(value));
			}
		}
	}
}
