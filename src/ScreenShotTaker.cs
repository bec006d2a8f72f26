/*
 * Saves a screenshot each time the chosen key is pressed. The file name uses the current tick
 * count, so each press gets its own name.
 */
using System;
using UnityEngine;
using Gamelogic;

public class ScreenShotTaker : GLMonoBehaviour
{
    public string baseName;
    public KeyCode keyCode;
    public int superSize;

    public void Update()
    {
        if (Input.GetKeyDown(keyCode))
        {
            var filename = string.Format("{0}_{1}.png", baseName, DateTime.Now.Ticks.ToString());
            // superSize is the scale factor Unity applies to the captured resolution.
            Application.CaptureScreenshot(filename, superSize);
        }
    }
}
