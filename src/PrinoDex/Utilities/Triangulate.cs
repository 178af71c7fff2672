/*
 * Triangulates a simple polygon by ear clipping, using only x and y and returning index triples
 * into the input array. Area picks the winding so the working index list runs counter-clockwise.
 * Snip accepts a corner as an ear only if it is convex and no other remaining vertex lies in its
 * triangle, and the ear's tip is then removed. The polygon sits in a static field, so calls must
 * not overlap.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PrinoDex.Utilities
{
	public class Triangulate
	{
		private static Vector3[] shape;
		
		public static int[] Edge(Vector3[] _shape)
		{
			shape = _shape;
			List<int> indices = new List<int>();
			
			int n = shape.Length;
			// With fewer than three points, the result is empty.
			if (n < 3) return indices.ToArray();
			
			int[] V = new int[n];
			// A positive signed area means counter-clockwise order. Otherwise the indices are
			// reversed.
			if (Triangulate.Area() > 0) 
			{
				for (int v = 0; v < n; v++) V[v] = v;
			}
			else 
			{
				for (int v = 0; v < n; v++) V[v] = (n - 1) - v;
			}

			int nv = n;
			// count bounds the failed attempts. After 2·nv misses in a row, as with a
			// self-crossing polygon, the triangles found so far are returned.
			int count = 2 * nv;
			int m = 0;
			int middle = nv - 1;
			while (nv > 2) 
			{
				if ((count--) <= 0) return indices.ToArray();
				
				// Takes three consecutive remaining vertices, wrapping past the end to 0.
				int u = middle;
				if (nv <= u) u = 0;
				middle = u + 1; if (nv <= middle) middle = 0;
				int w = middle + 1; if (nv <= w) w = 0;
				
				if (Triangulate.Snip(u,middle,w,nv,V)) 
				{
					int a, b, c, s, t;
					a = V[u];
					b = V[middle];
					c = V[w];
					indices.Add(a);
					indices.Add(b);
					indices.Add(c);
					m++;
					// Removes the ear tip by shifting the later indices down one place.
					for (s = middle, t = middle + 1; t < nv; s++, t++) V[s] = V[t];
					nv--;
					count = 2 * nv;
				}
			}
			
			indices.Reverse();
			return indices.ToArray();
		}

		private static float Area()
		{
			int n = shape.Length;
			float A = 0.0f;
			// Shoelace formula. For example, the square (0,0),(1,0),(1,1),(0,1) gives area +1.
			for (int p = n - 1, q = 0; q < n; p = q++) 
			{
				Vector3 u = shape[p];
				Vector3 v = shape[q];
				A += u.x * v.y - v.x * u.y;
			}
			return (A * 0.5f);
		}
		
		private static bool OverlapsPoint(Vector3 _t1, Vector3 _t2, Vector3 _t3, Vector3 _p1)
		{
			float ax = _t3.x - _t2.x; 
			float ay = _t3.y - _t2.y;
			float bx = _t1.x - _t3.x; 
			float by = _t1.y - _t3.y;
			float cx = _t2.x - _t1.x; 
			float cy = _t2.y - _t1.y;
			float apx = _p1.x - _t1.x; 
			float apy = _p1.y - _t1.y;
			float bpx = _p1.x - _t2.x; 
			float bpy = _p1.y - _t2.y;
			float cpx = _p1.x - _t3.x; 
			float cpy = _p1.y - _t3.y;

			float aCROSSbp, cCROSSap, bCROSScp;
			aCROSSbp = ax * bpy - ay * bpx;
			cCROSSap = cx * apy - cy * apx;
			bCROSScp = bx * cpy - by * cpx;

			// A point on an edge counts as inside, so a vertex touching the candidate triangle
			// blocks the ear.
			return ((aCROSSbp >= 0) && (bCROSScp >= 0) && (cCROSSap >= 0));	
		}
	
		private static bool Snip(int u, int v, int w, int n, int[] V)
		{
			Vector3 A = shape[V[u]];
			Vector3 B = shape[V[v]];
			Vector3 C = shape[V[w]];

			// A cross product below Epsilon means a reflex or collinear corner, which is not an
			// ear.
			if (Mathf.Epsilon > (((B.x - A.x) * (C.y - A.y)) - ((B.y - A.y) * (C.x - A.x)))) return false;
			
			for (int p = 0; p < n; p++)
			{
				if ((p == u) || (p == v) || (p == w)) continue;
				
				Vector3 P = shape[V[p]];
				
				if (OverlapsPoint(A, B, C, P)) return false;
			}
			
			return true;
		}
	}
}
