// Replacement for the Vectrosity plug-in: a line of 3D points with the shape makers, length and point-at-fraction the orbit scripts use; it draws nothing.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity {
	public enum LineType { Continuous, Discrete }

	public enum Joins { Fill, Weld }

	/// <summary>
	/// Points are local to drawTransform. A Discrete line is made of separate segments, one per pair of points.
	/// An empty list passed in sets by its capacity how many points the Make calls produce.
	/// </summary>
	public class VectorLine {
		public List<Vector3> points3;
		public float lineWidth;
		public LineType lineType;
		public Transform drawTransform;
		public Material material;
		public Texture texture;
		public float textureScale;
		public float textureOffset;
		public bool active = true;
		public Color32 color;
		int pointCount;

		public VectorLine(string name, List<Vector3> points, float width, LineType lineType, Joins joins) {
			points3 = points;
			lineWidth = width;
			this.lineType = lineType;
			pointCount = points.Count > 0 ? points.Count : points.Capacity;
		}

		public void SetColor(Color32 color) {
			this.color = color;
		}

		public void SetDistances() {
		}

		public void Draw3D() {
		}

		/// <summary>Starts at the top and runs clockwise; the last point repeats the first.</summary>
		public void MakeCircle(Vector3 origin, float radius) {
			MakeEllipse(origin, radius, radius, pointCount - 1);
		}

		public void MakeEllipse(Vector3 origin, float xRadius, float yRadius, int segments) {
			points3.Clear();
			for (int i = 0; i <= segments; i++) {
				double a = 2 * Math.PI * i / segments;
				points3.Add(origin + new Vector3((float)Math.Sin(a) * xRadius, (float)Math.Cos(a) * yRadius, 0));
			}
		}

		/// <summary>Cubic Bézier from anchor1 to anchor2; the array holds anchor, its control, anchor, its control.</summary>
		public void MakeCurve(Vector3[] curve) {
			MakeCurve(curve[0], curve[1], curve[2], curve[3]);
		}

		public void MakeCurve(Vector3 anchor1, Vector3 control1, Vector3 anchor2, Vector3 control2) {
			points3.Clear();
			for (int i = 0; i < pointCount; i++) {
				float t = (float)i / (pointCount - 1), u = 1 - t;
				points3.Add(anchor1 * (u * u * u) + control1 * (3 * u * u * t) + control2 * (3 * u * t * t) + anchor2 * (t * t * t));
			}
		}

		/// <summary>A Catmull-Rom curve through the points, sampled evenly; each given point is hit exactly when the segment count allows it.</summary>
		public void MakeSpline(Vector3[] points) {
			bool discrete = lineType == LineType.Discrete;
			int segments = discrete ? pointCount / 2 : pointCount - 1;
			points3.Clear();
			for (int i = 0; i <= segments; i++) {
				Vector3 p = SplinePoint(points, i * (points.Length - 1) / (float)segments);
				points3.Add(p);
				if (discrete && i > 0 && i < segments)
					points3.Add(p);
			}
		}

		static Vector3 SplinePoint(Vector3[] p, float s) {
			int k = Math.Min((int)s, p.Length - 1);
			float u = s - k;
			if (u == 0)
				return p[k];
			Vector3 p0 = p[Math.Max(k - 1, 0)], p1 = p[k], p2 = p[k + 1], p3 = p[Math.Min(k + 2, p.Length - 1)];
			return (p1 * 2 + (p2 - p0) * u + (p0 * 2 - p1 * 5 + p2 * 4 - p3) * (u * u) + (p1 * 3 - p0 - p2 * 3 + p3) * (u * u * u)) * 0.5f;
		}

		/// <summary>Closed: top left, clockwise, back to top left.</summary>
		public void MakeRect(Rect rect) {
			points3.Clear();
			points3.Add(new Vector3(rect.xMin, rect.yMax, 0));
			points3.Add(new Vector3(rect.xMax, rect.yMax, 0));
			points3.Add(new Vector3(rect.xMax, rect.yMin, 0));
			points3.Add(new Vector3(rect.xMin, rect.yMin, 0));
			points3.Add(new Vector3(rect.xMin, rect.yMax, 0));
		}

		int Step {
			get { return lineType == LineType.Discrete ? 2 : 1; }
		}

		public float GetLength() {
			float length = 0;
			for (int i = 0; i + 1 < points3.Count; i += Step)
				length += (points3[i + 1] - points3[i]).magnitude;
			return length;
		}

		/// <summary>The world position at that fraction of the length (clamped to 0..1), placed through drawTransform.</summary>
		public Vector3 GetPoint3D01(float fraction) {
			float left = Mathf.Clamp(fraction, 0f, 1f) * GetLength();
			Vector3 p = points3.Count > 0 ? points3[0] : Vector3.zero;
			for (int i = 0; i + 1 < points3.Count; i += Step) {
				Vector3 a = points3[i], b = points3[i + 1];
				float d = (b - a).magnitude;
				if (left <= d) {
					p = d > 0 ? a + (b - a) * (left / d) : a;
					break;
				}
				left -= d;
				p = b;
			}
			return drawTransform != null ? drawTransform.TransformPoint(p) : p;
		}
	}
}
