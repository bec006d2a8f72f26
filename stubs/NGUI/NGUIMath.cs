// Stand-in for NGUI's NGUIMath: puts a world position into the UI's space.
using UnityEngine;

public static class NGUIMath
{
    /// <summary>
    /// The position in the UI, under parent, over worldPos as seen by worldCam: its screen point
    /// taken back into the world by uiCam.
    /// </summary>
    public static Vector3 OverlayPosition(Transform parent, Vector3 worldPos, Camera worldCam, Camera uiCam)
    {
        Vector3 screen = worldCam.WorldToScreenPoint(worldPos);
        Vector3 ui = uiCam.ScreenToWorldPoint(screen);
        return parent == null ? ui : parent.InverseTransformPoint(ui);
    }
}
