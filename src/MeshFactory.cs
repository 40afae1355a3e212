/*
 * Builds a flat ring or ring segment in the XY plane as a Unity mesh. For each step along the arc
 * it adds an outer vertex and an inner vertex, then joins consecutive pairs into two triangles.
 * Angles are measured from the positive Y axis, since the sine goes to x and the cosine to y, so 0
 * degrees points up and larger angles turn clockwise. UV x is 1 on the outer edge and 0 on the
 * inner edge, UV y runs from 0 to 1 along the arc, and vertex colors blend from the inner to the
 * outer color.
 */
using System.Collections.Generic;
using UnityEngine;

public static class MeshFactory
{
	#region Circle

	/// <summary>
	/// Creates a circle mesh.
	/// </summary>
	/// <returns>The circle mesh.</returns>
	/// <param name="innerRadius">Inner radius.</param>
	/// <param name="outerRadius">Outer radius.</param>
	/// <param name="innerColor">Inner color.</param>
	/// <param name="outerColor">Outer color.</param>
	/// <param name="sections">Sections.</param>
	/// <param name="startAngle">Start angle.</param>
	/// <param name="endAngle">End angle.</param>
	/// <param name="stripped">Defines whether the geometry of the mesh has gaps.</param>
	public static Mesh CreateCircleMesh (float innerRadius, float outerRadius,
		Color innerColor, Color outerColor,
		int sections = 0, float startAngle = 0, float endAngle = 360, int stripped = 0)
	{
		// Equal radii are rejected as well, so a ring of zero width cannot be built.
		if (innerRadius >= outerRadius) {
			throw new System.ArgumentException ("inner radius greater than outer radius");
		}

		if (sections < 1)
		{
			// The default is one section per ten degrees, at least one: a full 360 degree circle
			// gets 36 sections, and a 5 degree arc gets 1.
			sections = (int) Mathf.Max (Mathf.Abs(endAngle - startAngle) * 0.1f, 1);
		}

		var vertices = new List<Vector3>();
		var uv = new List<Vector2>();
		var colors = new List<Color>();
		var triangles = new List<int>();

		var start = startAngle * Mathf.Deg2Rad;
		var end = endAngle * Mathf.Deg2Rad;
		// Because of Abs, an end angle below the start still sweeps forward from the start angle.
		var span = Mathf.Abs(end - start);

		// The inclusive bound adds sections + 1 vertex pairs, so a full circle repeats its first
		// pair at the end instead of wrapping triangle indices back to 0.
		for (var i = 0; i <= sections; i ++)
		{
			var progress = i / (float) sections;
			var cSin = Mathf.Sin(start + progress * span);
			var cCos = Mathf.Cos(start + progress * span);

			vertices.Add(new Vector3 (cSin * outerRadius, cCos * outerRadius, 0));
			uv.Add(new Vector2(1, progress));
			colors.Add(outerColor);

			vertices.Add(new Vector3 (cSin * innerRadius, cCos * innerRadius, 0));
			uv.Add(new Vector2 (0, progress));
			colors.Add(innerColor);

			if (i > 0)
			{
				// With stripped set to n, only every n-th quad is filled and the rest are left as
				// gaps: stripped 2 fills the quads ending at i = 2, 4, 6 and skips the others,
				// while 0 fills them all.
				if (stripped == 0 || i % stripped == 0)
				{
					// Pair i-1 sits at indices 2i-2 (outer) and 2i-1 (inner), and pair i sits at
					// 2i and 2i+1; the two triangles cover the quad between them.
					var t0 = 2 * i - 2;
					triangles.Add (t0);
					triangles.Add (t0 + 2);
					triangles.Add (t0 + 1);

					triangles.Add (t0 + 1);
					triangles.Add (t0 + 2);
					triangles.Add (t0 + 3);
				}
			}
		}

		var result = new Mesh ();
		result.vertices = vertices.ToArray ();
		result.uv = uv.ToArray ();
		result.colors = colors.ToArray ();
		result.triangles = triangles.ToArray ();
		result.Optimize ();

		return result;
	}

	#endregion
}
