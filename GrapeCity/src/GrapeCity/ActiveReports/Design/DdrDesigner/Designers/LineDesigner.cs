/*
 * Provides the design-time behaviour of a report line. The line keeps a signed display size, so
 * its start and end can sit in any two opposite corners of its box. It converts between display
 * pixels and design lengths in both directions, and it clamps positions against the parent, the
 * report page or a fixed page. LineBodyGlyph paints the line and its two grab handles, hit-tests
 * against a widened outline, and supplies snap points. LineBehavior turns mouse drags into new
 * signed bounds and stores them in the designer; SynchronizeWithDesigner later writes them to the
 * model through the ComponentBounds shadow property. Model changes flow back through
 * OnComponentChanged, which refreshes the cached size and the control bounds.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.PageReportModel;
using SizeF = System.Drawing.SizeF;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
	using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
	/// <summary>
	/// Designer for <see cref="Line"/>.
	/// </summary>
	[ToolboxItem(false)]
	public sealed class LineDesigner: ReportItemDesigner, IWizardProvider
	{
		/// <summary>
		/// Hit-test tolerance in display pixels, the unscaled display width of 2pt.
		/// GetOutlineRegion adds it to the pen width when it widens the outline used by
		/// HitTestRegion.
		/// </summary>
		private static readonly int hitTestThreshold = ConversionService.ToDisplayWidthUnscaled(new Length("2pt"));
		/// <summary>
		/// Side length in pixels of each square grab handle. GetSizeMoveCapabilities also uses it:
		/// a mouse within GrabHandleThickness - 2 pixels of an edge counts as grabbing that end.
		/// </summary>
		private const int GrabHandleThickness = 6;
		
		/// <summary>
		/// Created lazily by ControlGlyph and then reused for the designer's lifetime.
		/// </summary>
		private LineBodyGlyph _controlGlyph;
		/// <summary>
		/// Pen cached by GetCachedBlackPen for widening outline paths; it is owned here and
		/// disposed in Dispose.
		/// </summary>
		private Pen _blackPen;
		/// <summary>
		/// Width of the cached pen, or -1 when no pen is cached.
		/// </summary>
		private int _blackPenWidth = -1;
		/// <summary>
		/// Signed display size of the line. A negative width puts the start point on the right
		/// edge; a negative height puts it on the bottom edge. It is set from the model in
		/// Initialize, InitializeComponentDefaults and OnComponentChanged, and by LineBehavior
		/// through LineSize during a drag.
		/// </summary>
		private Size _size = Size.Empty;

		/// <summary>
		/// Style values used by Initialize: an empty style becomes Solid, and Transparent becomes
		/// None.
		/// </summary>
		private static readonly ExpressionInfo TransparentLineStyle = ExpressionInfo.FromString("Transparent");
		private static readonly ExpressionInfo NoneLineStyle = ExpressionInfo.FromString("None");
		private static readonly ExpressionInfo SolidLineStyle = ExpressionInfo.FromString("Solid");

		#region Properties

		/// <summary>
		/// Gives the line's start point in design units, relative to a composite parent.
		/// GetContainerGlyphOffset is subtracted from DesignerLocation, then each axis is converted
		/// in the unit the model already uses. With snapping to lines on, the exact conversion is
		/// used so the snapped position survives; otherwise the rounded conversion is used.
		/// </summary>
		protected internal override DesignPoint CurrentLocation
		{
			get
			{
				var p = DesignerLocation;
				var p1 = GetContainerGlyphOffset();
				p.Offset(-p1.X, -p1.Y);
				var constraintsService = (DesignSurfaceConstraintsService)GetService(typeof(DesignSurfaceConstraintsService));
				Length left = constraintsService.IsSnappingToLine
					? ConversionService.DisplayXToDesignX(p.X, ComponentLeft.OriginalUnit)
					: ConversionService.XToRoundedDesignLength(p.X, ComponentLeft.OriginalUnit);
				Length top = constraintsService.IsSnappingToLine
					? ConversionService.DisplayYToDesignY(p.Y, ComponentTop.OriginalUnit)
					: ConversionService.YToRoundedDesignLength(p.Y, ComponentTop.OriginalUnit);
				return new DesignPoint(left, top);
			}
		}

		/// <summary>
		/// Gets and sets containing component's location.
		/// </summary>
		[ShadowProperty("PropertyLocation", "PropertyLocationDescription")]
		[LocalizedCategory("Layout")]
		protected override DesignPoint ComponentLocation
		{
			get
			{
				return base.ComponentLocation;
			}
			// Moving the start point keeps the end point fixed: Left and Top shift by the delta,
			// and Width and Height grow by the same amount. Example: Left 1in and Width 2in put
			// the end at 3in; setting Left to 1.5in gives deltaLeft -0.5in, so Left becomes 1.5in,
			// Width becomes 1.5in, and the end stays at 3in.
			set
			{
				// The glyph's behaviour may veto the move; the setter then leaves the model
				// unchanged.
				if (ControlGlyph != null)
				{
					if (!ControlGlyph.Behavior.CanMoveGlyph(ControlGlyph))
						return;
				}

				if (!SuppressComponentLocationValidation)
				{
					// Skipped when the base class suppresses location validation.
					value = ReportDesignHelpers.RestrictAtMaxLocation(value, MaximalLocation);
				}

				// An axis is written only if the old or the new value is a valid length, so an
				// axis that is invalid on both sides is left alone.
				bool updateLeft = ReportItem.Left.IsValid || value.Left.IsValid;
				bool updateTop = ReportItem.Top.IsValid || value.Top.IsValid;

				Length deltaLeft = ReportItem.Left - value.Left;
				if (updateLeft)
				{
					ReportItem.Left -= deltaLeft;
				}

				Length deltaTop = ReportItem.Top - value.Top;
				if (updateTop)
				{
					ReportItem.Top -= deltaTop;
				}

				if (updateLeft)
				{
					ReportItem.Width += deltaLeft;
				}

				if (updateTop)
				{
					ReportItem.Height += deltaTop;
				}
			}
		}
		#endregion

		/// <summary>
		/// Gets the minimum size of the designer.
		/// PageReport: In case of zero height/width of Line component Designer may be unable to manipulate it
		/// </summary>
		protected internal override DesignSize MinimalSize
		{
			// Minus 160 inches on both axes, so width and height may be negative and the end point
			// can lie left of or above the start.
			get { return new DesignSize(new Length("-160in"), new Length("-160in")); }
		}

		internal Line ReportItem
		{
			get { return base.ReportItem as Line; }
		}

		internal override DesignPoint MaximalLocation
		{
			// Returns the parent's MaximalSize as a point, or default when there is no parent or
			// the parent reports an empty size.
			get
			{
				ReportComponentDesigner designer = Parent;
				if (designer == null)
					return default;
				DesignSize max = designer.MaximalSize;
				if (max == DesignSize.Empty)
					return default;
				return new DesignPoint(max.Width, max.Height);
			}
		}

		/// <summary>
		/// Gets a <see cref="Line"/> this designer is for.
		/// </summary>
		public Line Component
		{
			// Same value as the internal ReportItem property; it is null when the designed
			// component is not a Line.
			get { return base.ReportItem as Line; }
		}

		/// <summary>
		/// Returns the graphics glyph for the line, based on style and width settings for the line.
		/// </summary>
		public override Glyph ControlGlyph
		{
			get
			{
				if (_controlGlyph == null)
					_controlGlyph = new LineBodyGlyph(BehaviorService, this);
				return _controlGlyph;
			}
		}

		#region Construction
		/// <summary>
		/// Registers the preferred size for new lines with the culture service: the default report
		/// item width and an empty height. Nothing is registered when the service is unavailable.
		/// </summary>
		static LineDesigner()
		{
			DesignerCultureService cs = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (cs != null)
			{
				cs.AddPreferableComponentSize(
					typeof(LineDesigner),
					new DesignSize(cs.ReportItemDefaultWidth, Length.Empty));
			}
		}

		/// <summary>
		/// Initializes a new instance of the LineDesigner class.
		/// </summary>
		public LineDesigner()
		{
		}

		/// <summary>
		/// Requires a sited component, since the accessible name is read from Site.Name. The signed
		/// display size is cached from the base getters, which keep the sign. An empty line style
		/// is replaced with Solid and Transparent with None, so the pen chosen in GetPen never
		/// depends on those values.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			AccessibleName = component.Site.Name;
			ActionLists.Add(new LineActionList(this));

			_size = ConversionService.ToDisplaySize(base.ComponentWidth, base.ComponentHeight);

			if (LineStyle == ExpressionInfo.FromString(""))
			{
				SetShadowProperty(nameof(LineStyle), SolidLineStyle);
			}
			else if (LineStyle == TransparentLineStyle)
			{
				SetShadowProperty(nameof(LineStyle), NoneLineStyle);
			}
		}

		/// <summary>
		/// Implements IWizardProvider by opening the line wizard at its home page for this
		/// designer.
		/// </summary>
		public IWizardNavigator CreateWizard()
		{
			return LineWizard.CreateHomePageWizard(this);
		}

		/// <summary>
		/// Size and Location use this class's overridden getters, which return the top-left of the
		/// box and absolute sizes. _size is then taken from the base getters, so it keeps the sign
		/// of the model width and height.
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			Size = ConversionService.ToDisplaySize(ComponentWidth, ComponentHeight);
			Location = ConversionService.ToDisplayPoint(ComponentLeft, ComponentTop);

			_size = ConversionService.ToDisplaySize(base.ComponentWidth, base.ComponentHeight);
		}

		public override void CopyReportItemProperties(ReportItem fromItem)
		{
		}
		#endregion

		#region Overriden members

		/// <summary>
		/// Writes the control's start point and signed size back to the model when either differs
		/// from the model. Conversion is rounded when toReportModel is true and exact otherwise.
		/// Lines in a fixed-page report are first fitted into the page content area. The write runs
		/// in a transaction with validation suppressed, and the finally block always clears the
		/// flag and ends the transaction, even if the write throws.
		/// </summary>
		internal override void SynchronizeWithDesigner(bool toReportModel)
		{
			StartTransaction();
			SuppressValidation = true;

			try
			{
				Point designerLocation = DesignerLocation;
				Point p1 = GetContainerGlyphOffset();
				// Makes the start point relative to a composite parent, matching how the model
				// stores Left and Top.
				designerLocation.Offset(-p1.X, -p1.Y);

				// if this control has been moved or resized then
				if (designerLocation != ConversionService.ToDisplayPoint(ReportItem.Left, ReportItem.Top)
					|| _size != ConversionService.ToDisplaySize(ReportItem.Width, ReportItem.Height))
				{
					Length newLeft;
					Length newTop;
					Length newWidth;
					Length newHeight;

					if (toReportModel)
					{
						newLeft = ConversionService.XToRoundedDesignLength(designerLocation.X, ReportItem.Left.OriginalUnit);
						newTop = ConversionService.YToRoundedDesignLength(designerLocation.Y, ReportItem.Top.OriginalUnit);
						newWidth = ConversionService.XToRoundedDesignLength(_size.Width, ReportItem.Width.OriginalUnit);
						newHeight = ConversionService.YToRoundedDesignLength(_size.Height, ReportItem.Height.OriginalUnit);
					}
					else
					{
						newLeft = ConversionService.DisplayXToDesignX(designerLocation.X, ReportItem.Left.OriginalUnit);
						newTop = ConversionService.DisplayYToDesignY(designerLocation.Y, ReportItem.Top.OriginalUnit);
						newWidth = ConversionService.DisplayXToDesignX(_size.Width, ReportItem.Width.OriginalUnit);
						newHeight = ConversionService.DisplayYToDesignY(_size.Height, ReportItem.Height.OriginalUnit);
					}

					// Only fixed-page reports are clamped to the page content area here.
					if (ReportDesignHelpers.IsFplReport(ReportItem))
						FitFPLIntoContainer(ref newLeft, ref newTop, ref newWidth, ref newHeight);

					// A negative start coordinate is replaced by a default Length; width and
					// height keep their sign, so the line's direction survives.
					DesignPoint newLocation = new DesignPoint(
						newLeft.ToTwips() < 0 ? new Length() : newLeft,
						newTop.ToTwips() < 0 ? new Length() : newTop);
					DesignSize newSize = new DesignSize(newWidth, newHeight);
					DesignBounds bounds = new DesignBounds(newLocation, newSize);
					// Goes through the ComponentBounds setter, so UpdateComponentBounds clamps
					// against the parent before the model is written.
					SetShadowProperty(nameof(ComponentBounds), bounds);
				}
			}
			finally
			{
				SuppressValidation = false;
				EndTransaction();
			}
		}

		/// <summary>
		/// Returns the page content size in display pixels: page size minus margins. The size comes
		/// from the active page of a FixedPage parent, or otherwise from the page of the report
		/// section that holds the line. Example: an 8.5in wide page with 1in left and right margins
		/// gives a 6.5in content width. Adjust uses it to clamp dragged bounds in fixed-page
		/// reports.
		/// </summary>
		internal Size GetContainerContentSize()
		{
			Length containerWidth;
			Length containerHeight;
			if (Parent != null && Parent.Component is PageReportModel.FixedPage)
			{
				// The cast result is used without a check, so a FixedPage parent is expected to be
				// designed by a FixedPageDesigner.
				FixedPage.FixedPageDesigner fixedPageDesigner = Parent as FixedPage.FixedPageDesigner;
				var fixedPageMargins = fixedPageDesigner.GetActivePageMargins();
				var fixedPageSize = fixedPageDesigner.GetActivePageSize();
				containerWidth = fixedPageSize.Width - fixedPageMargins.Left - fixedPageMargins.Right;
				containerHeight = fixedPageSize.Height - fixedPageMargins.Top - fixedPageMargins.Bottom;
			}
			else
			{
				var pageSection = ReportDesignHelpers.GetReportSection(Component);
				containerWidth = pageSection.Page.PageWidth - pageSection.Page.LeftMargin -
								 pageSection.Page.RightMargin;
				containerHeight = pageSection.Page.PageHeight - pageSection.Page.TopMargin -
								  pageSection.Page.BottomMargin;
			}

			int containerWidthDisplay = ConversionService.ToDisplayWidth(containerWidth);
			int containerHeightDisplay = ConversionService.ToDisplayHeight(containerHeight);

			return new Size(containerWidthDisplay, containerHeightDisplay);
		}

		/// <summary>
		/// With negative sizes the end point can cross zero even when the start is positive. Here
		/// newRight and newBottom end up holding the corrected start coordinates. On an axis whose
		/// end is below zero, the start becomes zero minus the size, so the end lands exactly on
		/// zero; the other axis keeps the requested start. Example: Left 0.5in and Width -1in give
		/// an end of -0.5in, so Left becomes 1in and the end sits at 0.
		/// </summary>
		internal override DesignPoint ValidateComponentLocation(DesignPoint location)
		{
			Length newRight = location.Left + ReportItem.Width;
			Length newBottom = location.Top + ReportItem.Height;
			if (newRight < DesignerCultureService.ZeroLength || newBottom < DesignerCultureService.ZeroLength)
			{
				if (newRight < DesignerCultureService.ZeroLength)
					newRight = DesignerCultureService.ZeroLength - ReportItem.Width;
				else
					newRight = location.Left;
				if (newBottom < DesignerCultureService.ZeroLength)
					newBottom = DesignerCultureService.ZeroLength - ReportItem.Height;
				else
					newBottom = location.Top;
				location = new DesignPoint(newRight, newBottom);
			}
			return base.ValidateComponentLocation(location);
		}
		#endregion

		/// <summary>
		/// Reurn the value of the <see cref="Line.LineWidth"/>, if the property is valid, otherwise returns 1pt value
		/// </summary>
		/// <returns>Line width</returns>
		internal Length GetLineWidth()
		{
			// Evaluates the LineWidth expression to a string and parses it as a Length, falling
			// back to 1pt when the result is not a valid length.
			Length lineWidth = new Length(Evaluator.EvaluateAsString(LineWidth));
			if (!lineWidth.IsValid)
			{
				lineWidth = new Length("1pt");
			}
			return lineWidth;
		}

		/// <summary>
		/// Returns pen with width and color set, cashing need not to keep to keep multiple objects
		/// </summary>
		/// <param name="penWidth">Width of the pen</param>
		internal Pen GetCachedBlackPen(int penWidth)
		{
			// A new pen is created only when the requested width differs from the cached one, and
			// the old pen is disposed first. Callers must not dispose the returned pen; it stays
			// valid until the next call with another width or until Dispose.
			if (_blackPenWidth != penWidth && _blackPen != null)
			{
				_blackPen.Dispose();
				_blackPen = null;
				_blackPenWidth = -1;
			}
			if (_blackPen == null)
			{
				_blackPen = new Pen(Color.Black, penWidth);
				_blackPenWidth = penWidth;
			}
			return _blackPen;
		}

		/// <summary>
		/// Releases the cached pen when disposing managed resources, then defers to the base.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_blackPen != null)
				{
					_blackPen.Dispose();
					_blackPen = null;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Changes to other components go straight to the base. For EndPoint, ComponentLocation or
		/// ComponentBounds, matched case-insensitively, the signed display size is refreshed, the
		/// glyph is updated and the control bounds are reset. The parent container then re-checks
		/// its bounds. The base handler always runs last.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e == null || e.Component != Component)
			{
				base.OnComponentChanged(sender, e);
				return;
			}

			if (e.Member != null)
			{
				if (string.Compare(e.Member.Name, nameof(EndPoint), true, System.Globalization.CultureInfo.InvariantCulture) == 0 ||
					string.Compare(e.Member.Name, nameof(ComponentLocation), true, System.Globalization.CultureInfo.InvariantCulture) == 0 ||
					string.Compare(e.Member.Name, nameof(ComponentBounds), true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					_size = ConversionService.ToDisplaySize(ReportItem.Width, ReportItem.Height);

					UpdateControlGlyph();
					// Built from the overridden getters, so the rectangle is the normalised box:
					// top-left corner and non-negative size. It is shifted by the composite
					// parent's offset.
					Rectangle bounds = new Rectangle(ConversionService.ToDisplayPoint(ComponentLeft, ComponentTop), ConversionService.ToDisplaySize(ComponentWidth, ComponentHeight));
					Point dp = GetContainerGlyphOffset();
					bounds.Offset(dp);
					SetDesignerBounds(bounds);
					IReportItemContainerDesigner designer = Parent as IReportItemContainerDesigner;
					// SuppressValidation is true inside SynchronizeWithDesigner, so the container
					// is not re-checked while the designer writes its own bounds back.
					if (designer != null && designer.Designers != null && !SuppressValidation)
					{
						designer.Designers.EnsureBounds(
							new DesignPoint(ComponentLeft, ComponentTop),
							new DesignSize(ComponentWidth, ComponentHeight));
					}
				}
			}
			base.OnComponentChanged(sender, e);
		}

		/// <summary>
		/// Hides DataElementName, DataElementOutput, ToolTip and ComponentSize from the property
		/// grid; the line's extent is edited through EndPoint instead. Any other property is
		/// decided by the base.
		/// </summary>
		protected override bool IsApplicable(string propertyName)
		{
			if (propertyName != nameof(DataElementName) &&
				propertyName != nameof(DataElementOutput) &&
				propertyName != nameof(ToolTip) &&
				propertyName != nameof(ComponentSize))
			{
				return base.IsApplicable(propertyName);
			}

			return false;
		}

		/// <summary>
		/// Returns the line's position inside an IReportItemCompositeDesigner parent, or an empty
		/// point for any other parent. It converts between control coordinates and the model's
		/// parent-relative coordinates.
		/// </summary>
		private Point GetContainerGlyphOffset()
		{
			Point p1 = Point.Empty;
			if (Parent is IReportItemCompositeDesigner parentDesigner)
			{
				parentDesigner.GetComponentPosition(ReportItem, out p1);
			}
			return p1;
		}

		/// <summary>
		/// Clamps a fixed-page line to the page content area. First each length is capped at the
		/// container size, keeping the sign of the display size. Then the start is shifted so both
		/// ends lie between zero and the container edge. Example: container height 10in, top 9in,
		/// height 2in gives a bottom margin of -1in, so top becomes 8in. With top 12in and height
		/// -2in, top is pulled back to 10in and the end at 8in is left alone.
		/// </summary>
		private void FitFPLIntoContainer(ref Length left, ref Length top, ref Length width, ref Length height)
		{
			Length containerWidth;
			Length containerHeight;

			if (Parent != null && Parent.Component is PageReportModel.FixedPage)
			{
				FixedPage.FixedPageDesigner fixedPageDesigner = Parent as FixedPage.FixedPageDesigner;
				var fixedPageMargins = fixedPageDesigner.GetActivePageMargins();
				var fixedPageSize = fixedPageDesigner.GetActivePageSize();
				containerWidth = fixedPageSize.Width - fixedPageMargins.Left - fixedPageMargins.Right;
				containerHeight = fixedPageSize.Height - fixedPageMargins.Top - fixedPageMargins.Bottom;
			}
			else
			{
				var pageSection = ReportDesignHelpers.GetReportSection(Component);
				containerWidth = pageSection.Page.PageWidth - pageSection.Page.LeftMargin -
								 pageSection.Page.RightMargin;
				containerHeight = pageSection.Page.PageHeight - pageSection.Page.TopMargin -
								  pageSection.Page.BottomMargin;
			}

			// The sign comes from the cached display size, not from the lengths passed in.
			var negativeHeight = _size.Height < 0;
			var negativeWidth = _size.Width < 0;

			if (Math.Abs(height.ToTwips()) > containerHeight.ToTwips())
			{
				height = Length.FromTwips(negativeHeight ? -containerHeight.ToTwips() : containerHeight.ToTwips(),
					ReportItem.Height.OriginalUnit);
			}

			if (Math.Abs(width.ToTwips()) > containerWidth.ToTwips())
			{
            	width = Length.FromTwips(negativeWidth ? -containerWidth.ToTwips() : containerWidth.ToTwips(), 
					ReportItem.Width.OriginalUnit);
			}

			// For an upward line the start is first pulled inside the bottom edge, then pushed
			// down if the end would go above zero.
			if (negativeHeight)
			{
				Length bottomMargin = containerHeight - top;
				if (bottomMargin.ToTwips() < 0)
				{
					top = top + bottomMargin;
				}
            	
				Length newBottomMargin = top + height;
				if (newBottomMargin.ToTwips() < 0)
				{
					top = top - newBottomMargin;
				}
			}
			else
			{
				Length newBottomMargin = containerHeight - (top + height);
				if (newBottomMargin.ToTwips() < 0)
				{
					top = top + newBottomMargin;
				}
			}

			// The horizontal case mirrors the vertical one, using the left edge as the start side.
			if (negativeWidth)
			{
				Length rightMargin = containerWidth - left;
				if (rightMargin.ToTwips() < 0)
				{
					left = left + rightMargin;
				}
            	
				Length newRightMargin = left + width;
				if (newRightMargin.ToTwips() < 0)
				{
					left = left - newRightMargin;
					return;
				}
			}
			else
			{
				Length newRightMargin = containerWidth - (left + width);
				if (newRightMargin.ToTwips() < 0)
				{
					left = left + newRightMargin;
				}
			}
		}

		/// <summary>
		/// Clamps bounds to the parent's component size before writing them to the model. A start
		/// beyond the parent's bottom or right edge is moved onto that edge, and a negative size is
		/// extended by the overshoot so the end point stays put. A positive size that crosses the
		/// edge is trimmed. Example: parent height 5in, top 6in and height -3in become top 5in and
		/// height -2in, keeping the end at 3in.
		/// </summary>
		private void UpdateComponentBounds(DesignBounds value)
		{
			var top = value.Location.Top;
			var left = value.Location.Left;
			var width = value.Size.Width;
			var heigth = value.Size.Height;
			if (Parent != null)
			{
				if (top > Parent.ComponentHeight)
				{
					if (heigth.ToTwips() < 0)
						heigth += top - Parent.ComponentHeight;
					top = Parent.ComponentHeight;
				}
				if (left > Parent.ComponentWidth)
				{
					if (width.ToTwips() < 0)
						width += left - Parent.ComponentWidth;
					left = Parent.ComponentWidth;
				}

				if ((width.ToTwips() > 0) && (left + width > Parent.ComponentWidth))
					width = Parent.ComponentWidth - left;
				if ((heigth.ToTwips() > 0) && (top + heigth > Parent.ComponentHeight))
					heigth = Parent.ComponentHeight - top;
			}

			ReportItem.Top = top;
			ReportItem.Left = left;
			ReportItem.Width = width;
			ReportItem.Height = heigth;
		}

		/// <summary>
		/// Hidden shadow property that SynchronizeWithDesigner writes. Its getter pairs
		/// ComponentLocation with the base, signed width and height.
		/// </summary>
		[ShadowProperty("ComponentBounds", "Bounds of the component in design units")]
		[LocalizedCategory("Layout")]
		[Browsable(false)]
		private DesignBounds ComponentBounds
		{
			get
			{
				return new DesignBounds(
					ComponentLocation, new DesignSize(base.ComponentWidth, base.ComponentHeight));
			}
			set
			{
				UpdateComponentBounds(value);
			}
		}

		/// <summary>
		/// Zero counts as negative, so a flat axis is handled like a reversed one when placing
		/// handles and choosing cursors.
		/// </summary>
		internal bool IsHeightNegative
		{
			get { return _size.Height <= 0; }
		}

		internal bool IsWidthNegative
		{
			get { return _size.Width <= 0; }
		}

		/// <summary>
		/// Written by LineBehavior during a drag with the signed size of the new bounds;
		/// DesignerLocation, Paint and FitFPLIntoContainer read it.
		/// </summary>
		internal Size LineSize
		{
			get { return _size; }
			set { _size = value; }
		}

		/// <summary>
		/// Passes straight through to the model's accessible description.
		/// </summary>
		[ShadowProperty("PropertyAccessibleDescriptionName", "PropertyAccessibleDescriptionDescription")]
		[Category("Misc")]
		internal ExpressionInfo AccessibleInfo
		{
			get { return ReportItem.AccessibleDescription; }
			set { ReportItem.AccessibleDescription = value; }
		}

		/// <summary>
		/// The line is drawn with the border settings of its style. The getter reads the computed
		/// default border width, and the setter replaces the border width with a new designer built
		/// from the expression. LineColor and LineStyle follow the same pattern.
		/// </summary>
		[ShadowProperty("PropertyLineWidth", "PropertyLineWidthDescription")]
		[Category("Appearance")]
		internal ExpressionInfo LineWidth
		{
			get { return StyleDesigner.ComputedStyle.BorderWidth.Default; }
			set { StyleDesigner.BorderWidth = new BorderWidthDesigner(value); }
		}

		[ShadowProperty("PropertyLineColor", "PropertyLineColorDescription")]
		[Category("Appearance")]
		internal ExpressionInfo LineColor
		{
			get { return StyleDesigner.ComputedStyle.BorderColor.Default; }
			set { StyleDesigner.BorderColor = new BorderColorDesigner(value); }
		}

		[ShadowProperty("PropertyLineStyle", "PropertyLineStyleDescription")]
		[Category("Appearance")]
		internal ExpressionInfo LineStyle
		{
			get { return StyleDesigner.ComputedStyle.BorderStyle.Default; }
			set { StyleDesigner.BorderStyle = new BorderStyleDesigner(value); }
		}

		/// <summary>
		/// The end point is the start plus the signed size. The setter turns negative coordinates
		/// into Length.Empty and caps each one at the parent's MaximalSize. It then recomputes
		/// Width and Height from the current Left and Top, so the start stays fixed. Example: Left
		/// 1in with a new horizontal end of 0.5in gives Width -0.5in.
		/// </summary>
		[ShadowProperty("PropertyEndPoint", "PropertyEndPointDescription")]
		[LocalizedCategory("Layout")]
		internal DesignEndPoint EndPoint
		{
			get
			{
				Length right = ReportItem.Left + ReportItem.Width;
				Length bottom = ReportItem.Top + ReportItem.Height;
				return new DesignEndPoint(right, bottom);
			}
			set
			{
				DesignEndPoint endPoint = new DesignEndPoint(
					value.Horizontal.ToTwips() < 0 ? Length.Empty : value.Horizontal,
					value.Vertical.ToTwips() < 0 ? Length.Empty : value.Vertical);
				if (Parent != null)
				{
					DesignSize max = Parent.MaximalSize;
					if (max != DesignSize.Empty)
					{
						if (value.Horizontal > max.Width || value.Vertical > max.Height)
						{
							endPoint = new DesignEndPoint(
								value.Horizontal > max.Width ? max.Width : value.Horizontal,
								value.Vertical > max.Height ? max.Height : value.Vertical);
						}
					}
				}
				ReportItem.Width = endPoint.Horizontal - ReportItem.Left;
				ReportItem.Height = endPoint.Vertical - ReportItem.Top;
			}
		}

		/// <summary>
		/// For a zero or negative height, returns the upper edge of the box instead of the start.
		/// Example: top 3in with height -1in gives 2in.
		/// </summary>
		public override Length ComponentTop
		{
			get
			{
				Length top = base.ComponentTop;
				if (ReportItem.Height.ToTwips() <= 0)
				{
					float height = Math.Abs(ReportItem.Height.ToTwips());
					return Length.FromTwips(top.ToTwips() - height, top.OriginalUnit);
				}
				return top;
			}
		}

		/// <summary>
		/// Same normalisation as ComponentTop, but for the left edge.
		/// </summary>
		public override Length ComponentLeft
		{
			get
			{
				Length left = base.ComponentLeft;
				if (ReportItem.Width.ToTwips() <= 0)
				{
					float width = Math.Abs(ReportItem.Width.ToTwips());
					return Length.FromTwips(left.ToTwips() - width, left.OriginalUnit);
				}
				return left;
			}
		}

		/// <summary>
		/// Absolute value, so callers of the override always see a non-negative height;
		/// base.ComponentHeight keeps the sign.
		/// </summary>
		public override Length ComponentHeight
		{
			get
			{
				Length height = base.ComponentHeight;
				if (ReportItem.Height.ToTwips() <= 0)
				{
					return Length.FromTwips(Math.Abs(height.ToTwips()), height.OriginalUnit);
				}
				return height;
			}
		}

		/// <summary>
		/// Absolute value, so callers of the override always see a non-negative width;
		/// base.ComponentWidth keeps the sign.
		/// </summary>
		public override Length ComponentWidth
		{
			get
			{
				Length width = base.ComponentWidth;
				if (ReportItem.Width.ToTwips() <= 0)
				{
					return Length.FromTwips(Math.Abs(width.ToTwips()), width.OriginalUnit);
				}
				return width;
			}
		}

		/// <summary>
		/// Gets the start point of the line in designer coordinates.
		/// </summary>
		private Point DesignerLocation
		{
			get
			{
				// A negative width picks the right edge and a negative height picks the bottom
				// edge of the control; zero counts as positive here.
				return new Point(_size.Width >= 0 ? Left : Right, _size.Height >= 0 ? Top : Bottom);
			}
		}
		
		/// <summary>
		/// Always the corner diagonally opposite DesignerLocation.
		/// </summary>
		private Point DesignerEndPoint
		{
			get
			{
				return new Point(_size.Width >= 0 ? Right : Left, _size.Height >= 0 ? Bottom : Top);
			}
		}

		/// <summary>
		/// Hides the control while its bounds change, then shows it again. Focus is captured first
		/// and restored, because hiding a focused control moves focus away.
		/// </summary>
		private void SetDesignerBounds(Rectangle bounds)
		{
			bool focused = Focused;
			Visible = false;
			Bounds = bounds;
			Visible = true;
			if (focused)
			{
				Focus();
			}
		}

		/// <summary>
		/// Glyph drawn over the line. It hit-tests against a widened stroke instead of the whole
		/// bounding box, and it drags the full control. It reads the designer's signed size to
		/// decide which corner each end sits in.
		/// </summary>
		internal sealed class LineBodyGlyph: ControlBodyGlyph
		{
			private readonly LineDesigner _designer;

			private LineDesigner Designer
			{
				get { return _designer; }
			}

			private Rectangle _startGrabHandle;
			private Rectangle _endGrabHandle;

			private Region HitTestRegion
			{
				// Built fresh on each access, with the hit-test tolerance added to the stroke
				// width.
				get { return GetOutlineRegion(hitTestThreshold); }
			}

			protected override bool FullControlDrag
			{
				get { return true; }
			}

			public override Region ClipRegion
			{
				// The bare stroke at its drawn width, with no tolerance added.
				get { return GetOutlineRegion(0); }
			}

			public LineBodyGlyph(BehaviorService behavior, LineDesigner component) : base(behavior, component, null)
			{
				_designer = component;
				// Installs LineBehavior, which handles the line's mouse and drag-drop interaction.
				Behavior = new LineBehavior(component);
			}

			/// <summary>
			/// The selection-only pass draws just the two grab handles, and only while the line is
			/// selected. The other pass draws the line along a diagonal of the clip rectangle. An
			/// axis with zero size collapses to a single coordinate. When exactly one axis is
			/// reversed, the x values are swapped so the stroke uses the other diagonal.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				if (pe == null)
				{
					throw new ArgumentException("Invalind PaintEventArgs", nameof(pe));
				}

				if (PaintSelectionOnly(pe))
				{
					if (_designer.IsComponentSelected)
					{
						// this is the part that is displayed in the user control area
						var clipRect = Bounds;
						if (pe.ClipRectangle.IsEmpty == false)
						{
							clipRect = pe.ClipRectangle;
						}

						// Refreshes the handle rectangles that GetHitTestPoints and
						// GetSelectionFrameBounds read later.
						CalculateGrabHandleAreas(clipRect);

						bool isPrimarySelection = BehaviorService.GetPrimarySelection() == Component;
						DrawGrabHandle(pe.Graphics, _startGrabHandle, isPrimarySelection);
						DrawGrabHandle(pe.Graphics, _endGrabHandle, isPrimarySelection);
					}
					return;
				}

				var lineStyle = _designer.Evaluator.EvaluateAsString(_designer.LineStyle);

				// GetPen returns null for the None style, so nothing is drawn; the using block
				// disposes the pen otherwise.
				var linePen = GetPen(lineStyle);
				if (linePen == null)
					return;

				using (linePen)
				{
					var isNegativeWidth = Designer.IsWidthNegative;
					var isNegativeHeight = Designer.IsHeightNegative;

					var startX = pe.ClipRectangle.X;
					var startY = pe.ClipRectangle.Y;

					var endX = Designer.LineSize.Width == 0 ? startX : pe.ClipRectangle.Right;
					var endY = Designer.LineSize.Height == 0 ? startY : pe.ClipRectangle.Bottom;

					// When both axes are reversed the stroke covers the same diagonal, so only an
					// odd number of reversed axes needs a swap. A zero width also counts as
					// reversed, but then endX equals startX and the swap changes nothing.
					if (isNegativeWidth || isNegativeHeight)
					{
						if (isNegativeWidth ^ isNegativeHeight)
						{
							var temp = endX;
							endX = startX;
							startX = temp;
						}
					}

					// Double is matched case-insensitively against the enum name and drawn by a
					// helper; any other style is a single DrawLine with the pen's dash style.
					if (string.Equals(Tools.Enums.LineStyle.Double.ToString(), lineStyle, StringComparison.InvariantCultureIgnoreCase))
					{
						GraphicsUnitConverter.DrawDoubleLine(pe.Graphics, linePen, startX, startY, endX, endY);
					}
					else
					{
						pe.Graphics.DrawLine(linePen, startX, startY, endX, endY);
					}
				}
			}

			#region GlyphOverrides

			/// <summary>
			/// Adds both grab handles, inflated by one pixel, to the base selection frame so their
			/// area is included too.
			/// </summary>
			public override Region GetSelectionFrameBounds()
			{
				Region selectionRegion = base.GetSelectionFrameBounds();
				selectionRegion.Union(Rectangle.Inflate(_startGrabHandle, 1, 1));
				selectionRegion.Union(Rectangle.Inflate(_endGrabHandle, 1, 1));
				return selectionRegion;
			}

			/// <summary>
			/// While the line is selected and not bound, the grab handles take priority. They
			/// return SizeNWSE when exactly one axis is reversed and SizeNESW otherwise;
			/// GetSizeMoveCapabilities treats both as resize cursors. Elsewhere, a point on the
			/// widened outline gets the behaviour's cursor, and any other point returns null.
			/// </summary>
			public override Cursor GetHitTest(Point p)
			{
				Cursor result = null;

				if (_designer.IsComponentSelected && !ControlIsBound)
				{
					CalculateGrabHandleAreas(Bounds);
					if (_startGrabHandle.Contains(p) || _endGrabHandle.Contains(p))
					{
						if (_designer.IsHeightNegative ^ _designer.IsWidthNegative)
						{
							result = Cursors.SizeNWSE;
						}
						else
						{
							result = Cursors.SizeNESW;
						}
					}
				}

				if (result != null)
				{
					return result;
				}

				if (HitTestRegion.IsVisible(p))
					result = Behavior.Cursor;

				return result;
			}
			#endregion

			#region MouseBehaivor

			/// <summary>
			/// Uses the handle rectangles from the most recent CalculateGrabHandleAreas call. The
			/// start handle always reports HitUpperLeft and the end handle HitLowerRight, whichever
			/// corner they are drawn in.
			/// </summary>
			internal override HitTestPoints GetHitTestPoints(Point p)
			{
				if (_startGrabHandle.Contains(p))
				{
					return HitTestPoints.HitUpperLeft;
				}

				if (_endGrabHandle.Contains(p))
				{
					return HitTestPoints.HitLowerRight;
				}

				return HitTestPoints.HitNull;
			}

			internal override void DrawDragged(Rectangle newRect)
			{
				// Passes the designer's sign flags and background colour to the static overload,
				// then draws the drag shadow.
				DrawDragged(Component, newRect, _designer.IsHeightNegative, _designer.IsWidthNegative, _designer.GetDesignerBackColor());
				DrawShadow(newRect);
			}

			/// <summary>
			/// Draws the dragged line as a snap-line painter from corner to corner of newRect. When
			/// exactly one axis is reversed, the points are flipped vertically onto the other
			/// diagonal. Nothing is drawn when the site has no DecorationManager.
			/// </summary>
			internal static void DrawDragged(IComponent component, Rectangle newRect, bool negativeHeight, bool negativeWidth, Color inverted)
			{
				Point p1 = newRect.Location;
				Point p2 = new Point(newRect.Right, newRect.Bottom);
				if (negativeHeight ^ negativeWidth)
				{
					p1.Y = newRect.Bottom;
					p2.Y = newRect.Top;
				}

				var decorationManager = component.Site?.GetService(typeof(DecorationManager)) as DecorationManager;

				if (decorationManager != null)
				{
					decorationManager.AddBehind(new SnapLinePainter(SnapLineType.Control, p1, p2, inverted));
				}
			}

			/// <summary>
			/// Start and end points are taken in twips and shifted by the report offset. Moving the
			/// whole line uses both ends for the four bound snap lines. Dragging one handle snaps
			/// all four bound types at that end only. Any other hit point, or a designer that is
			/// not a ReportComponentDesigner, yields no points.
			/// </summary>
			internal override IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints hp)
			{
				var cd = ComponentDesigner as ReportComponentDesigner;
				if (cd == null)
				{
					return Array.Empty<SnapPoint2>();
				}

				var offset = cd.GetReportOffset();

				var componentLocation = _designer.ComponentLocation;
				var ps = new PointF(componentLocation.Left.ToTwips(), componentLocation.Top.ToTwips()) + offset;

				var endPoint = _designer.EndPoint;
				var pr =  new PointF(endPoint.Horizontal.ToTwips(), endPoint.Vertical.ToTwips()) + offset;

				switch (hp)
				{
					case HitTestPoints.HitMove:
						return GetMovingPoints(ps, pr);
					case HitTestPoints.HitUpperLeft:
						return new SnapPoint2[]
						{
							new SnapPoint2(SnapLineType.BoundTop, ps, HitTestPoints.HitUpperLeft),
							new SnapPoint2(SnapLineType.BoundBottom, ps, HitTestPoints.HitUpperLeft),
							new SnapPoint2(SnapLineType.BoundLeft, ps, HitTestPoints.HitUpperLeft),
							new SnapPoint2(SnapLineType.BoundRight, ps, HitTestPoints.HitUpperLeft)
						};
					case HitTestPoints.HitLowerRight:
						return new SnapPoint2[]
						{
							new SnapPoint2(SnapLineType.BoundTop, pr, HitTestPoints.HitLowerRight),
							new SnapPoint2(SnapLineType.BoundBottom, pr, HitTestPoints.HitLowerRight),
							new SnapPoint2(SnapLineType.BoundLeft, pr, HitTestPoints.HitLowerRight),
							new SnapPoint2(SnapLineType.BoundRight, pr, HitTestPoints.HitLowerRight)
						};
				}

				return Array.Empty<SnapPoint2>();
			}

			/// <summary>
			/// Picks which end supplies each bound: the smaller Y is the top and the smaller X is
			/// the left. Example: ps (0,100) and pe (50,20) give top and right from pe and bottom
			/// and left from ps.
			/// </summary>
			internal static IEnumerable<SnapPoint2> GetMovingPoints(PointF ps, PointF pe)
			{
				bool isHeightNegative = ps.Y < pe.Y;
				bool isWidthNegative = ps.X < pe.X;
				return new SnapPoint2[]
				{
					new SnapPoint2(SnapLineType.BoundTop, isHeightNegative ? ps : pe, HitTestPoints.HitNull),
					new SnapPoint2(SnapLineType.BoundBottom, !isHeightNegative ? ps : pe, HitTestPoints.HitNull),
					new SnapPoint2(SnapLineType.BoundLeft, isWidthNegative ? ps : pe, HitTestPoints.HitNull),
					new SnapPoint2(SnapLineType.BoundRight, !isWidthNegative ? ps : pe, HitTestPoints.HitNull)
				};
			}

			internal override IEnumerable<SnapPoint2> GetFixedPoints()
			{
				// While moving, the stationary snap points are the same four bounds as a
				// whole-line move.
				return GetMovingPoints(HitTestPoints.HitMove);
			}
			#endregion

			/// <summary>
			/// For horizontal and vertical lines, gets the start and end points of the line.
			/// </summary>
			/// <param name="bounds">The line bounds.</param>
			/// <param name="startPoint">The start point.</param>
			/// <param name="endPoint">The end point.</param>
			internal void GetLineEndPoints(
				Rectangle bounds,
				out Point startPoint,
				out Point endPoint)
			{
				// Uses a strict negative check, so a zero-size axis keeps start on the left or top
				// edge; the two coincide anyway.
				startPoint = new Point();
				endPoint = new Point();
				if (_designer.LineSize.Width < 0)
				{
					startPoint.X = bounds.Right;
					endPoint.X = bounds.Left;
				}
				else
				{
					startPoint.X = bounds.Left;
					endPoint.X = bounds.Right;
				}
				if (_designer.LineSize.Height < 0)
				{
					startPoint.Y = bounds.Bottom;
					endPoint.Y = bounds.Top;
				}
				else
				{
					startPoint.Y = bounds.Top;
					endPoint.Y = bounds.Bottom;
				}
			}

			/// <summary>
			/// Builds a path from start to end. It widens the path with the cached pen when the
			/// stroke width plus threshold minus one is positive and the ends differ; otherwise the
			/// path is used unwidened. The region is then shifted by the parent glyph's location
			/// into surface coordinates. Example: a 1-pixel stroke with threshold 0 gives width 0,
			/// so ClipRegion is the unwidened path.
			/// </summary>
			private Region GetOutlineRegion(int threshold)
			{
				GraphicsPath p = new GraphicsPath();
				p.AddLine(_designer.DesignerLocation, _designer.DesignerEndPoint);
				int width = _designer.ConversionService.ToDisplayWidth(_designer.GetLineWidth()) + threshold - 1;
				if (width > 0 && _designer.DesignerLocation != _designer.DesignerEndPoint)
				{
					// The cached pen serves only to define the widening width, so reusing it
					// avoids allocating a new pen per hit test.
					p.Widen(_designer.GetCachedBlackPen(width));
				}
				Region r = new Region(p);
				if (_designer.Parent != null && _designer.Parent.ControlGlyph != null)
				{
					Point loc = _designer.Parent.ControlGlyph.Bounds.Location;
					r.Translate(loc.X, loc.Y);
				}
				return r;
			}

			/// <summary>
			/// Centres a handle on each corner of b; the right and bottom edges are pulled in by
			/// one pixel. A zero-size axis puts both handles on the same coordinate. The start
			/// handle goes on the corner given by the signs of the size. Example: b = (10,10,100,0)
			/// gives edges left 7, top 7, right 106 and bottom 7.
			/// </summary>
			private void CalculateGrabHandleAreas(Rectangle b)
			{
				bool isWidthNegative = Designer.IsWidthNegative;
				bool isHeightNegative = Designer.IsHeightNegative;

				Size grabHandleSize = new Size(GrabHandleThickness, GrabHandleThickness);
				int leftEdge = b.X - grabHandleSize.Width / 2;
				int topEdge = b.Y - grabHandleSize.Height / 2;
				int rightEdge = Designer.LineSize.Width == 0 ? leftEdge : b.Right - grabHandleSize.Width / 2 - 1;
				int bottomEdge = Designer.LineSize.Height == 0 ? topEdge : b.Bottom - grabHandleSize.Height / 2 - 1;

				Point point1 = Point.Empty;
				point1.X = isWidthNegative ? rightEdge : leftEdge;
				point1.Y = isHeightNegative ? bottomEdge : topEdge;

				Point point2 = Point.Empty;
				point2.X = isWidthNegative ? leftEdge : rightEdge;
				point2.Y = isHeightNegative ? topEdge : bottomEdge;

				_startGrabHandle = new Rectangle(point1, grabHandleSize);
				_endGrabHandle = new Rectangle(point2, grabHandleSize);
			}

			/// <summary>
			/// Returns null for the None style. A transparent line colour falls back to the system
			/// control text colour, so an invisible line still shows in the designer. The pen width
			/// is the line width converted to display pixels; the caller owns and disposes the pen.
			/// </summary>
			private Pen GetPen(string lineStyle)
			{
				var dashStyle = DashStyleFromString(lineStyle);

				if (dashStyle == null)
				{
					return null;
				}

				string lineColorWr = _designer.Evaluator.EvaluateAsString(_designer.LineColor);

				Color color = ReportDesignHelpers.ColorFromString(lineColorWr);
				if (color == Color.Transparent)
				{
					color = SystemColors.ControlText;
				}

				var lineWidth = _designer.GetLineWidth();
				var lineWidthDisplay = _designer.ConversionService.ToDisplayWidth(lineWidth);

				var result = new Pen(color, lineWidthDisplay)
				{
					DashStyle = dashStyle.Value
				};

				return result;
			}

			/// <summary>
			/// Matching is case-insensitive and accepts Dashed or Dash and Dotted or Dot. An empty
			/// style and any unrecognised value, Double included, give a solid pen. Only None gives
			/// null, which suppresses drawing.
			/// </summary>
			private static DashStyle? DashStyleFromString(string style)
			{
				if (string.IsNullOrEmpty(style))
				{
					return DashStyle.Solid;
				}

				if (string.Compare("None", style, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return null;
				}

				if (string.Compare("Dashed", style, true, System.Globalization.CultureInfo.InvariantCulture) == 0 ||
					string.Compare("Dash", style, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return DashStyle.Dash;
				}

				if (string.Compare("Dotted", style, true, System.Globalization.CultureInfo.InvariantCulture) == 0 ||
					string.Compare("Dot", style, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return DashStyle.Dot;
				}

				if (string.Compare("DashDot", style, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return DashStyle.DashDot;
				}

				if (string.Compare("DashDotDot", style, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
				{
					return DashStyle.DashDotDot;
				}

				return DashStyle.Solid;
			}
		}

		/// <summary>
		/// Smart-tag action list for a line. The constructor throws when the designer's item is not
		/// a Line, so _line is never null afterwards.
		/// </summary>
		private sealed class LineActionList : DesignerActionList
		{
			private Line _line;
			private readonly LineDesigner _designer;

			public LineActionList(LineDesigner designer)
				: base(designer.Component)
			{
				_designer = designer;
				_line = designer.ReportItem;
				if (_line == null)
					throw new ArgumentException("designer");
			}

			/// <summary>
			/// Adds the Appearance and Data headers, then each shadow property that
			/// IsDesignerProperty accepts for Line. A property is bound to the designer when it is
			/// declared on LineDesigner, and to the model item otherwise. General actions and
			/// inferred command items follow.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection items = new DesignerActionItemCollection();

				items.Add(new DesignerActionHeaderItem("Appearance"));

				items.Add(new DesignerActionHeaderItem("Data"));

				foreach (PropertyDescriptor pd in _designer.ShadowProperties.PropertyDescriptors)
				{
					if (IsDesignerProperty(pd, typeof(Line)))
					{
						items.Add(new DesignerActionPropertyItem(
							pd, pd.ComponentType == typeof(LineDesigner) ? _designer : (IComponent)_designer.ReportItem));
					}
				}
				foreach (DesignerActionItem item in _designer.GetGeneralActionList(this))
				{
					items.Add(item);
				}
				InferCommandItems(this, items);
				return items;
			}

			/// <summary>
			/// For command IDs 397 and 28, opens the designer action UI for the component when the
			/// site provides that service. Any other ID does nothing, and the method always reports
			/// NoError.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
			private CommandStatus OnReportProperties(ICollection input, out ICollection output)
			{
				CommandID command = PeekExecutionContext() as System.ComponentModel.Design.CommandID;
				output = null;
				if (command.ID == 397 || command.ID == 28)
				{
					if (Component != null && Component.Site != null)
					{
						DesignerActionUIService service =
							Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService;
						service?.ShowUI(Component);
					}
				}
				return CommandStatus.NoError;
			}
		}

		/// <summary>
		/// Mouse behaviour for the line. AllowNegativeResize lets a drag carry an end past the
		/// other one, which flips the sign of the size instead of stopping at zero.
		/// </summary>
		private sealed class LineBehavior : MoveCursorBehavior
		{
			private readonly LineDesigner _lineDesigner;

			protected override bool AllowNegativeResize { get { return true; } }

			#region LineMouseTrackingInfo
			/// <summary>
			/// Defines the info used for tracking property value changing (size/location) in the case of mouse events.
			/// </summary>
			private sealed class LineMouseTrackingInfo : MouseTrackingInfo
			{
				/// <summary>
				/// True whenever any size or move capability was captured when tracking started.
				/// </summary>
				public bool Tracking
				{ 
					get
					{
						return Capabilities != SizeMoveCapabilities.None;
					}
				}

				public LineMouseTrackingInfo() { }

				public LineMouseTrackingInfo(Point lastLocation) : base(lastLocation) { }

				internal LineMouseTrackingInfo(Glyph g, SizeMoveEventArgs args) : base(g, args) { }

				/// <summary>
				/// Builds the original rectangle in display pixels from the model's signed size,
				/// then applies the mouse delta per axis. If the start edge may move, X shifts but
				/// not below the parent position rp, and the width compensates so the far edge
				/// stays. Otherwise the width grows by the delta, but the far edge is never left of
				/// rp. Example: X 50, width 100, delta -80, rp.X 20 gives X 20 and width 130,
				/// keeping the right edge at 150.
				/// </summary>
				public override Rectangle GetNewBounds(Glyph g, Size delta)
				{
					if (g == null || !(g.ComponentDesigner is LineDesigner ld))
					{
						return default;
					}

					var rp = Point.Empty;
					Point newPoint;
					if (ld.Parent is IReportItemCompositeDesigner parent)
					{
						newPoint = parent.GetComponentPosition(ld.Component, out rp);
						if (ld.ReportItem.Width.ToTwips() <= 0)
						{
							newPoint.X -= ld.ConversionService.ToDisplayWidth(ld.ReportItem.Width);
						}

						if (ld.ReportItem.Height.ToTwips() <= 0)
						{
							// Converted with ToDisplayWidth even on this vertical axis.
							newPoint.Y -= ld.ConversionService.ToDisplayWidth(ld.ReportItem.Height);
						}
					}
					else
					{
						newPoint = ld.ConversionService.ToDisplayPoint(ld.ReportItem.Left, ld.ReportItem.Top);
					}

					var origBounds = new Rectangle(newPoint,
						ld.ConversionService.ToDisplaySize(ld.ReportItem.Width, ld.ReportItem.Height));

					var newBounds = origBounds;

					var canMoveHorizontally = Capabilities.HasFlag(SizeMoveCapabilities.CanMoveHorizontally);
					var canMoveVertically = Capabilities.HasFlag(SizeMoveCapabilities.CanMoveVertically);

					if (canMoveHorizontally)
					{
						newBounds.X = Math.Max(rp.X, origBounds.Left + delta.Width);
						newBounds.Width += origBounds.Left - newBounds.Left;
					}
					else
					{
						newBounds.Width += delta.Width;

						if (newBounds.Right < rp.X)
							newBounds.Width -= newBounds.Right - rp.X;
					}

					if (canMoveVertically)
					{
						newBounds.Y = Math.Max(rp.Y, origBounds.Top + delta.Height);
						newBounds.Height += origBounds.Top - newBounds.Top;
					}
					else
					{
						newBounds.Height += delta.Height;

						if (newBounds.Bottom < rp.Y)
							newBounds.Height -= newBounds.Bottom - rp.Y;
					}

					// Without a component the raw bounds are returned and Adjust is skipped.
					if (g.Component == null)
					{
						return newBounds;
					}

					newBounds = Adjust(newBounds, ld, rp, origBounds, canMoveHorizontally, canMoveVertically);

					return newBounds;
				}

				/// <summary>
				/// Holding Shift locks the line: if the width dominates the height is forced to 0,
				/// otherwise the width is. The rectangle is snapped to the grid and fitted into the
				/// parent. Sizes are then recomputed from the edges of origBounds that stay fixed,
				/// so snapping never moves the stationary end. Fixed-page reports are finally
				/// clamped to the page content area.
				/// </summary>
				private Rectangle Adjust(Rectangle newBounds, LineDesigner d, Point point, Rectangle origBounds, bool canMoveHorizontally, bool canMoveVertically)
				{
					bool stable1d = false;
					bool stable0d = false;
					if (BehaviorService.IsShiftPressed)
					{
						if (Math.Abs(newBounds.Width) > Math.Abs(newBounds.Height))
							stable1d = true;
						else
							stable0d = true;
					}

					newBounds = d.ConversionService.SnapToGrid(newBounds, true);

					// fit into container
					if (d.Parent != null)
					{
						newBounds = FitIntoContainer(d.Parent.Size, point, newBounds);
					}

					var containerContentSize = d.GetContainerContentSize();
					var isFpl = ReportDesignHelpers.IsFplReport(d.ReportItem);

					// adjustment for line width
					if (canMoveHorizontally)
					{
						// The moving left end is measured to the original right edge. When the
						// line is locked vertical, X sits on that edge with zero width.
						newBounds.Width = stable0d ? 0 : origBounds.Right - newBounds.Left;
						if (stable0d)
							newBounds.X = origBounds.Right;

						newBounds = AdjustRight(newBounds, point.X, containerContentSize.Width, isFpl);
					}
					else
					{
						newBounds.Width = stable0d ? 0 : newBounds.Right - origBounds.Left;
						newBounds.X = origBounds.Left;

						newBounds = AdjustLeft(newBounds, point.X, containerContentSize.Width, isFpl);
					}
					
					if (canMoveVertically)
					{
						newBounds.Height = stable1d ? 0 : origBounds.Bottom - newBounds.Top;
						if (stable1d)
							newBounds.Y = origBounds.Bottom;

						newBounds = AdjustBottom(newBounds, point.Y, containerContentSize.Height, isFpl);
					}
					else
					{
						newBounds.Height = stable1d ? 0 : newBounds.Bottom - origBounds.Top;
						newBounds.Y = origBounds.Top;

						newBounds = AdjustTop(newBounds, point.Y, containerContentSize.Height, isFpl);
					}

					return newBounds;
				}

				/// <summary>
				/// Used when the top stays fixed; only fixed-page reports are changed. The height
				/// is capped so the bottom never passes top plus the content height. A negative
				/// height whose end lies above the content top is cut to end at that top. Example:
				/// content top 0 and height 500, Y 400, height 200 become height 100, ending at
				/// 500.
				/// </summary>
				private Rectangle AdjustTop(Rectangle newBounds, int top, int containerHeight, bool isFpl)
				{
					if(!isFpl)
						return newBounds;

					if (newBounds.Height > containerHeight - newBounds.Top + top)
        			{
						newBounds.Height = containerHeight - newBounds.Top + top;
        			}
                    
					if (newBounds.Height < 0 && newBounds.Bottom < top)
					{
						newBounds.Height = top - newBounds.Top;
					}
					return newBounds;
				}
				/// <summary>
				/// Used when the top end moves. If Y lies below the content area, the height is cut
				/// and Y pulled to the lower limit, so the bottom stays where it was. Example: top
				/// 0, content height 500, Y 600, height -300 become Y 500, height -200, bottom
				/// still 300. Y is then kept at or below the content bottom and at or below... at
				/// or after the content top.
				/// </summary>
				private Rectangle AdjustBottom(Rectangle newBounds, int top, int containerHeight, bool isFpl)
				{
					if(!isFpl)
						return newBounds;

					if (newBounds.Height < newBounds.Bottom - containerHeight - top)
                    {
						newBounds.Height = newBounds.Bottom - containerHeight - top;
                    }

					if (newBounds.Y > containerHeight + top)
					{
						newBounds.Y = containerHeight + top;
					}

					if (newBounds.Y < top)
					{
						newBounds.Y = top;
					}
					return newBounds;
				}
				/// <summary>
				/// Horizontal counterpart of AdjustBottom, used when the left end moves; only
				/// fixed-page reports are changed.
				/// </summary>
				private static Rectangle AdjustRight(Rectangle newBounds, int left, int containerWidth, bool isFpl)
				{
					if(!isFpl)
						return newBounds;

					if (newBounds.Width < newBounds.Right - containerWidth - left)
					{
						newBounds.Width = newBounds.Right - containerWidth - left;
					}

					if (newBounds.X > containerWidth + left)
					{
						newBounds.X = containerWidth + left;
					}

					if (newBounds.X < left)
					{
						newBounds.X = left;
					}
					
				    return newBounds;
				}
				/// <summary>
				/// Horizontal counterpart of AdjustTop, used when the left end stays fixed; only
				/// fixed-page reports are changed.
				/// </summary>
				private static Rectangle AdjustLeft(Rectangle newBounds, int left, int containerWidth, bool isFpl)
				{
					if (!isFpl)
						return newBounds;

					if (newBounds.Width > containerWidth - newBounds.Left + left)
					{
						newBounds.Width = containerWidth - newBounds.Left + left;
					}
                    
					if (newBounds.Width < 0 && newBounds.Right < left)
					{
						newBounds.Width = left - newBounds.Left;
					}

					return newBounds;
				}

				/// <summary>
				/// If the start lies past the container's far edge, it is pulled back to that edge
				/// and the size grows by the same amount, so the far end stays. Any end past the
				/// edge is then trimmed. Example: container X 0 and width 400 with X 450 and width
				/// -100 gives X 400 and width -50, keeping the end at 350.
				/// </summary>
				private static Rectangle FitIntoContainer(Size containerSize, Point containerLocation, Rectangle newBounds)
				{
					if (newBounds.Left > containerLocation.X + containerSize.Width)
					{
						var r = newBounds.Left - containerLocation.X - containerSize.Width;
						newBounds.Width += r;
						newBounds.X -= r;
					}

					if (newBounds.Right > containerLocation.X + containerSize.Width)
					{
						newBounds.Width -= newBounds.Right - containerLocation.X - containerSize.Width;
					}

					if (newBounds.Top > containerLocation.Y + containerSize.Height)
					{
						var r = newBounds.Top - containerLocation.Y - containerSize.Height;
						newBounds.Height += r;
						newBounds.Y -= r;
					}
					if (newBounds.Bottom > containerLocation.Y + containerSize.Height)
					{
						newBounds.Height -= newBounds.Bottom - containerLocation.Y - containerSize.Height;
					}

					return newBounds;
				}
			}
			#endregion

			#region MouseBehaivor

			/// <summary>
			/// Gets the trackingInfo with the across the mouse hove,click,move,up behavior
			/// </summary>
			private new LineMouseTrackingInfo TrackingInfo
			{
				get
				{
					if (!(base.TrackingInfo is LineMouseTrackingInfo))
						base.TrackingInfo = new LineMouseTrackingInfo();
					return base.TrackingInfo as LineMouseTrackingInfo;
				}
				set { base.TrackingInfo = value; }
			}

			public LineBehavior(LineDesigner designer) : base(designer)
			{
				// With no designer or no line component, _lineDesigner stays null.
				if (designer == null || designer.Component == null)
					return;
				_lineDesigner = designer;
			}

			/// <summary>
			/// When a capture is active, releasing the left button commits the resize and any other
			/// button reverts it. Tracking is always reset and the decoration layer cleared.
			/// </summary>
			public override bool OnMouseUp(Glyph g, MouseButtons button)
			{
				if (TrackingInfo.Tracking)
				{
					ClearDraggedGlyphs(g);
					if (button == MouseButtons.Left)
						ResizeComponent(g);
					else
						RevertComponentDesigner(g);
				}
				TrackingInfo = new LineMouseTrackingInfo();

				var dl = GetDecorationLayer(g);
				dl?.Clear();

				return true;
			}

			/// <summary>
			/// Works only during size tracking and only when the mouse actually moved. It returns
			/// whether ResizeComponentDesigner changed the bounds.
			/// </summary>
			public override bool OnMouseMove(Glyph g, MouseButtons button, Point mouseLoc)
			{
				if (TrackingInfo.TrackSize)
				{
					if (TrackingInfo.LastLocation != mouseLoc)
					{
						ClearShadows(g.Component, false);

						var focused = ResizeComponentDesigner(g, mouseLoc);

						TrackingInfo.LastLocation = mouseLoc;
						g.DrawShadow(g.Bounds);

						return focused;
					}
				}
				return false;
			}

			/// <summary>
			/// A lost capture during tracking discards the pending resize.
			/// </summary>
			public override void OnLoseCapture(Glyph g, EventArgs e)
			{
				if (TrackingInfo.Tracking)
				{
					RevertComponentDesigner(g);
				}
				TrackingInfo = new LineMouseTrackingInfo();
			}

			/// <summary>
			/// Starts tracking at the drag point. A drag from outside the design surface clears the
			/// logical selection.
			/// </summary>
			public override void OnDragEnter(Glyph g, DragEventArgs e)
			{
				TrackingInfo = new LineMouseTrackingInfo(new Point(e.X, e.Y));
				DragDropInfo info = new DragDropInfo(this, g, e, false);
				if (info.IsNonSurfaceDragDrop)
				{
					info.NotificationService.SetLogicalSelection(null);
				}

				DragDrop = new DragDropInfo();
			}

			/// <summary>
			/// Refuses the drop when not tracking or when there is no glyph or data. It also
			/// refuses when the drop carries no glyphs and the container cannot accept it.
			/// </summary>
			public override void OnDragOver(Glyph g, DragEventArgs e)
			{
				if (e == null)
					return;

				if (!TrackingInfo.Tracking || g == null || e.Data == null)
				{
					e.Effect = DragDropEffects.None;
					return;
				}
				DragDropInfo info = new DragDropInfo(this, g, e, false);
				if (info.Glyphs == null && !info.CanContainerAccept(true))
				{
					e.Effect = DragDropEffects.None;
					return;
				}

				DragDrop = info;
				e.Effect = DragDrop.Effects;
				DrawDraggedGlyphs(g, new Point(e.X, e.Y));
			}

			public override void OnDragLeave(Glyph g, EventArgs e)
			{
				if (!TrackingInfo.Tracking)
				{
					base.OnDragLeave(g, e);
					return;
				}
				ClearDraggedGlyphs(g);
				TrackingInfo = new LineMouseTrackingInfo();
				DragDrop = new DragDropInfo();
			}

			/// <summary>
			/// Needs an active drag, tracking, data and an allowed Copy or Move effect.
			/// ProcessingMove is set only while the selection moves and is cleared in the finally
			/// block.
			/// </summary>
			public override void OnDragDrop(Glyph g, DragEventArgs e)
			{
				DragDropInfo info = DragDrop;
				if (!info.Dragging || !TrackingInfo.Tracking || g == null || e == null || e.Data == null ||
					(e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == 0)
					return;
				ClearDraggedGlyphs(g);
				ProcessingMove = true;
				try
				{
					DragDrop = new DragDropInfo(this, g, e, false);
					MoveSelectedComponents();
				}
				finally
				{
					ProcessingMove = false;
				}

				TrackingInfo = new LineMouseTrackingInfo();
				info = new DragDropInfo();
				DragDrop = info;
			}
			#endregion
			
			#region Mouse helper methods

			/// <summary>
			/// A locked designer can do nothing, and any non-diagonal cursor moves the whole line.
			/// A resize cursor adds CanMoveHorizontally or CanMoveVertically when the mouse is
			/// within 4 pixels of the start-side edge. If the line is thinner than a handle on one
			/// axis, the other coordinate decides which end was grabbed.
			/// </summary>
			internal override SizeMoveCapabilities GetSizeMoveCapabilities(Glyph g, Point mouseLoc, Cursor behaviorCursor)
			{
				if (GetDesignerLock(g))
					return SizeMoveCapabilities.None;

				if (behaviorCursor != Cursors.SizeNESW && behaviorCursor != Cursors.SizeNWSE)
					return SizeMoveCapabilities.CanMove;

				SizeMoveCapabilities capabilities = SizeMoveCapabilities.CanSize;

				bool fixedPower = false;
				// fixedPower marks a grab at the end side, which blocks moving the start
				// horizontally. Example: a vertical line of width 0 in bounds 0 to 100 grabbed at
				// y 98 is past 92, so only the end resizes.
				if (Math.Abs(_lineDesigner.LineSize.Width) < GrabHandleThickness)
				{
					if (_lineDesigner.IsHeightNegative)
					{
						fixedPower = mouseLoc.Y <= g.Bounds.Top + GrabHandleThickness - 2;
					}
					else
					{
						fixedPower = mouseLoc.Y > g.Bounds.Bottom - GrabHandleThickness - 2;
					}
				}

				if (_lineDesigner.IsWidthNegative)
				{
					if (!fixedPower)
					{
						if (mouseLoc.X > g.Bounds.Right - GrabHandleThickness - 2)
							capabilities |= SizeMoveCapabilities.CanMoveHorizontally;
					}
				}
				else
				{
					if (!fixedPower)
					{
						if (mouseLoc.X <= g.Bounds.Left + GrabHandleThickness - 2)
							capabilities |= SizeMoveCapabilities.CanMoveHorizontally;
					}
				}

				// Resets the flag for the vertical pass, which mirrors the horizontal one with the
				// axes swapped.
				fixedPower = false;
				if (Math.Abs(_lineDesigner.LineSize.Height) < GrabHandleThickness)
				{
					if (_lineDesigner.IsWidthNegative)
					{
						fixedPower = mouseLoc.X <= g.Bounds.Left + GrabHandleThickness - 2;
					}
					else
					{
						fixedPower = mouseLoc.X > g.Bounds.Right - GrabHandleThickness - 2;
					}
				}

				if (_lineDesigner.IsHeightNegative)
				{
					if (!fixedPower)
					{
						if (mouseLoc.Y > g.Bounds.Bottom - GrabHandleThickness - 2)
							capabilities |= SizeMoveCapabilities.CanMoveVertically;
					}
				}
				else
				{
					if (!fixedPower)
					{
						if (mouseLoc.Y <= g.Bounds.Top + GrabHandleThickness - 2)
							capabilities |= SizeMoveCapabilities.CanMoveVertically;
					}
				}

				return capabilities;
			}

			/// <summary>
			/// Starts size tracking with the glyph and capture arguments; the capabilities it
			/// records drive Tracking and GetNewBounds.
			/// </summary>
			internal override void OnMouseSizeCapture(Glyph g, SizeMoveEventArgs args)
			{
				TrackingInfo = new LineMouseTrackingInfo(g, args);
			}

			/// <summary>
			/// Adds the snap-line adjustment to the mouse delta and computes new signed bounds. The
			/// Normalize result, fitted into the parent, becomes the control bounds, while the
			/// fitted signed rectangle supplies LineSize. On change the parent designer is notified
			/// and the affected area invalidated. Dimension helpers are drawn on every call, and
			/// the result tells whether the bounds changed.
			/// </summary>
			protected override bool ResizeComponentDesigner(Glyph g, Point proposedLocation)
			{
				if (!TrackingInfo.Tracking || g == null || g.ComponentDesigner == null || g.Component == null)
					return false;

				ClearDecorationLayer(g.Component);
				Rectangle oldBounds = g.ComponentDesigner.Bounds;
				Size delta = new Size(TrackingInfo.GetHorizontalSizeChange(proposedLocation),
									  TrackingInfo.GetVerticalSizeChange(proposedLocation));
				Size adjust = GetSnapToLinesAdjustment(g, delta);
				delta += adjust;
				Rectangle newLogicBounds = TrackingInfo.GetNewBounds(g, delta);

				Rectangle roundedLogicBounds = FitIntoParent(ReportDesignHelpers.Normalize(newLogicBounds));
				newLogicBounds = FitIntoParent(newLogicBounds);

				if (oldBounds != roundedLogicBounds)
				{
					ReportItem ri = g.Component as ReportItem;
					if (ri != null && ri.Site != null)
					{
						IDesignerHost host =
						ri.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
						if (host == null)
							return false;
						IReportItemCompositeDesigner parentDesigner =
							host.GetDesigner(ri.Parent) as IReportItemCompositeDesigner ?? g.ComponentDesigner.Parent as IReportItemCompositeDesigner;

						if (parentDesigner != null)
							NotifyChildBoundsUpdate( roundedLogicBounds, ri, host, parentDesigner);

						if (host.GetDesigner(ri) is IReportItemContainerDesigner designer 
							&& designer.Designers != null)
						{
							newLogicBounds = designer.Designers.EnsureFitMinimalDesignersBounds(roundedLogicBounds);
							if (roundedLogicBounds == oldBounds)
								return false; 
						}
					}

					if (g.ComponentDesigner is LineDesigner lineDesigner)
						lineDesigner.SetDesignerBounds(roundedLogicBounds);
					else
					{
						g.ComponentDesigner.Bounds = roundedLogicBounds;
					}

					// Stores the signed size so DesignerLocation, Paint and
					// SynchronizeWithDesigner see the line's direction.
					_lineDesigner.LineSize = newLogicBounds.Size;

					if (g is ControlBodyGlyph)
					{
						InvalidateArea(g, oldBounds, roundedLogicBounds);
					}
				}

				DrawLineDimensionHelpers(g, oldBounds, roundedLogicBounds);

				return oldBounds != roundedLogicBounds;
			}

			/// <summary>
			/// Picks the corner where the start grab point sits: the right edge when the model
			/// width is negative and the bottom edge when the height is negative.
			/// </summary>
			protected override PointF GetMovedCorner(RectangleF container)
			{
				var grabHandleRect = container.Location;

				if (_lineDesigner.Component.Width.ToTwips() < 0)
				{
					grabHandleRect.X = container.Right;
				}

				if (_lineDesigner.Component.Height.ToTwips() < 0)
				{
					grabHandleRect.Y = container.Bottom;
				}

				return grabHandleRect;
			}
			#endregion

			#region Notifications

			/// <summary>
			/// Reports the new bounds in the default unit with grid spacing. The undo service is
			/// switched off around the call and restored to its previous state in the finally
			/// block, even if the call throws.
			/// </summary>
			private void NotifyChildBoundsUpdate(Rectangle bounds, ReportItem ri, IDesignerHost host, IReportItemCompositeDesigner parent)
			{
				UndoService us = host.GetService(typeof(UndoService)) as UndoService;
				bool en = false;
				if (us != null)
				{
					en = us.Enabled;
					us.Enabled = false;
				}
				try
				{
					parent.NotifyChildBoundsUpdate(ri, _lineDesigner.ConversionService.DisplayPointToDesignPointWithGridSpacing(bounds.Location, _lineDesigner.DesignerCultureService.DefaultLengthUnit),
							_lineDesigner.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(bounds.Size, _lineDesigner.DesignerCultureService.DefaultLengthUnit));
				}
				finally
				{
					if (us != null)
					{
						us.Enabled = en;
					}
				}
			}
			#endregion

			#region Paint Helper
			/// <summary>
			/// Invalidates a rectangle starting at the smaller left and top of the two areas, with
			/// the larger width and height. It is mapped into adorner-window coordinates and
			/// inflated by twice the selection frame size, so the handles and frame are repainted
			/// too.
			/// </summary>
			private static void InvalidateArea(Glyph g, Rectangle area1, Rectangle area2)
			{
				BehaviorService behaviorService = ReportDesignHelpers.GetService<BehaviorService>(g.Component.Site, nameof(BehaviorService));
				Rectangle inv = new Rectangle(
					Math.Min(area1.Left, area2.Left),
					Math.Min(area1.Top, area2.Top),
					Math.Max(area1.Width, area2.Width),
					Math.Max(area1.Height, area2.Height));
				inv.Location = behaviorService.MapAdornerWindowPoint(g.ComponentDesigner.Parent.Handle, inv.Location);
				inv.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);

				behaviorService.Invalidate(inv);
			}

			/// <summary>
			/// Clamps X and Y to between 0 and the parent's client size. A positive size is trimmed
			/// at the client edge. For a negative size the far end is kept at or after zero.
			/// Example: X 30 and width -50 become width -30, ending at 0.
			/// </summary>
			private Rectangle FitIntoParent(Rectangle newBounds)
			{
				if (_lineDesigner?.Parent == null)
				{
					return newBounds;
				}

				if (newBounds.X > _lineDesigner.Parent.ClientSize.Width)
				{
					newBounds.X = _lineDesigner.Parent.ClientSize.Width;
				}
				else if (newBounds.X < 0)
				{
					newBounds.X = 0;
				}

				if (newBounds.Y > _lineDesigner.Parent.ClientSize.Height)
				{
					newBounds.Y = _lineDesigner.Parent.ClientSize.Height;
				}
				else if (newBounds.Y < 0)
				{
					newBounds.Y = 0;
				}

				if (newBounds.Width > 0)
				{
					if (newBounds.X > _lineDesigner.Parent.ClientSize.Width)
					{
						newBounds.X = _lineDesigner.Parent.ClientSize.Width;
					}

					if (newBounds.X + newBounds.Width > _lineDesigner.Parent.ClientSize.Width)
					{
						newBounds.Width = _lineDesigner.Parent.ClientSize.Width - newBounds.X;
					}
				}
				else
				{
					if (newBounds.X > _lineDesigner.Parent.ClientSize.Width)
					{
						newBounds.X = _lineDesigner.Parent.ClientSize.Width;
					}

					if (newBounds.X + newBounds.Width < 0)
					{
						newBounds.Width = -newBounds.X;
					}
				}

				if (newBounds.Height > 0)
				{
					if (newBounds.Y > _lineDesigner.Parent.ClientSize.Height)
					{
						newBounds.Y = _lineDesigner.Parent.ClientSize.Height;
					}

					if (newBounds.Y + newBounds.Height > _lineDesigner.Parent.ClientSize.Height)
					{
						newBounds.Height = _lineDesigner.Parent.ClientSize.Height - newBounds.Y;
					}
				}
				else
				{
					if (newBounds.Y > _lineDesigner.Parent.ClientSize.Height)
					{
						newBounds.Y = _lineDesigner.Parent.ClientSize.Height;
					}

					if (newBounds.Y + newBounds.Height < 0)
					{
						newBounds.Height = -newBounds.Y;
					}
				}

				return newBounds;
			}

			/// <summary>
			/// Covers both the old and new rectangles, maps the area into adorner coordinates, and
			/// turns the tracked capabilities into a hit point for the helper lines.
			/// </summary>
			private void DrawLineDimensionHelpers(Glyph g, Rectangle reportArea, Rectangle newReportArea)
			{
				if (g is ControlBodyGlyph)
				{
					BehaviorService behaviorService = ReportDesignHelpers.GetService<BehaviorService>(g.Component.Site, nameof(BehaviorService));
					Rectangle inv = new Rectangle(
						Math.Min(reportArea.Left, newReportArea.Left),
						Math.Min(reportArea.Top, newReportArea.Top),
						Math.Max(reportArea.Width, newReportArea.Width),
						Math.Max(reportArea.Height, newReportArea.Height));
					inv.Location = behaviorService.MapAdornerWindowPoint(g.ComponentDesigner.Parent.Handle, inv.Location);
					HitTestPoints capability = DefaultControlBehavior.GetHitTestPointsForResize(TrackingInfo.Capabilities);
					DrawLineDimensionHelpers(g, inv, capability);
				}
			}

			/// <summary>
			/// Uses the active page glyph of the fixed-page designer when the line sits directly on
			/// a Page, and the parent component's glyph otherwise. The dimension lines are drawn
			/// from the line's end points against that glyph's bounds and background colour.
			/// </summary>
			private void DrawLineDimensionHelpers(Glyph g, Rectangle r, HitTestPoints capability)
			{
				var lineDesigner = (LineBodyGlyph)g;
				Line item = (Line)lineDesigner.Component;
				lineDesigner.GetLineEndPoints(r, out Point startPoint, out Point endPoint);
				
				ReportComponent rc = item.Parent as ReportComponent;
				Glyph gp;
				if (rc is Page)
				{
					IDesignerHost host = ReportDesignHelpers.GetService<IDesignerHost>(item.Site, nameof(IDesignerHost));
					var model = ReportDesignHelpers.GetReportDefinition(item);
					var designer = ReportDesignHelpers.GetFplDesigner(model.Report, host);
					gp = designer.ActivePageGlyph;
				}
				else
				{
					gp = ReportDesignHelpers.GetGlyph(rc);
				}

				EnsureDimensionLinesController(g);
				var inverted = gp.ComponentDesigner.BackColor;

				DimensionLinesController.AddDimensionHelperLines(capability, gp.Bounds, startPoint, endPoint, inverted);
			}
			#endregion
		}
	}
}
