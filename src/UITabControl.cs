/*
 * Builds a tab bar for a scroll view. At Start it spawns one tab button per active page, has the
 * grid resize its cells, and sizes a highlight indicator to one cell. Clicking a tab or centering
 * a page tweens the indicator to the matching grid cell and raises OnTweenStart with that page.
 * Between tweens, Update pins the indicator to the current cell.
 */
using UnityEngine;
using UnityEngine.Events;

[System.Serializable]
public class UITabControlEvent : UnityEvent<Transform> {}

[System.Serializable]
public class UITabControl : MonoBehaviour {
    [SerializeField]
    public UITabControlEvent OnTweenStart;

    public UIScrollView scrollView;
    public UICenterOnChild centerOnChild;

    UIGrid m_Grid;
    UIGridResizeChildren m_ResizeChildren;
    TweenPosition m_IndicatorTweenPosition;

    UIGrid grid
    {
        get
        {
            if (m_Grid == null)
            {
                m_Grid = GetComponentInChildren<UIGrid>();
            }
            return m_Grid;
        }
    }

    UIGridResizeChildren resizeChildren
    {
        get
        {
            if (m_ResizeChildren == null)
            {
                m_ResizeChildren = GetComponentInChildren<UIGridResizeChildren>();
            }
            return m_ResizeChildren;
        }
    }

    TweenPosition indicatorTweenPosition
    {
        get
        {
            if (m_IndicatorTweenPosition == null)
            {
                m_IndicatorTweenPosition = indicator.GetComponent<TweenPosition>();
            }
            return m_IndicatorTweenPosition;
        }
    }

    [Header("Tab Button")]
    public GameObject tabButton;
    [Header("Indicator")]
    public GameObject indicator;

    public float duration;

    Vector3 targetIndicatorPosition
    {
        get
        {
            return grid.GetChild(targetGridChild).transform.position;
        }
    }

    bool isMoving;

    public int targetGridChild = 0;

    // Use this for initialization
    void Start()
    {
        //Generate TabButtons
        for (int i = 0; i < scrollView.transform.childCount; i++)
        {
            // Each active page gets a button labeled with the page object's name.
            if (scrollView.transform.GetChild(i).gameObject.activeSelf)
            {
                GameObject newBtn = NGUITools.AddChild(grid.gameObject, tabButton);
                newBtn.GetComponentInChildren<UILabel>().text = scrollView.transform.GetChild(i).gameObject.name;
            }
        }
        grid.Reposition();

        // Event for Resizing Grid
        resizeChildren.OnResizeChildren.AddListener((childWidth, childLenght) =>
        {
            indicator.GetComponent<UIWidget>().width = (int)grid.cellWidth;
            indicator.GetComponent<UIWidget>().height = (int)grid.cellHeight;
            indicator.transform.position = targetIndicatorPosition;
        });

        // Event for Tab Button Click
        for (int i = 0; i < grid.transform.childCount; i++)
        {
            UITabButton btn = grid.GetChild(i).GetComponent<UITabButton>();
            btn.OnTabButtonClick += OnTabButtonClickHandler;
        }

        // This call comes after the listener is added, so the first resize also sizes the
        // indicator.
        resizeChildren.ResizeChildren();

        if (centerOnChild)
        {
            centerOnChild.onCenter += (go) =>
            {
                // Only centering on a page other than the selected one starts a tween, and that
                // page's sibling index becomes the tab index.
                if (go.transform.GetSiblingIndex() != targetGridChild)
                {
                    MoveIndicator(go);
                }
            };
        }
    }

    void Update()
    {
        if (!isMoving)
        {
            // This runs every frame while idle, so the indicator follows its cell when the grid
            // moves or resizes.
            indicator.transform.position = targetIndicatorPosition;
        }
    }

    //Event Handlers

    public void OnTabButtonClickHandler(UITabButton tabButton)
    {
        MoveIndicator(tabButton.gameObject);
    }

    void MoveIndicator(GameObject target)
    {
        isMoving = true;
        // The final true makes the finish callback one-shot, so each tween clears isMoving once.
        EventDelegate.Add(indicatorTweenPosition.onFinished, new EventDelegate(() =>
        {
            isMoving = false;
        }),true);
        // This must be set before targetIndicatorPosition is read, since that position depends on
        // it.
        targetGridChild = target.transform.GetSiblingIndex();
        indicatorTweenPosition.worldSpace = true;
        indicatorTweenPosition.from = indicator.transform.position;
        indicatorTweenPosition.to = targetIndicatorPosition;
        // Restarting from factor 0, with from set to the current position, lets a new tween begin
        // mid-flight without a jump.
        indicatorTweenPosition.tweenFactor = 0;
        // Abs keeps a negative duration setting usable.
        indicatorTweenPosition.duration = Mathf.Abs(duration);
        indicatorTweenPosition.method = UITweener.Method.EaseOut;
        indicatorTweenPosition.PlayForward();
        if (OnTweenStart != null && scrollView.transform.GetChild(targetGridChild) != null && scrollView.transform.GetChild(targetGridChild).gameObject.activeSelf)
        {
            OnTweenStart.Invoke(scrollView.transform.GetChild(targetGridChild));
        }
    }

}
