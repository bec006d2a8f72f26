/*
 * Polls the BLE manager's connection flag every half second, starting after one second, and shows
 * or hides this GameObject to match.
 */
using UnityEngine;
using UnityEngine.UI;

public class buttonVisibility : MonoBehaviour {

    public bool enableIfConnected;
    public bool disableIfConnected;

    // Use this for initialization
    void Start() {
        InvokeRepeating("checkState", 1, 0.5f);
    }

    // Update is called once per frame
    void Update()
    {

    }


    void checkState()
    {
        if (enableIfConnected)
        {
            if (!BleManagerv2.Instance.isConnected)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);
            }
        }

        // If both flags are set, this block runs last and decides, so the object is hidden while
        // connected and shown otherwise.
        if (disableIfConnected)
        {
            if (BleManagerv2.Instance.isConnected)
            {
                this.gameObject.SetActive(false);
            }
            else
            {
                this.gameObject.SetActive(true);
            }
        }
    }

}
