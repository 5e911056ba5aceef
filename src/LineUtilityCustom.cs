/*
 * Simplifies a drawn polyline: DouglasPeucker marks both ends in a keep array, Simplify
 * recursively marks further points, and the marked points are copied out in their original order.
 */
using System.Collections.Generic;
using UnityEngine;

public class LineUtilityCustom
{
    /// <summary>
    /// Ramer-Douglas-Peucker: keeps the first and last points and, recursively, the point of each span
    /// that lies farthest from the span's chord when it is farther than tolerance.
    /// </summary>
    public static List<Vector2> DouglasPeucker(List<Vector2> points, float tolerance)
    {
        // With two points or fewer there is nothing between the ends to drop, so a new list
        // holding the same points is returned.
        if (points.Count < 3)
        {
            return new List<Vector2>(points);
        }
        bool[] keep = new bool[points.Count];
        keep[0] = true;
        keep[points.Count - 1] = true;
        Simplify(points, 0, points.Count - 1, tolerance, keep);
        List<Vector2> result = new List<Vector2>();
        for (int i = 0; i < points.Count; i++)
        {
            if (keep[i])
            {
                result.Add(points[i]);
            }
        }
        return result;
    }

    static void Simplify(List<Vector2> points, int first, int last, float tolerance, bool[] keep)
    {
        float maxDistance = 0f;
        int farthest = first;
        for (int i = first + 1; i < last; i++)
        {
            float distance = DistanceToChord(points[i], points[first], points[last]);
            // Strict comparison: a point exactly at tolerance is dropped, and among equal
            // distances the earliest index wins.
            if (distance > maxDistance)
            {
                maxDistance = distance;
                farthest = i;
            }
        }
        if (maxDistance > tolerance)
        {
            keep[farthest] = true;
            Simplify(points, first, farthest, tolerance, keep);
            Simplify(points, farthest, last, tolerance, keep);
        }
    }

    static float DistanceToChord(Vector2 p, Vector2 a, Vector2 b)
    {
        Vector2 chord = b - a;
        float length = chord.magnitude;
        // A zero-length chord, as when a span starts and ends on the same point, falls back to the
        // plain distance from that point.
        if (length == 0f)
        {
            return Vector2.Distance(p, a);
        }
        // Cross product over chord length gives the distance to the infinite line through a and b:
        // a (0,0), b (2,0), p (1,1) gives |2*(0-1) - 0*(0-1)| / 2 = 1.
        return System.Math.Abs(chord.x * (a.y - p.y) - chord.y * (a.x - p.x)) / length;
    }
}
