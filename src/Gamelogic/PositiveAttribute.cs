/*
 * An empty attribute. Unlike NonNegativeAttribute, it derives from System.Attribute and not from
 * PropertyAttribute.
 */
using System;

namespace Gamelogic
{

	[Version( 1, 2, 0 )]
	public class PositiveAttribute : Attribute
	{
	}
}
