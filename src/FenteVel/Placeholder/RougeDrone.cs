/*
 * Component whose trigger-enter handler has an empty body, so entering colliders cause no effect.
 */
using UnityEngine;

namespace FenteVel.Placeholder
{
    public class RougeDrone : MonoBehaviour
    {
        public void OnTriggerEnter(Collider other)
        {

        }
    }
}
