/*
 * Singleton that turns per-tile feature lists into Unity mesh objects. GenerateMeshWithData runs
 * as a coroutine: it reuses or creates a MapMeshTile, then passes each feature to ProcessFeature.
 * ProcessFeature picks LayerProperties by feature type and an optional kind group. BuildMesh then
 * sends polygons to GenerateBuildingMesh, which makes extruded prisms, and lines to
 * BuildMeshFromCurve, which makes flat strips. AddMapObject wraps each resulting Mesh in a
 * GameObject under the tile's matching layer child. Awake must run first, because it creates the
 * tiles and meshObjects dictionaries.
 */
using Gamelogic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DrasaNia {
	public class MeshBuildingGenerator : Gamelogic.Singleton<MeshBuildingGenerator> {
		/// <summary>
		/// Last mesh GameObject created for each feature id. DestroyAll walks these entries to
		/// release meshes and objects.
		/// </summary>
		private Dictionary<int, GameObject> meshObjects;
		public bool buildingsLayer;
		public bool landuseLayer;
		public bool roadsLayer;
		public bool waterLayer;

		public LayerProperties building;
		public LayerProperties landuse;
		public LayerProperties water;
		public LayerProperties road;
		public LayerProperties roadBackground;

		public bool renderRoadBackground = false;

		/// <summary>
		/// Number of features processed per frame in GenerateMeshWithData. It must be positive,
		/// because it is used as a modulus there and zero throws DivideByZeroException.
		/// </summary>
		public int batchCount;

		/// <summary>
		/// Multiplies feature height when buildings are extruded. AddMapObject also writes this
		/// value into feature.height.
		/// </summary>
		public float heightScale;

		//store current work
		Coroutine currentCoroutine;

		//store processed tiles
		private Dictionary<string, MapMeshTile> tiles;


		[HeaderAttribute("Test Data")]
		public SaveableFeatureData[] testTiles;

		public bool debugSaveData = false;
		public bool debugLoadData = false;


		public void Awake() {
			meshObjects = new Dictionary<int, GameObject>();
			tiles = new Dictionary<string, MapMeshTile>();
			vertices = new HashSet<Vector3>();
		}

		public string GetMapLayersString(){
			List<string> layerList = new List<string>();
			if (buildingsLayer)
				layerList.Add ("buildings");
			if (roadsLayer)
				layerList.Add ("roads");
			if (waterLayer)
				layerList.Add ("water");
			if (landuseLayer)
				layerList.Add ("landuse");
			return string.Join(",", GetMapLayers());
		}

		/// <summary>
		/// The order is fixed as buildings, roads, water, landuse. For example, with only roads and
		/// water enabled the result is [roads, water]. GetMapLayersString joins this result with
		/// commas.
		/// </summary>
		public string[] GetMapLayers(){
			List<string> layerList = new List<string>();
			if (buildingsLayer)
				layerList.Add ("buildings");
			if (roadsLayer)
				layerList.Add ("roads");
			if (waterLayer)
				layerList.Add ("water");
			if (landuseLayer)
				layerList.Add ("landuse");
			return layerList.ToArray();
		}


		/// <summary>
		///     Tile generation coroutine
		/// </summary>
		/// <param name="tileKey">TileKey.</param>
		/// <param name="featureInfo">Feature data list.</param>
		/// <param name="showLoading">If set to <c>true</c> shows loading overlay.</param>
		public IEnumerator GenerateMeshWithData (string tileKey, List<FeatureData> featureInfo, bool showLoading) {
			// A cached tile is reused. Unity's overloaded null check treats a destroyed tile as
			// null, so that entry is removed and the tile is rebuilt below.
			if (tiles.ContainsKey (tileKey)) {
				//double check to make sure its not null
				if (tiles [tileKey] != null) {
					tiles [tileKey].gameObject.SetActive (true);
					//enable buildings and stop loading
					if (showLoading) {
						Managers.GUIManager.LoadingManager.StopBuildingsLoading();
					}
					yield break;
				} else {
					tiles.Remove (tileKey);
				}
			}

            // The tile is registered before its features are built. A second call for the same key
            // during the batches therefore finds it and only reactivates it.
            MapMeshTile tile = MapMeshTile.Create(tileKey,transform);
			tiles.Add (tileKey, tile);
			for (int i = 0; i < featureInfo.Count; i++) {
				ProcessFeature (featureInfo [i], tile);
				//if batch size reached, wait till next frame
				if (i % batchCount == batchCount-1) {
					yield return null;
				}
			}
			// StopBuildingsLoading runs on both the reuse path and the build path whenever
			// showLoading is set.
			if (showLoading) {
				Managers.GUIManager.LoadingManager.StopBuildingsLoading();
			}
			
		}

		/// <summary>
		/// Loads test data. Returns empty list if the data is not found.
		/// </summary>
		/// <returns>The debug data.</returns>
		/// <param name="tileKey">TileKey.</param>
		private List<FeatureData> LoadDebugData (string tileKey) {
			// Returns the data of the first test asset whose name equals tileKey, otherwise a new
			// empty list.
			if (testTiles.Length > 0) {
				var tileData = testTiles.FirstOrDefault(t => t.name == tileKey);
				if (tileData != null) {
					return tileData.data;
				}
			}
			return new List<FeatureData>();
		}

		//Store debug data
		private static void SaveDebugData(string tileKey,List<FeatureData> featureInfo) {
			SaveableFeatureData featureData = ScriptableObject.CreateInstance<SaveableFeatureData>();
			featureData.data = featureInfo;
			string saveLocation = GetTileName (tileKey);
			featureData.name = tileKey;
		}

		/// <summary>
		/// Processes single features. Checks if buildings and other needs fancy rendering.
		/// </summary>
		/// <param name="feature">Feature data</param>
		/// <param name="tile">Tile root object for rendering</param>
		private void ProcessFeature (FeatureData feature, MapMeshTile tile) {
			// Any feature type outside the four layers makes GetLayerProperties throw
			// ArgumentOutOfRangeException.
			var layerProperties = GetLayerProperties (feature);
			var kindGroup = (KindProperties)null;
			//select kind if necessary
			if (!string.IsNullOrEmpty (feature.kind)) {
				// The first kind group that lists feature.kind wins. An empty or unmatched kind
				// leaves kindGroup null, and the layer's own width and material are used.
				for (int i = 0; i < layerProperties.kindGroups.Count; i++) {
					KindProperties group = layerProperties.kindGroups [i];
					if (group.kinds.Contains (feature.kind)) {
						//kind found, assigning width and material
						kindGroup = group;
						break;
					}
				}
			}


			//Build mesh
			var width = layerProperties.width;
			if (kindGroup != null) {
				width = kindGroup.width;
			}
		    
			// Polygons ignore width, while lines use it as the full strip width.
			var meshes = BuildMesh (feature, width,layerProperties.offset);
		    //add map object
		    meshes.ForEach (mesh => AddMapObject (tile[feature.type].transform, feature, layerProperties, kindGroup, mesh));

			//add background for roads
			if (feature.type == FeatureType.Road && renderRoadBackground) {
				// The background strip is 0.01 wider and uses roadBackground's offset and
				// material. BuildMeshFromCurve has already extended this vertex list at both ends,
				// so the second strip is built from the lengthened line.
				meshes = BuildMesh (feature, width + 0.01f,roadBackground.offset);
			    meshes.ForEach (mesh => AddMapObject (tile[feature.type].transform, feature, roadBackground, null, mesh));
			}

		}

		private static string GetTileName (string tileKey) {
			return string.Format ("Assets/tile-{0}.asset", tileKey);
		}

		/// <summary>
		/// The shared mesh is destroyed as well as the object, because destroying a GameObject does
		/// not free a Mesh it references. This method also clears GameManager.furthestPosition.
		/// </summary>
		private void DestroyAll () {
		    GameBehaviour.GameManager.furthestPosition = null;
            foreach (var gameObject in meshObjects.Values) {
				var meshF = gameObject.GetComponent<MeshFilter> ();
				UnityEngine.Object.Destroy(meshF.sharedMesh);
				UnityEngine.Object.Destroy(gameObject);
			}
			meshObjects.Clear ();
		}

		/// <summary>
		/// Wraps one mesh in a static GameObject under featureRoot. The kind group's material
		/// replaces the layer material only when the feature has a kind and a group matched.
		/// meshObjects is keyed by feature.id, so when a feature has several meshes only the last
		/// one stays recorded.
		/// </summary>
		private void AddMapObject (Transform featureRoot, FeatureData feature, LayerProperties layerProperties, KindProperties kindGroup, Mesh mesh) {
			var meshObject = new GameObject ("Mesh", typeof(MeshFilter), typeof(MeshRenderer));
		    meshObject.layer = 8;
			meshObject.isStatic = true;
			meshObjects [feature.id] = meshObject;
			var meshFilter = meshObject.GetComponent<MeshFilter> ();
			var meshRenderer = meshObject.GetComponent<MeshRenderer> ();
			Material mat = layerProperties.material;
			if (!string.IsNullOrEmpty (feature.kind) && kindGroup != null) {
				//if its group exist update material
				mat = kindGroup.material;
			}
			meshRenderer.sharedMaterial = mat;
			meshObject.transform.SetParent (featureRoot);
			feature.height = heightScale;
			meshFilter.mesh.Clear ();

		    
			// Normals and bounds are recomputed on the final vertices before the mesh is assigned
			// to the filter.
			mesh.RecalculateNormals ();
			mesh.RecalculateBounds ();
			mesh.Optimize ();
			meshFilter.mesh = mesh;
		}

		private LayerProperties GetLayerProperties (FeatureData feature) {
			switch (feature.type) {
			case FeatureType.Building:
				return building;
			case FeatureType.Landuse:
				return landuse;
			case FeatureType.Water:
				return water;
			case FeatureType.Road:
				return road;
			default:
				throw new ArgumentOutOfRangeException ();
			}
		}

		/// <summary>
		/// Dispatches on geometric type. Any other value throws NotSupportedException, and its
		/// message reports feature.type.
		/// </summary>
		private List<Mesh> BuildMesh (FeatureData feature,float width,float offset) {
			switch (feature.geometricType) {
			case GeometricType.Polygon:
				return GenerateBuildingMesh (feature,offset,heightScale);
			case GeometricType.Line:
				return BuildMeshFromCurve (feature.vertexList, width,offset);
			default:
				throw new NotSupportedException ("FeatureType not supported: " + feature.type);
			}
		}

	    public static float GetDistanceFromPlayer(Vector3 v)
	    {
	        // Measures from v to the position of the map camera's first child, after both points
	        // pass through To2DXZ.
	        return (v.To2DXZ() - GameBehaviour.GUIManager.mapCamera.transform.GetChild(0).position.To2DXZ()).magnitude;
	    }

		/// <summary>
		/// Builds one mesh per curve, with two vertices per point after each end is extended by
		/// halfWidth. For example, points (0,0,0) and (10,0,0) with width 2 gain ends (-1,0,0) and
		/// (11,0,0), giving 4 points, 8 vertices and 18 triangle indices. The inserted points are
		/// written into the caller's list.
		/// </summary>
		public static List<Mesh> BuildMeshFromCurve (List<VectorList> curves, float width,float offset) {
			List<Mesh> meshes = new List<Mesh> ();
			//we have a mesh per curve
			foreach (var c in curves) {
				VectorList curve = c;
				if (curve.Count >= 2) {
					
					float halfWidth = width / 2f;

					var v1 = curve [1] - curve [0];
					var v1Normalized = v1.normalized;
					var newFirstVertex = curve [0] - v1Normalized * halfWidth;

					var lastElementIdx = curve.Count - 1;
					var v2 = curve [lastElementIdx] - curve [lastElementIdx - 1];
					var v2Normalized = v2.normalized;
					var newLastVertex = curve [lastElementIdx] + v2Normalized * halfWidth;

					// The extension lets the strip cover half a width past each original endpoint.
					curve.Insert (0, newFirstVertex);
					curve.Add (newLastVertex);

					var binormals = CalculateBinormals (curve);
					// The scaled per-point offsets in normalAverages, not the raw segment
					// binormals, are what CalculateVertices receives.
					var normalAverages = CalculateNormalAverages (curve, binormals,halfWidth);
					var vertices = CalculateVertices (curve, halfWidth, normalAverages,offset);
					var triangles = CalculateTriangles (curve);
					var uv = CalculateUVs (curve);

					var mesh = new Mesh { 
						vertices = vertices,
						triangles = triangles,
						uv = uv
					};

					meshes.Add (mesh);
				} else {
					// A curve with fewer than two points ends the whole call with an empty list,
					// so meshes already built for earlier curves are discarded.
					Console.Log (ConsoleMessageType.Mesh, "mesh optimized curve not used; original count: " + curves [0].Count, null);
					return new List<Mesh>();
				}
			}

			return meshes;
		}

		/// <summary>
		/// u is 0 at the first pair, 1 at the last pair and 0.5 for every inner pair; v is 0 on
		/// even vertices and 1 on odd ones. For 4 points this gives (0,0)(0,1), (0.5,0)(0.5,1)
		/// twice, then (1,0)(1,1).
		/// </summary>
		private static Vector2[] CalculateUVs (IList<Vector3> curve) {
			var uv = new Vector2[curve.Count * 2];
			uv [0] = new Vector2 (0, 0);
			uv [1] = new Vector2 (0, 1);
			uv [2 * curve.Count - 2] = new Vector2 (1, 0);
			uv [2 * curve.Count - 1] = new Vector2 (1, 1);

			//set uv
			for (int i = 1; i < curve.Count - 1; i++) {
				uv [2 * i] = new Vector2 (0.5f, 0f);
				uv [2 * i + 1] = new Vector2 (0.5f, 1f);
			}
			return uv;
		}

		/// <summary>
		/// Each segment i gets two triangles, (2i, 2i+2, 2i+1) and (2i+2, 2i+3, 2i+1), which form a
		/// quad between consecutive vertex pairs. Segment 0 therefore gives (0,2,1) and (2,3,1).
		/// </summary>
		private static int[] CalculateTriangles (IList<Vector3> curve) {
			var triangles = new int[6 * (curve.Count - 1)];

			//set triangles - vertices built using each double indegits as pair
			for (int i = 0; i < curve.Count - 1; i++) {
				triangles [i * 6] = 2 * i;
				triangles [i * 6 + 1] = 2 * i + 2;
				triangles [i * 6 + 2] = 2 * i + 1;

				triangles [i * 6 + 3] = 2 * i + 2;
				triangles [i * 6 + 4] = 2 * i + 3;
				triangles [i * 6 + 5] = 2 * i + 1;
			}
			return triangles;
		}

		/// <summary>
		/// Each point gives an even-index vertex at the point plus its side offset and an odd-index
		/// vertex at the point minus it, both lifted by offset along Y.
		/// </summary>
		private static Vector3[] CalculateVertices (IList<Vector3> curve, float halfWidth, Vector3[] binormals,float offset) {
			/*
			 * Vertices are planned to be store in a pair.
			 * First vertex is on the right, second is on the left.
			 * So, if the curve is 
			 * 	A	B	 C  ... Z
			 * o--o---o---o- ... -o
			 * Length of vertives and note is 2*curve.Count i.e. 2*Letters
			 */
			var v1 = new Vector3[curve.Count];
			var v2 = new Vector3[curve.Count];
			for (int i = 0; i < curve.Count; i++) {
				v1 [i] = curve [i] + binormals [i] + Vector3.up*offset;
				v2 [i] = curve [i] - binormals [i] + Vector3.up * offset;
			}
			var vertices = new Vector3[2 * curve.Count];
			for (int i = 0; i < curve.Count; i++) {
				vertices [2 * i] = v1 [i];
				vertices [2 * i + 1] = v2 [i];
			}
			return vertices;
		}

		/// <summary>
		/// Calculates sums of binormals of segments attached to each vertex
		/// This is done in order to avoid corners issues on the intersection of two different segments.
		/// </summary>
		/// <returns>The normal averages.</returns>
		/// <param name="curve">Curve.</param>
		/// <param name="normals">Normals.</param>
		/// <param name="halfWidth">Half width.</param>
		private static Vector3[] CalculateNormalAverages (IList<Vector3> curve, Vector3[] normals, float halfWidth) {
			// End points have only one adjoining segment, so they use that segment's direction
			// scaled to halfWidth.
			var normalAverages = new Vector3[curve.Count];
			normalAverages [0] = normals[0].normalized * halfWidth;
			normalAverages [curve.Count - 1] = normals[curve.Count - 2].normalized * halfWidth;
			for (int i = 1; i < curve.Count - 1; i++) {
				Vector3 prevPoint = normals[i - 1].normalized;
				Vector3 nextPoint = normals[i].normalized;
				// The miter length halfWidth divided by cos(theta/2) keeps both edges halfWidth
				// from the line at a bend. A straight join (dot 1) gives 1.0 times halfWidth, and
				// a right angle (dot 0) gives about 1.414 times halfWidth. A full reversal (dot
				// -1) makes the denominator zero.
				float powderTheta = halfWidth * Mathf.Sqrt (2 / (1f + Vector3.Dot (prevPoint, nextPoint)));
				normalAverages [i] = (prevPoint + nextPoint).normalized * powderTheta;
			}
			return normalAverages;
		}


		/// <summary>
		/// Returns one horizontal perpendicular per segment, so there is one fewer than the number
		/// of points. A segment along +X gives (0,0,1), and a segment parallel to up gives a zero
		/// vector.
		/// </summary>
		private static Vector3[] CalculateBinormals (IList<Vector3> curve) {
			var normals = new Vector3[curve.Count-1];

			for (int i = 0; i < normals.Length; i ++) {
				var tangent = curve [i + 1] - curve [i];
				var normalizedTangent = tangent.normalized;
				normals [i] = Vector3.Cross (normalizedTangent, Vector3.up).normalized;
			}

			return normals;
		}


		private HashSet<Vector3> vertices;

		/// <summary>
		/// Builds one prism mesh per polygon part. The roof is the outline raised by
		/// featureData.height times heightScale plus offset, and walls drop from it to the original
		/// points. Parts with fewer than three distinct points are skipped, so the list may be
		/// shorter than vertexList or empty.
		/// </summary>
		public static List<Mesh> GenerateBuildingMesh (FeatureData featureData,float offset,float heightScale) {
			
			var meshList = new List<Mesh>();
			foreach(VectorList part in featureData.vertexList){
				//removing similar vertices
				List<Vector3> cleanedVertices = OptimizePointData (part, 0.0001f);
				if (cleanedVertices.Count < 3) {
					continue;
				};
				var mesh = new Mesh();
				//Generating vertices
				List<Vector3> vertices = cleanedVertices.Select(v => v + Vector3.up * featureData.height*heightScale + Vector3.up*offset).ToList();
				vertices.AddRange (cleanedVertices.Select (v => v + Vector3.up * featureData.height*heightScale + Vector3.up*offset).ToList ());
				vertices.AddRange (cleanedVertices.Select (v => v)); 

				int buildingVertCount = cleanedVertices.Count;

				// Roof points are filtered again in XZ with a 0.01 tolerance before Triangulate,
				// which works on these 2D points.
				List<Vector2> uniqueVertices = new List<Vector2>();
				for(int i = 0;i<buildingVertCount;i++){
					bool isSimilarEnough = true;
					foreach(var v in uniqueVertices){
						if((vertices[i].To2DXZ()-v).magnitude<0.01f){
							isSimilarEnough = false;
						}
					}
					if(isSimilarEnough){
						uniqueVertices.Add(vertices[i].To2DXZ());
					}
				}
				//Triangulating floor and ceiling
				var floorTriangles = uniqueVertices.Triangulate ();
				// Each edge i gets a quad that joins wall top n+i and base 2n+i to the next pair.
				// With n = 4 this loop adds 3 quads, or 18 indices.
				for (int i = 0; i < buildingVertCount-1; i++) {
					//building vertices are all in ccw order
					floorTriangles.Add (cleanedVertices.Count+i);
					floorTriangles.Add (2*cleanedVertices.Count + i);
					floorTriangles.Add (2*cleanedVertices.Count + i+1);
					floorTriangles.Add  (cleanedVertices.Count + i);
					floorTriangles.Add  (2*cleanedVertices.Count + i+1);
					floorTriangles.Add (cleanedVertices.Count + i+1);
				}
				//closing building
				floorTriangles.Add (2 * cleanedVertices.Count - 1);
				floorTriangles.Add (2*cleanedVertices.Count + cleanedVertices.Count - 1);
				floorTriangles.Add (2*cleanedVertices.Count);
				floorTriangles.Add (2 * cleanedVertices.Count - 1);
				floorTriangles.Add (2*cleanedVertices.Count);
				floorTriangles.Add (cleanedVertices.Count);
				//Generating building mesh
				mesh.SetVertices(vertices);
				mesh.SetTriangles(floorTriangles, 0);
				mesh.RecalculateNormals ();
				mesh.RecalculateBounds ();
				meshList.Add(mesh);
			}
			return meshList;
		}

		/// <summary>
		/// Keeps each point unless it lies within threshold, by 3D distance, of a point already
		/// kept. Order is preserved, and the first of any near-duplicates is the one kept. The cost
		/// grows with the square of the point count.
		/// </summary>
		private static List<Vector3> OptimizePointData (IList<Vector3> points, float threshold) {
			var cleanedPoints = new List<Vector3> ();
			for (int i = 0; i < points.Count; i++) {
				Vector3 vert = points [i];
				bool addPoint = true;
				for (int j = 0; j < cleanedPoints.Count; j++) {
					Vector3 compare = cleanedPoints [j];
					if ((vert - compare).magnitude < threshold) {
						addPoint = false;
						break;
					}
				}
				if (addPoint) {
					cleanedPoints.Add (vert);
				}

			}

			
			return cleanedPoints;
		}
	}
}
