/*
 * A look-ahead buffer whose whole contents must satisfy a predicate over the window. After each
 * new item is added, FixBuffer keeps replacing the newest item with fresh draws until the
 * predicate holds. Items in front stay fixed, and Next takes the front one.
 */
using System;
using System.Collections.Generic;

namespace Gamelogic
{
	[Version( 1, 4, 0 )]
	public class BufferFilterGenerator<T> : IGenerator, IGenerator<T>
	{
		private readonly LinkedList<T> buffer;
		private readonly IGenerator<T> baseGenerator;
		private readonly Func<IEnumerable<T>, bool> predicate;

		public BufferFilterGenerator( IGenerator<T> baseGenerator, int bufferCount,
									  Func<IEnumerable<T>, bool> predicate )
		{
			// These must be set before the fill loop, because FixBuffer calls both of them.
			this.baseGenerator = baseGenerator;
			this.predicate = predicate;



			buffer = new LinkedList<T>();

			//initially fill the buffer.
			for( var i = 0; i < bufferCount; i++ )
			{
				buffer.AddLast( baseGenerator.Next() );
				// Fixing after each addition means every partial window, from one item up to the
				// full buffer, has to pass the predicate.
				FixBuffer();
			}
		}

		object IGenerator.Next()
		{
			return Next();
		}

		private void FixBuffer()
		{
			//fix the buffer
			while( !predicate( buffer ) )
			{
				// Only the newest item is redrawn. The call returns only once some draw makes the
				// window pass.
				buffer.RemoveLast();
				buffer.AddLast( baseGenerator.Next() );
			}
		}


		public IEnumerable<T> PeekAll()
		{
			return buffer;
		}

		public T Next()
		{
			T result = buffer.First.Value;
			buffer.RemoveFirst();
			buffer.AddLast( baseGenerator.Next() );
			FixBuffer();

			return result;
		}
	}
}
