/*
 * An empty UnityEngine.PropertyAttribute; it carries no data, only its presence.
 */
using System;
using UnityEngine;

namespace Gamelogic
{
	[Version( 1, 4, 3 )]
	public class InspectorFlags : PropertyAttribute
	{
	}
}
