/*
 * Shows a satellite raster map around the player's GPS position as textured quads and places the
 * map camera over it. Start builds a Mapbox raster map bounded by a square radius metres around
 * the player and sets mapPivot, the tile coordinate of that first position; tile quads and the
 * camera are both placed relative to it. Update re-reads the location each frame and calls
 * updateMap when centre, radius, zoom or camera distance differ from cached copies. OnNext
 * receives each tile, reports load progress and builds or replaces that tile's quad.
 */
using UnityEngine;
using System;

using Mapbox.Unity;
using Mapbox.Unity.Location;
using Mapbox.Unity.Utilities;
using Mapbox.Utils;
using Mapbox.Map;
using Mapbox.Unity.Map;

namespace Drasania.Map {
	public class dynamicMap : MonoBehaviour, Mapbox.Utils.IObserver<RetinaRasterTile> {
		public Camera mapcamera;
		compassRotate cr;

		public Action<float> OnMapLoadingProgress;

		/// <summary>
		/// Static and set only in Start, from the first player position at the zoom of that moment;
		/// later centre or zoom changes leave it alone, so tiles and camera keep a common origin.
		/// </summary>
		public static Vector2d mapPivot = Vector2d.zero;

		LocationManager locationManager;

		public float compassRotate = 0; //DEBUG VALUE FOR THE COMPASS
		public float cameraDistance = 8;
		public int radius = 300;
		private int _zoom = 17;
		public int Zoom {
			get {
				return _zoom;
			}
			set {
				_zoom = value;
			}
		}

		/// <summary>
		/// x holds latitude and y longitude, the order every method here passes to offsetGPSCoords
		/// and the tile conversions.
		/// </summary>
		public Vector2 _center;
		public Vector2 Center {
			get {
				return _center;
			}
			set {
				_center = value;
			}
		}

		public Vector2[] Area;

		public Map<RetinaRasterTile> map;

		public Transform root;

		// consistency checks
		private Vector2 tmpCenter;
		private float tmpRadius;
		private float tmpCompass;
		private float tmpZoom;
		private float tmpCameraDistance;
		public float loadingPercentageCompleted = 0;

		void Start() {
			locationManager = IZSingleton<LocationManager>.Instance;
			Vector2 pos = new Vector2((float)locationManager.playerLocation.latitude, (float)locationManager.playerLocation.longitude);
			_center = pos;
			var coords = Conversions.LatitudeLongitudeToTileId(_center.x, _center.y, _zoom);
			mapPivot = coords;
			tmpCenter = Center;
			tmpRadius = radius;
			tmpCompass = compassRotate;
			tmpZoom = Zoom;
			tmpCameraDistance = cameraDistance;

			if(root == null) {
				root = this.transform;
			}

			// Compass changes seen in Update are forwarded to this component on the map camera.
			cr = mapcamera.GetComponent<compassRotate>();

			//PART 1 - Build the map view
			map = new Map<RetinaRasterTile>(MapboxAccess.Instance);

			//AREA
			if(Area == null || Area.Length == 0) {
				// Only filled when Area was left empty: the corners sit radius metres south-west
				// and north-east of the centre, and updateMap rebuilds Area anyway.
				Area = new Vector2[2];
				Vector2 offsetA = offsetGPSCoords(_center, new Vector2(-radius, -radius));
				Area[0] = offsetA;
				Vector2 offsetB = offsetGPSCoords(_center, new Vector2(radius, radius));
				Area[1] = offsetB;
			}

			map.Vector2dBounds = Vector2dBounds.FromCoordinates( new Vector2d(Area[0].x, Area[0].y), new Vector2d(Area[1].x, Area[1].y) );
			map.MapId = "mapbox://styles/mapbox/satellite-streets-v10";

			map.Subscribe(this);

			//PART 2 LOAD IT
			updateMap();
		}

		void Update() {

			Vector2 pos = new Vector2((float)locationManager.playerLocation.latitude, (float)locationManager.playerLocation.longitude);
			_center = pos;
			if (compassRotate != tmpCompass) {
				tmpCompass = compassRotate;
				cr.compassRotation = compassRotate;
			}
			if (radius != tmpRadius || Center != tmpCenter) {
				tmpCenter = Center;
				tmpRadius = radius;
				updateMap();
			}
			if (Zoom != tmpZoom) {
				tmpZoom = Zoom;
				updateMap();
			}
			if (cameraDistance != tmpCameraDistance) {
				tmpCameraDistance = cameraDistance;
				updateMap();
			}
		}

		/// <summary>
		/// Sets zoom, centre and fresh bounds before map.Update() so the request uses them, then
		/// moves the camera over the centre's tile coordinate minus the pivot, cameraDistance units
		/// back along -z.
		/// </summary>
		void updateMap() {

			//AREA
			map.Zoom = _zoom;
			Vector2d mapCenter = new Vector2d(_center.x, _center.y);
			map.Center = mapCenter;
			Area = new Vector2[2];
			Vector2 offsetA = offsetGPSCoords(_center, new Vector2(-radius, -radius));
			Area[0] = offsetA;
			Vector2 offsetB = offsetGPSCoords(_center, new Vector2(radius, radius));
			Area[1] = offsetB;

			map.Vector2dBounds = Vector2dBounds.FromCoordinates( new Vector2d(Area[0].x, Area[0].y), new Vector2d(Area[1].x, Area[1].y) );
			map.MapId = "mapbox://styles/mapbox/satellite-streets-v10";
			map.Update();

			//camera position
			Vector2d ctp = Conversions.LatitudeLongitudeToTileId(_center.x, _center.y, _zoom);
			ctp -= mapPivot;
			// Tile Y grows southwards, so it is negated to make north point up in world space,
			// matching the quads placed in OnNext.
			mapcamera.transform.position = new Vector3((float)ctp.x, -(float)ctp.y, -cameraDistance);
		}

		#region RASTERIZED mapbox

		public void OnNext(RetinaRasterTile tile) {


			//AREA
			Vector2 pos = new Vector2((float)locationManager.playerLocation.latitude, (float)locationManager.playerLocation.longitude);
			_center = pos;

			//WORK ON THE LOADING
			var totalTiles = TileCover.Get(map.Vector2dBounds, Zoom);
			float total = totalTiles.Count;

			int complete = 0;
			int pending = 0;
			if(map.Tiles != null && map.Tiles.Count>0) {
				foreach(RasterTile rt in map.Tiles) {
					if(rt.CurrentState == Tile.State.Loaded) { complete++; }
					if(rt.CurrentState == Tile.State.Loading) { pending++; }
					if(rt.CurrentState == Tile.State.New) { pending++; }
				}

				// Gives a 0..1 fraction of loaded tiles among those covering the bounds: e.g. 12
				// loaded of 16 gives 1200 / 1600 = 0.75; it keeps its last value when map.Tiles is
				// empty.
				loadingPercentageCompleted = (float)(complete * 100) / (total * 100);
				Debug.Log("total = " + total + " complete = " + complete + " => percentageComplete: " + loadingPercentageCompleted);
			}

			if(OnMapLoadingProgress != null) {
				OnMapLoadingProgress(loadingPercentageCompleted);
			}

			if(tile.CurrentState == Mapbox.Map.Tile.State.Loaded) {

				if(tile.HasError) {
					Debug.Log("RasterMap: " + tile.ExceptionsAsString);
				} else {
					Debug.Log("RasterMap loaded: " + tile.Id);

					//create material with texture

					Texture2D tex = new Texture2D(0, 0);
					// Undecodable tile data leaves no quad, and the texture is freed at once.
					if(!tex.LoadImage(tile.Data)) {
						Destroy(tex);
						return;
					}

					Material mat = new Material(Shader.Find("Unlit/Texture"));

					if(mat == null || tex == null) {
						return;
					}

					mat.mainTexture = tex;

					// Removes any earlier quad of this tile, with its texture and material, so a
					// reloaded tile does not stack a duplicate.
					destroyTileObject(tile.Id.ToString());

					// A Unity quad is one unit wide, the same as one tile step, so neighbouring
					// tiles meet edge to edge.
					GameObject mapTile = GameObject.CreatePrimitive(PrimitiveType.Quad);
					mapTile.transform.SetParent(root);
					mapTile.name = tile.Id.ToString();
					Vector2d rescaled = new Vector2d(tile.Id.X, tile.Id.Y) - mapPivot;
					Vector3 targetPosition = new Vector3((float)rescaled.x, -(float)rescaled.y, 0);

					mapTile.transform.localPosition = targetPosition;

					mapTile.GetComponent<MeshRenderer>().sharedMaterial = mat;

					//at the very least check if the initialization went fine, because sometimes the API doesn't
					if(mapTile.GetComponent<MeshRenderer>().sharedMaterial == null) {
						Destroy(mapTile);
					}
				}
			}
		}
		#endregion

		#region utils

		/// <summary>
		/// Matches children by name and also frees their texture and material, since
		/// runtime-created assets are not destroyed with their GameObject.
		/// </summary>
		private void destroyTileObject(string tileName) {
			for(int i = root.childCount - 1; i >= 0; i--) {
				Transform child = root.GetChild(i);
				if(child.name != tileName) {
					continue;
				}
				MeshRenderer mr = child.GetComponent<MeshRenderer>();
				if(mr != null && mr.sharedMaterial != null) {
					if(mr.sharedMaterial.mainTexture != null) {
						Destroy(mr.sharedMaterial.mainTexture);
					}
					Destroy(mr.sharedMaterial);
				}
				Destroy(child.gameObject);
			}
		}

		/// <summary>
		/// Converts a metre offset into degrees on a sphere: x moves latitude, y moves longitude
		/// scaled by cos(latitude). E.g. 300 m gives 300 / 6378137 ≈ 4.70e-5 rad ≈ 0.0027°, and at
		/// 60° latitude the same eastward offset is ≈ 0.0054°.
		/// </summary>
		public static Vector2 offsetGPSCoords(Vector2 coord, Vector2 offset) {
			//var coord is gps position of the start of the map
			//var offset is the value you want to offset the position by. -x for left, y for right.
			float origin_x = coord.x;
			float origin_y = coord.y;

			float R_Earth = 6378137f; // Radius of earth in: Meters  
			float dLat = offset.x / R_Earth; //Convert offset to gps position.
			float dLon = offset.y / (R_Earth * Mathf.Cos(Mathf.PI * origin_x / 180f)); //Convert offset to gps position.

			// offsetPosition, decimal degrees
			float offsetPosition_lat = origin_x + dLat * 180 / Mathf.PI;
			float offsetPosition_lon = origin_y + dLon * 180 / Mathf.PI;

			Vector2 retVal = new Vector2(offsetPosition_lat, offsetPosition_lon);
			return retVal;
		}

		/// <summary>
		/// The result is floored, so it is the integer tile containing the point; e.g. longitude 0
		/// at zoom 1 gives x = floor(0.5 × 2) = 1.
		/// </summary>
		public static Vector2d LatitudeLongitudeToPreciseTileId(float latitude, float longitude, int zoom) {
			// From https://msdn.microsoft.com/en-us/library/bb259689.aspx
			double x = Math.Floor((longitude + 180.0) / 360.0 * Math.Pow(2.0, zoom));
			double y = Math.Floor(
						  (1
						  - Math.Log(
							  Math.Tan(latitude * Math.PI / 180.0)
							  + 1 / Math.Cos(latitude * Math.PI / 180.0))
							  / Math.PI)
						  / 2.0 * Math.Pow(2.0, zoom));

			return new Vector2d(x, y);
		}

		/// <summary>
		/// Returns longitude in x and latitude in y, the reverse of the order used elsewhere; an
		/// integer T gives the tile's north-west corner, e.g. (0,0) maps to (-180, ≈85.05).
		/// </summary>
		public static Vector2d TileToLonLat(Vector2d T, int zoom) {
			double n = Math.Pow(2.0, zoom);
			double lon_deg = T.x / n * 360.0 - 180.0;
			double lat_rad = Math.Atan(Math.Sinh(Math.PI * (1 - 2 * T.y / n)));
			double lat_deg = lat_rad * 180.0 / Math.PI;

			return new Vector2d(lon_deg, lat_deg);
		}
		#endregion

	}
}
