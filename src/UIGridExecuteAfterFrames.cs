/*
 * Repositions the UIGrid once after framesAfterExecute Update calls, then disables itself. With
 * the default of 30 it fires on the thirtieth frame, and zero or negative values fire on the
 * first.
 */
using UnityEngine;
[RequireComponent(typeof(UIGrid))]
public class UIGridExecuteAfterFrames : MonoBehaviour
{
    public int framesAfterExecute = 30;

    int count;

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
    // Use this for initialization
    void Start()
    {
        count = framesAfterExecute;
    }

    void Update()
    {
        count--;
        if (count <= 0)
        {
            grid.Reposition();
            this.enabled = false;
        }
    }
}
