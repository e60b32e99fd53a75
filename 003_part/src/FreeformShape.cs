/*
 * Collects freeform path points, dropping any point that equals the one before it, and hands the
 * canvas a copy; it also tests whether a point set's bounding box, widened by a margin, covers the
 * shape's bounds.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using C1.Word.Objects;

internal class FreeformShape : RtfShape
{
	private bool _hasCurves;

	private List<PathPoint> _points;

	internal FreeformShape(RtfObject parent)
		: base(parent, ShapeKinds.Freeform)
	{
		_points = new List<PathPoint>();
	}

	public bool HasCurves
	{
		get { return _hasCurves; }
	}

	public void AddPoint(double x, double y)
	{
		int lidx = _points.Count - 1;
		// Points are compared after conversion to float, so consecutive duplicates at float
		// precision are not stored.
		if(lidx < 0 || _points[lidx].X != (float)x || _points[lidx].Y != (float)y)
			_points.Add(new PathPoint((float)x, (float)y));
	}

	public void AddCurvePoint(double x, double y)
	{
		int lidx = _points.Count - 1;
		if (lidx < 0 || _points[lidx].X != (float)x || _points[lidx].Y != (float)y)
		{
			_points.Add(new PathPoint((float)x, (float)y, true));
			// The flag is set only when a curve point is actually added.
			_hasCurves = true;
		}
	}

	internal void Draw(bool fill)
	{
		var canvas = Owner as RtfDrawingCanvas;
		var geom = _points.ToArray();
		canvas.DrawFigure(this, geom, fill);
	}

	internal bool IntersectsClip(System.Drawing.PointF[] pts)
	{
		// Two or fewer points never count as covering.
		if (pts.Length <= 2) return false;

		var x1 = double.MaxValue;
		var y1 = double.MaxValue;
		var x2 = double.MinValue;
		var y2 = double.MinValue;

		for(int i = 0; i < pts.Length; i++)
		{
			x1 = Math.Min(pts[i].X, x1);
			x2 = Math.Max(pts[i].X, x2);
			y1 = Math.Min(pts[i].Y, y1);
			y2 = Math.Max(pts[i].Y, y2);
		}

		var max = this.DashSize / 9525.0f;
		// Example: DashSize 19050 gives 2, and 20 with curves; results below 1 are raised to 1.
		max = Math.Max(max, 1.0f) * (this._hasCurves ? 10 : 1);
		// True only when the widened box contains the shape's whole rectangle.
		if(x1 - max <= X &&
			y1 - max <= Y && 
			x2 + max >= Right &&
			y2 + max >= Bottom)
			return true;

		return false;				
	}
}
