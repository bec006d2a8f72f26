/*
 * Declares a GameBehaviour subclass with no members of its own, so it only inherits the manager
 * shortcuts.
 */
using UnityEngine;

namespace DrasaNia
{
    public class RayCastClickHandler : GameBehaviour
    {
    }
}
