// Stand-in for NGUI's UIDragScrollView: the scroll view a drag on this object moves.
public class UIDragScrollView : UnityEngine.MonoBehaviour
{
    public UIScrollView scrollView;
}
