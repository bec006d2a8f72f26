using UnityEngine;
using Pathfinding.Serialization.JsonFx;

using DrasaNia;
using DrasaNia.Managers;

public class ScratchPad : GameBehaviour
{
    /// <summary>
    /// Start is empty, so this class adds no behaviour beyond GameBehaviour.
    /// </summary>
    public void Start()
    {
    }
}
