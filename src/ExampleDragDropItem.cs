using UnityEngine;

/// <summary>
/// You can derive from UIDragDropItem and override some of its methods for custom drag and drop functionality.
/// </summary>

[AddComponentMenu("NGUI/Examples/Drag and Drop Item (Example)")]
public class ExampleDragDropItem : UIDragDropItem
{
	public GameObject prefab;

	protected override void OnDragDropRelease (GameObject surface)
	{
		if (surface != null)
		{
			var sd = surface.GetComponent<ExampleDragDropSurface>();

			if (sd != null)
			{
				// The new object becomes a child of the surface and copies its scale, so it
				// matches the surface's size.
				GameObject go = NGUITools.AddChild(sd.gameObject, prefab);
				go.transform.localScale = sd.transform.localScale;
				var trans = go.transform;
				trans.position = UICamera.lastWorldPosition;
				// Points the object along the hit surface normal, then turns it 90 degrees about
				// X.
				if (sd.rotatePlacedObject) trans.rotation = Quaternion.LookRotation(UICamera.lastHit.normal) * Quaternion.Euler(90f, 0f, 0f);
				// The dragged item is removed only when a surface took the drop; any other release
				// goes to the base handler.
				NGUITools.Destroy(gameObject);
				return;
			}
		}
		base.OnDragDropRelease(surface);
	}
}
