using System;
using System.Linq;
using UnityEngine;
using Gamelogic;

namespace DrasaNia
{
    /// <summary>
    /// When the map collider is left, moves to the target position and requests the polygon data from the backend
    /// </summary>
    public class GetMapData : MonoBehaviour
    {
        [SerializeField]
        private Transform targetPosition;

        /// <summary>
        /// Only exits from "MapCollider" count. The object jumps to the target with Y flattened to
        /// 0, then new polygon data is requested.
        /// </summary>
        public void OnTriggerExit(Collider other)
        {
            Console.Log(ConsoleMessageType.Input , "TriggerExit2");
            if (other.tag == "MapCollider")
            {
                this.transform.position = targetPosition.position;
                this.transform.SetY(0);
                GameBehaviour.WWWManager.GetPolygonData();
            }
        }
    }
}
