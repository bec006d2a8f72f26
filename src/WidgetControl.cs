/*
 * Base class for widgets that can be shown or hidden, with OnShow and OnHide C# events and OnStart
 * and OnFirstUpdate UnityEvents. Setting show calls the virtual Show or Hide at once. If the
 * widget has not started, the request is also stored, and when isStarted first turns true the
 * stored value is applied again through show. Start picks the initial visibility from a stored
 * request or from showOnStart, and the first Update marks the widget started. Subclasses override
 * Show and Hide to change how visibility is applied.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;

public class WidgetControl : MonoBehaviour
{
    [SerializeField]
    public UnityEvent OnStart;
    [SerializeField]
    public UnityEvent OnFirstUpdate;

    public bool showOnStart = true;
    bool isFirstUpdate = true;


    protected bool m_IsStarted;
    /// <summary>
    /// Holds the last show request made before start; it stays null if none was made.
    /// </summary>
    bool? m_BufferShowCommandBeforeStart;
    protected bool m_Show;
    public event Action<WidgetControl> OnHide;
    public event Action<WidgetControl> OnShow;
    protected bool isStarted
    {
        get { return m_IsStarted; }
        set
        {
            // With value true, the XOR is true only when m_IsStarted was false, so only the first
            // false-to-true change acts. Setting false is ignored.
            if (value && value ^ m_IsStarted)
            {
                // The flag is set before the stored request is replayed, so the show setter does
                // not store it a second time.
                m_IsStarted = value;
                if (m_BufferShowCommandBeforeStart != null)
                {
                    show = m_BufferShowCommandBeforeStart.Value;
                }
            }
        }
    }

    public bool show
    {
        get { return m_Show; }
        set
        {
            m_Show = value;
            if (!m_IsStarted)
                m_BufferShowCommandBeforeStart = value;
            if (value)
                Show();
            else
                Hide();
        }

    }

    protected virtual void Start()
    {
        // For example, SetHide called before Start stores false, so the widget starts hidden even
        // when showOnStart is true.
        m_Show = m_BufferShowCommandBeforeStart ?? showOnStart;
        gameObject.SetActive(m_Show);
        OnStart.Invoke();
    }

    protected virtual void Update()
    {
        // Unity calls Update only while the object is active, so a widget hidden at Start is not
        // marked started until it is shown.
        if (isFirstUpdate)
        {
            isStarted = true;
            isFirstUpdate = false;
            OnFirstUpdate.Invoke();
        }
    }

    protected virtual void Show()
    {
        gameObject.SetActive(true);
        TriggerOnShow();
    }

    protected virtual void Hide()
    {
        gameObject.SetActive(false);
        TriggerOnHide();
    }

    protected void TriggerOnShow()
    {
        // The event is null when nothing has subscribed.
        if (OnShow != null)
        {
            Debug.Log("OnShow fired");
            OnShow(this);
        }
    }

    protected void TriggerOnHide()
    {
        if (OnHide != null)
        {
            Debug.Log("OnHide fired");
            OnHide(this);
        }
    }

    /// <summary>
    /// These parameterless wrappers can be chosen as targets for UnityEvents such as button clicks.
    /// </summary>
    public void SetShow()
    {
        show = true;
    }
    public void SetHide()
    {
        show = false;
    }
}
