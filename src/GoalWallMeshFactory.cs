/*
 * Builds goal-wall meshes with one hole placed where the caller asks. The vertices near the centre
 * of a template mesh count as the hole rim. They are scaled about the centre by the radius and
 * then shifted in the XZ plane, and their UVs get the matching change.
 */
using System.Collections.Generic;
using UnityEngine;

public static class GoalWallMeshFactory {
  private static Vector2 uvCenter = new Vector2(0.5f, 0.5f);

  public static int[] FindHoleIndices(Mesh mesh) {
    Bounds bounds = mesh.bounds;
    Vector3 center = bounds.center;
    // With bounds from (-1,0,-1) to (1,0.2,1) the diagonal is about 2.835, so vertices closer to
    // the centre than about 0.945 count as hole vertices.
    float diag = Vector3.Distance(bounds.min, bounds.max);
    float margin = diag / 3;
    List<int> holeIndices = new List<int>();
    
    for (int i = 0; i < mesh.vertexCount; i++) {
      Vector3 vertex = mesh.vertices[i];
      if (Vector3.Distance(vertex, center) < margin) {
        holeIndices.Add(i);
      }
    }
    
    Debug.Log("found " + holeIndices.Count + " hole verticies");
    return holeIndices.ToArray();
  }
  
  public static Mesh CreateSingleHoleMesh(Mesh template, Vector2 relativeHoleCoord, float radius) {
    Debug.Log("creating single hole mesh: v = " + relativeHoleCoord + ", r = " + radius);

    Mesh mesh = new Mesh();
    mesh.vertices = template.vertices;
    mesh.triangles = template.triangles;
    mesh.uv = template.uv;
    mesh.normals = template.normals;
    mesh.colors = template.colors;
    mesh.tangents = template.tangents;
    
    mesh.RecalculateBounds();
    Bounds bounds = mesh.bounds;

    int[] holeIndices = FindHoleIndices(mesh);
    Vector3[] vertices = mesh.vertices;
    Vector2[] uvs = mesh.uv;
    // relativeHoleCoord is scaled by the half-size, so (1,0) with an x extent of 2 moves the hole
    // 2 units along x. The UV shift negates u and uses half that scale.
    Vector2 holeCenterOffset = Vector2.Scale(relativeHoleCoord, (bounds.extents).XZ());
    Vector2 uvHoleCenterOffset = Vector2.Scale(relativeHoleCoord, new Vector2(-0.5f, 0.5f));
    Vector3 v3Center = bounds.center.XZ();
    
    foreach (int index in holeIndices) {
      float y = vertices[index].y;
      Vector2 vertex = Convert2D(vertices[index]);
      vertex = ApplyRadius(radius, vertex, v3Center);
      vertex += holeCenterOffset;
      vertices[index] = Convert3D(vertex, y);
      
      uvs[index] = ApplyRadius(radius, uvs[index], uvCenter);
      uvs[index] += uvHoleCenterOffset;
    }
    
    // The vertices and uv properties hand back array copies, so the edited arrays must be assigned
    // back.
    mesh.vertices = vertices;
    mesh.uv = uvs;
    
    return mesh;
  }
  
  private static Vector2 Convert2D(Vector3 vertex) {
    return vertex.XZ();
  }
  
  private static Vector3 Convert3D(Vector2 vertex, float thikness) {
    return new Vector3(vertex.x, thikness, vertex.y);
  }
  
  /// <summary>
  /// Scales a point about a centre, e.g. radius 0.5, point (0.4,0.5) and centre (0.5,0.5) give
  /// (0.45,0.5).
  /// </summary>
  private static Vector2 ApplyRadius(float radius, Vector2 uv, Vector2 center) {
    uv -= center;
    uv *= radius;
    uv += center;
    return uv;
  }
}
