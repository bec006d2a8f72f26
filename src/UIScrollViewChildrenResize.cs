/*
 * Makes each direct child of a paged scroll view as large as the panel's base clip region, so each
 * child fills one page. It sets the grid cell to the same size, repositions, and then recenters on
 * whichever child was closest to the view before the resize. Resizes run at Start, on every screen
 * resize and once more a few frames later, and each recenter waits twenty LateUpdate frames.
 * Nested instances found while walking the hierarchy resize their own subtrees.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UIScrollView))]
[RequireComponent(typeof(UIGrid))]
public class UIScrollViewChildrenResize : MonoBehaviour
{
    public Action OnResize;

    [HideInInspector]
    public bool childrenAreDirty = true;

    int childCount;

    UIScrollView m_ScrollView;
    UIScrollView scrollView { get { if (m_ScrollView == null) { m_ScrollView = GetComponent<UIScrollView>(); } return m_ScrollView; } }
    UIGrid m_Grid;
    UIGrid grid { get { if (m_Grid == null) { m_Grid = GetComponent<UIGrid>(); } return m_Grid; } }
    UIPanel m_Panel;
    UIPanel panel { get { if (m_Panel == null) { m_Panel = GetComponent<UIPanel>(); } return m_Panel; } }
    UICenterOnChild m_CenterOnChild;
    UICenterOnChild centerOnChild
    {
        get
        {
            if (m_CenterOnChild == null)
            {
                if (!GetComponent<UICenterOnChild>())
                {
                    // A missing UICenterOnChild is created and left disabled, while one already
                    // present is used as it is.
                    m_CenterOnChild = gameObject.AddComponent<UICenterOnChild>();
                    m_CenterOnChild.enabled = false;
                }
                else {
                    m_CenterOnChild = GetComponent<UICenterOnChild>();
                }

            }
            return m_CenterOnChild;
        }
    }

    UIWidget[] m_ChildrenWidgets;
    UIWidget[] childrenWidgets
    {
        get
        {
            if(childCount != transform.childCount || childrenAreDirty)
            {
                m_ChildrenWidgets = null;
            }

            if (m_ChildrenWidgets == null)
            {

                // GetComponentsInChildren searches the whole subtree, so the filter keeps only
                // widgets whose parent is this transform.
                List<UIWidget> allChildren = new List<UIWidget>(GetComponentsInChildren<UIWidget>());
                List<UIWidget> directChildren = new List<UIWidget>();

                foreach (UIWidget child in allChildren)
                {
                    if(child.transform.parent == transform)
                    {
                        directChildren.Add(child);
                    }
                }

                m_ChildrenWidgets = directChildren.ToArray();
                childCount = transform.childCount;
                childrenAreDirty = false;
            }
            return m_ChildrenWidgets;
        }
    }


    [SerializeField]
    int m_StartChild;
    
    int startChild
    {
        get
        {
            if (m_StartChild < 0 || m_StartChild > transform.childCount)
            {
                m_StartChild = 0;
            }
            return m_StartChild;
        }
    }

    /// <summary>
    /// This is the child nearest the view when the last resize began; the delayed recenter returns
    /// to it, or recenters generally when none was found.
    /// </summary>
    GameObject childImOn;

    int countForReposition;
    int waitForResizeFirstTime = 6;
    void Start()
    {
        UICamera.onScreenResize += ResizeChildren;
        ResizeChildren();
    }

    void OnDestroy()
    {
        UICamera.onScreenResize -= ResizeChildren;
    }

    void LateUpdate()
    {
        // After a resize sets this to 20, twenty frames count down, the recenter runs on the next
        // one, and -1 stops it until the next resize.
        if (countForReposition > 0)
        {
            countForReposition--;
        }
        else if (countForReposition == 0)
        {
            if (childImOn == null)
            {
                centerOnChild.Recenter();
            }
            else {
                centerOnChild.CenterOn(childImOn.transform);
            }
            countForReposition--;
        }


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

    [ContextMenu("Resize Children")]
    public void ResizeChildren()
    {
        // This is captured before resizing, since the new sizes and the reposition move the
        // children.
        childImOn = GetChildOver();
        // The z and w of baseClipRegion are the clip width and height; for example, 720.6 by 1280
        // gives 720 by 1280 cells.
        grid.cellWidth = Mathf.FloorToInt(panel.baseClipRegion.z);
        grid.cellHeight = Mathf.FloorToInt(panel.baseClipRegion.w);

        foreach (UIWidget child in childrenWidgets)
        {
            child.SetDimensions(Mathf.FloorToInt(panel.baseClipRegion.z),Mathf.FloorToInt(panel.baseClipRegion.w));
            // This runs once per direct widget and walks this whole subtree each time.
            ResizeRecursive(transform);
        }
        grid.Reposition();
        countForReposition = 20;
    }

    public void ResizeRecursive(Transform parent)
    {
        // The walk is depth-first. At the first child carrying its own UIScrollViewChildrenResize,
        // that instance resizes itself and the loop at this level stops, skipping later siblings.
        // Otherwise tables are flagged for repositioning and widget colliders refit before the
        // walk descends.
        for (int i = 0; i < parent.childCount; i++)
        {
            if (parent.GetChild(i).GetComponent<UIScrollViewChildrenResize>())
            {
                parent.GetChild(i).GetComponent<UIScrollViewChildrenResize>().ResizeChildren();
                return;
            }
            if (parent.GetChild(i).GetComponent<UITable>())
            {
                parent.GetChild(i).GetComponent<UITable>().repositionNow = true;
            }
            if (parent.GetChild(i).GetComponent<UIWidget>())
            {
                parent.GetChild(i).GetComponent<UIWidget>().ResizeCollider();
            }
            ResizeRecursive(parent.GetChild(i));
        }
    }

    /// <summary>
    /// Returns the direct child closest to the view's current offset. The offset is negated because
    /// scrolling moves this transform against the content. It uses the current child count.
    /// </summary>
    GameObject GetChildOver()
    {
        float distance = Mathf.Infinity;
        float distanceSaving = distance;
        Transform closerChild = null;
        

        for (int i = 0; i < transform.childCount; i++)
        {
            distance = Vector3.Distance(transform.GetChild(i).localPosition, -transform.localPosition);
            if (distance < distanceSaving)
            {
                distanceSaving = distance;
                closerChild = transform.GetChild(i);
            }
        }
        return closerChild != null ? closerChild.gameObject : null;
    }
}
