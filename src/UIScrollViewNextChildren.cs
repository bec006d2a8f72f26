/*
 * Tweens a scroll view so a chosen child lands where the view stood when its position was first
 * read. It moves in relative steps in LateUpdate over a set time and refreshes the panel's anchors
 * when done. It runs in edit mode too, and an OnGUI button starts a move to childNum using
 * tweenTime.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(UIScrollView))]
[RequireComponent(typeof(UIPanel))]
public class UIScrollViewNextChildren : MonoBehaviour
{
    UIScrollView m_ScrollView;
    UIPanel m_Panel;

    UIScrollView scrollView { get { if (m_ScrollView == null) { m_ScrollView = GetComponent<UIScrollView>(); } return m_ScrollView; } }
    UIPanel panel { get { if (m_Panel == null) { m_Panel = GetComponent<UIPanel>(); } return m_Panel; } }

    List<Transform> m_Children;
    List<Transform> children
    {
        get
        {
            if (m_Children == null)
            {
                // This includes every descendant, not only direct children, and is built once, so
                // children added later are not included.
                List<Transform> allChildren = new List<Transform>(GetComponentsInChildren<Transform>());
                if (allChildren.Contains(transform)) //No queremos el propio comportamiento
                    allChildren.Remove(transform);
                m_Children = allChildren;
            }
            return m_Children;
        }
    }

    bool m_BaseLocalPositionIsDirty = true;
    Vector3 m_BaseLocalPosition = Vector3.zero;
    Vector3 baseLocalPosition
    {
        get
        {
            // This is captured on first read and kept, so every target is measured from that first
            // position, not the current one.
            if (m_BaseLocalPositionIsDirty)
            {
                m_BaseLocalPosition = transform.localPosition;
                m_BaseLocalPositionIsDirty = false;
            }
            return m_BaseLocalPosition;
        }
    }

    Vector3 startPosition, endPosition, targetPos;
    bool m_IsMoving;

    public float tweenTime;
    float timeCount;
    public int childNum;

    // Update is called once per frame
    void LateUpdate()
    {
        if (m_IsMoving)
        {
            if (timeCount > 0)
            {
                timeCount -= Time.deltaTime;
                // The fraction grows toward 1; for example, tweenTime 0.5 with 0.1 left gives 0.8,
                // and Lerp clamps a final step past zero to endPosition.
                targetPos = Vector3.Lerp(startPosition, endPosition, (tweenTime - timeCount) / tweenTime);
                // MoveRelative is passed the remaining offset to the target, not a per-frame
                // delta.
                scrollView.MoveRelative(targetPos - transform.localPosition);
            }
            else
            {
                panel.ResetAndUpdateAnchors();
                m_IsMoving = false;
                return;
            }
        }
    }

    public void MoveOnChild(int child, float time)
    {

        if (child < 0 || child >= transform.childCount)
        {
            return;
        }
        if (!children.Contains(transform.GetChild(child)))
        {
            return;
        }
        // A request made during a move is ignored.
        if (!m_IsMoving)
        {
            startPosition = transform.localPosition;
            endPosition = baseLocalPosition - transform.GetChild(child).localPosition;
            targetPos = Vector3.zero;
            timeCount = tweenTime = time;
            m_IsMoving = true;
        }
    }

    void OnGUI()
    {
        if (GUILayout.Button("Move"))
        {
            MoveOnChild(childNum, tweenTime);
        }
    }
}
