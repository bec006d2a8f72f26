// Stand-in for NGUI's UIDragDropItem: an item that can be dragged onto a surface; the host has no
// touch screen, so a drop is told only by code.
using UnityEngine;

public class UIDragDropItem : MonoBehaviour
{
    /// <summary>The item was dropped on surface (null: on nothing); it stays where it is.</summary>
    protected virtual void OnDragDropRelease(GameObject surface)
    {
    }
}
