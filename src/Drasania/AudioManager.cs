/*
 * Declares AudioManager as a GameBehaviour subclass adding no fields or methods.
 */
using UnityEngine;

namespace DrasaNia
{
  public class AudioManager : GameBehaviour
  {
	}
}
