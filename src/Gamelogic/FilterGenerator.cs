/*
 * A generator that draws from another generator and returns the first value that passes the
 * predicate, throwing the others away. If no value ever passes, Next keeps drawing and never
 * returns.
 */
using System;

namespace Gamelogic
{
	[Version( 1, 4, 0 )]
	public class FilterGenerator<T> : IGenerator, IGenerator<T>
	{
		private readonly IGenerator<T> generator;
		private readonly Func<T, bool> predicate;

		public FilterGenerator( IGenerator<T> generator, Func<T, bool> predicate )
		{
			this.generator = generator;
			this.predicate = predicate;
		}

		object IGenerator.Next()
		{
			return Next();
		}

		public T Next()
		{
			T result = generator.Next();

			while( !predicate( result ) )
			{
				result = generator.Next();
			}

			return result;
		}
	}
}
