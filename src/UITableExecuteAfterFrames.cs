/*
 * Repositions the UITable once after framesBeforeExecution Update calls, then disables itself. The
 * default of 0 fires on the first Update, since the counter drops to -1.
 */
using UnityEngine;

[RequireComponent(typeof(UITable))]
public class UITableExecuteAfterFrames : MonoBehaviour
{
    public int framesBeforeExecution;

    int count;

    UITable m_Table;
    UITable table
    {
        get
        {
            if (m_Table == null)
            {
                m_Table = GetComponent<UITable>();
            }
            return m_Table;
        }
    }

    void Start()
    {
        count = framesBeforeExecution;
    }
    void Update()
    {
        count--;
        if (count <= 0)
        {
            table.Reposition();
            this.enabled = false;
        }
    }
}
