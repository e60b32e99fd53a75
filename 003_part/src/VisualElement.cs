/*
 * Lays out and paints a tree of visual elements into a flow document renderer that may be a C1 PDF
 * or Word document. Each element keeps its state as bits in one flags field. Arrange marks spread
 * up the parent chain and down into children, and Render clears them again. Font, colours and
 * style variants are resolved by walking from an element toward the root. Render calls
 * RenderContent, which calls DrawStyled to paint margin, shadow, border, background, back image
 * and value in that order. RenderChildren then offsets each child into the parent's rectangle and
 * turns pairs of hidden link markers into document links.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net;
using System.Reflection;
using C1.Pdf;
using C1.Util;
using C1.Word;
using GrapeCity.Documents.Drawing;
using GrapeCity.Documents.Imaging;
using GrapeCity.Documents.Text;
using ContentAlignment = C1.Util.ContentAlignment;
using Font = C1.Util.Font;
using FontStyle = C1.Util.FontStyle;
using StringFormat = C1.Util.StringFormat;
using StringFormatFlags = C1.Util.StringFormatFlags;

/// <summary>
/// Abstract base that keeps bounds, a parent link, a style and a flags bit set, and draws itself
/// through the renderer and context read from that style. Subclasses provide GetDisplayName. They
/// can hook OnFlagsChanged, OnActivatedChanged and OnDetached, and can override rendering,
/// measuring and the Style and EffectiveStyle properties.
/// </summary>
internal abstract class VisualElement : ElementBase
{
	/// <summary>
	/// Bits stored in the flags field. HasFlag needs every bit of a multi-bit argument to be set.
	/// Selected reads and writes the Focused bit, and InheritsState reads and writes the Deferred
	/// bit. Arrange and Render use ArrangeDone as the mark for work still pending.
	/// </summary>
	[Flags]
	public enum ElementFlags
	{
		ArrangeDone = 1,
		Visible = 2,
		WidthFixed = 4,
		HeightFixed = 8,
		Enabled = 0x10,
		Hovered = 0x20,
		Active = 0x40,
		Pinned = 0x80,
		InheritsState = 0x100,
		Focused = 0x200,
		Flipped = 0x400,
		StopPropagation = 0x800,
		Measured = 0x1000,
		Activated = 0x2000,
		Deferred = 0x4000,
		NeedsRelayout = 0x8000
	}

	/// <summary>
	/// Layer bits an element reports through Layer; the base class always reports Default (zero).
	/// </summary>
	[Flags]
	public enum ElementLayer
	{
		Default = 0,
		Back = 1,
		Front = 2
	}

	/// <summary>
	/// Position is relative to the parent, as ComputeBoundsIn and RenderChildren show by adding
	/// each ancestor's location. Width and height can be negative, because the Width and Height
	/// setters store any value.
	/// </summary>
	private RectangleF bounds;

	/// <summary>
	/// Set only through the Parent setter or SetParent; Root, the *InTree checks, style lookups and
	/// arrange marking all walk this link upward.
	/// </summary>
	private VisualElement parent;

	private ElementStyle style;

	/// <summary>
	/// Every flag change goes through SetFlagAndNotify, which reports the old value to
	/// OnFlagsChanged unless it is told not to.
	/// </summary>
	private ElementFlags flags;

	/// <summary>
	/// Starts at 96 and is only changed by SetDpi, which passes the new value down to all children.
	/// </summary>
	private int dpi;

	/// <summary>
	/// Read only by DrawStyled. When the style's bt is set, it picks which border sides are zeroed
	/// before drawing.
	/// </summary>
	private BorderKind border;

	public abstract string GetDisplayName();

	/// <summary>
	/// Style is assigned before any flag is set. At that point the ArrangeDone bit is clear, so the
	/// Style setter's RequestArrange runs one Arrange pass before Visible and the other default
	/// bits are switched on.
	/// </summary>
	protected VisualElement(ElementStyle style)
	{
		dpi = 96;
		// A null style is rejected here, but the Style setter accepts null later.
		Style = style ?? throw new ArgumentNullException("style");
		// Sets the default state in one call, so OnFlagsChanged is raised once with the previous
		// flags equal to zero. ArrangeDone, Hovered, Active, Focused, Flipped, StopPropagation,
		// Measured and Activated remain clear.
		SetFlag(ElementFlags.Visible | ElementFlags.WidthFixed | ElementFlags.HeightFixed | ElementFlags.Enabled | ElementFlags.Pinned | ElementFlags.InheritsState | ElementFlags.Deferred | ElementFlags.NeedsRelayout, true);
	}

	/// <summary>
	/// Renderer and Context are both read from the current style object, so assigning a different
	/// Style also changes where this element draws.
	/// </summary>
	public IFlowRendering Renderer => style.bb;

	public RenderContext Context => style.ba;

	public VisualElement Parent
	{
		get
		{
			return parent;
		}
		internal set
		{
			parent = value;
		}
	}

	/// <summary>
	/// Follows Parent links until one is null; an element with no parent is its own root.
	/// </summary>
	public VisualElement Root
	{
		get
		{
			VisualElement element = this;
			while (element.Parent != null)
			{
				element = element.Parent;
			}
			return element;
		}
	}

	/// <summary>
	/// The setter ignores the same instance. If the effective style in force before the change has
	/// baq set, Refresh is called before the swap. RequestArrange then marks the element unless an
	/// arrange is already pending.
	/// </summary>
	public virtual ElementStyle Style
	{
		get
		{
			return style;
		}
		set
		{
			if (value != style)
			{
				ElementStyle val = GetEffectiveStyle();
				if (val != null && val.baq)
				{
					Refresh();
				}
				style = value;
				RequestArrange();
			}
		}
	}

	/// <summary>
	/// GetEffectiveStyle returns the element's own style object or one of its variant fields, not a
	/// copy. Writing bf therefore changes that object, and every element sharing it sees the new
	/// value. When no style applies, the object returned by ElementStyle.dd is used.
	/// </summary>
	public virtual ElementStyle EffectiveStyle
	{
		get
		{
			ElementStyle obj = GetEffectiveStyle() ?? ElementStyle.dd;
			obj.bf = (flags & ElementFlags.Activated) != 0;
			return obj;
		}
	}

	public bool Visible
	{
		get
		{
			return HasFlag(ElementFlags.Visible);
		}
		// Only an actual change does anything. Hiding also clears Focused, and both showing and
		// hiding run a full Arrange with skipFloating true.
		set
		{
			if (SetFlag(ElementFlags.Visible, value))
			{
				if (!Visible)
				{
					SetFlag(ElementFlags.Focused, false);
				}
				Arrange(true, true);
			}
		}
	}

	/// <summary>
	/// True only if this element and every ancestor have the Visible bit. Unlike Rendered, it
	/// ignores Enabled and Active.
	/// </summary>
	public bool VisibleInTree
	{
		get
		{
			for (VisualElement element = this; element != null; element = element.Parent)
			{
				if (!element.Visible)
				{
					return false;
				}
			}
			return true;
		}
	}

	public bool Enabled
	{
		get
		{
			return HasFlag(ElementFlags.Enabled);
		}
		// On an actual change, disabling clears Focused on this element and its whole subtree
		// through ClearFocus. Enabling does not restore any focus.
		set
		{
			if (SetFlag(ElementFlags.Enabled, value))
			{
				if (!Enabled)
				{
					ClearFocus(this);
				}
				Refresh();
			}
		}
	}

	/// <summary>
	/// Recursive over the parent chain, and virtual, so a subclass can override it.
	/// GetEffectiveStyle, GetBackColor and GetFillColor use it to choose disabled variants.
	/// </summary>
	public virtual bool EnabledInTree => Enabled && (Parent == null || Parent.EnabledInTree);

	public bool Hovered
	{
		get
		{
			return HasFlag(ElementFlags.Hovered);
		}
		set
		{
			SetFlag(ElementFlags.Hovered, value);
		}
	}

	public bool Active
	{
		get
		{
			return HasFlag(ElementFlags.Active);
		}
		set
		{
			SetFlag(ElementFlags.Active, value);
		}
	}

	/// <summary>
	/// Requires the Active bit on this element only, plus the Enabled and Visible bits on every
	/// element up to the root.
	/// </summary>
	public bool Rendered
	{
		get
		{
			if (!Active)
			{
				return false;
			}
			for (VisualElement element = this; element != null; element = element.Parent)
			{
				if (!element.Enabled || !element.Visible)
				{
					return false;
				}
			}
			return true;
		}
	}

	/// <summary>
	/// When this is switched on while a parent exists, the parent's current Activated value is
	/// copied at once. SetParent copies it again on each attach.
	/// </summary>
	public bool InheritsState
	{
		get
		{
			return HasFlag(ElementFlags.Deferred);
		}
		set
		{
			if (SetFlag(ElementFlags.Deferred, value) && value && parent != null)
			{
				SetActivated(parent.Activated);
			}
		}
	}

	public bool Activated
	{
		get
		{
			return HasFlag(ElementFlags.Activated);
		}
		// Assigning Activated directly clears the Deferred bit that InheritsState reads, so the
		// element stops taking the parent's value on later attaches.
		set
		{
			SetFlag(ElementFlags.Deferred, false);
			SetActivated(value);
		}
	}

	/// <summary>
	/// OnActivatedChanged runs only when the bit actually changes. Its default reaction is
	/// RequestArrange.
	/// </summary>
	private void SetActivated(bool value)
	{
		if (SetFlag(ElementFlags.Activated, value))
		{
			OnActivatedChanged();
		}
	}

	protected virtual void OnActivatedChanged()
	{
		RequestArrange();
	}

	public bool Pinned
	{
		get
		{
			return HasFlag(ElementFlags.Pinned);
		}
		set
		{
			SetFlag(ElementFlags.Pinned, value);
		}
	}

	public bool NeedsRelayout
	{
		get
		{
			return HasFlag(ElementFlags.NeedsRelayout);
		}
		set
		{
			SetFlag(ElementFlags.NeedsRelayout, value);
		}
	}

	/// <summary>
	/// The early return compares against this element only. Otherwise the new value is written
	/// upward to each ancestor, stopping after the first element that has StopPropagation. For
	/// example, a child, a parent with StopPropagation and a grandparent: the child and the parent
	/// change, the grandparent does not.
	/// </summary>
	public bool Selected
	{
		get
		{
			return HasFlag(ElementFlags.Focused);
		}
		set
		{
			if (value == Selected)
			{
				return;
			}
			for (VisualElement element = this; element != null; element = element.Parent)
			{
				element.SetFlag(ElementFlags.Focused, value);
				if (element.HasFlag(ElementFlags.StopPropagation))
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// A change calls Refresh only when the style exists and has bd or df set, because
	/// GetEffectiveStyle consults Flipped only through those fields.
	/// </summary>
	public bool Flipped
	{
		get
		{
			return HasFlag(ElementFlags.Flipped);
		}
		set
		{
			if (SetFlag(ElementFlags.Flipped, value) && Style != null && (Style.bd != null || Style.df != null))
			{
				Refresh();
			}
		}
	}

	public RectangleF Bounds
	{
		get
		{
			return bounds;
		}
		// Assigning the whole rectangle requests an arrange when it differs. The Location, X, Y
		// and Offset members below change position without any arrange request.
		set
		{
			if (value != bounds)
			{
				bounds = value;
				RequestArrange();
			}
		}
	}

	public SizeF Size
	{
		get
		{
			return bounds.Size;
		}
		// Goes through the Width and Height setters, so each component rewrites its fixed bit from
		// its sign and may run Arrange.
		set
		{
			Width = value.Width;
			Height = value.Height;
		}
	}

	public RectangleF GetBoundsIn(VisualElement ancestor)
	{
		return ComputeBoundsIn(ancestor, false, false);
	}

	/// <summary>
	/// The result is in the coordinate space of ancestor: each intermediate parent's location is
	/// added, but not ancestor's own. For example, a child at (5,5) whose parent sits at (10,20)
	/// inside ancestor gives (15,25). With clip, the running rectangle is also intersected with
	/// each intermediate parent's g of its bounds. A null ancestor walks to the root and includes
	/// the root's location.
	/// </summary>
	public RectangleF ComputeBoundsIn(VisualElement ancestor, bool contentOnly, bool clip)
	{
		RectangleF rectangleF = Bounds;
		if (contentOnly)
		{
			rectangleF = EffectiveStyle.g(rectangleF);
		}
		VisualElement current = this;
		while (current.Parent != null && current.Parent != ancestor)
		{
			current = current.Parent;
			rectangleF.Offset(current.Bounds.Location);
			if (clip)
			{
				RectangleF rectangleF2 = current.EffectiveStyle.g(current.Bounds);
				rectangleF.Intersect(rectangleF2);
			}
		}
		// Reached when the walk ended at a root without meeting ancestor, meaning ancestor is not
		// on the chain. An empty rectangle is returned instead of partial coordinates.
		if (current.Parent != ancestor)
		{
			return RectangleF.Empty;
		}
		return rectangleF;
	}

	/// <summary>
	/// Uses the element's own size at the origin (0,0), so the result is local to this element, not
	/// to its parent.
	/// </summary>
	public RectangleF ContentBounds
	{
		get
		{
			RectangleF rectangleF = new RectangleF(Point.Empty, bounds.Size);
			return EffectiveStyle.g(rectangleF);
		}
	}

	public float Width
	{
		get
		{
			return bounds.Width;
		}
		set
		{
			// The sign of the value rewrites the WidthFixed bit without raising OnFlagsChanged: a
			// negative width sets it, zero or a positive width clears it. ApplyWidth and
			// TryApplySize only change the width while that bit is set. The constructor sets it.
			SetFlagAndNotify(ElementFlags.WidthFixed, value < 0f, false);
			if (bounds.Width != value)
			{
				bounds.Width = value;
				Arrange(true, true);
			}
		}
	}

	public float Height
	{
		get
		{
			return bounds.Height;
		}
		set
		{
			SetFlagAndNotify(ElementFlags.HeightFixed, value < 0f, false);
			if (bounds.Height != value)
			{
				bounds.Height = value;
				Arrange(true, true);
			}
		}
	}

	public PointF Location
	{
		get
		{
			return bounds.Location;
		}
		set
		{
			bounds.Location = value;
		}
	}

	public float X
	{
		get
		{
			return bounds.X;
		}
		set
		{
			bounds.X = value;
		}
	}

	public float Y
	{
		get
		{
			return bounds.Y;
		}
		set
		{
			bounds.Y = value;
		}
	}

	public void Offset(float dx, float dy)
	{
		bounds.Offset(dx, dy);
	}

	public bool Arranged => HasFlag(ElementFlags.ArrangeDone);

	/// <summary>
	/// With invalidate true, this sets ArrangeDone on the element, on each visible ancestor up to
	/// the first hidden one, and on children not yet marked. Refresh runs when there is no parent
	/// or the parent was not marked before this call. With invalidate false, only this element's
	/// bit is cleared.
	/// </summary>
	public void Arrange(bool invalidate, bool skipFloating)
	{
		SetFlag(ElementFlags.ArrangeDone, invalidate);
		// Read before the loop below marks the ancestors. Otherwise the parent would always appear
		// marked and the Refresh branch could never run for a child.
		bool flag = Parent == null || !Parent.Arranged;
		if (invalidate)
		{
			// The walk stops at the first hidden ancestor, so elements above a hidden subtree are
			// not marked by changes inside it.
			for (VisualElement element = Parent; element != null && element.Visible; element = element.Parent)
			{
				element.SetFlag(ElementFlags.ArrangeDone, true);
			}
			MarkChildrenForArrange(skipFloating);
		}
		if (flag && invalidate)
		{
			Refresh();
		}
	}

	/// <summary>
	/// With update false the element's own pending mark is cleared and nothing else changes; Clone,
	/// ResetArrangement and SetBoundsAndReset use it that way. With true it marks like Arrange but
	/// includes floating children.
	/// </summary>
	public void Rearrange(bool update)
	{
		Arrange(update, false);
	}

	/// <summary>
	/// Skips elements whose ArrangeDone bit is already set, so repeated style or bounds changes
	/// before a render mark the tree only once.
	/// </summary>
	public void RequestArrange()
	{
		if (!HasFlag(ElementFlags.ArrangeDone))
		{
			Rearrange(true);
		}
	}

	/// <summary>
	/// Adds the j component of three style insets (cd, cf and ci) to the font size inherited
	/// through GetFontSize. For example, values 2, 1 and 3 with a 10-point font give 16.
	/// </summary>
	public virtual float VerticalPadding
	{
		get
		{
			ElementStyle val = EffectiveStyle;
			return val.cd.j + val.cf.j + val.ci.j + GetFontSize(this);
		}
	}

	public virtual ElementLayer Layer => ElementLayer.Default;

	internal BorderKind Border
	{
		get
		{
			return border;
		}
		set
		{
			border = value;
		}
	}

	/// <summary>
	/// True only for a ContainerElement whose list q has at least one entry. Every child walk in
	/// this class first checks this before casting.
	/// </summary>
	public bool HasChildren => this is ContainerElement container && container.q.Count > 0;

	/// <summary>
	/// When bd is null, the first matching variant wins, in this order: dh when disabled anywhere
	/// in the tree, dg when both selected and flipped, df when flipped, de when selected. Otherwise
	/// the base style is returned. When bd is set, the base style is returned regardless of state.
	/// </summary>
	public ElementStyle GetEffectiveStyle()
	{
		if (style != null && style.bd == null)
		{
			// Disabled takes priority, so a selected and flipped element that is disabled in the
			// tree still gets dh when dh exists.
			if (style.dh != null && !EnabledInTree)
			{
				return style.dh;
			}
			if (style.dg != null && Selected && Flipped)
			{
				return style.dg;
			}
			if (Flipped && style.df != null)
			{
				return style.df;
			}
			if (Selected && style.de != null)
			{
				return style.de;
			}
		}
		return style;
	}

	/// <summary>
	/// MemberwiseClone copies fields shallowly, so bounds, flags and the style reference are shared
	/// values in the copy. The clone is detached from any parent. When children exist, each is
	/// cloned recursively into a fresh list through the container's h method, with null entries
	/// passed as null.
	/// </summary>
	public virtual VisualElement Clone()
	{
		VisualElement obj = (VisualElement)MemberwiseClone();
		obj.parent = null;
		if (HasChildren)
		{
			ContainerElement container = obj as ContainerElement;
			container.q = new List<VisualElement>();
			foreach (VisualElement item in ((ContainerElement)this).q)
			{
				container.h(item?.Clone());
			}
		}
		// Clears the pending arrange mark that may have been copied along with the flags.
		obj.Rearrange(false);
		return obj;
	}

	public virtual void ResetArrangement()
	{
		Rearrange(false);
	}

	/// <summary>
	/// Clears any pending arrange mark first. Nothing is drawn when the rectangle has no positive
	/// area, the element is hidden, or the rectangle falls outside the renderer's current clip.
	/// Content is drawn before children, so children paint on top.
	/// </summary>
	public virtual void Render(RectangleF rect)
	{
		if (Arranged)
		{
			ResetArrangement();
		}
		if (!(rect.Width <= 0f) && !(rect.Height <= 0f) && Visible && Renderer.ClipRect.IntersectsWith(rect))
		{
			RenderContent(rect);
			if (HasChildren)
			{
				RenderChildren(rect);
			}
		}
	}

	/// <summary>
	/// Children are drawn in list order, so later children paint over earlier ones. A hidden
	/// LinkElement starts a link with its text a. Visible children drawn after it enlarge the
	/// link's bounds. The next hidden LinkElement with the same text and non-empty bounds emits the
	/// link, and any following marker closes the open link whether or not it matched.
	/// </summary>
	public virtual void RenderChildren(RectangleF rect)
	{
		if (!HasChildren)
		{
			return;
		}
		// When the effective style's cu is set, child drawing is clipped to g of the parent
		// rectangle. The matching pop at the end depends on cu reading the same value both times.
		if (EffectiveStyle.cu)
		{
			Renderer.PushClipRect(EffectiveStyle.g(rect));
		}
		string link = string.Empty;
		RectangleF linkBounds = RectangleF.Empty;
		List<VisualElement> list = ((ContainerElement)this).q;
		for (int i = 0; i < list.Count; i++)
		{
			VisualElement child = list[i];
			// A child's bounds are relative to the parent, so they are shifted by the parent's
			// drawing location. For example, a child at (5,5) under a parent drawn at (100,200) is
			// drawn at (105,205). Children outside the clip are skipped entirely.
			if (child.Visible)
			{
				RectangleF childBounds = child.Bounds;
				childBounds.Offset(rect.Location);
				if (Renderer.ClipRect.IntersectsWith(childBounds))
				{
					// Only children that are actually drawn while a link is open extend the link
					// area. For example, children at (0,0,10,10) and (10,0,10,10) between two
					// markers give (0,0,20,10) before the parent offset.
					if (!string.IsNullOrEmpty(link))
					{
						linkBounds = (linkBounds.IsEmpty ? childBounds : RectangleF.Union(linkBounds, childBounds));
					}
					child.Render(childBounds);
				}
				continue;
			}
			// Hidden children that are not link markers are skipped and do not affect an open
			// link.
			if (!(child is LinkElement linkElement))
			{
				continue;
			}
			// The first marker opens a link. Bounds are reset only for text that is not
			// whitespace.
			if (string.IsNullOrEmpty(link))
			{
				link = linkElement.a;
				if (!string.IsNullOrWhiteSpace(link))
				{
					linkBounds = RectangleF.Empty;
				}
				continue;
			}
			// The PDF renderer receives the collected rectangle with the link. The Word renderer
			// receives only the link text. Other renderers get no link.
			if (link == linkElement.a && linkBounds != RectangleF.Empty)
			{
				if (Renderer is C1PdfDocument)
				{
					((C1PdfDocument)Renderer).AddLink(link, linkBounds);
				}
				else if (Renderer is C1WordDocument)
				{
					((C1WordDocument)Renderer).AddLink(link);
				}
			}
			// Reached for every closing marker, including one with different text or empty bounds.
			// Such a marker does not open a new link itself.
			link = string.Empty;
		}
		if (EffectiveStyle.cu)
		{
			((IRendering)Renderer).PopClip();
		}
	}

	public virtual void RenderContent(RectangleF rect)
	{
		DrawStyled(EffectiveStyle, null, rect);
	}

	/// <summary>
	/// Starts at the parent, so the element itself never matches. Subclasses of type also match,
	/// through IsAssignableFrom.
	/// </summary>
	public VisualElement FindAncestorByType(Type type)
	{
		for (VisualElement element = Parent; element != null; element = element.Parent)
		{
			if (type.IsAssignableFrom(element.GetType()))
			{
				return element;
			}
		}
		return null;
	}

	public T FindAncestor<T>() where T : VisualElement
	{
		return FindAncestorByType(typeof(T)) as T;
	}

	public virtual Point GetContentOffset()
	{
		return Point.Empty;
	}

	/// <summary>
	/// Unlike FindAncestorByType, this includes the element itself, so x.HasAncestor(x) is true.
	/// </summary>
	public bool HasAncestor(VisualElement ancestor)
	{
		for (VisualElement element = this; element != null; element = element.Parent)
		{
			if (element == ancestor)
			{
				return true;
			}
		}
		return false;
	}

	public void Refresh()
	{
	}

	/// <summary>
	/// Stops as soon as the stored dpi already equals newDpi, so a subtree that was already updated
	/// is not walked again. Otherwise the element re-arranges and the call is passed to each
	/// non-null child.
	/// </summary>
	protected virtual void SetDpi(int oldDpi, int newDpi)
	{
		if (dpi == newDpi)
		{
			return;
		}
		dpi = newDpi;
		Arrange(true, true);
		if (this is ContainerElement container && container.q != null)
		{
			foreach (VisualElement item in container.q)
			{
				item?.SetDpi(oldDpi, newDpi);
			}
		}
	}

	public virtual void OnEnter(EventArgs e)
	{
		Selected = true;
	}

	public virtual void OnValidating(CancelEventArgs e)
	{
	}

	protected virtual void OnFlagsChanged(ElementFlags previous)
	{
	}

	protected virtual void OnDetached()
	{
	}

	/// <summary>
	/// These three overloads differ only in the style and width passed on. A width of -1 means the
	/// text is not wrapped.
	/// </summary>
	public SizeF MeasureText(object value)
	{
		return MeasureContent(Style, value, -1f);
	}

	public SizeF MeasureTextWithStyle(ElementStyle style, object value)
	{
		return MeasureContent(style, value, -1f);
	}

	public SizeF MeasureTextWithWidth(object value, float width)
	{
		return MeasureContent(Style, value, width);
	}

	/// <summary>
	/// An Image reports its pixel size. A byte array that decodes reports the decoded size, and the
	/// temporary image is disposed. Any other value, or bytes that fail to decode, are measured as
	/// text. The font always comes from GetFont(this), not from the style argument.
	/// </summary>
	public SizeF MeasureContent(ElementStyle style, object value, float width)
	{
		if (value is GrapeCity.Documents.Drawing.Image image)
		{
			return new SizeF(image.Width, image.Height);
		}
		if (value is byte[] bytes)
		{
			GrapeCity.Documents.Drawing.Image image2 = LoadImageFromBytes(bytes);
			if (image2 != null)
			{
				SizeF size = new SizeF(image2.Width, image2.Height);
				image2.Dispose();
				return size;
			}
		}
		Font font = GetFont(this);
		// With a style, the value is formatted by the style's m method; without one, ToString is
		// used.
		string text = ((style == null) ? value.ToString() : style.m(value));
		bool isEmpty = text == null || text.Length == 0;
		// Empty text is measured as "0" so the result still has one line's height, and the width
		// is zeroed afterwards. For example, an empty value gives (0, line height).
		if (isEmpty)
		{
			text = "0";
			width = -1f;
		}
		// Any negative width, such as -5, becomes -1 before reaching MeasureString.
		if (width < 0f)
		{
			width = -1f;
		}
		// Trailing line breaks are dropped so they do not add an empty extra line to the measured
		// height.
		text = text.TrimEnd(new char[2] { '\n', '\r' });
		SizeF result;
		if (style != null)
		{
			// MeasureTrailingSpaces is switched on only for this call, so trailing spaces count
			// toward the width, and switched off again afterwards.
			StringFormat cm = style.cm;
			cm.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces;
			result = MeasureString(text, font, width, cm);
			cm.FormatFlags &= ~StringFormatFlags.MeasureTrailingSpaces;
		}
		else
		{
			result = MeasureString(text, font, width, StringFormat.GenericDefault);
		}
		if (isEmpty)
		{
			result.Width = 0f;
		}
		return result;
	}

	public static Font GetFont(VisualElement element)
	{
		return GetStyle(element).ca;
	}

	/// <summary>
	/// Returns the effective style of the nearest element, starting with this one, whose style has
	/// a non-null ca. If none is found, ElementStyle.dd is returned. GetFont and GetFontSize rely
	/// on this walk.
	/// </summary>
	public static ElementStyle GetStyle(VisualElement element)
	{
		for (VisualElement current = element; current != null; current = current.Parent)
		{
			ElementStyle currentStyle = current.GetEffectiveStyle();
			if (currentStyle != null && currentStyle.ca != null)
			{
				return currentStyle;
			}
		}
		return ElementStyle.dd;
	}

	/// <summary>
	/// Uses the same walk as GetStyle but returns cb from the style it finds, so size and font
	/// always come from the same style.
	/// </summary>
	internal static float GetFontSize(VisualElement element)
	{
		while (element != null)
		{
			ElementStyle currentStyle = element.GetEffectiveStyle();
			if (currentStyle != null && currentStyle.ca != null)
			{
				return currentStyle.cb;
			}
			element = element.Parent;
		}
		return ElementStyle.dd.cb;
	}

	/// <summary>
	/// Color.Empty is replaced with Magenta; any other colour, including a transparent one, passes
	/// through unchanged.
	/// </summary>
	private static Color FallbackColor(Color color)
	{
		if (Color.Empty.Equals(color))
		{
			color = Color.Magenta;
		}
		return color;
	}

	/// <summary>
	/// Returns bh of the nearest effective style whose bh alpha is above zero. DrawText passes this
	/// colour to DrawString.
	/// </summary>
	internal static Color GetBackColor(VisualElement element)
	{
		for (VisualElement current = element; current != null; current = current.Parent)
		{
			ElementStyle currentStyle = current.GetEffectiveStyle();
			if (currentStyle == null || currentStyle.bh.A <= 0)
			{
				continue;
			}
			// The disabled grey is used only when the found style is that element's base Style
			// object, not a state variant such as dh. A disabled variant's own colour is therefore
			// kept.
			if (currentStyle == current.Style && !element.EnabledInTree)
			{
				return Color.DarkGray;
			}
			return currentStyle.bh;
		}
		// No element in the chain had a visible colour. A disabled element still gets DarkGray,
		// while an enabled one falls back to the default style's bh.
		if (!element.EnabledInTree)
		{
			return Color.DarkGray;
		}
		return ElementStyle.dd.bh;
	}

	/// <summary>
	/// Like GetBackColor, with two differences. A style with bd set ends the walk immediately, even
	/// if its colour is transparent, and an empty colour becomes Magenta. The ignoreEnabled
	/// argument suppresses the disabled grey both inside the walk and at the fallback.
	/// </summary>
	public static Color GetFillColor(VisualElement element, bool ignoreEnabled = false)
	{
		for (VisualElement current = element; current != null; current = current.Parent)
		{
			ElementStyle currentStyle = current.GetEffectiveStyle();
			if (currentStyle == null)
			{
				continue;
			}
			if (currentStyle.bd != null)
			{
				return FallbackColor(currentStyle.bh);
			}
			if (currentStyle.bh.A > 0)
			{
				if (currentStyle == current.Style && !element.EnabledInTree && !ignoreEnabled)
				{
					return Color.DarkGray;
				}
				return currentStyle.bh;
			}
		}
		if (!element.EnabledInTree && !ignoreEnabled)
		{
			return Color.DarkGray;
		}
		return ElementStyle.dd.bh;
	}

	/// <summary>
	/// Returns bi from the nearest effective style that has no bd and a bi alpha above zero. Styles
	/// with bd set are skipped, not returned, and the default style's bi is the fallback.
	/// </summary>
	public static Color GetShadowColor(VisualElement element)
	{
		while (element != null)
		{
			ElementStyle currentStyle = element.GetEffectiveStyle();
			if (currentStyle != null)
			{
				Color empty = Color.Empty;
				if (currentStyle.bd == null)
				{
					empty = currentStyle.bi;
				}
				if (empty.A > 0)
				{
					return empty;
				}
			}
			element = element.Parent;
		}
		return ElementStyle.dd.bi;
	}

	/// <summary>
	/// Paints in a fixed order so later layers cover earlier ones. The margin is removed first,
	/// then the shadow is drawn. Borders follow when cf is not k, then the background inside the
	/// borders, then the back image inside its padding. Last comes the value, inset further by ce.
	/// Each inner step works on the rectangle left over by the previous one.
	/// </summary>
	public void DrawStyled(ElementStyle style, object value, RectangleF rect)
	{
		Insets margin = style.cj;
		rect = margin.d(rect, false);
		// The shadow uses the rectangle after the margin but before the borders, so the border and
		// background then paint over it.
		if (style.o())
		{
			DrawShadow(style, rect);
		}
		Insets borders = style.cf;
		if (!borders.k)
		{
			// When bf is set, the border insets are replaced by e of themselves. EffectiveStyle
			// copies the Activated bit into bf.
			if (style.bf)
			{
				borders = borders.e();
			}
			if (style.bt)
			{
				// Border zeroes i for kind b, both g and i for kind c, and g for kind d. Other
				// kinds leave all four widths unchanged.
				switch (Border)
				{
				case BorderKind.b:
					borders.i = 0f;
					break;
				case BorderKind.c:
					borders.g = (borders.i = 0f);
					break;
				case BorderKind.d:
					borders.g = 0f;
					break;
				}
				Color borderColor = style.bu;
				// CreatePen returns a pen only for line kinds a, b, e and k. Kinds c, d and any
				// others get null and take the filled-path branch below.
				GrapeCity.Documents.Drawing.Pen pen = CreatePen(borderColor, borders.m, style.bo);
				if (pen != null)
				{
					// A visible single border colour outlines the rounded or rectangular path of
					// the border's inner rectangle with the pen. Otherwise the per-side colours
					// bv, bw, bx and by are each drawn as two bands.
					if (borderColor.A > 0)
					{
						using (GeometryPath path = CreateOutlinePath(style, borders.d(rect, false)))
						{
							path.a(Renderer, pen);
						}
					}
					else
					{
						if (style.bv.A > 0)
						{
							pen.Color = style.bv;
							using (GeometryPath path = CreateOuterTopLeftPath(rect, borders))
							{
								path.Draw(Renderer);
							}
							using (GeometryPath path = CreateInnerBottomRightPath(rect, borders))
							{
								path.Draw(Renderer);
							}
						}
						if (style.bw.A > 0)
						{
							pen.Color = style.bw;
							using (GeometryPath path = CreateOuterTopLeftPath(rect, borders))
							{
								path.Draw(Renderer);
							}
							using (GeometryPath path = CreateInnerTopLeftPath(rect, borders))
							{
								path.Draw(Renderer);
							}
						}
						if (style.bx.A > 0)
						{
							pen.Color = style.bx;
							using (GeometryPath path = CreateInnerTopLeftPath(rect, borders))
							{
								path.Draw(Renderer);
							}
							using (GeometryPath path = CreateOuterBottomRightPath(rect, borders))
							{
								path.Draw(Renderer);
							}
						}
						if (style.by.A > 0)
						{
							pen.Color = style.by;
							using (GeometryPath path = CreateInnerBottomRightPath(rect, borders))
							{
								path.Draw(Renderer);
							}
							using (GeometryPath path = CreateOuterBottomRightPath(rect, borders))
							{
								path.Draw(Renderer);
							}
						}
					}
				}
				else
				{
					// The base colour defaults to white. A visible non-black border colour, or
					// kind j, moves the border colour into the base colour and turns the border
					// colour to black with the same alpha. For example, (255,200,100,50) becomes
					// base (200,100,50) and border (255,0,0,0). With kind j and a transparent
					// border colour, Blend makes the border opaque black.
					Color color = Color.White;
					if ((borderColor.A > 0 && borderColor != Color.Black) || style.bo == cw.j)
					{
						color = borderColor;
						borderColor = Blend(borderColor, Color.Black, 255);
					}
					switch (style.bo)
					{
					// When the border colour is visible, two outlines are drawn with a solid pen
					// one fifth of the border width: one on the inner rectangle and one on the
					// outer rectangle. Otherwise each side with a visible colour gets a pair of
					// plain lines through the renderer, one at the inner edge and one at the outer
					// edge.
					case cw.c:
					{
						if (borderColor.A > 0)
						{
							pen = CreatePen(color, borders.m / 5f, cw.k);
							using (GeometryPath path = CreateOutlinePath(style, borders.d(rect, false)))
							{
								path.a(Renderer, pen);
							}
							using (GeometryPath path = CreateOutlinePath(style, rect))
							{
								path.a(Renderer, pen);
							}
							break;
						}
						if (style.bv.A > 0)
						{
							Renderer.DrawLine(rect.Left + borders.g, rect.Top + borders.h, rect.Left + borders.g, rect.Bottom - borders.j);
							Renderer.DrawLine(rect.Left, rect.Top, rect.Left, rect.Bottom);
						}
						if (style.bw.A > 0)
						{
							Renderer.DrawLine(rect.Left + borders.g, rect.Top + borders.h, rect.Right - borders.i, rect.Top + borders.h);
							Renderer.DrawLine(rect.Left, rect.Top, rect.Right, rect.Top);
						}
						if (style.bx.A > 0)
						{
							Renderer.DrawLine(rect.Right - borders.i, rect.Top + borders.h, rect.Right - borders.i, rect.Bottom - borders.j);
							Renderer.DrawLine(rect.Right, rect.Top, rect.Right, rect.Bottom);
						}
						if (style.by.A > 0)
						{
							Renderer.DrawLine(rect.Left + borders.g, rect.Bottom - borders.j, rect.Right - borders.i, rect.Bottom - borders.j);
							Renderer.DrawLine(rect.Left, rect.Bottom, rect.Right, rect.Bottom);
						}
						break;
					}
					// The bevel kinds d, f, h and i each fill four bands (outer top-left, inner
					// top-left, inner bottom-right, outer bottom-right) with colours from Blend.
					// They differ only in the blend amounts. For d the amounts are 164, 255, 164
					// and 255 from the border colour toward the base colour, or per-side pairs
					// when the border colour is transparent.
					case cw.d:
						if (borderColor.A > 0)
						{
							using (GeometryPath path = CreateOuterTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 164));
							}
							using (GeometryPath path = CreateInnerTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 255));
							}
							using (GeometryPath path = CreateInnerBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 164));
							}
							using (GeometryPath path = CreateOuterBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 255));
							}
						}
						else
						{
							using (GeometryPath path = CreateOuterTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(style.bw, style.bv, 164));
							}
							using (GeometryPath path = CreateInnerTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(style.bw, style.bx, 255));
							}
							using (GeometryPath path = CreateInnerBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(style.by, style.bv, 164));
							}
							using (GeometryPath path = CreateOuterBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(style.by, style.bx, 255));
							}
						}
						break;
					// Uses the amounts 164, 96, 240 and 255. For example, blending black toward
					// white at 96 gives 96 in each channel, because 0 + 255*96/255 = 96.
					case cw.f:
						if (borderColor.A > 0)
						{
							using (GeometryPath path = CreateOuterTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 164));
							}
							using (GeometryPath path = CreateInnerTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 96));
							}
							using (GeometryPath path = CreateInnerBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 240));
							}
							using (GeometryPath path = CreateOuterBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 255));
							}
						}
						else
						{
							using (GeometryPath path = CreateOuterTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(style.bw, style.bv, 164));
							}
							using (GeometryPath path = CreateInnerTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(style.bw, style.bx, 96));
							}
							using (GeometryPath path = CreateInnerBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(style.by, style.bv, 240));
							}
							using (GeometryPath path = CreateOuterBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(style.by, style.bx, 255));
							}
						}
						break;
					// Uses the amounts 240, 255, 164 and 96. The transparent-border branch uses 96
					// and 0 instead, so its inner top-left and outer bottom-right bands keep the
					// first colour unchanged.
					case cw.h:
						if (borderColor.A > 0)
						{
							using (GeometryPath path = CreateOuterTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 240));
							}
							using (GeometryPath path = CreateInnerTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 255));
							}
							using (GeometryPath path = CreateInnerBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 164));
							}
							using (GeometryPath path = CreateOuterBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 96));
							}
						}
						else
						{
							using (GeometryPath path = CreateOuterTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(style.bw, style.bv, 96));
							}
							using (GeometryPath path = CreateInnerTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(style.bw, style.bx, 0));
							}
							using (GeometryPath path = CreateInnerBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(style.by, style.bv, 96));
							}
							using (GeometryPath path = CreateOuterBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(style.by, style.bx, 0));
							}
						}
						break;
					// Alternates the amounts 196 and 128 between the four bands.
					case cw.i:
						if (borderColor.A > 0)
						{
							using (GeometryPath path = CreateOuterTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 196));
							}
							using (GeometryPath path = CreateInnerTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 128));
							}
							using (GeometryPath path = CreateInnerBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 196));
							}
							using (GeometryPath path = CreateOuterBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(borderColor, color, 128));
							}
						}
						else
						{
							using (GeometryPath path = CreateOuterTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(style.bw, style.bv, 196));
							}
							using (GeometryPath path = CreateInnerTopLeftPath(rect, borders))
							{
								path.b(Renderer, Blend(style.bw, style.bx, 128));
							}
							using (GeometryPath path = CreateInnerBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(style.by, style.bv, 196));
							}
							using (GeometryPath path = CreateOuterBottomRightPath(rect, borders))
							{
								path.b(Renderer, Blend(style.by, style.bx, 128));
							}
						}
						break;
					// Kind j and any kind not listed fill two full-width L-shaped bands. Without a
					// visible border colour, each side with a visible colour fills its own
					// trapezoid instead.
					case cw.j:
					default:
					{
						if (borderColor.A > 0)
						{
							// The two halves get different shades when the colours differ. For
							// example, black to (200,100,50) at 220 gives (172,86,43), and at 290
							// gives (227,113,56). Amounts above 255 extrapolate beyond the target
							// and are clamped to 0 to 255.
							if (borderColor.ToArgb() != color.ToArgb())
							{
								using (GeometryPath path = CreateTopLeftPath(rect, borders))
								{
									path.b(Renderer, Blend(borderColor, color, 220));
								}
								using (GeometryPath path = CreateBottomRightPath(rect, borders))
								{
									path.b(Renderer, Blend(borderColor, color, 290));
								}
							}
							else
							{
								using (GeometryPath path = CreateTopLeftPath(rect, borders))
								{
									path.b(Renderer, color);
								}
								using (GeometryPath path = CreateBottomRightPath(rect, borders))
								{
									path.b(Renderer, color);
								}
							}
							break;
						}
						// Each side's trapezoid is filled separately, so sides with a transparent
						// colour leave a gap.
						if (style.bv.A > 0)
						{
							using (GeometryPath path = CreateLeftEdgePath(rect, borders))
							{
								path.b(Renderer, style.bv);
							}
						}
						if (style.bw.A > 0)
						{
							using (GeometryPath path = CreateTopEdgePath(rect, borders))
							{
								path.b(Renderer, style.bw);
							}
						}
						if (style.bx.A > 0)
						{
							using (GeometryPath path = CreateRightEdgePath(rect, borders))
							{
								path.b(Renderer, style.bx);
							}
						}
						if (style.by.A > 0)
						{
							using (GeometryPath path = CreateBottomEdgePath(rect, borders))
							{
								path.b(Renderer, style.by);
							}
						}
						break;
					}
					}
				}
			}
		}
		// The border insets are removed even when no border was drawn. The background and value
		// therefore always start inside cf, or inside e of cf when bf applied.
		rect = borders.d(rect, false);
		if (rect.Width > 0f && rect.Height > 0f)
		{
			Color backColor = style.bi;
			if (backColor.A > 0)
			{
				// When ch is k, a plain rectangle is filled with a transparent stroke. Otherwise
				// the rounded outline from AddRoundedFigure, inset by the border widths, is
				// filled.
				if (style.ch.k)
				{
					Renderer.SetStroke(Color.Transparent);
					Renderer.SetFill(backColor);
					Renderer.DrawRect(rect.X, rect.Y, rect.Width, rect.Height);
				}
				else
				{
					using GeometryPath path = CreateRoundedPath(style, rect, borders);
					path.b(Renderer, backColor);
				}
			}
			GrapeCity.Documents.Drawing.Image backImage = style.bj;
			if (backImage != null)
			{
				// The padding bn moves the image origin by g and h and shrinks the size by m and
				// l. The image is drawn only when both remaining sides are positive, and it is
				// never drawn in the disabled state.
				RectangleF r = rect;
				Insets padding = style.bn;
				r.X += padding.g;
				r.Y += padding.h;
				r.Width -= padding.m;
				r.Height -= padding.l;
				if (r.Width > 0f && r.Height > 0f)
				{
					DrawImageScaled(backImage, r, style.bl, style.bk, false, style.bf, style.dc);
				}
			}
		}
		// A null value ends painting after the background; DrawValue itself returns early on empty
		// strings.
		if (value != null)
		{
			rect = style.ce.d(rect, false);
			if (rect.Width > 0f && rect.Height > 0f)
			{
				DrawValue(style, value, rect);
			}
		}
	}

	/// <summary>
	/// Pens start solid with flat caps. Kind a becomes dashed with the pattern 2,1, kind b dotted,
	/// kind e transparent, and kind k stays solid. Kinds c, d and every kind not listed return
	/// null, which DrawStyled treats as the filled-band styles.
	/// </summary>
	private static GrapeCity.Documents.Drawing.Pen CreatePen(Color color, float width, cw line)
	{
		GrapeCity.Documents.Drawing.DashStyle dashStyle = GrapeCity.Documents.Drawing.DashStyle.Solid;
		GrapeCity.Documents.Drawing.PenLineCap lineCap = GrapeCity.Documents.Drawing.PenLineCap.Flat;
		float[] array = null;
		switch (line)
		{
		case cw.a:
			dashStyle = GrapeCity.Documents.Drawing.DashStyle.Dash;
			array = new float[2] { 2f, 1f };
			break;
		case cw.b:
			dashStyle = GrapeCity.Documents.Drawing.DashStyle.Dot;
			break;
		case cw.c:
		case cw.d:
			return null;
		case cw.e:
			color = Color.Transparent;
			break;
		case cw.k:
			dashStyle = GrapeCity.Documents.Drawing.DashStyle.Solid;
			break;
		default:
			return null;
		}
		return new GrapeCity.Documents.Drawing.Pen(color, width)
		{
			DashStyle = dashStyle,
			LineCap = lineCap,
			DashPattern = array
		};
	}

	/// <summary>
	/// Strings starting with "&lt;svg" are drawn as SVG markup. Other strings become text whose
	/// rotation is chosen by cl, and images or decodable byte arrays become pictures. Any other
	/// value is formatted to text. Nothing is drawn for an empty string, or for a cl value other
	/// than a, b or c.
	/// </summary>
	private void DrawValue(ElementStyle style, object value, RectangleF rect)
	{
		// Left at the default value, with no bits set, so ApplyDecorations returns the inherited
		// font unchanged.
		TextDecorations decorations = default(TextDecorations);
		if (value is string text)
		{
			if (text.Length == 0)
			{
				return;
			}
			// The comparison is ordinal and case-sensitive, so markup that starts with whitespace
			// or "<SVG" is drawn as text.
			if (text.StartsWith("<svg"))
			{
				DrawSvgScaled(text, rect, style.db, style.da, !EnabledInTree, style.bf, style.dc);
				return;
			}
			Font font = ApplyDecorations(GetFont(this), decorations);
			// Kind b rotates the text by 90 degrees and kind c by -90 degrees. DrawText adds these
			// angles to the renderer's current rotation.
			switch (style.cl)
			{
			case by.a:
				DrawText(style, text, font, rect);
				return;
			case by.b:
				DrawText(style, text, font, rect, 90f);
				return;
			case by.c:
				DrawText(style, text, font, rect, -90f);
				return;
			default:
				return;
			}
		}
		// Only an image decoded here from bytes is disposed after drawing; an Image passed in by
		// the caller is left to its owner.
		bool ownsImage = false;
		GrapeCity.Documents.Drawing.Image image = value as GrapeCity.Documents.Drawing.Image;
		if (image == null && value is byte[] bytes)
		{
			image = LoadImageFromBytes(bytes);
			ownsImage = image != null;
		}
		if (image != null)
		{
			DrawImageScaled(image, rect, style.db, style.da, !EnabledInTree, style.bf, style.dc);
			if (ownsImage)
			{
				image.Dispose();
			}
			return;
		}
		text = Style.m(value);
		if (text.Length != 0)
		{
			Font font = ApplyDecorations(GetFont(this), decorations);
			DrawText(style, text, font, rect);
		}
	}

	/// <summary>
	/// The renderer's rotation is saved, increased by angle for this one string, and then put back,
	/// so the rotation does not leak into later drawing. Renderers that are not an IFlowDocument
	/// draw nothing.
	/// </summary>
	internal void DrawText(ElementStyle style, string text, Font font, RectangleF rect, float angle = 0f)
	{
		Color color = GetBackColor(this);
		StringFormat cm = style.cm;
		if (Renderer is IFlowDocument flowDocument)
		{
			float rotateAngle = flowDocument.RotateAngle;
			flowDocument.RotateAngle += angle;
			flowDocument.DrawString(text, font, color, rect, cm);
			flowDocument.RotateAngle = rotateAngle;
		}
	}

	/// <summary>
	/// Returns SizeF.Empty when the renderer is not an IFlowDocument, so every measurement comes
	/// out as zero size in that case.
	/// </summary>
	internal SizeF MeasureString(string text, Font font, float width, StringFormat format)
	{
		if (Renderer is IFlowDocument flowDocument)
		{
			return flowDocument.MeasureString(text, font, width, format);
		}
		return SizeF.Empty;
	}

	/// <summary>
	/// Forwards to the flow document and does nothing for other renderers. DrawBorders draws its
	/// side trapezoids with this.
	/// </summary>
	internal void FillPolygon(Color color, PointF[] points, GrapeCity.Documents.Drawing.FillMode mode = GrapeCity.Documents.Drawing.FillMode.Alternate)
	{
		if (Renderer is IFlowDocument flowDocument)
		{
			flowDocument.FillPolygon(color, points, mode);
		}
	}

	internal void DrawImage(GrapeCity.Documents.Drawing.Image image, RectangleF destRect, RectangleF sourceRect, bool disabled = false)
	{
		DrawImageAligned(image, destRect, sourceRect, ContentAlignment.TopLeft, ImageSizeMode.Clip, disabled);
	}

	internal void DrawImageAligned(GrapeCity.Documents.Drawing.Image image, RectangleF destRect, RectangleF sourceRect, ContentAlignment alignment, ImageSizeMode sizeMode, bool disabled = false)
	{
		if (Renderer is IFlowDocument flowDocument)
		{
			flowDocument.DrawImage(image, destRect, alignment, sizeMode);
		}
	}

	/// <summary>
	/// Both overloads end in the flow document's DrawSvg with the given alignment and size mode.
	/// DrawSvg itself uses top-left alignment and Clip.
	/// </summary>
	internal void DrawSvg(string svg, RectangleF rect, bool disabled = false)
	{
		DrawSvgAligned(svg, rect, ContentAlignment.TopLeft, ImageSizeMode.Clip, disabled);
	}

	internal void DrawSvgAligned(string svg, RectangleF rect, ContentAlignment alignment, ImageSizeMode sizeMode, bool disabled = false)
	{
		if (Renderer is IFlowDocument flowDocument)
		{
			// Any exception from the SVG renderer is caught and discarded, so a failing SVG does
			// not abort the rest of the render pass.
			try
			{
				flowDocument.DrawSvg(svg, rect, alignment, sizeMode);
			}
			catch
			{
			}
		}
	}

	/// <summary>
	/// Strikethrough adds Strikeout, and Underline adds Underline. OverLine without Underline
	/// removes Underline. A new Font is created only when the style bits actually change; otherwise
	/// the same instance is returned.
	/// </summary>
	private static Font ApplyDecorations(Font font, TextDecorations decorations)
	{
		FontStyle fontStyle = font.Style;
		if ((decorations & TextDecorations.StrikeThrough) == TextDecorations.StrikeThrough)
		{
			fontStyle |= FontStyle.Strikeout;
		}
		if ((decorations & TextDecorations.Underline) == TextDecorations.Underline)
		{
			fontStyle |= FontStyle.Underline;
		}
		else if ((decorations & TextDecorations.OverLine) == TextDecorations.OverLine)
		{
			fontStyle &= ~FontStyle.Underline;
		}
		if (fontStyle != font.Style)
		{
			return new Font(font, fontStyle);
		}
		return font;
	}

	/// <summary>
	/// Draws seven bands at offsets 0, 0.5, 1, 1.5, 2, 2.5 and 3. Each is an inner bottom-right
	/// band of 0.5 inset, filled in black whose alpha falls by 15 per step: 120, 105, 90, 75, 60,
	/// 45 and 30. The overlap gives a soft shadow down and to the right.
	/// </summary>
	private void DrawShadow(ElementStyle style, RectangleF rect)
	{
		float step = 0.5f;
		float offset = 0f;
		while (offset <= 3f)
		{
			RectangleF rectangleF = rect;
			rectangleF.Offset(offset, offset);
			Insets insets = new Insets(step);
			Color color = Color.FromArgb((int)Math.Round(120f - 30f * offset), Color.Black);
			using GeometryPath path = CreateInnerBottomRightPath(rectangleF, insets);
			path.b(Renderer, color);
			offset += step;
		}
	}

	/// <summary>
	/// Each side is a trapezoid between the outer rectangle and the rectangle inset by widths. A
	/// side is filled only when its colour is visible, its width is positive, and both corner
	/// values it touches are zero. Left uses g and i, top g and h, right h and j, bottom i and j.
	/// </summary>
	internal void DrawBorders(RectangleF rect, BorderSet corners, Insets widths, Color left, Color right, Color top, Color bottom, bool flipped)
	{
		// When flipped, the corner set is replaced by a of itself and the left and right colours
		// swap, so the left colour paints the right side.
		if (flipped)
		{
			corners = corners.a();
			Color color = left;
			left = right;
			right = color;
		}
		RectangleF rectangleF = widths.d(rect, false);
		if (left.A > 0 && widths.g > 0f && corners.g == 0 && corners.i == 0)
		{
			FillPolygon(left, new PointF[4]
			{
				rect.Location,
				rectangleF.Location,
				new PointF(rectangleF.X, rectangleF.Bottom),
				new PointF(rect.X, rect.Bottom)
			});
		}
		if (top.A > 0 && widths.h > 0f && corners.g == 0 && corners.h == 0)
		{
			FillPolygon(top, new PointF[4]
			{
				rect.Location,
				new PointF(rect.Right, rect.Y),
				new PointF(rectangleF.Right, rectangleF.Y),
				rectangleF.Location
			});
		}
		if (right.A > 0 && widths.i > 0f && corners.h == 0 && corners.j == 0)
		{
			FillPolygon(right, new PointF[4]
			{
				new PointF(rectangleF.Right, rectangleF.Y),
				new PointF(rect.Right, rect.Y),
				new PointF(rect.Right, rect.Bottom),
				new PointF(rectangleF.Right, rectangleF.Bottom)
			});
		}
		if (bottom.A > 0 && widths.j > 0f && corners.i == 0 && corners.j == 0)
		{
			FillPolygon(bottom, new PointF[4]
			{
				new PointF(rect.X, rect.Bottom),
				new PointF(rectangleF.X, rectangleF.Bottom),
				new PointF(rectangleF.Right, rectangleF.Bottom),
				new PointF(rect.Right, rect.Bottom)
			});
		}
	}

	/// <summary>
	/// Hide draws nothing, and Stretch fills the whole rectangle. Clip and Scale both scale the SVG
	/// uniformly by the smaller ratio whenever its size is known. For example, a 100 by 50 SVG in a
	/// 60 by 60 box gets scale 0.6 and a 60 by 30 size, moved down 15 by MiddleCenter. Any other
	/// scaling draws nothing.
	/// </summary>
	public void DrawSvgScaled(string svg, RectangleF rect, ImageScaling scaling, ContentAlignment alignment, bool disabled, bool flipped, bool mirrorImage)
	{
		if (scaling == ImageScaling.Hide)
		{
			return;
		}
		// The markup is HTML-decoded first, so entity-encoded SVG such as "&lt;svg" text is turned
		// back into markup.
		svg = WebUtility.HtmlDecode(svg);
		switch (scaling)
		{
		case ImageScaling.Stretch:
			DrawSvg(svg, rect, disabled);
			break;
		case ImageScaling.Clip:
		case ImageScaling.Scale:
		{
			float scaleX = 1f;
			float scaleY = 1f;
			SizeF size = Drawing.GetSvgSize(svg);
			if (size.Width > 0f && size.Height > 0f)
			{
				scaleX = (scaleY = Math.Min(rect.Width / size.Width, rect.Height / size.Height));
			}
			RectangleF rectangleF = rect;
			// The scaled size is rounded to whole units by adding 0.5 and truncating; 29.6 becomes
			// 30.
			rectangleF.Width = (int)(size.Width * scaleX + 0.5f);
			rectangleF.Height = (int)(size.Height * scaleY + 0.5f);
			// When flipped, left and right alignments swap, while centred alignments stay as they
			// are.
			if (flipped)
			{
				switch (alignment)
				{
				case ContentAlignment.TopLeft:
					alignment = ContentAlignment.TopRight;
					break;
				case ContentAlignment.TopRight:
					alignment = ContentAlignment.TopLeft;
					break;
				case ContentAlignment.MiddleLeft:
					alignment = ContentAlignment.MiddleRight;
					break;
				case ContentAlignment.MiddleRight:
					alignment = ContentAlignment.MiddleLeft;
					break;
				case ContentAlignment.BottomLeft:
					alignment = ContentAlignment.BottomRight;
					break;
				case ContentAlignment.BottomRight:
					alignment = ContentAlignment.BottomLeft;
					break;
				}
			}
			rectangleF = AlignRect(rect, rectangleF, alignment);
			// A clip is pushed only when the aligned picture overflows the box. The push and pop
			// stay paired because both happen around the one draw.
			if (!rect.Contains(rectangleF))
			{
				Renderer.PushClipRect(rect);
				DrawSvg(svg, rectangleF, disabled);
				((IRendering)Renderer).PopClip();
			}
			else
			{
				DrawSvg(svg, rectangleF, disabled);
			}
			break;
		}
		}
	}

	/// <summary>
	/// Hide draws nothing. Stretch fills the rectangle, and the tile kinds go to DrawImageTiled.
	/// Scale fits uniformly by the smaller ratio, while Clip keeps the native size and clips any
	/// overflow. For example, a 200 by 100 image in a 50 by 50 box becomes 50 by 25 with Scale, and
	/// stays 200 by 100, clipped, with Clip.
	/// </summary>
	public void DrawImageScaled(GrapeCity.Documents.Drawing.Image image, RectangleF rect, ImageScaling scaling, ContentAlignment alignment, bool disabled, bool flipped, bool mirrorImage)
	{
		if (scaling == ImageScaling.Hide)
		{
			return;
		}
		float scaleX = 1f;
		float scaleY = 1f;
		// The mirrored copy is made only when both flipped and mirrorImage are set; flipped alone
		// only swaps left and right alignment.
		if (flipped && mirrorImage)
		{
			using GcBitmap gcBitmap = image.ToGcBitmap();
			gcBitmap.FlipRotate(FlipRotateAction.FlipHorizontal);
			image = Drawing.ToImage(gcBitmap);
		}
		SizeF sz = new SizeF(image.Width, image.Height);
		switch (scaling)
		{
		case ImageScaling.Stretch:
			DrawImageAligned(image, rect, new RectangleF(0f, 0f, sz.Width, sz.Height), ContentAlignment.TopLeft, ImageSizeMode.Stretch, disabled);
			break;
		case ImageScaling.TileStretch:
		case ImageScaling.TileStretchHorizontal:
		case ImageScaling.TileStretchVertical:
			DrawImageTiled(image, rect, scaling, sz.Width, sz.Height, disabled);
			break;
		case ImageScaling.Scale:
		case ImageScaling.Clip:
		{
			if (scaling == ImageScaling.Scale && sz.Width > 0f && sz.Height > 0f)
			{
				scaleX = (scaleY = Math.Min(rect.Width / sz.Width, rect.Height / sz.Height));
			}
			RectangleF destRect = rect;
			destRect.Width = (int)(sz.Width * scaleX + 0.5f);
			destRect.Height = (int)(sz.Height * scaleY + 0.5f);
			if (flipped)
			{
				switch (alignment)
				{
				case ContentAlignment.TopLeft:
					alignment = ContentAlignment.TopRight;
					break;
				case ContentAlignment.TopRight:
					alignment = ContentAlignment.TopLeft;
					break;
				case ContentAlignment.MiddleLeft:
					alignment = ContentAlignment.MiddleRight;
					break;
				case ContentAlignment.MiddleRight:
					alignment = ContentAlignment.MiddleLeft;
					break;
				case ContentAlignment.BottomLeft:
					alignment = ContentAlignment.BottomRight;
					break;
				case ContentAlignment.BottomRight:
					alignment = ContentAlignment.BottomLeft;
					break;
				}
			}
			destRect = AlignRect(rect, destRect, alignment);
			if (!rect.Contains(destRect))
			{
				Renderer.PushClipRect(rect);
				DrawImage(image, destRect, new RectangleF(0f, 0f, sz.Width, sz.Height), disabled);
				((IRendering)Renderer).PopClip();
			}
			else
			{
				DrawImage(image, destRect, new RectangleF(0f, 0f, sz.Width, sz.Height), disabled);
			}
			break;
		}
		}
	}

	/// <summary>
	/// Normally the whole array is decoded. Arrays of at least 80 bytes that start with two
	/// specific byte values are searched for a fixed two-byte marker instead: first at offset 78,
	/// then forward from the sum of bytes 2 and 14. Decoding starts at that marker, and null is
	/// returned if no marker is found.
	/// </summary>
	private static GrapeCity.Documents.Drawing.Image LoadImageFromBytes(byte[] data)
	{
		int offset = 0;
		if (data.Length >= 80 && data[0] == 21 && data[1] == 28)
		{
			offset = 78;
			if (data[offset] != 66 || data[offset + 1] != 77)
			{
				offset = data[2] + data[14];
				while (offset < data.Length - 1 && (data[offset] != 66 || data[offset + 1] != 77))
				{
					offset++;
				}
			}
			// The marker is checked again because the scan can stop at the last index, or start
			// past the end, without finding it.
			if (offset >= data.Length - 1 || data[offset] != 66 || data[offset + 1] != 77)
			{
				return null;
			}
		}
		// The stream covers only the bytes from offset onward, and ToArray copies just that
		// segment for the decoder.
		using (MemoryStream stream = new MemoryStream(data, offset, data.Length - offset))
		{
			return GrapeCity.Documents.Drawing.Image.FromBytes(stream.ToArray());
		}
	}

	/// <summary>
	/// Assumes inner starts at outer's origin and shifts it by the slack between the two sizes. For
	/// example, a 60-wide inner in a 100-wide outer moves 40 for right alignment and 20 for centre.
	/// TopLeft and unknown values leave it in place, and a larger inner gives negative slack, so it
	/// shifts left or up.
	/// </summary>
	private static RectangleF AlignRect(RectangleF outer, RectangleF inner, ContentAlignment alignment)
	{
		float dx = outer.Width - inner.Width;
		float dy = outer.Height - inner.Height;
		switch (alignment)
		{
		case ContentAlignment.TopRight:
			inner.Offset(dx, 0f);
			break;
		case ContentAlignment.TopCenter:
			inner.Offset(dx / 2f, 0f);
			break;
		case ContentAlignment.MiddleLeft:
			inner.Offset(0f, dy / 2f);
			break;
		case ContentAlignment.MiddleCenter:
			inner.Offset(dx / 2f, dy / 2f);
			break;
		case ContentAlignment.MiddleRight:
			inner.Offset(dx, dy / 2f);
			break;
		case ContentAlignment.BottomLeft:
			inner.Offset(0f, dy);
			break;
		case ContentAlignment.BottomCenter:
			inner.Offset(dx / 2f, dy);
			break;
		case ContentAlignment.BottomRight:
			inner.Offset(dx, dy);
			break;
		}
		return inner;
	}

	/// <summary>
	/// Splits the image into a three-by-three grid. The corners are copied at fixed size, the edges
	/// stretch along one axis and the centre stretches both ways. Each corner side is a third of
	/// the smaller of the image and the target, but never less than 1. For example, a 90 by 60
	/// image into 300 by 30 gives 30 by 10 corners and a 240 by 10 centre.
	/// </summary>
	private void DrawImageTiled(GrapeCity.Documents.Drawing.Image image, RectangleF rect, ImageScaling scaling, float imageWidth, float imageHeight, bool disabled)
	{
		SizeF sizeF = new SizeF(Math.Max(1f, Math.Min(imageWidth / 3f, rect.Width / 3f)), Math.Max(1f, Math.Min(imageHeight / 3f, rect.Height / 3f)));
		// Setting a corner side to zero removes the corners and one pair of edge strips. The other
		// strips then span the full height or width.
		switch (scaling)
		{
		case ImageScaling.TileStretchHorizontal:
			sizeF.Height = 0f;
			break;
		case ImageScaling.TileStretchVertical:
			sizeF.Width = 0f;
			break;
		}
		if (sizeF.Height > 0f && sizeF.Width > 0f)
		{
			RectangleF destRect = new RectangleF(rect.Location, sizeF);
			RectangleF sourceRect = new RectangleF(Point.Empty, sizeF);
			DrawImageAligned(image, destRect, sourceRect, ContentAlignment.TopLeft, ImageSizeMode.Stretch, disabled);
			destRect.X = rect.Right - sizeF.Width;
			sourceRect.X = imageWidth - sizeF.Width;
			DrawImageAligned(image, destRect, sourceRect, ContentAlignment.TopRight, ImageSizeMode.Stretch, disabled);
			destRect = new RectangleF(new PointF(rect.X, rect.Bottom - sizeF.Height), sizeF);
			sourceRect = new RectangleF(new PointF(0f, imageHeight - sizeF.Height), sizeF);
			DrawImageAligned(image, destRect, sourceRect, ContentAlignment.BottomLeft, ImageSizeMode.Stretch, disabled);
			destRect.X = rect.Right - sizeF.Width;
			sourceRect.X = imageWidth - sizeF.Width;
			DrawImageAligned(image, destRect, sourceRect, ContentAlignment.MiddleRight, ImageSizeMode.Stretch, disabled);
		}
		if (sizeF.Height > 0f)
		{
			RectangleF destRect = new RectangleF(rect.X + sizeF.Width, rect.Y, rect.Width - 2f * sizeF.Width, sizeF.Height);
			RectangleF sourceRect = new RectangleF(sizeF.Width, 0f, imageWidth - 2f * sizeF.Width, sizeF.Height);
			DrawImageAligned(image, destRect, sourceRect, ContentAlignment.TopCenter, ImageSizeMode.Stretch, disabled);
			destRect.Y = rect.Bottom - sizeF.Height;
			sourceRect.Y = imageHeight - sizeF.Height;
			DrawImageAligned(image, destRect, sourceRect, ContentAlignment.BottomCenter, ImageSizeMode.Stretch, disabled);
		}
		if (sizeF.Width > 0f)
		{
			RectangleF destRect = new RectangleF(rect.X, rect.Y + sizeF.Height, sizeF.Width, rect.Height - 2f * sizeF.Height);
			RectangleF sourceRect = new RectangleF(0f, sizeF.Height, sizeF.Width, imageHeight - 2f * sizeF.Height);
			DrawImageAligned(image, destRect, sourceRect, ContentAlignment.MiddleLeft, ImageSizeMode.Stretch, disabled);
			destRect.X = rect.Right - sizeF.Width;
			sourceRect.X = imageWidth - sizeF.Width;
			DrawImageAligned(image, destRect, sourceRect, ContentAlignment.MiddleRight, ImageSizeMode.Stretch, disabled);
		}
		// The centre is always drawn, and after a zeroed side it covers that whole axis.
		RectangleF destRect2 = new RectangleF(rect.X + sizeF.Width, rect.Y + sizeF.Height, rect.Width - 2f * sizeF.Width, rect.Height - 2f * sizeF.Height);
		RectangleF sourceRect2 = new RectangleF(sizeF.Width, sizeF.Height, imageWidth - 2f * sizeF.Width, imageHeight - 2f * sizeF.Height);
		DrawImageAligned(image, destRect2, sourceRect2, ContentAlignment.MiddleCenter, ImageSizeMode.Stretch, disabled);
	}

	/// <summary>
	/// Builds the rounded outline for an integer rectangle with the Insets.f insets.
	/// </summary>
	internal GeometryPath CreateBorderPath(ElementStyle style, Rectangle rect)
	{
		return CreateRoundedPath(style, rect, Insets.f);
	}

	private GeometryPath CreateRoundedPath(ElementStyle style, RectangleF rect, Insets insets)
	{
		GeometryPath path = new GeometryPath();
		AddRoundedFigure(style, path, rect, insets);
		return path;
	}

	/// <summary>
	/// Uses a plain rectangle when ch is k, and otherwise the rounded figure with Insets.f. It is
	/// used both for single-colour borders and for the doubled outline of kind c.
	/// </summary>
	private GeometryPath CreateOutlinePath(ElementStyle style, RectangleF rect)
	{
		GeometryPath path = new GeometryPath();
		if (style.ch.k)
		{
			path.AddRect(rect);
		}
		else
		{
			AddRoundedFigure(style, path, rect, Insets.f);
		}
		return path;
	}

	/// <summary>
	/// Builds one closed clockwise figure. It runs along the top, the right, the bottom and the
	/// left, with a quarter arc at each corner whose box has a usable size. A corner whose box
	/// collapses to zero stays square.
	/// </summary>
	private void AddRoundedFigure(ElementStyle style, GeometryPath path, RectangleF rect, Insets insets)
	{
		BorderSet corners = style.ch;
		// When bf is set, the corner radii are replaced by a of themselves.
		if (style.bf)
		{
			corners = corners.a();
		}
		// Each corner box is twice the radius minus the inset on that side, limited to half the
		// rectangle. For example, radius 8 and inset 2 in a 100 by 40 rectangle give 12 by 12,
		// while radius 30 and inset 0 give 50 by 20.
		RectangleF topLeft = GetCornerRect(rect, corners.g - insets.g, corners.g - insets.h);
		RectangleF topRight = GetCornerRect(rect, corners.h - insets.i, corners.h - insets.h);
		RectangleF bottomLeft = GetCornerRect(rect, corners.i - insets.g, corners.i - insets.j);
		RectangleF bottomRight = GetCornerRect(rect, corners.j - insets.i, corners.j - insets.j);
		// The boxes are built at the top-left and then moved flush with the right and bottom
		// edges.
		topRight.X = rect.Right - topRight.Width;
		bottomRight.X = rect.Right - bottomRight.Width;
		bottomLeft.Y = rect.Bottom - bottomLeft.Height;
		bottomRight.Y = rect.Bottom - bottomRight.Height;
		// The figure starts halfway along the top-left box's top edge. Each line ends at the
		// midpoint of the next box's edge, so the arcs connect the straight sides.
		PathExt.BeginFigure(path, topLeft.X + topLeft.Width / 2f, topLeft.Y);
		PathExt.AddLine(path, topRight.X + topRight.Width / 2f, topRight.Y);
		if (topRight.Width > 1f && topRight.Height > 0f)
		{
			path.AddArc(new RectangleF(topRight.X, topRight.Y, topRight.Width - 1f, topRight.Height), 270f, 90f, true);
		}
		PathExt.AddLine(path, topRight.Right, topRight.Y + topRight.Height / 2f);
		PathExt.AddLine(path, bottomRight.Right, bottomRight.Bottom - bottomRight.Height / 2f);
		if (bottomRight.Width > 1f && bottomRight.Height > 1f)
		{
			path.AddArc(new RectangleF(bottomRight.X, bottomRight.Y, bottomRight.Width - 1f, bottomRight.Height - 1f), 0f, 90f, true);
		}
		PathExt.AddLine(path, bottomRight.Right - bottomRight.Width / 2f, bottomRight.Bottom);
		PathExt.AddLine(path, bottomLeft.X + bottomLeft.Width / 2f, bottomLeft.Bottom);
		if (bottomLeft.Width > 0f && bottomLeft.Height > 1f)
		{
			path.AddArc(new RectangleF(bottomLeft.X, bottomLeft.Y, bottomLeft.Width, bottomLeft.Height - 1f), 90f, 90f, true);
		}
		PathExt.AddLine(path, bottomLeft.X, bottomLeft.Bottom - bottomLeft.Height / 2f);
		PathExt.AddLine(path, topLeft.X, topLeft.Y + topLeft.Height / 2f);
		if (topLeft.Width > 0f && topLeft.Height > 0f)
		{
			path.AddArc(new RectangleF(topLeft.X, topLeft.Y, topLeft.Width, topLeft.Height), 180f, 90f, true);
		}
		path.EndFigure(FigureEnd.Closed);
	}

	/// <summary>
	/// Clamps each side to between 0 and half the rectangle's size, so negative radii become 0 and
	/// opposite corners never overlap.
	/// </summary>
	private RectangleF GetCornerRect(RectangleF rect, float radiusX, float radiusY)
	{
		rect.Width = Math.Max(0f, Math.Min(rect.Width / 2f, 2f * radiusX));
		rect.Height = Math.Max(0f, Math.Min(rect.Height / 2f, 2f * radiusY));
		return rect;
	}

	/// <summary>
	/// The band from the outer edge to halfway into the border along the top and left sides,
	/// meeting at a diagonal in the top-right and bottom-left corners. The bevel styles use it
	/// together with the three half-band builders below.
	/// </summary>
	private GeometryPath CreateOuterTopLeftPath(RectangleF rect, Insets insets)
	{
		GeometryPath path = new GeometryPath();
		PathExt.BeginFigure(path, rect.Left, rect.Top);
		PathExt.AddLine(path, rect.Right, rect.Top);
		PathExt.AddLine(path, rect.Right - insets.i / 2f, rect.Top + insets.h / 2f);
		PathExt.AddLine(path, rect.Left + insets.g / 2f, rect.Top + insets.h / 2f);
		PathExt.AddLine(path, rect.Left + insets.g / 2f, rect.Bottom - insets.j / 2f);
		PathExt.AddLine(path, rect.Left, rect.Bottom);
		path.EndFigure(FigureEnd.Closed);
		return path;
	}

	/// <summary>
	/// The band from halfway into the border to the full inset along the bottom and right sides.
	/// DrawShadow also fills it with small insets.
	/// </summary>
	private GeometryPath CreateInnerBottomRightPath(RectangleF rect, Insets insets)
	{
		GeometryPath path = new GeometryPath();
		PathExt.BeginFigure(path, rect.Left + insets.g, rect.Bottom - insets.j);
		PathExt.AddLine(path, rect.Right - insets.i, rect.Bottom - insets.j);
		PathExt.AddLine(path, rect.Right - insets.i, rect.Top + insets.h);
		PathExt.AddLine(path, rect.Right - insets.i / 2f, rect.Top + insets.h / 2f);
		PathExt.AddLine(path, rect.Right - insets.i / 2f, rect.Bottom - insets.j / 2f);
		PathExt.AddLine(path, rect.Left + insets.g / 2f, rect.Bottom - insets.j / 2f);
		path.EndFigure(FigureEnd.Closed);
		return path;
	}

	/// <summary>
	/// The band from halfway into the border to the full inset along the top and left sides.
	/// </summary>
	private GeometryPath CreateInnerTopLeftPath(RectangleF rect, Insets insets)
	{
		GeometryPath path = new GeometryPath();
		PathExt.BeginFigure(path, rect.Left + insets.g / 2f, rect.Top + insets.h / 2f);
		PathExt.AddLine(path, rect.Right - insets.i / 2f, rect.Top + insets.h / 2f);
		PathExt.AddLine(path, rect.Right - insets.i, rect.Top + insets.h);
		PathExt.AddLine(path, rect.Left + insets.g, rect.Top + insets.h);
		PathExt.AddLine(path, rect.Left + insets.g, rect.Bottom - insets.j);
		PathExt.AddLine(path, rect.Left + insets.g / 2f, rect.Bottom - insets.j / 2f);
		path.EndFigure(FigureEnd.Closed);
		return path;
	}

	/// <summary>
	/// The band from the outer edge to halfway into the border along the bottom and right sides.
	/// </summary>
	private GeometryPath CreateOuterBottomRightPath(RectangleF rect, Insets insets)
	{
		GeometryPath path = new GeometryPath();
		PathExt.BeginFigure(path, rect.Left, rect.Bottom);
		PathExt.AddLine(path, rect.Left + insets.g / 2f, rect.Bottom - insets.j / 2f);
		PathExt.AddLine(path, rect.Right - insets.i / 2f, rect.Bottom - insets.j / 2f);
		PathExt.AddLine(path, rect.Right - insets.i / 2f, rect.Top + insets.h / 2f);
		PathExt.AddLine(path, rect.Right, rect.Top);
		PathExt.AddLine(path, rect.Right, rect.Bottom);
		path.EndFigure(FigureEnd.Closed);
		return path;
	}

	/// <summary>
	/// The four edge builders each return one trapezoid of full border depth for a single side,
	/// with diagonal ends at the corners.
	/// </summary>
	private GeometryPath CreateLeftEdgePath(RectangleF rect, Insets insets)
	{
		GeometryPath path = new GeometryPath();
		PathExt.BeginFigure(path, rect.Left, rect.Top);
		PathExt.AddLine(path, rect.Left + insets.g, rect.Top + insets.h);
		PathExt.AddLine(path, rect.Left + insets.g, rect.Bottom - insets.j);
		PathExt.AddLine(path, rect.Left, rect.Bottom);
		path.EndFigure(FigureEnd.Closed);
		return path;
	}

	private GeometryPath CreateTopEdgePath(RectangleF rect, Insets insets)
	{
		GeometryPath path = new GeometryPath();
		PathExt.BeginFigure(path, rect.Left, rect.Top);
		PathExt.AddLine(path, rect.Right, rect.Top);
		PathExt.AddLine(path, rect.Right - insets.i, rect.Top + insets.h);
		PathExt.AddLine(path, rect.Left + insets.g, rect.Top + insets.h);
		path.EndFigure(FigureEnd.Closed);
		return path;
	}

	private GeometryPath CreateRightEdgePath(RectangleF rect, Insets insets)
	{
		GeometryPath path = new GeometryPath();
		PathExt.BeginFigure(path, rect.Right, rect.Top);
		PathExt.AddLine(path, rect.Right - insets.i, rect.Top + insets.h);
		PathExt.AddLine(path, rect.Right - insets.i, rect.Bottom - insets.j);
		PathExt.AddLine(path, rect.Right, rect.Bottom);
		path.EndFigure(FigureEnd.Closed);
		return path;
	}

	private GeometryPath CreateBottomEdgePath(RectangleF rect, Insets insets)
	{
		GeometryPath path = new GeometryPath();
		PathExt.BeginFigure(path, rect.Left, rect.Bottom);
		PathExt.AddLine(path, rect.Left + insets.g, rect.Bottom - insets.j);
		PathExt.AddLine(path, rect.Right - insets.i, rect.Bottom - insets.j);
		PathExt.AddLine(path, rect.Right, rect.Bottom);
		path.EndFigure(FigureEnd.Closed);
		return path;
	}

	/// <summary>
	/// CreateTopLeftPath and CreateBottomRightPath cover the full border depth as two L-shaped
	/// halves split at the top-right and bottom-left corners.
	/// </summary>
	private GeometryPath CreateTopLeftPath(RectangleF rect, Insets insets)
	{
		GeometryPath path = new GeometryPath();
		PathExt.BeginFigure(path, rect.Left, rect.Top);
		PathExt.AddLine(path, rect.Right, rect.Top);
		PathExt.AddLine(path, rect.Right - insets.i, rect.Top + insets.h);
		PathExt.AddLine(path, rect.Left + insets.g, rect.Top + insets.h);
		PathExt.AddLine(path, rect.Left + insets.g, rect.Bottom - insets.j);
		PathExt.AddLine(path, rect.Left, rect.Bottom);
		path.EndFigure(FigureEnd.Closed);
		return path;
	}

	private GeometryPath CreateBottomRightPath(RectangleF rect, Insets insets)
	{
		GeometryPath path = new GeometryPath();
		PathExt.BeginFigure(path, rect.Left, rect.Bottom);
		PathExt.AddLine(path, rect.Left + insets.g, rect.Bottom - insets.j);
		PathExt.AddLine(path, rect.Right - insets.i, rect.Bottom - insets.j);
		PathExt.AddLine(path, rect.Right - insets.i, rect.Top + insets.h);
		PathExt.AddLine(path, rect.Right, rect.Top);
		PathExt.AddLine(path, rect.Right, rect.Bottom);
		path.EndFigure(FigureEnd.Closed);
		return path;
	}

	/// <summary>
	/// Clears Focused on the element and every descendant, depth first; a null element or child is
	/// skipped.
	/// </summary>
	private void ClearFocus(VisualElement element)
	{
		if (element != null)
		{
			element.SetFlag(ElementFlags.Focused, false);
			if (element.HasChildren)
			{
				List<VisualElement> children = ((ContainerElement)element).q;
				for (int i = 0; i < children.Count; i++)
				{
					ClearFocus(children[i]);
				}
			}
		}
	}

	/// <summary>
	/// Marks unmarked children and their subtrees recursively. A child that is already marked is
	/// not entered, so its subtree is assumed to be marked already. With skipFloating,
	/// FloatingElement children and everything under them are left alone.
	/// </summary>
	private void MarkChildrenForArrange(bool skipFloating)
	{
		if (!HasChildren)
		{
			return;
		}
		foreach (VisualElement item in ((ContainerElement)this).q)
		{
			if (item != null && !item.Arranged && (!skipFloating || !(item is FloatingElement)))
			{
				item.SetFlag(ElementFlags.ArrangeDone, true);
				item.MarkChildrenForArrange(skipFloating);
			}
		}
	}

	/// <summary>
	/// Attaching to a second, different parent throws. Re-attaching to the same parent is allowed
	/// and only requests an arrange again. Passing null always detaches and calls OnDetached. On
	/// attach, the parent's Activated value is copied when InheritsState is set.
	/// </summary>
	public void SetParent(VisualElement newParent)
	{
		if (parent != null && newParent != null && parent != newParent)
		{
			throw new ArgumentException("Element is already a child of another Element.");
		}
		parent = newParent;
		if (newParent != null)
		{
			if (InheritsState)
			{
				SetActivated(newParent.Activated);
			}
			RequestArrange();
		}
		else
		{
			OnDetached();
		}
	}

	/// <summary>
	/// For a combined flag, every bit must be set; HasFlag(Visible | Enabled) is false if only
	/// Visible is set.
	/// </summary>
	public bool HasFlag(ElementFlags flag)
	{
		return (flags & flag) == flag;
	}

	public bool SetFlag(ElementFlags flag, bool value)
	{
		return SetFlagAndNotify(flag, value, true);
	}

	/// <summary>
	/// Returns true only when the stored flags actually change, which the property setters use to
	/// skip redundant work. OnFlagsChanged gets the previous flags, and only when notify is true.
	/// </summary>
	public bool SetFlagAndNotify(ElementFlags flag, bool value, bool notify)
	{
		ElementFlags previous = flags;
		if (value)
		{
			flags |= flag;
		}
		else
		{
			flags &= ~flag;
		}
		if (flags != previous)
		{
			if (notify)
			{
				OnFlagsChanged(previous);
			}
			return true;
		}
		return false;
	}

	/// <summary>
	/// True when either fixed bit is set, not only when both are.
	/// </summary>
	public bool HasFixedSize => (flags & (ElementFlags.WidthFixed | ElementFlags.HeightFixed)) != 0;

	public bool FixedWidth
	{
		get
		{
			return HasFlag(ElementFlags.WidthFixed);
		}
		set
		{
			SetFlag(ElementFlags.WidthFixed, value);
		}
	}

	public bool FixedHeight
	{
		get
		{
			return HasFlag(ElementFlags.HeightFixed);
		}
		set
		{
			SetFlag(ElementFlags.HeightFixed, value);
		}
	}

	/// <summary>
	/// Changes the width only for a value above -1 that differs and while WidthFixed is set, then
	/// runs a full Arrange. ApplyHeight follows the same rule, and ApplyDimensions and ApplySize
	/// call both.
	/// </summary>
	public void ApplyWidth(float width)
	{
		if (width > -1f && bounds.Width != width && FixedWidth)
		{
			bounds.Width = width;
			Arrange(true, true);
		}
	}

	public void ApplyHeight(float height)
	{
		if (height > -1f && bounds.Height != height && FixedHeight)
		{
			bounds.Height = height;
			Arrange(true, true);
		}
	}

	public void ApplyDimensions(float width, float height)
	{
		ApplyWidth(width);
		ApplyHeight(height);
	}

	public void ApplySize(SizeF size)
	{
		ApplyWidth(size.Width);
		ApplyHeight(size.Height);
	}

	/// <summary>
	/// Applies the same width and height conditions as ApplyWidth and ApplyHeight, but marks
	/// instead of calling Arrange. The element and every ancestor are marked, hidden ones included.
	/// With markChildren, direct visible non-floating children are marked, one level deep. The
	/// result says whether any dimension changed.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public bool TryApplySize(float width, float height, bool markChildren)
	{
		bool result = false;
		if (width > -1f && bounds.Width != width && FixedWidth)
		{
			bounds.Width = width;
			result = true;
		}
		if (height > -1f && bounds.Height != height && FixedHeight)
		{
			bounds.Height = height;
			result = true;
		}
		if (result)
		{
			SetFlag(ElementFlags.ArrangeDone, true);
			for (VisualElement element = Parent; element != null; element = element.Parent)
			{
				element.SetFlag(ElementFlags.ArrangeDone, true);
			}
			if (markChildren && HasChildren)
			{
				foreach (VisualElement item in ((ContainerElement)this).q)
				{
					if (!item.Arranged && item.Visible && !(item is FloatingElement))
					{
						item.SetFlag(ElementFlags.ArrangeDone, true);
					}
				}
			}
		}
		return result;
	}

	/// <summary>
	/// The Width and Height setters rewrite the fixed bits from the sign of each value, so the bits
	/// are saved first and restored afterwards. The final Rearrange(false) clears the pending mark
	/// left by those setters.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public void SetBoundsAndReset(RectangleF rect)
	{
		bool fixedWidth = FixedWidth;
		bool fixedHeight = FixedHeight;
		X = rect.X;
		Y = rect.Y;
		Width = rect.Width;
		Height = rect.Height;
		ResetArrangement();
		SetFlag(ElementFlags.HeightFixed, fixedHeight);
		SetFlag(ElementFlags.WidthFixed, fixedWidth);
		Rearrange(false);
	}

	/// <summary>
	/// Moves each channel from from toward to by amount/255, with integer division that truncates
	/// toward zero, then clamps to 0 to 255. A transparent endpoint is replaced by the other
	/// colour, and the alpha always comes from from. For example, 200 toward 0 at 164 gives 200 -
	/// 128 = 72.
	/// </summary>
	private static Color Blend(Color from, Color to, int amount)
	{
		if (from.A == 0)
		{
			from = to;
		}
		else if (to.A == 0)
		{
			to = from;
		}
		int red = Math.Max(0, Math.Min(255, from.R + (to.R - from.R) * amount / 255));
		int green = Math.Max(0, Math.Min(255, from.G + (to.G - from.G) * amount / 255));
		int blue = Math.Max(0, Math.Min(255, from.B + (to.B - from.B) * amount / 255));
		return Color.FromArgb(from.A, red, green, blue);
	}

	/// <summary>
	/// Reads an embedded resource through OpenResourceStream, and the stream is disposed once the
	/// image is created; LoadResourceBitmap loads the same kind of stream into a new GcBitmap.
	/// </summary>
	public static GrapeCity.Documents.Drawing.Image LoadResourceImage(string name)
	{
		using Stream stream = OpenResourceStream(name);
		return GrapeCity.Documents.Drawing.Image.FromStream(stream, false);
	}

	public static GcBitmap LoadResourceBitmap(string name)
	{
		GcBitmap gcBitmap = new GcBitmap();
		using (Stream stream = OpenResourceStream(name))
		{
			gcBitmap.Load(stream);
		}
		return gcBitmap;
	}

	/// <summary>
	/// Both the name and the resource names are lowercased, and the first resource in manifest
	/// order whose name ends with the given text is opened. For example, "Check.png" matches
	/// "App.Images.check.png". Null is returned when nothing matches.
	/// </summary>
	public static Stream OpenResourceStream(string name)
	{
		name = name.ToLower();
		Assembly executingAssembly = Assembly.GetExecutingAssembly();
		string[] manifestResourceNames = executingAssembly.GetManifestResourceNames();
		foreach (string text in manifestResourceNames)
		{
			if (text.ToLower().EndsWith(name))
			{
				return executingAssembly.GetManifestResourceStream(text);
			}
		}
		return null;
	}

	public static IMnemonicElement FindMnemonicElement(VisualElement element, char mnemonic)
	{
		return null;
	}
}
