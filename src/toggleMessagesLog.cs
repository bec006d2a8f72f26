using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class toggleMessagesLog : MonoBehaviour
{
    public GameObject hitlog;
    public GameObject debuglog;
    Slider _slider;
    int toggle;

    // Use this for initialization
    void Start()
    {
        _slider = GetComponent<Slider>();
        // The initial slider value is not applied; the logs switch only after the first change.
        _slider.onValueChanged.AddListener((selectedIndex) =>
        {
            ValueChangeCheck();
        });
    }

    // Update is called once per frame
    void Update()
    {

    }

    // Invoked when the value of the slider changes.
    private void ValueChangeCheck()
    {

        // Only an exact 1 shows the hit log. Any other value shows the debug log, and only one of
        // the two is visible at a time.
        if (_slider.value == 1f)
        {
            hitlog.SetActive(true);
            debuglog.SetActive(false);
        }
        else
        {
            hitlog.SetActive(false);
            debuglog.SetActive(true);
        }
    }

}
