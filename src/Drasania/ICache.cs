namespace DrasaNia
{
	/// <summary>A store of values by key, that may forget old entries.</summary>
	public interface ICache<TKey, TValue>
	{
		bool ContainsKey(TKey key);
		TValue this[TKey key] { get; set; }
	}
}
