/*
 * A look-ahead wrapper around a base generator. The constructor pre-fills a queue with bufferCount
 * items. Each Next takes the oldest item and pulls one new item from the base generator, so the
 * queue length stays fixed. PeekAll exposes the live queue of upcoming values.
 */
using System.Collections.Generic;

namespace Gamelogic
{
	[Version( 1, 2, 0 )]
	public class Buffer<T> : IGenerator, IGenerator<T>
	{
		#region Private Fields
		private readonly Queue<T> buffer;
		private readonly IGenerator<T> baseGenerator;
		#endregion
		
		#region Constructors
		public Buffer( IGenerator<T> baseGenerator, int bufferCount )
		{
			buffer = new Queue<T>();

			for( int i = 0; i < bufferCount; i++ )
			{
				buffer.Enqueue( baseGenerator.Next() );
			}

			this.baseGenerator = baseGenerator;
		}
		#endregion
		
		#region IGenerator 
		object IGenerator.Next()
		{
			return Next();
		}
		#endregion

		#region Public Methods
		public IEnumerable<T> PeekAll()
		{
			return buffer;
		}
		#endregion
		
		#region IGenerator<T> Members
		public T Next()
		{
			// With bufferCount 0 the queue is empty, and Dequeue throws InvalidOperationException.
			T result = buffer.Dequeue();
			buffer.Enqueue( baseGenerator.Next() );

			return result;
		}
		#endregion
	}
}
