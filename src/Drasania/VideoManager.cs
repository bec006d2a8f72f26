/*
 * Plays one of three full-screen videos and calls back when playback is stopped. Each Play method
 * stops the between-menus loading display and goes through PlayVideo. PlayVideo stops the
 * background music, stores the completion callback and activates the chosen video object.
 * StopVideo undoes this: it stops whichever players are active, restarts the loading display,
 * invokes the stored callback, deactivates all three video objects and resumes the music.
 */
using UnityEngine;
using DrasaNia;
using System;

namespace DrasaNia
{
    public class VideoManager : GameBehaviour
    {
        public MediaPlayerCtrl tutorialVideo;
        public MediaPlayerCtrl introVideo;
        public MediaPlayerCtrl backgroundVideo;
        public AudioSource backgroundMusic;
        /// <summary>
        /// Holds a single callback; a second PlayVideo before StopVideo replaces the first one's.
        /// </summary>
        Action onVideoDone;

        public void PlayTutorialVideo(Action onVideoDoneAction)
        {
            GUIManager.LoadingManager.StopBetweenMenus();
            PlayVideo(tutorialVideo.gameObject, onVideoDoneAction);
        }

        public void PlayIntroVideo(Action onVideoDoneAction)
        {
            GUIManager.LoadingManager.StopBetweenMenus();
            PlayVideo(introVideo.gameObject, onVideoDoneAction);
        }

        public void PlayBackgroundVideo(Action onVideoDoneAction)
        {
            GUIManager.LoadingManager.StopBetweenMenus();
            PlayVideo(backgroundVideo.gameObject, onVideoDoneAction);
        }

        public void PlayVideo(GameObject videoObject, Action onVideoDoneAction)
        {
            backgroundMusic.Stop();
            Console.Log(ConsoleMessageType.GUI, videoObject.name);
            Console.Log(ConsoleMessageType.GUI, string.Empty + onVideoDoneAction);
            Console.Log(ConsoleMessageType.GUI, string.Empty + (onVideoDoneAction == null));
            onVideoDone = onVideoDoneAction;
            videoObject.SetActive(true);
        }

        public void StopVideo()
        {
            Console.Log(ConsoleMessageType.GUI, "9");
            Console.Log(ConsoleMessageType.GUI, "10");
            // Only active players are stopped; the deactivation below applies to all three
            // regardless.
            if (introVideo.gameObject.activeInHierarchy)
            {
                introVideo.Stop();
            }
            if (backgroundVideo.gameObject.activeInHierarchy)
            {
                backgroundVideo.Stop();
            }
            if (tutorialVideo.gameObject.activeInHierarchy)
            {
                tutorialVideo.Stop();
            }
            Console.Log(ConsoleMessageType.GUI, "11");
            Console.Log(ConsoleMessageType.GUI, "12");
            GUIManager.LoadingManager.StartBetweenMenus();
            // Invoked with no null check, so StopVideo needs an earlier PlayVideo with a non-null
            // action. It runs before the video objects are deactivated.
            onVideoDone();
            Console.Log(ConsoleMessageType.GUI, "13");
            tutorialVideo.gameObject.SetActive(false);
            introVideo.gameObject.SetActive(false);
            backgroundVideo.gameObject.SetActive(false);
            Console.Log(ConsoleMessageType.GUI, "14");
            backgroundMusic.Play();
        }
    }
}
