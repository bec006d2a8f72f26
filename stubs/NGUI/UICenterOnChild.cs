// Stand-in for NGUI's UICenterOnChild: moves its scroll view so that a child sits where the view's
// centre was when it started, and tells onCenter.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public OnCenterCallback onCenter;

    Vector3? center;

    public GameObject centeredObject { get; private set; }

    UIScrollView scrollView
    {
        get { return GetComponentInParent<UIScrollView>(); }
    }

    Vector3 Center()
    {
        if (center == null)
            center = scrollView.transform.position;
        return center.Value;
    }

    /// <summary>Centres the active child nearest to the centre.</summary>
    public void Recenter()
    {
        Transform nearest = null;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (child.gameObject.activeInHierarchy && (nearest == null || Vector3.Distance(child.position, Center()) < Vector3.Distance(nearest.position, Center())))
                nearest = child;
        }
        if (nearest != null)
            CenterOn(nearest);
    }

    public void CenterOn(Transform target)
    {
        scrollView.MoveRelative(Center() - target.position);
        centeredObject = target.gameObject;
        if (onCenter != null)
            onCenter(centeredObject);
    }
}
