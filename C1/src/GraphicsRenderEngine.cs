/*
 * Turns a chart's drawing calls into operations on a C1Graphics surface. The setter methods
 * (SetFill, SetStroke, SetStrokeThickness, SetStrokePattern, SetFont) store state in fields that
 * later draw calls read, so state must be set before drawing. Every text call goes through
 * LayoutText, which resets the surface's shared text layout and adds the string with the current
 * format. Clips pushed by SetClipRect are kept in a list and released in reverse order on a null
 * clip or on Dispose.
 */
using System;
using System.Collections.Generic;
using C1.Chart;
using System.Drawing;
using System.Globalization;
using C1.Document;
using C1.Document.Util;
using C1.Interop;
using Point = C1.Interop.Point;
using Rect = C1.Interop.Rect;
using Color = System.Drawing.Color;

class GraphicsRenderEngine : ICustomRenderEngine, IDisposable
{
	private C1Graphics m_g;
	private bool m_fGdiCompatible;
	private C1Brush m_fill;
	private Color m_stroke;
	private double m_strokeThickness;
	private float[] m_strokePattern;
	private C1TextFormat m_format;
	/// <summary>
	/// Clip handles returned by SetClip, in the order they were pushed; null when no clip has been
	/// pushed.
	/// </summary>
	private List<C1Graphics.Clip> m_clipStack;

	public GraphicsRenderEngine(C1Graphics g, bool fGdiCompatible)
	{
		m_g = g;
		m_fGdiCompatible = fGdiCompatible;

		m_fill = new C1SolidBrush(C1Colors.Black);
		m_format.BackColor = C1Colors.Transparent;
		m_format.Culture = CultureInfo.CurrentUICulture;
		m_format.FontName = "Segoe UI";
		m_format.FontSize = 12;
		m_format.FontStretch = C1FontStretch.Normal;
		m_format.FontStyle = C1FontStyle.Normal;
		m_format.FontWeight = C1FontWeight.Normal;
		m_format.ForeColor = C1Colors.Black;
		m_format.TextDecoration = C1TextDecoration.None;
	}

	private C1TextLayout LayoutText(string text)
	{
		// The layout belongs to m_g and every text call reuses it, so each property is reset here;
		// otherwise MaxWidth or WordWrap set by an earlier DrawString or MeasureString would carry
		// into this call.
		var layout = m_g.TextLayout;
		layout.Clear();

		layout.MaxHeight = null;
		layout.MaxWidth = null;
		layout.GdiCompatible = m_fGdiCompatible;
		layout.Highlight = null;
		layout.VerticalLines = false;
		layout.WordWrap = false;
		layout.RightToLeft = false;
		layout.NewParagraph = true;
		layout.JustifyLastLine = false;
		layout.LinesAlign = AlignVertEnum.Top;
		layout.LineSpacing = 1;
		layout.TextAlign = AlignHorzEnum.Near;
		layout.TextAngle = 0;
		layout.TextIndent = 0;
		layout.WritingMode = WritingMode.Horizontal;
		layout.TextFitMode = TextFitMode.None;
		layout.AddText(text, m_format);

		return layout;
	}

	private void ClearClips()
	{
		if (m_clipStack != null)
		{
			// Disposes from the last pushed clip to the first, undoing clips in reverse order of
			// setting.
			for (int i = m_clipStack.Count - 1; i >= 0; --i)
			{
				m_clipStack[i].Dispose();
			}
			m_clipStack = null;
		}
	}

	public void Dispose()
	{
		ClearClips();
	}

	public void DrawImage(object image, double x, double y, double width, double height)
	{
	    // Only this image type is drawn; any other object is ignored.
	    if (image is GrapeCity.Documents.Drawing.Image bmp)
	    {
	        m_g.DrawImage(bmp, new Rect(x, y, width, height), null, ImageAlign.Default);
	    }
	}

	public void DrawEllipse(double cx, double cy, double rx, double ry)
	{
		// A zero or negative thickness skips the whole shape, fill included.
		if (m_strokeThickness <= 0)
			return;

		// Centre and radii become a bounding box: cx=10, cy=20, rx=5, ry=3 gives Rect(5, 17, 10,
		// 6).
		var r = new Rect(cx - rx, cy - ry, rx * 2, ry * 2);

		if (m_fill != null)
			m_g.FillEllipse(m_fill, r);

		if (m_strokePattern == null)
			m_g.DrawEllipse(r, m_stroke, m_strokeThickness);
		else
			m_g.DrawEllipse(r, m_stroke, m_strokeThickness, m_strokePattern);
	}

	public void DrawLine(double x0, double y0, double x1, double y1)
	{
		if (m_strokeThickness <= 0)
			return;

		if (m_strokePattern == null)
			m_g.DrawLine(x0, y0, x1, y1, m_stroke, m_strokeThickness);
		else
			m_g.DrawLine(x0, y0, x1, y1, m_stroke, m_strokeThickness, m_strokePattern);
	}

	public void DrawLines(double[] x, double[] y)
	{
		if (m_strokeThickness <= 0)
			return;

		// Fewer than two points cannot form a segment.
		if (x.Length <= 1 || y.Length <= 1)
			return;

		using (var path = m_g.CreatePath())
		{
			using (var sink = path.Open())
			{
				// A hollow start and an open end keep the polyline unfilled and not joined back to
				// its first point.
				sink.BeginFigure(new Point(x[0], y[0]), FigureBegin.Hollow);
				for (int i = 1; i < x.Length; ++i)
				{
					sink.AddLine(new Point(x[i], y[i]));
				}
				sink.EndFigure(FigureEnd.Open);
				sink.Close();
			}
			if (m_strokePattern == null)
				m_g.DrawPath(path, m_stroke, m_strokeThickness);
			else
				m_g.DrawPath(path, m_stroke, m_strokeThickness, m_strokePattern);
		}
	}

	public void DrawPolygon(double[] x, double[] y)
	{
		// Polygons skip the thickness check, so the fill is drawn even when the thickness is zero.
		if (x.Length <= 1 || y.Length <= 1)
			return;

		using (var path = m_g.CreatePath())
		{
			using (var sink = path.Open())
			{
				sink.BeginFigure(new Point(x[0], y[0]), FigureBegin.Filled);
				for (int i = 1; i < x.Length; ++i)
				{
					sink.AddLine(new Point(x[i], y[i]));
				}
				sink.EndFigure(FigureEnd.Closed);
				sink.Close();
			}
			if (m_fill != null)
				m_g.FillPath(m_fill, path);
			if (m_strokePattern == null)
				m_g.DrawPath(path, m_stroke, m_strokeThickness);
			else
				m_g.DrawPath(path, m_stroke, m_strokeThickness, m_strokePattern);
		}
	}

	public void DrawRect(double left, double top, double width, double height)
	{
		if (m_strokeThickness <= 0)
			return;

		var r = new Rect(left, top, width, height);
		if (m_fill != null)
		{
			m_g.FillRectangle(m_fill, r);
			// The outline is drawn only when its colour differs from the fill. The cast holds
			// because the constructor and SetFill only create solid brushes.
			if (!C1Colors.AreColorsEqual(m_stroke, ((C1SolidBrush)m_fill).Color))
			{
				if (m_strokePattern == null)
					m_g.DrawRectangle(r, m_stroke, m_strokeThickness);
				else
					m_g.DrawRectangle(r, m_stroke, m_strokeThickness, m_strokePattern);
			}
		}
		else
		{
			if (m_strokePattern == null)
				m_g.DrawRectangle(r, m_stroke, m_strokeThickness);
			else
				m_g.DrawRectangle(r, m_stroke, m_strokeThickness, m_strokePattern);
		}
	}

	public void DrawString(string s, _Rect rectLayout, TextWrapping wrapNew = TextWrapping.NoWrap)
	{
		var layout = LayoutText(s);
		Rect? clipRect = null;

		// Wrap limits the width and turns on wrapping. Any mode other than NoWrap also clips to
		// the rectangle, while NoWrap draws unclipped from the top-left corner.
		if (wrapNew == TextWrapping.Wrap)
		{
			layout.MaxWidth = rectLayout.Width;
			layout.WordWrap = true;
		}
		if (wrapNew != TextWrapping.NoWrap)
		{
			clipRect = new Rect(rectLayout.Left, rectLayout.Top, rectLayout.Width, rectLayout.Height);
		}

		// Disposing the returned clip handle ends the clip once drawing is done.
		using (m_g.SetClip(clipRect))
		{
			layout.MeasureAndDraw(m_g, rectLayout.Left, rectLayout.Top);
		}
	}

	public void DrawString(string s, _Point ptLayout)
	{
		var layout = LayoutText(s);
		layout.MeasureAndDraw(m_g, ptLayout.X, ptLayout.Y);
	}

	public void DrawStringRotated(string s, _Point ptLayout, _Point ptRotationCenter, double degree)
	{
		var layout = LayoutText(s);
		// Measured first so that layout.Height is known for the offset below.
		layout.MeasureAutoSize();
		layout.MeasureLayout();

		var saveTransformation = m_g.Transform;
		// The angle is negated and the rotation is combined with the saved transform, which is
		// restored after drawing.
		var matrixRotate = C1Graphics.GetRotatedMatrix((float)-degree, ptRotationCenter.X, ptRotationCenter.Y);
		matrixRotate = matrixRotate.Multiply(saveTransformation);
		m_g.Transform = matrixRotate;
		// ptLayout acts as the bottom-left of the text: for y=100 and a height of 16, the top is
		// drawn at 84.
		layout.Draw(m_g,ptLayout.X, ptLayout.Y - layout.Height);
		m_g.Transform = saveTransformation;
	}

	public _Size MeasureString(string s)
	{
		var layout = LayoutText(s);
		layout.MeasureAutoSize();
		return new _Size(layout.Width, layout.Height);
	}

	public _Size MeasureString(string s, _Size sizeWrap)
	{
		var layout = LayoutText(s);
		// Only the width is capped; the height of sizeWrap is not used.
		layout.MaxWidth = sizeWrap.Width;
		layout.WordWrap = true;
		layout.MeasureAutoSize();
		return new _Size(layout.Width, layout.Height);
	}

	public void SetClipRect(_Rect? rect)
	{
		if (rect.HasValue)
		{
			var r = rect.Value;
			// Each non-null call pushes one clip handle so that ClearClips can undo it later.
			var save = m_g.SetClip(new Rect(r.Left, r.Top, r.Width, r.Height));
			if (m_clipStack == null)
			{
				m_clipStack = new List<C1Graphics.Clip>();
			}
			m_clipStack.Add(save);
		}
		else
		{
			ClearClips();
		}
	}

	public void SetFill(object fill)
	{
		if (fill == null)
		{
			m_fill = null;
			m_format.ForeColor = C1Colors.Black;
			return;
		}

		// Colours arrive as ARGB ints, and 0 means no fill with black text. Non-null values that
		// are not ints leave the state unchanged.
		if (fill is int color)
		{
			if (color == 0)
			{
				m_fill = null;
				m_format.ForeColor = C1Colors.Black;
			}
			else
			{
				// The fill colour also becomes the text colour.
				m_format.ForeColor = C1Colors.FromArgb(color);
				m_fill = new C1SolidBrush(m_format.ForeColor);
			}
		}
	}

	public void SetFont(object font)
	{
		if (font is C1.Util.Font f)
		{
			m_format.FontName = f.Name;
			m_format.FontSize = f.Size;
			m_format.FontStyle = f.Italic ? C1FontStyle.Italic : C1FontStyle.Normal;
			m_format.FontWeight = f.Bold ? C1FontWeight.Bold : C1FontWeight.Normal;
			// The decoration is reset first, and then strikeout and underline are OR-ed in, so
			// both can apply together.
			m_format.TextDecoration = C1TextDecoration.None;
			if (f.Strikeout)
			{
				m_format.TextDecoration |= C1TextDecoration.Strikeout;
			}
			if (f.Underline)
			{
				m_format.TextDecoration |= C1TextDecoration.Underline;
			}
		}
	}

	public object SetOpacity(object param, double opacity)
	{
		if (param is int color)
		{
			C1Colors.FromArgb(color, out var _, out var r, out var g, out var b);
			// Alpha is replaced, not scaled: opacity 0.5 gives (byte)127.5 = 127 whatever the
			// original alpha was. Non-int values are returned unchanged.
			return C1Colors.ToArgb((byte)(255 * opacity), r, g, b);
		}
		else
		{
			return param;
		}
	}

	public void SetStroke(object stroke)
	{
		if (stroke == null)
		{
			m_stroke = C1Colors.Transparent;
			return;
		}
			
		if (stroke is int type)
		{
			// As with fill, 0 means transparent.
			m_stroke = (type != 0) ? C1Colors.FromArgb(type) : C1Colors.Transparent;
		}
	}

	public void SetStrokePattern(double[] pattern)
	{
		if (pattern == null)
		{
			m_strokePattern = null;
			return;
		}

		// A null pattern clears the dash array and gives solid lines; otherwise the values are
		// copied as floats for the draw calls.
		m_strokePattern = new float[pattern.Length];
		for (int i = 0; i < pattern.Length; ++i)
		{
			m_strokePattern[i] = (float)pattern[i];
		}
	}

	public void SetStrokeThickness(double strokeThickness)
	{
		m_strokeThickness = strokeThickness;
	}

	/// <summary>
	/// The engine keeps no per-chart state, so attaching and detaching do nothing.
	/// </summary>
	public void Attach(IChart chart) { }

	public void Detach() { }
}
