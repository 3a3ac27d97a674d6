/*
 * Splits a simple polygon into triangles by ear clipping and returns index triples into the input
 * point array.
 */
using UnityEngine;
using System.Collections.Generic;

public class Triangulator {

	private List<Vector2> m_points = new List<Vector2>();

	public Triangulator (Vector2[] points) {
		m_points = new List<Vector2>(points);
	}

	public int[] Triangulate () {
		List<int> indices = new List<int>();

		int count = m_points.Count;
		// Fewer than three points give an empty array.
		if (count < 3)
			return indices.ToArray();

		int[] order = new int[count];
		// Signed shoelace area; when it is not positive, the points are walked in reverse so
		// corners are visited counter-clockwise.
		if (Area() > 0f) {
			for (int i=0; i<count; i++)
				order[i] = i;
		} else {
			for (int i=0; i<count; i++)
				order[i] = count - 1 - i;
		}

		int remaining = count;
		// If 2*remaining steps pass without cutting an ear, the triangles found so far are
		// returned.
		int guard = 2 * remaining;
		int current = remaining - 1;
		while (remaining > 2) {
			if (guard-- <= 0)
				return indices.ToArray();

			int previous = current;
			if (remaining <= previous)
				previous = 0;
			current = previous + 1;
			if (remaining <= current)
				current = 0;
			int next = current + 1;
			if (remaining <= next)
				next = 0;

			// For a unit square 0..3, the first ear is (3,0,1) and vertex 0 is removed; then
			// (1,2,3) finishes the polygon.
			if (Snip(previous, current, next, remaining, order)) {
				indices.Add(order[previous]);
				indices.Add(order[current]);
				indices.Add(order[next]);

				// Removes the ear tip from order by shifting the later entries left.
				for (int src=current+1, dst=current; src<remaining; src++, dst++)
					order[dst] = order[src];
				remaining--;
				guard = 2 * remaining;
			}
		}

		// Reversing the whole list reverses each triangle's vertex order, making it clockwise; the
		// square becomes 3,2,1,1,0,3.
		indices.Reverse();
		return indices.ToArray();
	}

	private float Area () {
		int count = m_points.Count;
		float area = 0f;
		for (int prev=count-1, i=0; i<count; prev=i++) {
			Vector2 p = m_points[prev];
			Vector2 q = m_points[i];
			area += p.x * q.y - q.x * p.y;
		}
		return area * 0.5f;
	}

	private bool Snip (int u, int v, int w, int n, int[] order) {
		Vector2 a = m_points[order[u]];
		Vector2 b = m_points[order[v]];
		Vector2 c = m_points[order[w]];
		// A corner whose cross product is below float.Epsilon is reflex or degenerate and cannot
		// be an ear.
		if (float.Epsilon > (b.x - a.x) * (c.y - a.y) - (b.y - a.y) * (c.x - a.x))
			return false;
		for (int p=0; p<n; p++) {
			if (p == u || p == v || p == w)
				continue;
			if (InsideTriangle(a, b, c, m_points[order[p]]))
				return false;
		}
		return true;
	}

	private bool InsideTriangle (Vector2 A, Vector2 B, Vector2 C, Vector2 P) {
		float crossA = (C.x - B.x) * (P.y - B.y) - (C.y - B.y) * (P.x - B.x);
		float crossB = (A.x - C.x) * (P.y - C.y) - (A.y - C.y) * (P.x - C.x);
		float crossC = (B.x - A.x) * (P.y - A.y) - (B.y - A.y) * (P.x - A.x);
		// P counts as inside when it lies left of, or on, each of the three edges.
		return crossA >= 0f && crossB >= 0f && crossC >= 0f;
	}
}
