/*
 * An empty UnityEngine.PropertyAttribute marker; it holds no settings or data.
 */
using System;

namespace Gamelogic
{
	[Version( 1, 2, 0 )]
	public class NonNegativeAttribute : UnityEngine.PropertyAttribute
	{
	}
}
