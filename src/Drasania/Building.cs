/*
 * Map building view that takes its point-of-interest id from BuildingData and tints its child
 * quads and icon. On Start it hooks the icon animator's out-animation, so that when the animation
 * finishes the linked POI object is shown and this building hides itself.
 */
using UnityEngine;

namespace DrasaNia
{
    public class Building : GameBehaviour
    {
        private string pointOfInterestID;

        public GameObject PoiToToggle;
        public Texture2D BuildingIcon;
        public Color BuildingColor;

        public SetVertexColors colorSwapper;

        public Renderer IconRenderer;
        public GameObject backgroundQuad;

        public string PointOfInterestID
        {
            get { return pointOfInterestID; }
            private set { pointOfInterestID = value; }
        }

        public void Init(BuildingData data)
        {
            PointOfInterestID = data.id;
        }

        public MapIconAnimator MapAnimator
        {
            // Looks the component up on every access, so it tests false in the checks below when
            // no MapIconAnimator is attached.
            get { return GetComponent<MapIconAnimator>(); }
        }

        public void Start()
        {
            if (MapAnimator)
            {
                MapAnimator.OnAnimationOutDone = () =>
                {
                    if (PoiToToggle)
                        PoiToToggle.SetActive(true);

                    gameObject.SetActive(false);
                };
            }

            setQuadsColors();
        }

        public void setQuadsColors()
        {
            SetVertexColors[] setVertexColors = GetComponentsInChildren<SetVertexColors>(true);
            foreach (SetVertexColors svc in setVertexColors)
            {
                // Children flagged dontHineritColorFromParent keep their own color, and the search
                // includes inactive children.
                if (!svc.dontHineritColorFromParent)
                    svc.color = BuildingColor;
            }

            if (IconRenderer != null)
                IconRenderer.material.mainTexture = BuildingIcon;
        }

        public void SetGraphics()
        {
            // Unlike setQuadsColors, this assumes that both IconRenderer and colorSwapper are
            // assigned.
            IconRenderer.material.mainTexture = BuildingIcon;
            colorSwapper.color = BuildingColor;
        }
    }
}
