/*
 * A map drone flies from the player's position to a target, runs a callback there, then flies back
 * to the player and hides itself. GoWork starts the outbound coroutine and Return starts the
 * homeward one. IsBusy is set at launch and cleared only when the return trip ends, so a second
 * GoWork is refused until then. Both trips turn GeoLocation values into world positions through
 * Game.Map and keep the drone's own GeoLocation in step with its world position. Update separately
 * eases the drone toward ReportedPosition while IsAnimating is set.
 */
using System.Collections;
using UnityEngine;

namespace DrasaNia
{
    public class Drone : GameBehaviour
    {
        public float speed = 0.1f;
        /// <summary>
        /// Fraction of the remaining gap to ReportedPosition that Update closes each frame, so this
        /// easing depends on frame rate.
        /// </summary>
        public float smoothing = 0.002f;
        public Renderer renderer;

        public Material humanDroneMaterial;
        public Material evolvedDroneMaterial;

        public bool IsBusy { get; private set; }

        public string ID { get; private set; }

        private GeoLocation geoLocation;

        public GeoLocation Location { get { return this.geoLocation; } }

        public Vector3 ReportedPosition { get; set; }

        public bool IsAnimating { get; set; }

        public void Update()
        {
            if (!IsAnimating)
            {
                return;
            }
            this.transform.position = Vector3.Lerp(this.transform.position, ReportedPosition, smoothing);
        }

        public void Init(string id, Faction faction)
        {
            this.IsBusy = false;
            this.IsAnimating = false;
            this.ID = id;

            // Any faction other than Human gets the evolved material.
            this.renderer.sharedMaterial = (faction == Faction.Human) ? humanDroneMaterial : evolvedDroneMaterial;
        }

        public void GoWork(System.Action workToDoAtTarget, GeoLocation target, float speed)
        {
            gameObject.SetActive(true);
            this.speed = speed;
            if (IsBusy)
            {
                GUIManager.ShowNotification("Drone already in use");
                return;
            }
            GUIManager.ShowNotification("Drone deployed");
            StartCoroutine(GoWorkImpl(workToDoAtTarget, target));
        }

        public void Return()
        {
            StartCoroutine(ReturnImpl());
        }

        private IEnumerator GoWorkImpl(System.Action workToDoAtTarget, GeoLocation target)
        {
            IsBusy = true;

            GeoLocation playerGeoLocation = GameManager.GetPlayerGeoLocation();
            Vector3 playerPosition = Game.Map[playerGeoLocation];
            Vector3 targetPosition = Game.Map[target];

            float distance = (playerPosition - targetPosition).magnitude;
            // Trip time in seconds: for example 20 units at speed 4 gives 5 s. t advances by
            // Time.deltaTime, so t / totalTime runs from 0 toward 1.
            float totalTime = distance / speed;
            float t = 0.0f;

            while (t < totalTime)
            {
                Vector3 dronePosition = Vector3.Lerp(playerPosition, targetPosition, t / totalTime);
                this.geoLocation = GeoLocation.Lerp(playerGeoLocation, target, t / totalTime);

                this.transform.position = dronePosition;

                Vector3 targetDir = targetPosition - this.transform.position;

                // RotateTowards turns the heading by at most this many radians per frame, so the
                // nose swings toward the target instead of snapping.
                float step = 10.0f * speed * Time.deltaTime;
                Vector3 newDir = Vector3.RotateTowards(this.transform.forward, targetDir, step, 0.0f);

                this.transform.rotation = Quaternion.LookRotation(newDir);

                t += Time.deltaTime;
                yield return null;
            }
            // Snaps to the exact target because the loop stops with t / totalTime still just below
            // 1; IsBusy stays true after the callback.
            this.transform.position = targetPosition;
            workToDoAtTarget();
        }

        private IEnumerator ReturnImpl()
        {
            Vector3 dronePosition = this.transform.position;

            GeoLocation playerGeoLocation = GameManager.GetPlayerGeoLocation();
            Vector3 playerPosition = Game.Map[playerGeoLocation];

            float distance = (playerPosition - dronePosition).magnitude;
            float totalTime = distance / speed;
            while (totalTime > 0.001f && Time.deltaTime < totalTime)
            {
                // A lerp by deltaTime / totalTime equals speed * deltaTime / distance, so the
                // drone covers speed * deltaTime units per frame: distance 10, speed 2 and
                // deltaTime 0.02 move it 0.04.
                dronePosition = Vector3.Lerp(dronePosition, playerPosition, Time.deltaTime / totalTime);
                playerGeoLocation = GameManager.GetPlayerGeoLocation();
                this.geoLocation = GeoLocation.Lerp(this.geoLocation, playerGeoLocation, Time.deltaTime / totalTime);

                this.transform.position = dronePosition;

                Vector3 targetDir = playerPosition - this.transform.position;

                float step = 10.0f * speed * Time.deltaTime;
                Vector3 newDir = Vector3.RotateTowards(this.transform.forward, targetDir, step, 0.0f);

                this.transform.rotation = Quaternion.LookRotation(newDir);

                // Player position and remaining time are recomputed each frame, so the drone
                // chases a moving player; the loop ends once less than one frame of travel
                // remains, without snapping onto the player.
                playerPosition = Game.Map[playerGeoLocation];
                distance = (playerPosition - dronePosition).magnitude;
                totalTime = distance / speed;

                yield return null;
            }
            IsBusy = false;
            gameObject.SetActive(false);
        }
    }
}
