/*
 * Subscribes to a QR scan controller's finish event, writes the decoded text to a label and hides
 * the scan line object. When enabled, it also opens the text in a browser if it matches the URL
 * pattern. GotoNextScene stops the controller before loading another scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class QRDecodeDrasaNia : MonoBehaviour
{
    /// <summary>
    /// 二维码扫描工具
    /// </summary>
    public QRCodeDecodeController e_qrController;
    /// <summary>
    /// 二维码内容
    /// </summary>
    public Text UiText;
    //scanLine
    public GameObject scanLineObj;

    /// <summary>
    /// 如果是网址的话直接打开
    /// </summary>
    bool isOpenBrowserIfUrl = false;


    // Use this for initialization
    void Start()
    {
        // Without a controller no handler is attached, so the label is never updated.
        if(e_qrController != null)
        {
            e_qrController.onQRScanFinished += new QRCodeDecodeController.QRScanFinished(EventQrScanFinished);
        }
    }

    /// <summary>
    /// 当到二维码扫描完毕会调用
    /// </summary>
    /// <param name="dataText">Data text.</param>
    void EventQrScanFinished(string dataText)
    {
        // The field defaults to false and nothing shown sets it, so this branch runs only if that
        // value is changed in code.
        if (isOpenBrowserIfUrl)
        {
            if (Utility.CheckIsUrlFormat(dataText))
            {
                if (!dataText.Contains("http://") && !dataText.Contains("https://"))
                {
                    dataText = "http://" + dataText;
                }
                Application.OpenURL(dataText);
            }
        }

        UiText.text = dataText;

        if(scanLineObj !=null)
        {
            scanLineObj.SetActive(false);
        }
 
    }

    /// <summary>
    /// 跳转场景
    /// </summary>
    /// <param name="scenename">Scene name.</param>
    public void GotoNextScene(string scenename)
    {
        if (e_qrController != null)
        {
            // Stopped before the load so the scanner is no longer working when this scene is
            // replaced.
            e_qrController.StopWork();
        }


        SceneManager.LoadScene(scenename);
      
    }
}
