/*
 * Sends a drag on this object to either a horizontal or a vertical scroll view, chosen by the
 * first drag delta of each gesture. Scroll views that are not assigned are searched up the parent
 * chain at Start. After that, the global drag callback picks a view once per gesture and retargets
 * the UIDragScrollView. The drag-end callback clears the flag so the next gesture chooses again.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider), typeof(UIDragScrollView))]
public class UIDragGestureSplit : MonoBehaviour
{
    public UIScrollView verticalScrollView;
    public UIScrollView horizontalScrollView;

    private UIDragScrollView m_Drag;
    private UIDragScrollView drag { get { return m_Drag ?? (m_Drag = GetComponent<UIDragScrollView>()); } }

    bool isDragging;

    private void Start()
    {
        if (!horizontalScrollView || !verticalScrollView)
        {
            TryFindParentScrollViews(transform.parent);
        }
        UICamera.onDrag += OnDragHandler;
        UICamera.onDragEnd += OnDragEndHandler;
    }
    private void OnDestroy()
    {
        UICamera.onDrag -= OnDragHandler;
        UICamera.onDragEnd -= OnDragEndHandler;
    }
    void OnDragEndHandler(GameObject go)
    {
        isDragging = false;
    }
    void OnDragHandler(GameObject go, Vector2 delta)
    {
        if (!isDragging && go == gameObject)
        {
            isDragging = true;
            // Wider horizontal movement picks the horizontal view, and ties such as delta (3,3) go
            // to the vertical one.
            var scrollView = Mathf.Abs(delta.x) > Mathf.Abs(delta.y) ? horizontalScrollView : verticalScrollView;
            if (scrollView != drag.scrollView)
                drag.scrollView = scrollView;
        }
    }

    void TryFindParentScrollViews(Transform newParent)
    {
        // Stops once both views are set or the root is passed, and each ancestor fills at most one
        // empty slot, nearest first.
        if ((horizontalScrollView && verticalScrollView) || !newParent)
            return;
        var comp = newParent.GetComponent<UIScrollView>();
        if (comp)
        {
            if (comp.movement == UIScrollView.Movement.Horizontal && !horizontalScrollView)
            {
                horizontalScrollView = comp;
            }
            else if (comp.movement == UIScrollView.Movement.Vertical && !verticalScrollView)
            {
                verticalScrollView = comp;
            }
        }
        TryFindParentScrollViews(newParent.parent);
    }
}
