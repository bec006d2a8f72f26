/*
 * A generator that gives back the same template list on every Next. Add and Remove change that
 * list in place, and Next returns the list itself rather than a copy, so later edits also show in
 * batches that were already returned.
 */
using System.Collections.Generic;
using System.Linq;

namespace Gamelogic
{
	[Version( 1, 2, 0 )]
	public class BatchGenerator<T> : IGenerator, IGenerator<IEnumerable<T>>
	{
		#region Fields
		public List<T> batchTemplate;
		#endregion
		
		#region Constructors
		public BatchGenerator()
		{
			batchTemplate = new List<T>();
		}

		public BatchGenerator( IEnumerable<T> batchTemplate )
		{
			// Copies the given sequence into a new list, so later changes to the source do not
			// reach the template.
			this.batchTemplate = batchTemplate.ToList();
		}
		#endregion

		#region IGenerator
		object IGenerator.Next()
		{
			return Next();
		}
		#endregion
		
		#region Public Methods
		public void Add( T batchElement )
		{
			batchTemplate.Add( batchElement );
		}

		public void Remove( T batchElement )
		{
			batchTemplate.Remove( batchElement );
		}
		#endregion
		

		#region IGenerator<IEnumerable<T>> Members
		public IEnumerable<T> Next()
		{
			return batchTemplate;
		}
		#endregion
	}
}
