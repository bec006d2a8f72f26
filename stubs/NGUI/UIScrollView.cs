// Stand-in for NGUI's UIScrollView: the content moves relative to where the view started; the host
// has no touch screen, so it moves only when code moves it. Once moved, the view springs back so
// that its widgets stay within the panel's clip region (restrictWithinPanel), which stays where the
// view started.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public enum Movement
    {
        Horizontal,
        Vertical,
        Unrestricted,
        Custom
    }

    public Movement movement = Movement.Horizontal;
    public Vector3 currentMomentum = Vector3.zero;

    Vector3 start;
    bool moved;

    public UICenterOnChild centerOnChild
    {
        get { return GetComponentInChildren<UICenterOnChild>(); }
    }

    void Awake()
    {
        start = transform.localPosition;
    }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        currentMomentum = Vector3.zero;
        moved = true;
    }

    /// <summary>NGUI's RestrictWithinBounds with its ConstrainRect: content larger than the region
    /// may move only while it covers the region; smaller content stays inside it.</summary>
    void LateUpdate()
    {
        UIPanel panel = GetComponent<UIPanel>();
        UIWidget[] widgets = GetComponentsInChildren<UIWidget>();
        if (!moved || panel == null || widgets.Length == 0)
            return;
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue), max = new Vector2(float.MinValue, float.MinValue);
        foreach (UIWidget widget in widgets)
        {
            Vector3 p = transform.InverseTransformPoint(widget.transform.position);
            min = new Vector2(Mathf.Min(min.x, p.x - widget.width / 2f), Mathf.Min(min.y, p.y - widget.height / 2f));
            max = new Vector2(Mathf.Max(max.x, p.x + widget.width / 2f), Mathf.Max(max.y, p.y + widget.height / 2f));
        }
        Vector4 clip = panel.baseClipRegion;
        Vector3 centre = new Vector3(clip.x, clip.y, 0f) + start - transform.localPosition;
        Vector2 offset = new Vector2(Constrain(min.x, max.x, centre.x, clip.z), Constrain(min.y, max.y, centre.y, clip.w));
        if (movement == Movement.Vertical)
            offset.x = 0f;
        if (movement == Movement.Horizontal)
            offset.y = 0f;
        transform.localPosition += new Vector3(offset.x, offset.y, 0f);
    }

    static float Constrain(float min, float max, float centre, float size)
    {
        float extra = Mathf.Max(0f, max - min - size);
        float areaMin = centre - size / 2f - extra, areaMax = centre + size / 2f + extra;
        return min < areaMin ? areaMin - min : max > areaMax ? areaMax - max : 0f;
    }
}
