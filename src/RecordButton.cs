/*
 * Toggles screen recording through RecorderHandler and shows img only while recording. At start it
 * removes itself when no recorder exists or capture is unsupported.
 */
using UnityEngine;

public class RecordButton : MonoBehaviour
{
    public GameObject img;
    // Use this for initialization
    void Start()
    {
        if (RecorderHandler.Instance == null || !RecorderHandler.Instance.isCaptureSupported())
        {
            Destroy(gameObject);
            return;
        }
    }

    public void OnRecPressed()
    {
        if (!RecorderHandler.recording())
            RecorderHandler.StartRecording();
        else
            RecorderHandler.StopRecording();
    }

    private void Update()
    {
        img.SetActive(RecorderHandler.recording());
    }
}
