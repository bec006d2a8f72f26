// Stand-in for NGUI's UICamera: the camera NGUI sends touches through: the last touch's positions
// (lastWorldPosition: where it hit the world) and the input events; the host has no touch screen,
// so the events are only raised by code that raises them.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);
    public delegate void OnScreenResize();

    public static Vector3 lastWorldPosition;
    public static Vector2 lastEventPosition;
    public static RaycastHit lastHit;

    public static VectorDelegate onDrag;
    public static VoidDelegate onDragEnd;
    public static OnScreenResize onScreenResize;
}
