// Stand-in for NGUI's UITable: lays its active children out one under another.
using UnityEngine;

public class UITable : MonoBehaviour
{
    public bool repositionNow;

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    public void Reposition()
    {
        float y = 0f;
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform child = transform.GetChild(i);
            if (!child.gameObject.activeSelf)
                continue;
            child.localPosition = new Vector3(0f, y, 0f);
            UIWidget widget = child.GetComponent<UIWidget>();
            // NGUI's UITable measures each child's full bounds and adds padding, but this stub
            // stacks only the child's own widget height.
            y -= widget != null ? widget.height : 0f;
        }
    }
}
