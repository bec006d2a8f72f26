using UnityEngine;

/// <summary>
/// A drone's life and shield bars: they turn to face the player's camera every frame. While the
/// drone scans the player (isScanning) the bars are hidden.
/// </summary>
public class BillboardBars : MonoBehaviour
{
    public bool isScanning;

    private Transform playerCamera;

    void LateUpdate()
    {
        foreach (Transform bar in transform)
        {
            if (bar.gameObject.activeSelf == isScanning)
                bar.gameObject.SetActive(!isScanning);
        }
        if (playerCamera == null)
        {
            GameObject found = GameObject.FindWithTag("PlayerCamera");
            if (found == null)
                return;
            playerCamera = found.transform;
        }
        transform.rotation = playerCamera.rotation;
    }
}
