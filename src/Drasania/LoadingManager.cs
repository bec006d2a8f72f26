/*
 * Shows a loading-screen object while any of several loading tasks is in progress and hides it
 * once none is left. Each task has a Start/Stop pair that sets or clears its own flag, then asks
 * to show or hide the screen. Hiding checks every flag, so the screen stays up until the last
 * running task stops. The background object is only switched when the screen goes from inactive to
 * active.
 */
using System;

namespace DrasaNia
{
    [Serializable]
    public class LoadingManager
    {
        /// <summary>
        /// One flag per task, not a counter: calling StartWWW twice and StopWWW once clears it.
        /// </summary>
        private bool isWWWLoading;
        private bool isMapScaling;
        private bool isMapPositioning;
        private bool isAreaBuildingLoading;
        private bool isBuildingsLoading;
        private bool isChatLoading;
        private bool isBetweenMenus;

        private readonly UnityEngine.GameObject loadingScreen;
        private readonly UnityEngine.GameObject loadingScreenBK;

        public LoadingManager(UnityEngine.GameObject loadingScreen, UnityEngine.GameObject loadingScreenBK)
        {
            this.loadingScreen = loadingScreen;
            this.loadingScreenBK = loadingScreenBK;
            this.isWWWLoading = false;
            this.isMapPositioning = false;
            this.isMapPositioning = false;
            this.isBetweenMenus = false;
            this.isChatLoading = false;
            this.isBuildingsLoading = false;
            this.isAreaBuildingLoading = false;
        }


        public void StartWWW()
        {
            isWWWLoading = true;
            ShowLoadingScreen(false);
        }

        public void StartBuildingsLoading()
        {
            isBuildingsLoading = true;
            ShowLoadingScreen(false);
        }

        public void StopBuildingsLoading()
        {
            isBuildingsLoading = false;
            HideLoadingScreen();
        }

        public void StartChatLoading()
        {
            isChatLoading = true;
            ShowLoadingScreen(false);
        }

        public void StopChatLoading()
        {
            isChatLoading = false;
            HideLoadingScreen();
        }


        public void StartMapScaling()
        {
            isMapScaling = true;
            ShowLoadingScreen(false);
        }
        public void StartBetweenMenus()
        {
            isBetweenMenus = true;
            ShowLoadingScreen(false);
        }


        public void StartMapPositioning()
        {
            isMapPositioning = true;
            ShowLoadingScreen(false);
        }


        /// <summary>
        /// Passes true, so the background is turned off, but only if the screen was not already
        /// showing for another task.
        /// </summary>
        public void StartUpdatingAreaBuilding()
        {
            isAreaBuildingLoading = true;
            ShowLoadingScreen(true); // hide background
        }

        public void StopUpdatingAreaBuilding()
        {
            this.isAreaBuildingLoading = false;
            HideLoadingScreen();
        }

        public void StopWWW()
        {
            isWWWLoading = false;
            HideLoadingScreen();
        }

        public void StopBetweenMenus()
        {
            isBetweenMenus = false;
            HideLoadingScreen();
        }

        public void StopMapScaling()
        {
            isMapScaling = false;
            HideLoadingScreen();
        }

        public void StopMapPositioning()
        {
            isMapPositioning = false;
            HideLoadingScreen();
        }


        /// <summary>
        /// Does nothing while any flag is set: after StartWWW, StartChatLoading and StopWWW, the
        /// screen stays up because isChatLoading is true; StopChatLoading then hides it.
        /// </summary>
        private void HideLoadingScreen()
        {
            if (isWWWLoading
                || isMapPositioning
                || isMapScaling
                || isBetweenMenus
                || isChatLoading
                || isBuildingsLoading
                || isAreaBuildingLoading)
            {
                return;
            }

            Console.Log(ConsoleMessageType.GUI, "Hiding Loading Screen");
            loadingScreen.SetActive(false);
        }

        /// <summary>
        /// Only the first call while the screen is inactive chooses the background: StartWWW
        /// followed by StartUpdatingAreaBuilding leaves the background shown. activeInHierarchy
        /// also reflects inactive parents, so the branch can run again while a parent is off.
        /// </summary>
        private void ShowLoadingScreen(bool hideBackground)
        {
            if (!loadingScreen.activeInHierarchy)
            {
                Console.Log(ConsoleMessageType.GUI, "Showing Loading Screen");
                loadingScreen.SetActive(true);

                if (hideBackground)
                {
                    loadingScreenBK.SetActive(false);
                }
                else
                {
                    loadingScreenBK.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Skips the flag check and leaves all flags as they are, so after a later Start call,
        /// HideLoadingScreen will not hide the screen until those earlier flags are cleared too.
        /// </summary>
        public void HideUnconditionally()
        {
            Console.Log(ConsoleMessageType.GUI, "Hiding Loading Screen");
            loadingScreen.SetActive(false);
        }
    }
}
