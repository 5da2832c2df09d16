using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The slide's centre line: a Catmull-Rom curve through the points, in the slide's own coordinates. t is a
/// fraction of the arc length, from 0 to 1. The mesh along it is the renderer's.
/// </summary>
public class MeshSplinesAndExtrusion : MonoBehaviour {

	private const int SAMPLES = 20; // per segment
	public Vector3[] points;
	private Vector3[] samplePoints;
	private float[] sampleLengths;

	public float Length() {
		Sample();
		return sampleLengths[sampleLengths.Length - 1];
	}

	public Vector3 GetPositionReal(float t) {
		float f;
		int k = SampleAt(t, out f);
		return samplePoints[k] + (samplePoints[k + 1] - samplePoints[k]) * f;
	}

	// Unit direction of travel.
	public Vector3 GetTangentReal(float t) {
		float f;
		int k = SampleAt(t, out f);
		return (samplePoints[k + 1] - samplePoints[k]).normalized;
	}

	// The sample segment at fraction t (clamped to 0..1) of the length, and the fraction f within it.
	private int SampleAt(float t, out float f) {
		float s = Mathf.Clamp01(t) * Length();
		int k = 0;
		while (k < sampleLengths.Length - 2 && sampleLengths[k + 1] < s) {
			k++;
		}
		float segment = sampleLengths[k + 1] - sampleLengths[k];
		f = segment > 0 ? (s - sampleLengths[k]) / segment : 0;
		return k;
	}

	private void Sample() {
		if (samplePoints != null) return;
		List<Vector3> list = new List<Vector3> { points[0] };
		for (int i = 0; i < points.Length - 1; i++) {
			for (int j = 1; j <= SAMPLES; j++) {
				list.Add(CatmullRom(i, j / (float)SAMPLES));
			}
		}
		samplePoints = list.ToArray();
		sampleLengths = new float[samplePoints.Length];
		for (int i = 1; i < samplePoints.Length; i++) {
			sampleLengths[i] = sampleLengths[i - 1] + (samplePoints[i] - samplePoints[i - 1]).magnitude;
		}
	}

	// Segment i, from points[i] to points[i+1]; the end points stand in for their missing neighbours.
	private Vector3 CatmullRom(int i, float u) {
		Vector3 p0 = points[i > 0 ? i - 1 : i], p1 = points[i], p2 = points[i + 1];
		Vector3 p3 = points[i + 2 < points.Length ? i + 2 : i + 1];
		return 0.5f * (2f * p1 + (p2 - p0) * u + (2f * p0 - 5f * p1 + 4f * p2 - p3) * (u * u)
			+ (3f * p1 - p0 - 3f * p2 + p3) * (u * u * u));
	}
}
