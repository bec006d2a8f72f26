/*
 * Keeps a least-recently-used cache: the dictionary finds each key's node in a linked list ordered
 * by use, and each read or write moves that entry to the front, so the back is evicted first.
 */
using System.Collections.Generic;

namespace DrasaNia
{
	/// <summary>
	/// A cache in memory that holds at most capacity entries: adding one more forgets the entry
	/// used least recently.
	/// </summary>
	public class FixedSizeMemoryCache<TKey, TValue> : ICache<TKey, TValue>
	{
		readonly int capacity;
		readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> entries = new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
		readonly LinkedList<KeyValuePair<TKey, TValue>> byUse = new LinkedList<KeyValuePair<TKey, TValue>>();

		public FixedSizeMemoryCache(int capacity)
		{
			this.capacity = capacity;
		}

		public bool ContainsKey(TKey key)
		{
			return entries.ContainsKey(key);
		}

		public TValue this[TKey key]
		{
			get
			{
				// A missing key throws KeyNotFoundException, so check ContainsKey first.
				var node = entries[key];
				byUse.Remove(node);
				byUse.AddFirst(node);
				return node.Value.Value;
			}
			set
			{
				// Replacing an existing key never evicts, since the count stays the same.
				if (entries.TryGetValue(key, out var old))
					byUse.Remove(old);
				else if (entries.Count >= capacity)
				{
					// With capacity 2 after storing A then B, storing C evicts A.
					entries.Remove(byUse.Last.Value.Key);
					byUse.RemoveLast();
				}
				entries[key] = byUse.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
			}
		}
	}
}
