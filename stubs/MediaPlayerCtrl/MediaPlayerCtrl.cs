// Stand-in for the video player plugin's MediaPlayerCtrl (a device's video player): a video object
// that plays nothing.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
}
