/*
 * Fetches the shop link for the button from the database at config/localization/<system
 * language>/banner_url, and falls back to the English entry when the read fails or returns an
 * empty string. Until a read succeeds, and if both reads fail, url keeps its inspector value,
 * which OnBuyNowClick opens as it is.
 */
using UnityEngine;

public class BuyNowLinker : MonoBehaviour
{
    public string url = "http://shop.example";

    string[] path = new string[4];
	// Use this for initialization
	void Start ()
    {
        path[0] = "config";
        path[1] = "localization";
        path[2] = Application.systemLanguage.ToString();
        path[3] = "banner_url";
        IZSingleton<DataConnection>.Instance.ReadValueAs<string>(path, (res, value) =>
        {
            if (res)
            {
                if (string.IsNullOrEmpty(value))
                {
                    // The shared path array is changed in place, and only the language element is
                    // swapped before the second read; if the system language is already English,
                    // the same path is read twice.
                    path[2] = "English";
                    IZSingleton<DataConnection>.Instance.ReadValueAs<string>(path, (_res, _value) =>
                    {
                        if (_res)
                        {
                            if (!string.IsNullOrEmpty(_value))
                            {
                                url = _value;
                                Debug.Log("fallback  url retrieved -> " + url);
                            }
                        }
                    });
                }
                else
                {
                    url = value;
                    Debug.Log(path[2] + ": url retrieved -> " + url);
                }
            }
            else
            {
                path[2] = "English";
                IZSingleton<DataConnection>.Instance.ReadValueAs<string>(path, (_res, _value) =>
                {
                    if (_res)
                    {
                        if (!string.IsNullOrEmpty(_value))
                        {
                            url = _value;
                            Debug.Log("fallback  url retrieved -> " + url);
                        }
                    }
                });
            }
        });
    }

    public void OnBuyNowClick()
    {
        Application.OpenURL(url);
    }

}
