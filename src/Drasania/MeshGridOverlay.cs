/*
 * Builds one mesh holding a quad per grid area, placing corners through the GeoToUnityMap and
 * picking each quad's UVs from a 3x3 texture atlas by claim state and owner faction. The same four
 * corners are kept, projected onto the XZ plane, in the polygons array beside a parallel ids
 * array, and clicks and IsInArea queries test against these. CreateGrid must run before any hit
 * test. UpdateUVs expects the grid to yield the same areas in the same order as when the mesh was
 * built.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Gamelogic;
using VectorExtensions = Gamelogic.VectorExtensions;

namespace DrasaNia
{
  public class MeshGridOverlay : GameBehaviour
  {
    private const int TextureCellCountWidth = 3;
    private const int TextureCellCountHeight = 3;

    public Dictionary<StringPoint, int> cellIndeces;
    public string[] ids;

    private Vector2[][] polygons;

    /// <summary>
    /// Two triangles over quad corners 0-1-2 and 3-0-2, sharing the 0-2 diagonal.
    /// </summary>
    private static readonly int[] Triangles = {0, 1, 2, 3, 0, 2};

    public MeshFilter MeshFilter => GetComponent<MeshFilter>();

    private static Vector2[] CalcUVs(IEnumerable<Area> areas)
    {
      return areas.SelectMany(a => GetUVs(a)).ToArray();
    }

    private static int[] CalcTriangles(IEnumerable<Area> areas)
    {
      // Each area's indices are offset by 4 times its position: the third area (i=2) yields
      // 8,9,10,11,8,10. This holds only if CalcVertices emits exactly four vertices per area.
      return areas.SelectMany((a, i) => Triangles.Select(t => t + 4*i)).ToArray();
    }

    private static Vector3[] CalcVertices(IEnumerable<Area> areas, GeoToUnityMap map)
    {
      var vs = new List<Vector3>();
      foreach (var a in areas)
      {
        IEnumerable<Vector3> vs3 =
          a.cellGeoVertices.Select(v => map[v]);

        // Only the first four geo vertices form the quad.
        vs.AddRange(vs3.Take(4));
      }
      return vs.ToArray();
    }

    private static List<Vector2> GetUVs(Area area)
    {
      if (!area.Claimed)
      {
        // Unclaimed areas use atlas column 0, row 2.
        return GetUVs(0, 2);
      }
      // Claimed areas use column 1, with row 0 for a non-default owner faction and row 1
      // otherwise.
      return GetUVs(1, area.ownerFaction.Value != default(Faction) ? 0 : 1);
    }

    /// <summary>
    /// Corners of atlas cell (m, n) in vertex order; (1, 0) gives (1/3,0), (1/3,1/3), (2/3,1/3),
    /// (2/3,0).
    /// </summary>
    private static List<Vector2> GetUVs(int m, int n)
    {
      return new List<Vector2>
      {
        new Vector2(m / (float) TextureCellCountWidth, n / (float) TextureCellCountHeight),
        new Vector2(m / (float) TextureCellCountWidth, (n + 1) / (float) TextureCellCountHeight),
        new Vector2((m + 1) / (float) TextureCellCountWidth, (n + 1) / (float) TextureCellCountHeight),
        new Vector2((m + 1) / (float) TextureCellCountWidth, n / (float) TextureCellCountHeight)
      };
    }

    private void InitDataStructures(List<Area> areas, GeoToUnityMap map)
    {
      polygons = new Vector2[areas.Count][];
      ids = new string[areas.Count];
      // Maps each area id to its slot in polygons and ids; a repeated id keeps the later index.
      cellIndeces = new Dictionary<StringPoint, int>(new StringPointComparer());

      var i = 0;
      // First() throws on a grid with no areas.
      var test = areas.First();
      Console.Log(ConsoleMessageType.Game, test.cellGeoVertices[0] + " "+ map[test.cellGeoVertices[0]]);
      foreach (var a in areas)
      {
        cellIndeces[a.id] = i;
        polygons[i] = a.cellGeoVertices
          .Take(4)
          .Select(v => map[v].To2DXZ())
          .ToArray();

        ids[i] = a.id;
        i++;
      }
    }

    public void CreateGrid(GameGrid grid, GeoToUnityMap map)
    {
      var areas = grid.Areas.ToList();

      // Vertices are assigned before triangles, since Unity rejects indices beyond the current
      // vertex count.
      var mesh = new Mesh {vertices = CalcVertices(areas, map)};
      mesh.triangles = CalcTriangles(areas);
      mesh.uv = CalcUVs(areas);

      mesh.RecalculateBounds();
      mesh.RecalculateNormals();
      // Passing false keeps the mesh readable, so UpdateUVs can replace its UVs later.
      mesh.UploadMeshData(false);
      MeshFilter.mesh = mesh;

      InitDataStructures(areas, map);

      // Replacing the BoxCollider lets the new one size itself to the rebuilt mesh.
      var collider = GetComponent<BoxCollider>();
      if (collider != null) Destroy(collider);
      gameObject.AddComponent<BoxCollider>();
    }

    public void UpdateUVs(GameGrid grid)
    {
      var mesh = MeshFilter.sharedMesh;
      var uvs = CalcUVs(grid.Areas);

      // The UV count must equal the vertex count, four per area.
      mesh.uv = uvs;
      mesh.UploadMeshData(false);
    }

    public void OnClick()
    {
      Console.Log(ConsoleMessageType.GUI, "MeshGridOverlay.OnClick");

      // Any failing check drops the click silently.
      if (!Game.GameStarted) return;
      if (!GUIManager.ShouldMapReceiveInput) return;
      if (GetComponent<CameraDragControl>().Moving) return;
      if (GameManager.GameMode == GameMode.Tutorial && !TutorialManager.CanClickOnMap()) return;

      Console.Log(ConsoleMessageType.GUI, "Clicked");
      var result = GetContainingPolygon(UICamera.lastWorldPosition.To2DXZ());

      if (result != null) Game.OnClick(result);
    }

    public string GetContainingPolygon(Vector2 point)
    {
      if (polygons == null)
      {
        Console.LogWarning(ConsoleMessageType.Game, "Polygons are null");
        return null;
      }

      // Linear scan where the first containing polygon wins, so overlapping areas resolve to the
      // earlier one.
      for (var i = 0; i < polygons.Length; i++)
      {
        var points = polygons[i];
        if (Geometry.IsInsidePoly(point, points))
        {
          return ids[i];
        }
      }
      return null;
    }

    public bool IsInArea(Area area, GeoLocation geoLocation, GeoToUnityMap map)
    {
      // Throws if the area id was never registered by CreateGrid.
      var points = polygons[cellIndeces[area.id]];
      var position = map[geoLocation].To2DXZ();
      return Geometry.IsInsidePoly(position, points);
    }

    /// <summary>
    /// Same test as above, but takes a Unity position directly instead of mapping a geo location.
    /// </summary>
    public bool IsInArea(Area area, Vector3 position)
    {
      var points = polygons[cellIndeces[area.id]];
      return Geometry.IsInsidePoly(position.To2DXZ(), points);
    }
  }
}
