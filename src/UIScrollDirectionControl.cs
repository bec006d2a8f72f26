/*
 * Locks a scroll view's movement axis to the direction of the first drag on pivotObject. Further
 * drags are then ignored until the attached UICenterOnChild reports a centered child, which
 * re-arms the check. Optionally it also zeroes the scroll momentum when this object itself is
 * centered.
 */
using UnityEngine;

public class UIScrollDirectionControl : MonoBehaviour
{
    public GameObject pivotObject;
    public bool removeMomentumOnCenter;

    UIScrollView m_ScrollView;
    UICenterOnChild m_CenterOnChild;
    UIScrollView scrollView { get { return m_ScrollView ?? (m_ScrollView = GetComponent<UIScrollView>()); } }
    UICenterOnChild centerOnChild { get { return m_CenterOnChild ?? (m_CenterOnChild = GetComponent<UICenterOnChild>()); } }

    // Use this for initialization
    void Start()
    {
        UICamera.onDrag += HandleDragOnCenter;
        if (removeMomentumOnCenter)
            centerOnChild.onCenter += (go) => {
                if(go == gameObject)
                    scrollView.currentMomentum = Vector2.zero; 
            };
    }

    void HandleDragOnCenter(GameObject dragged, Vector2 delta)
    {
        if (dragged == pivotObject)
        {
            // Ties, such as delta (2,2), fall to vertical.
            if (Mathf.Abs(delta.x) > Mathf.Abs(delta.y))
            {
                scrollView.movement = UIScrollView.Movement.Horizontal;
            }
            else {
                scrollView.movement = UIScrollView.Movement.Vertical;
            }
            // Unhooking here keeps the axis fixed until centering, when HandleDragEnd restores the
            // hook and removes itself.
            UICamera.onDrag -= HandleDragOnCenter;
            scrollView.centerOnChild.onCenter += HandleDragEnd;
        }
    }

    void HandleDragEnd(GameObject dragged)
    {
        UICamera.onDrag += HandleDragOnCenter;
        scrollView.centerOnChild.onCenter -= HandleDragEnd;
    }

    void OnDestroy()
    {
        UICamera.onDrag -= HandleDragOnCenter;
    }

}
