/*
 * Sets the camera viewport once at start so the visible area keeps a width-to-height ratio of
 * 0.56, adding bars top and bottom or at the sides.
 */
using UnityEngine;

public class CameraAspectController : MonoBehaviour
{
    private void Start()
    {
        float min_width_aspect = 0.56f;
        float currentAspect = (float)Screen.width / Screen.height;
        // For example, a 1080x2400 screen gives aspect 0.45 and scaleHeight about 0.80, so the
        // viewport is 0.80 high with y about 0.10.
        float scaleHeight = currentAspect / min_width_aspect;
        Camera camera = GetComponent<Camera>();
        if (scaleHeight < 1.0f)
        {
            Rect rect = camera.rect;
            rect.width = 1.0f;
            rect.height = scaleHeight;
            rect.x = 0;
            rect.y = (1.0f - scaleHeight) / 2.0f;
            camera.rect = rect;
        }
        else // add pillarbox
        {
            // For example, 1920x1080 gives scaleHeight about 3.17, so the width is about 0.315 and
            // x is about 0.34.
            float scalewidth = 1.0f / scaleHeight;
            Rect rect = camera.rect;
            rect.width = scalewidth;
            rect.height = 1.0f;
            rect.x = (1.0f - scalewidth) / 2.0f;
            rect.y = 0;
            camera.rect = rect;
        }
    }
}
