/*
 * Copies the device heading from LocationManager onto a set of compass objects, and each compass
 * turns one local Euler axis to match it. compassHeadingManager reads the heading in Start and in
 * every Update and writes it into each non-null compassRotate. Each compassRotate then applies the
 * heading plus its own delta on top of the rotation it had in Awake, and redoes this only when the
 * value has changed.
 */
using UnityEngine;

namespace Drasania.Map
{
    public class compassHeadingManager : MonoBehaviour
    {
        public compassRotate[] compasses;
        public float rotation;

        // Use this for initialization
        void Start()
        {
            //look for locationmanager
            rotation = IZSingleton<LocationManager>.Instance.Heading;
            //rotate
            if (compasses != null)
            {
                foreach (compassRotate compass in compasses)
                {
                    if (compass != null)
                    {
                        compass.compassRotation = rotation;
                    }
                }
            }
        }

        // Update is called once per frame
        void Update()
        {
            rotation = IZSingleton<LocationManager>.Instance.Heading;
            if (compasses != null)
            {
                foreach (compassRotate compass in compasses)
                {
                    if (compass != null)
                    {
                        compass.compassRotation = rotation;
                    }
                }
            }
        }
    }

    public class compassRotate : MonoBehaviour
    {
        public float compassRotation;
        public enum AXIS { XAXIS, YAXIS, ZAXIS }
        public AXIS effectaxis = AXIS.ZAXIS;
        public float delta = 0;
        /// <summary>
        /// Local rotation captured in Awake; the axes not driven by the heading keep these starting
        /// values.
        /// </summary>
        Quaternion q;

        /// <summary>
        /// Starts at infinity so the first Update differs from any finite heading and applies it.
        /// </summary>
        float tmpCompass = Mathf.Infinity;

        void Awake()
        {
            Debug.Log("start compassrotate " + name);
            q = transform.localRotation;
        }

        // Update is called once per frame

        void Update()
        {
            if (compassRotation != tmpCompass)
            {
                tmpCompass = compassRotation;
                Vector3 eulerAngles = q.eulerAngles;
                switch (effectaxis)
                {
                    case AXIS.ZAXIS:
                        // A heading of 45 with delta 90 sets the Z angle to 135.
                        eulerAngles.z = tmpCompass + delta;
                        break;
                    case AXIS.XAXIS:
                        eulerAngles.x = tmpCompass + delta;
                        break;
                    case AXIS.YAXIS:
                        eulerAngles.y = tmpCompass + delta;
                        break;
                }

                q.eulerAngles = eulerAngles;
                transform.localRotation = q;
            }
        }
    }
}
