// Stand-in for NGUI's UIScrollView: the content moves relative to where the view started; the host
// has no touch screen, so it moves only when code moves it.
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

    public UICenterOnChild centerOnChild
    {
        get { return GetComponentInChildren<UICenterOnChild>(); }
    }

    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        currentMomentum = Vector3.zero;
    }
}
