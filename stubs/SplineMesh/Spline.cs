// Working replacement for the SplineMesh library's spline (Spline, SplineNode, CubicBezierCurve, CurveSample,
// ListChangedEventArgs), written from the game's calls: cubic Bezier curves between nodes, sampled by arc
// length, with the nearest point found by distance. Samples are in the spline's local space.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SplineMesh
{
    public class ListChangedEventArgs<T> : EventArgs { }

    /// <summary>Direction is a control point, not a unit vector.</summary>
    [Serializable]
    public class SplineNode
    {
        public Vector3 Position, Direction, Up = Vector3.up;

        public SplineNode(Vector3 position, Vector3 direction)
        {
            Position = position;
            Direction = direction;
        }
    }

    public struct CurveSample
    {
        public Vector3 location, tangent, up;
        public Quaternion Rotation => Quaternion.LookRotation(tangent, up);
    }

    /// <summary>From n1 to n2 through n1.Direction and the mirror of n2.Direction about n2.Position.</summary>
    public class CubicBezierCurve
    {
        const int Segments = 50;
        public SplineNode n1, n2;
        readonly float[] lengths = new float[Segments + 1];
        readonly Vector3[] points = new Vector3[Segments + 1];

        public CubicBezierCurve(SplineNode n1, SplineNode n2)
        {
            this.n1 = n1;
            this.n2 = n2;
            for (int i = 0; i <= Segments; i++)
            {
                points[i] = Point((float)i / Segments);
                if (i > 0) lengths[i] = lengths[i - 1] + Vector3.Distance(points[i - 1], points[i]);
            }
        }

        public float Length => lengths[Segments];

        Vector3 Point(float t)
        {
            float u = 1 - t;
            Vector3 p2 = 2 * n2.Position - n2.Direction;
            return u * u * u * n1.Position + 3 * u * u * t * n1.Direction + 3 * u * t * t * p2 + t * t * t * n2.Position;
        }

        Vector3 Tangent(float t)
        {
            float u = 1 - t;
            Vector3 p2 = 2 * n2.Position - n2.Direction;
            return (3 * u * u * (n1.Direction - n1.Position) + 6 * u * t * (p2 - n1.Direction) + 3 * t * t * (n2.Position - p2)).normalized;
        }

        internal CurveSample SampleAtDistance(float distance)
        {
            int i = 1;
            while (i < Segments && lengths[i] < distance) i++;
            float span = lengths[i] - lengths[i - 1];
            float t = (i - 1 + (span > 0 ? Mathf.Clamp01((distance - lengths[i - 1]) / span) : 0)) / Segments;
            return new CurveSample { location = Point(t), tangent = Tangent(t), up = Vector3.Lerp(n1.Up, n2.Up, t).normalized };
        }

        /// <summary>The distance along this curve of the point nearest to location, and how far that point is.</summary>
        internal (float along, float away) Nearest(Vector3 location)
        {
            (float along, float away) best = (0, float.MaxValue);
            for (int i = 1; i <= Segments; i++)
            {
                Vector3 a = points[i - 1], b = points[i];
                float f = (b - a).sqrMagnitude > 0 ? Mathf.Clamp01(Vector3.Dot(location - a, b - a) / (b - a).sqrMagnitude) : 0;
                float away = Vector3.Distance(location, a + (b - a) * f);
                if (away < best.away) best = (lengths[i - 1] + f * (lengths[i] - lengths[i - 1]), away);
            }
            return best;
        }
    }

    public class Spline : MonoBehaviour
    {
        public List<SplineNode> nodes = new List<SplineNode>();
        public List<CubicBezierCurve> curves = new List<CubicBezierCurve>();

        public float Length
        {
            get
            {
                float length = 0;
                foreach (CubicBezierCurve curve in curves) length += curve.Length;
                return length;
            }
        }

        public List<CubicBezierCurve> GetCurves() => curves;

        public void AddNode(SplineNode node)
        {
            nodes.Add(node);
            if (nodes.Count > 1) curves.Add(new CubicBezierCurve(nodes[nodes.Count - 2], node));
        }

        /// <summary>The sample at a distance along the spline, clamped to 0..Length.</summary>
        public CurveSample GetSampleAtDistance(float d)
        {
            d = Mathf.Max(0, d);
            foreach (CubicBezierCurve curve in curves)
            {
                if (d <= curve.Length || curve == curves[curves.Count - 1]) return curve.SampleAtDistance(d);
                d -= curve.Length;
            }
            return default;
        }

        /// <summary>The distance along the spline of the point nearest to a world position.</summary>
        public float GetDistanceFromLocation(Vector3 location)
        {
            Vector3 local = transform.InverseTransformPoint(location);
            float start = 0, best = 0, nearest = float.MaxValue;
            foreach (CubicBezierCurve curve in curves)
            {
                var (along, away) = curve.Nearest(local);
                if (away < nearest) (nearest, best) = (away, start + along);
                start += curve.Length;
            }
            return best;
        }
    }
}
