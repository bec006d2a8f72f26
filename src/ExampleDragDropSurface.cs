using UnityEngine;

/// <summary>
/// Simple example script of how a UIWidget can be dropped onto a surface and made to be a child of it.
/// </summary>

[AddComponentMenu("NGUI/Examples/Drag and Drop Surface (Example)")]
public class ExampleDragDropSurface : MonoBehaviour
{
	/// <summary>
	/// When true, dropped objects are turned to follow the surface normal.
	/// </summary>
	public bool rotatePlacedObject = false;
}
