/*
 * Turns zoom button press and release events into a net direction counter, and each frame asks
 * GUIManager to zoom in at 1 or out at -1.
 */
using UnityEngine;

namespace DrasaNia{
    /// <summary>
    /// used to zoom the camera.
    /// 1 is used for Inc and -1 for Dec
    /// </summary>
    public class CameraZoomControls : GameBehaviour {

        private int currentZoom;

        public void Start () {
            currentZoom = 0;
        }

        public void Update () {
            // Holding both buttons leaves the counter at 0, so neither zoom call runs.
            if(currentZoom == 1){
                GUIManager.IncZoom();
            }
            else if(currentZoom == -1){
                GUIManager.DecZoom();
            }
        }

        public void OnZoomInPress(){
            currentZoom++;
        }
        
        public void OnZoomInRelease(){
            currentZoom--;
        }
        
        public void OnZoomOutPress(){
            currentZoom--;
        }
        
        public void OnZoomOutRelease(){
            currentZoom++;
        }
    }
}
