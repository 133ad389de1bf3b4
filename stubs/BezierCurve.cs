// Stands in for the BezierCurve component (an editor-drawn curve asset) that FX_EndTurnTimer, Trail, FxManager
// and BezierCurveTrail use. It computes: the curve is the chain of cubic Bezier segments between its points,
// segment i going from points[i] to points[i + 1] with the control points points[i].position + handle2 and
// points[i + 1].position + handle1 (handles are offsets; zero handles give straight segments).
// GetPointAt(t) is the point at t in [0, 1], the segments sharing t evenly. The points are in world space;
// a new curve has two points at the origin (the authored curve is not available), and a curve whose point
// list is emptied follows the positions of the object's children.
using System.Collections.Generic;
using UnityEngine;

public class BezierPoint
{
    public Vector3 position;
    public Vector3 handle1;
    public Vector3 handle2;

    public BezierPoint()
    {
    }

    public BezierPoint(Vector3 position)
    {
        this.position = position;
    }
}

public class BezierCurve : MonoBehaviour
{
    public List<BezierPoint> points = new List<BezierPoint> { new BezierPoint(), new BezierPoint() };

    public bool dirty { get; private set; }

    public int pointCount
    {
        get { return Points().Count; }
    }

    public BezierPoint this[int index]
    {
        get { return Points()[index]; }
    }

    public void SetDirty()
    {
        dirty = true;
    }

    public Vector3 GetPointAt(float t)
    {
        List<BezierPoint> p = Points();
        dirty = false;
        if (p.Count == 0)
        {
            return transform != null ? transform.position : new Vector3(0f, 0f, 0f);
        }
        if (p.Count == 1 || t <= 0f)
        {
            return p[0].position;
        }
        if (t >= 1f)
        {
            return p[p.Count - 1].position;
        }
        int segments = p.Count - 1;
        float scaled = t * segments;
        int segment = (int)scaled;
        if (segment >= segments)
        {
            segment = segments - 1;
        }
        float u = scaled - segment;
        BezierPoint from = p[segment];
        BezierPoint to = p[segment + 1];
        return Cubic(from.position, from.position + from.handle2, to.position + to.handle1, to.position, u);
    }

    private List<BezierPoint> Points()
    {
        if (points != null && points.Count > 0)
        {
            return points;
        }
        List<BezierPoint> children = new List<BezierPoint>();
        if (transform != null)
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                children.Add(new BezierPoint(transform.GetChild(i).position));
            }
        }
        return children;
    }

    private static Vector3 Cubic(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float s = 1f - t;
        return p0 * (s * s * s) + p1 * (3f * s * s * t) + p2 * (3f * s * t * t) + p3 * (t * t * t);
    }
}
