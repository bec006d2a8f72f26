/*
 * Sizes a UIGrid's children to fill the grid's UIWidget evenly, sets the grid cell size to match
 * and repositions. It then reports the floored cell width and height through OnResizeChildren.
 * This runs at Start, again after a short frame delay in LateUpdate, and on every screen resize
 * when executeOnScreenResize was set before Start.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class OnUIGridResizeChildrenEvent : UnityEvent<int,int> { }

[RequireComponent(typeof(UIWidget))]
[RequireComponent(typeof(UIGrid))]
public class UIGridResizeChildren : MonoBehaviour
{
    [SerializeField]
    public OnUIGridResizeChildrenEvent OnResizeChildren;

    UIGrid m_Grid;
    UIGrid grid
    {
        get
        {
            if (m_Grid == null)
            {
                m_Grid = GetComponent<UIGrid>();
            }
            return m_Grid;
        }
    }
    UIWidget m_Widget;
    UIWidget widget
    {
        get
        {
            if (m_Widget == null)
            {
                m_Widget = GetComponent<UIWidget>();
            }
            return m_Widget;
        }
    }

    public bool executeOnScreenResize
    {
        get
        {
            return m_ExecuteOnScreenResize;
        }
        set
        {
            m_ExecuteOnScreenResize = value;
        }
    }
    
    [SerializeField]
    bool m_ExecuteOnScreenResize;
    
    /// <summary>
    /// LateUpdate counts this down to zero, resizes once more at zero, then drops it to -1 so the
    /// branch never runs again.
    /// </summary>
    int waitForResizeFirstTime = 6;
    void Start()
    {
        if (executeOnScreenResize)
        {
            // The subscription only happens here, so turning the flag on after Start has no
            // effect, while OnDestroy unsubscribes either way.
            UICamera.onScreenResize += ResizeChildren;
        }
        ResizeChildren();
    }

    void OnDestroy()
    {
        UICamera.onScreenResize -= ResizeChildren;
    }

    void LateUpdate()
    {
        if (waitForResizeFirstTime > 0)
        {
            waitForResizeFirstTime--;
        }
        else if (waitForResizeFirstTime == 0)
        {
            ResizeChildren();
            waitForResizeFirstTime--;
        }
    }

    [ContextMenu("Execute")]
    public void ResizeChildren()
    {
        int childCount = transform.childCount;
        if (childCount == 0)
            return;
        
        int maxPerLine = grid.maxPerLine;
        float finalHeight = 0;
        float finalWidth = 0;
        // Active children drive only the split without a line limit, while the per-line split
        // counts every child, active or not.
        int activeChilds = 0;

        for (int i = 0; i < childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeInHierarchy)
                activeChilds++;
        }

        if (maxPerLine != 0)
        {
            switch (grid.arrangement)
            {
                case UIGrid.Arrangement.Horizontal:
                    // Example: 7 children with 3 per line gives ceil(7/3) = 3 rows of divisor.
                    finalHeight = widget.height / (float)((childCount + maxPerLine - 1) / maxPerLine);
                    finalWidth = widget.width / maxPerLine;
                    break;
                case UIGrid.Arrangement.Vertical:
                    finalHeight = widget.height / maxPerLine;
                    // Example: 7 children with 3 per line gives ceil(7/3) = 3 columns of divisor.
                    finalWidth = widget.width / (float)((childCount + maxPerLine - 1) / maxPerLine);
                    break;
                // CellSnap and any other arrangement leave both sizes at zero, so children and
                // cells are set to 0 by 0.
                case UIGrid.Arrangement.CellSnap:
                    break;
                default:
                    break;
            }
        }
        else
        {
            // Without a line limit all children share one row or column; for example, width 600
            // with 3 active children gives cells 200 wide in Horizontal mode.
            switch (grid.arrangement)
            {
                case UIGrid.Arrangement.Horizontal:
                    finalHeight = widget.height;
                    finalWidth = widget.width / activeChilds;
                    break;
                case UIGrid.Arrangement.Vertical:
                    finalHeight = widget.height / activeChilds;
                    finalWidth = widget.width;
                    break;
                case UIGrid.Arrangement.CellSnap:
                    break;
                default:
                    break;
            }
        }

        // Every child, inactive ones included, gets the floored size and refits its collider, so
        // each child must carry a UIWidget.
        for (int i = 0; i < transform.childCount; i++)
        {
            UIWidget childWidget = transform.GetChild(i).GetComponent<UIWidget>();
            childWidget.height = Mathf.FloorToInt(finalHeight);
            childWidget.width = Mathf.FloorToInt(finalWidth);
            childWidget.ResizeCollider();
        }
        // The grid keeps the unfloored values, while the children and the event get floored ones.
        grid.cellHeight = finalHeight;
        grid.cellWidth = finalWidth;

        grid.Reposition();

        if (OnResizeChildren != null)
        {
            OnResizeChildren.Invoke(Mathf.FloorToInt(finalWidth),Mathf.FloorToInt(finalHeight));
        }
    }
}
