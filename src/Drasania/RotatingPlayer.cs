using System.Collections;
using Gamelogic;
using UnityEngine;

namespace DrasaNia
{
    /// <summary>
    /// Moves forward and turns about the vertical axis each frame, so it travels in a circle.
    /// </summary>
    public class RotatingPlayer : GLMonoBehaviour
    {
        public float forwardSpeed = 1f;
        public float rotationSpeed = 1f;

        public void Start()
        {
            StartCoroutine(Animate());
        }

        private IEnumerator Animate()
        {
            // Deactivation stops the coroutine, so the loop test is only checked while it runs.
            while (gameObject.activeInHierarchy)
            {
                transform.position += transform.forward*Time.deltaTime*forwardSpeed;
                transform.RotateAround(transform.position, Vector3.up, Time.deltaTime*rotationSpeed);
                yield return null;
            }
        }
    }
}
