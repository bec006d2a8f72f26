using System.Collections.Generic;

namespace DrasaNia.Utilities
{
	public static class EnumerableExtensions
	{
		/// <summary>The strings joined by commas: "a,b,c".</summary>
		public static string ToCommaSeparateList(this IEnumerable<string> items)
		{
			return string.Join(",", items);
		}
	}
}
