/*
 * Moves a tab highlight under the chosen tab and slides it to x 0 over 0.25 s. Its label fades out
 * in 0.125 s, swaps to the tab name, then fades back in over 0.125 s, matching the slide.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class TabHighlight : MonoBehaviour
{

    Text text;

    // Use this for initialization
    void Start()
    {
        // Must run before CallSelector, which uses this Text.
        text = GetComponentInChildren<Text>();
    }

    public void CallSelector(Transform t, string tabname)
    {
        transform.SetParent(t);
        transform.localPosition = new Vector3(transform.localPosition.x, 16, transform.localPosition.z);
        transform.DOLocalMoveX(0, 0.25f);
        text.DOColor(new Color(1, 1, 1, 0), 0.125f).OnComplete(() => 
        {
            text.text = tabname;
            text.DOColor(new Color(1, 1, 1, 1), 0.125f);
        });
    }

    // Update is called once per frame
    void Update()
    {

    }
}
