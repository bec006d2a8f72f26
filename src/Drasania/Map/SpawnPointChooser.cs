/*
 * Lets the player place and drag a spawn marker on a map and stores its map coordinates in
 * GlobalGameManager.matchRules.respawnPoints. On start it looks for the camera tagged MapCamera,
 * polling every 0.25 s if that camera is absent, and records the marker's position after 0.25 s.
 * Releasing the mouse records the position again. The index field links the marker to its list
 * entry: the first record appends, and later records replace that slot. While dragging, the sphere
 * collider is off, and the marker follows the pointer's raycast hit only when checkColliders is
 * set.
 */
using UnityEngine;
using System.Collections;
using Mapbox.Unity.Utilities;

using Mapbox.Unity.Map;
using System.Collections.Generic;
using Mapbox.Utils;

namespace Drasania.Map {
    public class SpawnPointChooser : MonoBehaviour {

        public Camera cam;
        public RespawnPointType respawnPointType;
        public bool inUse = true;
        public bool isDragging;
        public bool checkColliders = false;
        AbstractMap map;
        Vector3 startPosition;
        /// <summary>
        /// -1 until this marker's coordinate has been appended; after that it holds the slot that
        /// is overwritten.
        /// </summary>
        int index = -1;

        // Use this for initialization
        void Start() {
            if (cam == null)
            {
                var gameObj = GameObject.FindGameObjectWithTag("MapCamera");
                if (gameObj != null)
                {
                    cam = gameObj.GetComponent<Camera>();
                }
                else
                {
                    // The polling coroutine also snaps the marker onto the surface under the
                    // camera once a camera is found.
                    StartCoroutine(checkForCamera());
                }
            }
            map = GameObject.FindObjectOfType<AbstractMap>();
            StartCoroutine(PlaceSpawnPoint(0.25f));
        }

        IEnumerator placeOnMap()
        {
            // The ray runs from the camera through the marker and is built once. The loop retries
            // the same ray each frame until a collider within 3000 units lies on it, and then
            // moves the marker to the hit point.
            Ray ray = new Ray(cam.transform.position, (-cam.transform.position + transform.position).normalized);
            RaycastHit hit;
            while (!Physics.Raycast(ray, out hit, 3000f))
            {
                yield return null;
            }
            transform.position = hit.point;
            startPosition = transform.position;
        }

        IEnumerator checkForCamera()
        {
            while (cam == null)
            {
                yield return new WaitForSeconds(0.25f);
                var gameObj = GameObject.FindGameObjectWithTag("MapCamera");
                if (gameObj != null)
                {
                    cam = gameObj.GetComponent<Camera>();
                }
            }
            map = GameObject.FindObjectOfType<AbstractMap>();
            // The marker is moved only after something on the camera-to-marker line is hit within
            // 3000 units; the loop waits a frame between tries.
            Ray ray = new Ray(cam.transform.position, (transform.position - cam.transform.position).normalized);
            RaycastHit hit;
            while (!Physics.Raycast(ray, out hit, 3000f))
            {
                yield return null;
            }
            transform.position = hit.point;
            startPosition = transform.position;
        }

        void OnMouseDown()
        {
            if (cam == null)
                return;
            if (inUse)
            {
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // A press starts a drag only if the pointer ray hits some collider within 500
                // units.
                if (Physics.Raycast(ray, out hit, 500f))
                {
                    isDragging = true;
                    // With its own collider off, the drag raycasts cannot hit the marker itself.
                    GetComponent<SphereCollider>().enabled = false;
                    StartCoroutine(DragMe());
                }
            }
        }

        void OnMouseUp()
        {
            if (cam == null)
                return;
            if (inUse)
            {
                isDragging = false;
                GetComponent<SphereCollider>().enabled = true;
                // Zero delay: the new position is written to the match rules as soon as the drag
                // ends.
                StartCoroutine(PlaceSpawnPoint(0f));
            }
        }

        IEnumerator DragMe()
        {
            // The loop ends when OnMouseUp clears isDragging or when inUse becomes false.
            while (inUse && isDragging)
            {
                Vector3 viewportPos = Vector3.zero;
                Ray ray = cam.ScreenPointToRay(Input.mousePosition);

                RaycastHit hit;
                // When checkColliders is false, the loop only draws the debug ray and the marker
                // does not move.
                if(checkColliders)
                    if (Physics.Raycast(ray, out hit, 500f))
                    {
                        transform.position = hit.point;
                        Vector3 pos = transform.position;
                        transform.position = pos;
                    }

                Debug.DrawRay(ray.origin, ray.direction * 500, Color.red);
                yield return null;
            }
            yield return null;
        }

        private IEnumerator PlaceSpawnPoint(float waitTime)
        {
            yield return new WaitForSeconds(waitTime);
            // The list is created on demand, and index is reset so this marker appends a new
            // entry.
            if (GlobalGameManager.matchRules.respawnPoints == null)
            {
                Debug.Log("spawnpoint null");
                GlobalGameManager.matchRules.respawnPoints = new List<Coordinates>();
                index = -1;
            }
            // Converts the marker's world position into map coordinates, using the map's center
            // and world scale.
            Vector2d vcoord = transform.GetGeoPosition(map.CenterMercator, map.WorldRelativeScale);
            Debug.Log("GlobalGameManager respawn count is " + GlobalGameManager.matchRules.respawnPoints.Count);
            if (index == -1)
            {
                GlobalGameManager.matchRules.respawnPoints.Add(new Coordinates(vcoord.x, vcoord.y));
                index = GlobalGameManager.matchRules.respawnPoints.Count - 1;
                Debug.Log("creating spawn point coord at " + index + " is " + vcoord);
            }
            else
            {
                Debug.Log("updating spawn point coord at " + index + " is " + vcoord);
                GlobalGameManager.matchRules.respawnPoints[index] = new Coordinates(vcoord.x, vcoord.y);
            }
            GetComponent<SphereCollider>().enabled = false;
            Ray ray = new Ray(transform.position, Vector3.forward);
            Debug.DrawRay(ray.origin, ray.direction * 500, Color.yellow);
            RaycastHit hit;
            if (checkColliders)
                if (Physics.Raycast(ray, out hit, 500f))
                {
                }
            GetComponent<SphereCollider>().enabled = true;

        }
        // Update is called once per frame
        void Update() {
        }

        /// <summary>
        /// Accepts a point only when x is between 0.05 and 0.95 and y is between 0.2 and 0.85,
        /// bounds included; for example, (0.5, 0.1) is rejected.
        /// </summary>
        private bool IsPointEligible(float _x, float _y)
        {
            if (_x > 0.95f || _x < 0.05f || _y > 0.85f || _y < 0.2f)
            {
                return false;
            }

            return true;
        }
    }
}
