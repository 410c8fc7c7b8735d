// Stand-in for BezierSpline of Bezier Solution, a spline package for Unity that no registry here
// serves: a cubic Bezier spline through the control points that the scene gives, written from its
// callers. Not the package's code.
using UnityEngine;

namespace BezierSolution
{
    public class BezierSpline : MonoBehaviour
    {
        // Segment ends with their handles between: end, handle, handle, end, handle, handle, end...
        public Vector3[] points;
        const int Samples = 100;    // a segment, for the table of lengths
        float[] distances;          // distance along the curve at each sample, evenly spaced in t

        int Segments => (points.Length - 1) / 3;

        public float length => Distances()[^1];

        public Vector3 GetPoint(float t)
        {
            int i = Segment(ref t);
            float s = 1 - t;
            return points[i] * (s * s * s) + points[i + 1] * (3 * s * s * t) + points[i + 2] * (3 * s * t * t) + points[i + 3] * (t * t * t);
        }

        public Vector3 GetTangent(float t)
        {
            int i = Segment(ref t);
            float s = 1 - t;
            return ((points[i + 1] - points[i]) * (s * s) + (points[i + 2] - points[i + 1]) * (2 * s * t) + (points[i + 3] - points[i + 2]) * (t * t)).normalized;
        }

        // Moves t on so that the point travels that distance along the curve, t kept inside 0..1.
        public Vector3 MoveAlongSpline(ref float t, float distance)
        {
            float[] d = Distances();
            float x = Mathf.Clamp(t, 0, 1) * (d.Length - 1);
            int k = System.Math.Min((int)x, d.Length - 2);
            float goal = Mathf.Clamp(d[k] + (d[k + 1] - d[k]) * (x - k) + distance, 0, d[^1]);
            k = System.Array.BinarySearch(d, goal);
            k = System.Math.Clamp(k >= 0 ? k : ~k, 1, d.Length - 1);
            t = (k - 1 + (goal - d[k - 1]) / (d[k] - d[k - 1])) / (d.Length - 1);
            return GetPoint(t);
        }

        // The segment that t lies in, and t made local to it.
        int Segment(ref float t)
        {
            float x = Mathf.Clamp(t, 0, 1) * Segments;
            int i = System.Math.Min((int)x, Segments - 1);
            t = x - i;
            return i * 3;
        }

        float[] Distances()
        {
            if (distances != null) return distances;
            distances = new float[Segments * Samples + 1];
            for (int k = 1; k < distances.Length; k++)
                distances[k] = distances[k - 1] + (GetPoint(k / (float)(distances.Length - 1)) - GetPoint((k - 1) / (float)(distances.Length - 1))).magnitude;
            return distances;
        }
    }
}
