/*
 * An empty GameBehaviour component whose Start method has no body.
 */
using UnityEngine;

using DrasaNia;

public class ScratchPad : GameBehaviour
{
    public void Start()
    {
    }
}
