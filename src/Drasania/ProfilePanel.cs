/*
 * An empty GameBehaviour subclass whose constructor does nothing.
 */
using UnityEngine;

namespace DrasaNia
{
		public class ProfilePanel : GameBehaviour
		{
				public ProfilePanel ()
				{
				}
		}


}
