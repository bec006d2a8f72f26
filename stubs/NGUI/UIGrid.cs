// Stand-in for NGUI's UIGrid: lays its active children out in cells, in sibling order, when it
// starts and in each Update it runs, then switches itself off.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
        CellSnap
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    public int maxPerLine;
    public float cellWidth = 200f;
    public float cellHeight = 200f;

    protected virtual void Start()
    {
        Reposition();
        enabled = false;
    }

    protected virtual void Update()
    {
        Reposition();
        enabled = false;
    }

    public Transform GetChild(int index)
    {
        List<Transform> children = GetChildList();
        return index < children.Count ? children[index] : null;
    }

    public List<Transform> GetChildList()
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeSelf)
                children.Add(transform.GetChild(i));
        }
        return children;
    }

    /// <summary>Rows go down (y falls), columns go right.</summary>
    public void Reposition()
    {
        List<Transform> children = GetChildList();
        for (int i = 0; i < children.Count; i++)
        {
            int line = maxPerLine > 0 ? i / maxPerLine : 0;
            int cell = maxPerLine > 0 ? i % maxPerLine : i;
            children[i].localPosition = arrangement == Arrangement.Vertical
                ? new Vector3(line * cellWidth, -cell * cellHeight, 0f)
                : new Vector3(cell * cellWidth, -line * cellHeight, 0f);
        }
    }
}
