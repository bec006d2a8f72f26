/*
 * Re-exposes a UIButton click as a C# event carrying this component, so a listener can tell which
 * tab was pressed; the click hook is added at Start.
 */
using UnityEngine;

[RequireComponent(typeof(UIButton))]
public class UITabButton : MonoBehaviour
{
    UIButton m_Button;
    UIButton button
    {
        get
        {
            if (m_Button == null)
            {
                m_Button = GetComponent<UIButton>();
            }
            return m_Button;
        }
    }


    // Use this for initialization
    void Start()
    {
        EventDelegate.Add(button.onClick, new EventDelegate(() =>
         {
             if (OnTabButtonClick != null)
             {
                 OnTabButtonClick(this);
             }
         }));
    }

    public event System.Action<UITabButton> OnTabButtonClick;
}
