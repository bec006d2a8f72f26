// Stand-in for NGUI's UICamera: the camera NGUI sends touches through; lastWorldPosition is
// where the last touch hit the world.
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public static Vector3 lastWorldPosition;
}
