/*
 * Button handlers that each open one fixed social media page with Application.OpenURL, leaving it
 * to the platform's browser or app.
 */
using UnityEngine; 

public class FollowLinker : MonoBehaviour {

    public void OnFacebookPressed()
    {
        Application.OpenURL("https://www.facebook.com/examplegame/"); 
    }

    public void OnTwitterPressed()
    {
        Application.OpenURL("https://twitter.com/examplegame");
    }

    public void OnInstagramPressed()
    {
        Application.OpenURL("https://www.instagram.com/examplegame/");
    }

    public void OnYoutubePressed()
    {
        Application.OpenURL("https://www.youtube.com/watch?v=VIDEO_ID");
    }
}
