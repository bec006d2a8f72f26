// Stand-in for NGUI's UIRect: the base of widgets and panels, with anchors that hold their values.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
    public class AnchorPoint
    {
        public Transform target;
        public float relative;

        public AnchorPoint(float relative)
        {
            this.relative = relative;
        }
    }

    public AnchorPoint topAnchor = new AnchorPoint(1f);
    public AnchorPoint bottomAnchor = new AnchorPoint(0f);

    /// <summary>Anchors the rectangle's sides to the target.</summary>
    public void SetAnchor(Transform t)
    {
        topAnchor.target = t;
        bottomAnchor.target = t;
    }
}
