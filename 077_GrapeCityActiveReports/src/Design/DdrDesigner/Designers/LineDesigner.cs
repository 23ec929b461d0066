/*
 * Design-time editing of a report line whose model Width and Height may be negative, meaning the
 * end point lies left of or above the start point. LineDesigner keeps a signed display size
 * (_size) next to the model. Its ComponentLeft/Top/Width/Height overrides turn the signed model
 * into a positive box, and SynchronizeWithDesigner and OnComponentChanged copy position and size
 * between the Windows Forms control and the model Line. LineBodyGlyph paints the stroke and its
 * two grab handles and supplies hit testing and snap points. LineBehavior and
 * LineMouseTrackingInfo turn mouse drags into new signed bounds, clamped to the parent and, for
 * fixed-page reports, to the page content area. Initialize must run before painting so that _size
 * and the line style are set.
 */
using GraphicsUnitConverter = GrapeCity.ActiveReports.Design.Win.Internal.GraphicsDrawingExtensions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Drawing2D;
using System.Globalization;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Actions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.SnapLines;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;
using DesignerActionList = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionList;
using DesignerActionItemCollection = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItemCollection;
using DesignerActionItem = GrapeCity.ActiveReports.Design.DdrDesigner.Actions.DesignerActionItem;
using DesignerActionUIService = GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUIService;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	[ToolboxItem(false)]
	internal sealed class LineDesigner : ReportItemDesigner, IWizardProvider
	{
		private const int GrabHandleThickness = 6;

		/// <summary>
		/// Created on first read of ControlGlyph and reused, so each designer has one glyph and one
		/// LineBehavior.
		/// </summary>
		private LineDesigner.LineBodyGlyph _controlGlyph;

		/// <summary>
		/// Width that _blackPen was recorded for; -1 means no width is recorded.
		/// </summary>
		private int _blackPenWidth = -1;

		/// <summary>
		/// Pen handed out by GetCachedBlackPen, which GetOutlineRegion uses to widen the line path;
		/// owned by the designer and released in Dispose.
		/// </summary>
		private Pen _blackPen;

		/// <summary>
		/// Signed display-pixel size of the line. A negative Width or Height says the end lies left
		/// of or above the start. DesignerLocation, DesignerEndPoint, IsWidthNegative,
		/// IsHeightNegative, painting and grab handle placement all read its sign, so it is
		/// refreshed whenever the model size changes: in Initialize, InitializeComponentDefaults
		/// and OnComponentChanged, and through LineSize during a mouse resize.
		/// </summary>
		private Size _size = Size.Empty;

		/// <summary>
		/// Built once in the static constructor and compared against the computed style in
		/// Initialize.
		/// </summary>
		private static readonly ExpressionInfo TransparentLineStyle;

		private static readonly ExpressionInfo NoneLineStyle;

		private static readonly ExpressionInfo SolidLineStyle;

		/// <summary>
		/// Start point of the line in design units, read from the control's current position rather
		/// than from the model.
		/// </summary>
		protected internal override DesignPoint CurrentLocation
		{
			get
			{
				// DesignerLocation picks the control corner that is the start point, and removing
				// the composite parent's offset makes the point relative to the component's
				// container.
				Point designerLocation = this.DesignerLocation;
				Point containerGlyphOffset = this.GetContainerGlyphOffset();
				designerLocation.Offset(-containerGlyphOffset.X, -containerGlyphOffset.Y);
				IMoveResizeCapture moveResizeCapture = (IMoveResizeCapture)base.GetService(typeof(IMoveResizeCapture));
				// While a drag snaps to a snap line, the display coordinate is converted exactly
				// so the line stays on the snap line; otherwise it is rounded to a design length
				// in the item's original unit.
				Length length = moveResizeCapture.IsSnappingToLine ? this.ConversionService.DisplayXToDesignX(designerLocation.X, this.ComponentLeft.OriginalUnit) : this.ConversionService.XToRoundedDesignLength(designerLocation.X, this.ComponentLeft.OriginalUnit);
				Length length1 = moveResizeCapture.IsSnappingToLine ? this.ConversionService.DisplayYToDesignY(designerLocation.Y, this.ComponentTop.OriginalUnit) : this.ConversionService.YToRoundedDesignLength(designerLocation.Y, this.ComponentTop.OriginalUnit);
				return new DesignPoint(length, length1);
			}
		}

		/// <summary>
		/// Moves the start point while the end point stays put. The setter shifts Left by a delta d
		/// and grows Width by the same d, so Left + Width does not change. Example: Left 1in and
		/// Width 2in put the end at 3in; setting Left to 1.5in gives d = -0.5in, so Left becomes
		/// 1.5in and Width 1.5in, and the end is still 3in.
		/// </summary>
		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyLocation", "PropertyLocationDescription")]
		protected override DesignPoint ComponentLocation
		{
			get
			{
				return base.ComponentLocation;
			}
			set
			{
				if (this.ControlGlyph != null)
				{
					// The assignment is dropped silently when the glyph's behavior forbids moving
					// it.
					if (!this.ControlGlyph.Behavior.CanMoveGlyph(this.ControlGlyph))
					{
						return;
					}
				}
				// Unless validation is suppressed, the new start is capped at the parent's maximal
				// location before any delta is taken.
				if (!this.SuppressComponentLocationValidation)
				{
					value = DesignerHelpers.RestrictAtMaxLocation(value, this.MaximalLocation);
				}
				// A coordinate is updated only when the current or the requested value on that
				// axis is valid.
				bool flag = (this.ReportItem.Left.IsValid ? true : value.Left.IsValid);
				bool isValid = (this.ReportItem.Top.IsValid ? true : value.Top.IsValid);
				// The delta is taken before Left changes; the Width update further down depends on
				// this original difference.
				Length left = this.ReportItem.Left - value.Left;
				if (flag)
				{
					this.ReportItem.Left -= left;
				}
				Length top = this.ReportItem.Top - value.Top;
				if (isValid)
				{
					this.ReportItem.Top -= top;
				}
				if (flag)
				{
					this.ReportItem.Width += left;
				}
				if (isValid)
				{
					this.ReportItem.Height += top;
				}
			}
		}

		/// <summary>
		/// Negative minimum sizes let a line extend up to 160in leftward or upward from its start,
		/// because a negative Width or Height is a normal state for a line.
		/// </summary>
		protected internal override DesignSize MinimalSize
		{
			get
			{
				return new DesignSize(new Length("-160in"), new Length("-160in"));
			}
		}

		/// <summary>
		/// Null when the designed component is not a Line.
		/// </summary>
		internal GrapeCity.ActiveReports.PageReportModel.Line ReportItem
		{
			get
			{
				return base.ReportItem as GrapeCity.ActiveReports.PageReportModel.Line;
			}
		}

		/// <summary>
		/// The parent's maximal size serves as the furthest allowed start point. When there is no
		/// parent, or its maximal size is empty, the result is a default DesignPoint.
		/// </summary>
		internal override DesignPoint MaximalLocation
		{
			get
			{
				ReportComponentDesigner parent = base.Parent;
				if (parent == null)
				{
					return new DesignPoint();
				}
				DesignSize maximalSize = parent.MaximalSize;
				if (maximalSize == DesignSize.Empty)
				{
					return new DesignPoint();
				}
				return new DesignPoint(maximalSize.Width, maximalSize.Height);
			}
		}

		public GrapeCity.ActiveReports.PageReportModel.Line Component
		{
			get
			{
				return base.ReportItem as GrapeCity.ActiveReports.PageReportModel.Line;
			}
		}

		public override Glyph ControlGlyph
		{
			get
			{
				return this._controlGlyph ?? (this._controlGlyph = new LineDesigner.LineBodyGlyph(this.BehaviorService, this));
			}
		}

		/// <summary>
		/// Registers a preferred size for newly placed lines: the default report item width with an
		/// empty height, so a new line starts out horizontal.
		/// </summary>
		static LineDesigner()
		{
			TransparentLineStyle = ExpressionInfo.FromString("Transparent");
			NoneLineStyle = ExpressionInfo.FromString("None");
			SolidLineStyle = ExpressionInfo.FromString("Solid");
			DesignerCultureService designerCultureService = GlobalServices.Instance.GetService(typeof(DesignerCultureService)) as DesignerCultureService;
			if (designerCultureService != null)
			{
				designerCultureService.AddPreferableComponentSize(typeof(LineDesigner), new DesignSize(designerCultureService.ReportItemDefaultWidth, Length.Empty));
			}
		}

		/// <summary>
		/// Runs base initialization first so services and shadow properties exist before they are
		/// used here. It then records the signed display size and normalizes the line style: an
		/// empty style becomes Solid and Transparent becomes None.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Component.Site must be set; the site name becomes the accessible name.
			this.AccessibleName = component.Site.Name;
			base.ActionLists.Add(new LineDesigner.LineActionList(this));
			// The base size getters are read here, not this class's overrides, because the
			// overrides return absolute values and would lose the line's direction.
			this._size = this.ConversionService.ToDisplaySize(base.ComponentWidth, base.ComponentHeight);
			if (this.LineStyle == ExpressionInfo.FromString(""))
			{
				base.SetShadowProperty("LineStyle", LineDesigner.SolidLineStyle);
				return;
			}
			if (this.LineStyle == LineDesigner.TransparentLineStyle)
			{
				base.SetShadowProperty("LineStyle", LineDesigner.NoneLineStyle);
			}
		}

		public IWizardNavigator CreateWizard()
		{
			return LineWizard.CreateHomePageWizard(this);
		}

		/// <summary>
		/// Control Size and Location take the positive box from the overridden
		/// ComponentWidth/Height/Left/Top. _size takes the base width and height, which those
		/// overrides do not touch, so it keeps any negative sign.
		/// </summary>
		public override void InitializeComponentDefaults()
		{
			this.Size = this.ConversionService.ToDisplaySize(this.ComponentWidth, this.ComponentHeight);
			this.Location = this.ConversionService.ToDisplayPoint(this.ComponentLeft, this.ComponentTop);
			this._size = this.ConversionService.ToDisplaySize(base.ComponentWidth, base.ComponentHeight);
		}

		public override void CopyReportItemProperties(GrapeCity.ActiveReports.PageReportModel.ReportItem srcReportItem)
		{
		}

		/// <summary>
		/// Writes the control's current position and the signed _size back into the model through
		/// the ComponentBounds shadow property. The write happens inside a designer transaction.
		/// SuppressValidation stays true until the finally block, so the resulting
		/// OnComponentChanged does not ask the container to grow.
		/// </summary>
		internal override void SynchronizeWithDesigner(bool isBrowsableConversion)
		{
			base.StartTransaction();
			this.SuppressValidation = true;
			try
			{
				Point designerLocation = this.DesignerLocation;
				Point containerGlyphOffset = this.GetContainerGlyphOffset();
				designerLocation.Offset(-containerGlyphOffset.X, -containerGlyphOffset.Y);
				// Nothing is written when the displayed start point and size already match the
				// model converted to display units, which avoids a change event that does nothing.
				if (designerLocation != this.ConversionService.ToDisplayPoint(this.ReportItem.Left, this.ReportItem.Top) || this._size != this.ConversionService.ToDisplaySize(this.ReportItem.Width, this.ReportItem.Height))
				{
					// isBrowsableConversion chooses rounding to a design length over an exact
					// display-to-design conversion; each value keeps the original unit of the
					// model property it replaces.
					Length length = (isBrowsableConversion ? this.ConversionService.XToRoundedDesignLength(designerLocation.X, this.ReportItem.Left.OriginalUnit) : this.ConversionService.DisplayXToDesignX(designerLocation.X, this.ReportItem.Left.OriginalUnit));
					Length length1 = (isBrowsableConversion ? this.ConversionService.YToRoundedDesignLength(designerLocation.Y, this.ReportItem.Top.OriginalUnit) : this.ConversionService.DisplayYToDesignY(designerLocation.Y, this.ReportItem.Top.OriginalUnit));
					Length length2 = (isBrowsableConversion ? this.ConversionService.XToRoundedDesignLength(this._size.Width, this.ReportItem.Width.OriginalUnit) : this.ConversionService.DisplayXToDesignX(this._size.Width, this.ReportItem.Width.OriginalUnit));
					Length length3 = (isBrowsableConversion ? this.ConversionService.YToRoundedDesignLength(this._size.Height, this.ReportItem.Height.OriginalUnit) : this.ConversionService.DisplayYToDesignY(this._size.Height, this.ReportItem.Height.OriginalUnit));
					if (DesignerHelpers.IsFplReport(this.ReportItem))
					{
						// For fixed-page reports, size and position are clamped to the page
						// content area before they are stored.
						this.FitFPLIntoContainer(ref length, ref length1, ref length2, ref length3);
					}
					// A negative start coordinate is replaced with a default Length. Width and
					// height keep their sign, so the line's direction is preserved.
					DesignPoint designPoint = new DesignPoint((length.ToTwips() >= 0f ? length : default(Length)), (length1.ToTwips() >= 0f ? length1 : default(Length)));
					DesignSize designSize = new DesignSize(length2, length3);
					DesignBounds designBound = new DesignBounds(designPoint, designSize);
					base.SetShadowProperty("ComponentBounds", designBound);
				}
			}
			finally
			{
				this.SuppressValidation = false;
				base.EndTransaction();
			}
		}

		/// <summary>
		/// Returns the content area available to the line, in display pixels: page size minus
		/// margins. For a fixed-page parent it uses the active page of the FixedPageDesigner;
		/// otherwise it uses the page of the line's report section. Example: an 8.5in page with 1in
		/// left and right margins gives a 6.5in content width, converted to pixels.
		/// </summary>
		internal Size GetContainerContentSize()
		{
			DesignSize width;
			if (this.Parent == null || !(this.Parent.Component is GrapeCity.ActiveReports.PageReportModel.FixedPage))
			{
				ReportSection reportSection = DesignerHelpers.GetReportSection(this.Component);
				width = new DesignSize(reportSection.Page.PageWidth - reportSection.Page.LeftMargin - reportSection.Page.RightMargin, reportSection.Page.PageHeight - reportSection.Page.TopMargin - reportSection.Page.BottomMargin);
			}
			else
			{
				FixedPageDesigner parent = this.Parent as FixedPageDesigner;
				DesignMargins activePageMargins = parent.GetActivePageMargins();
				DesignSize activePageSize = parent.GetActivePageSize();
				width = new DesignSize(activePageSize.Width - activePageMargins.Left - activePageMargins.Right, activePageSize.Height - activePageMargins.Top - activePageMargins.Bottom);
			}
			int displayWidth = base.ConversionService.ToDisplayWidth(width.Width);
			int num = base.ConversionService.ToDisplayHeight(width.Height);
			return new Size(displayWidth, num);
		}

		/// <summary>
		/// Keeps the line's end point from falling below zero. When Left + Width is negative, Left
		/// is moved so the end lands exactly on zero. Example: Width -2in and a requested Left of
		/// 1in put the end at -1in, so Left becomes 0 - (-2in) = 2in. An axis whose end is already
		/// non-negative keeps the requested start. Base validation runs afterwards.
		/// </summary>
		internal override DesignPoint ValidateComponentLocation(DesignPoint location)
		{
			Length width = location.Left + this.ReportItem.Width;
			Length top = location.Top + this.ReportItem.Height;
			Length zeroLength = DesignerCultureService.ZeroLength;
			if (width < zeroLength || top < zeroLength)
			{
				if (width >= zeroLength)
				{
					width = location.Left;
				}
				else
				{
					width = zeroLength - this.ReportItem.Width;
				}
				if (top >= zeroLength)
				{
					top = location.Top;
				}
				else
				{
					top = zeroLength - this.ReportItem.Height;
				}
				location = new DesignPoint(width, top);
			}
			return base.ValidateComponentLocation(location);
		}

		/// <summary>
		/// The width expression is evaluated to a string and parsed as a Length; an invalid result
		/// falls back to 1pt.
		/// </summary>
		internal Length GetLineWidth()
		{
			Length length = new Length(this.Evaluator.EvaluateAsString(this.LineWidth));
			if (!length.IsValid)
			{
				length = new Length("1pt");
			}
			return length;
		}

		/// <summary>
		/// Disposes the cached pen when the recorded width differs from the requested one, then
		/// creates a black pen of the requested width if none is cached. The designer owns the
		/// returned pen, so callers must not dispose it.
		/// </summary>
		internal Pen GetCachedBlackPen(int width)
		{
			if (this._blackPenWidth != width && this._blackPen != null)
			{
				this._blackPen.Dispose();
				this._blackPen = null;
				this._blackPenWidth = -1;
			}
			if (this._blackPen == null)
			{
				this._blackPen = new Pen(Color.Black, (float)width);
				this._blackPenWidth = -1;
			}
			return this._blackPen;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this._blackPen != null)
			{
				this._blackPen.Dispose();
				this._blackPen = null;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Reacts only to changes on this designer's own Line whose member name matches EndPoint,
		/// ComponentLocation or ComponentBounds, ignoring case. Any other change goes straight to
		/// the base handler.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
		{
			if (ce == null || ce.Component != this.Component)
			{
				base.OnComponentChanged(sender, ce);
				return;
			}
			if (ce.Member != null && ((string.Compare(ce.Member.Name, "EndPoint", true, CultureInfo.InvariantCulture) == 0 || string.Compare(ce.Member.Name, "ComponentLocation", true, CultureInfo.InvariantCulture) == 0) || string.Compare(ce.Member.Name, "ComponentBounds", true, CultureInfo.InvariantCulture) == 0))
			{
				// The signed size is refreshed first, because UpdateControlGlyph and later
				// painting read its sign.
				this._size = this.ConversionService.ToDisplaySize(this.ReportItem.Width, this.ReportItem.Height);
				this.UpdateControlGlyph();
				// Control bounds are the positive box from the overridden Component* properties,
				// moved by the composite parent's offset.
				Rectangle rectangle = new Rectangle(this.ConversionService.ToDisplayPoint(this.ComponentLeft, this.ComponentTop), this.ConversionService.ToDisplaySize(this.ComponentWidth, this.ComponentHeight));
				Point glyphOffset = this.GetContainerGlyphOffset();
				rectangle.Offset(glyphOffset);
				this.SetDesignerBounds(rectangle);
				IReportItemContainerDesigner reportItemContainerDesigner = this.Parent as IReportItemContainerDesigner;
				// The container is asked to grow to the line's box only outside
				// SynchronizeWithDesigner, which sets SuppressValidation while it writes bounds.
				if (reportItemContainerDesigner != null && reportItemContainerDesigner.Designers != null && !this.SuppressValidation)
				{
					reportItemContainerDesigner.Designers.EnsureBounds(new DesignPoint(this.ComponentLeft, this.ComponentTop), new DesignSize(this.ComponentWidth, this.ComponentHeight));
				}
			}
			base.OnComponentChanged(sender, ce);
		}

		/// <summary>
		/// Hides data-output, tooltip and ComponentSize members from the designer; size is
		/// expressed through this designer's EndPoint property.
		/// </summary>
		protected override bool IsApplicable(string memberName)
		{
			if (memberName == "DataElementName")
			{
				return false;
			}
			if (memberName == "DataElementOutput")
			{
				return false;
			}
			if (memberName == "ToolTip")
			{
				return false;
			}
			if (memberName == "ComponentSize")
			{
				return false;
			}
			return base.IsApplicable(memberName);
		}

		/// <summary>
		/// Offset reported by a composite parent for this item, or Point.Empty when the parent is
		/// not composite. Callers subtract it to turn control coordinates into component
		/// coordinates, and add it for the reverse.
		/// </summary>
		private Point GetContainerGlyphOffset()
		{
			Point empty = Point.Empty;
			IReportItemCompositeDesigner parent = this.Parent as IReportItemCompositeDesigner;
			if (parent != null)
			{
				parent.GetComponentPosition(this.ReportItem, out empty);
			}
			return empty;
		}

		/// <summary>
		/// Clamps a line in a fixed-page report to the content area, given as content width and
		/// height (length, length1). The size magnitude on each axis is first capped at the content
		/// size, taking its sign from _size rather than from the argument. The start is then
		/// shifted so both ends lie within 0 to the content size. Example: content height 10in, top
		/// 9in, height +3in: the end would be at 12in, so top moves by -2in to 7in.
		/// </summary>
		private void FitFPLIntoContainer(ref Length left, ref Length top, ref Length width, ref Length height)
		{
			Length length;
			Length length1;
			if (this.Parent == null || !(this.Parent.Component is GrapeCity.ActiveReports.PageReportModel.FixedPage))
			{
				ReportSection reportSection = DesignerHelpers.GetReportSection(this.Component);
				length = reportSection.Page.PageWidth - reportSection.Page.LeftMargin - reportSection.Page.RightMargin;
				length1 = reportSection.Page.PageHeight - reportSection.Page.TopMargin - reportSection.Page.BottomMargin;
			}
			else
			{
				FixedPageDesigner parent = this.Parent as FixedPageDesigner;
				DesignMargins activePageMargins = parent.GetActivePageMargins();
				DesignSize activePageSize = parent.GetActivePageSize();
				length = activePageSize.Width - activePageMargins.Left - activePageMargins.Right;
				length1 = activePageSize.Height - activePageMargins.Top - activePageMargins.Bottom;
			}
			// Direction flags come from the control's signed display size, which
			// SynchronizeWithDesigner converted the incoming width and height from.
			bool height1 = this._size.Height < 0;
			bool width1 = this._size.Width < 0;
			if (Math.Abs(height.ToTwips()) > length1.ToTwips())
			{
				height = Length.FromTwips((height1 ? -length1.ToTwips() : length1.ToTwips()), this.ReportItem.Height.OriginalUnit);
			}
			if (Math.Abs(width.ToTwips()) > length.ToTwips())
			{
				width = Length.FromTwips((width1 ? -length.ToTwips() : length.ToTwips()), this.ReportItem.Width.OriginalUnit);
			}
			if (!height1)
			{
				Length twips = length1 - (top + height);
				if (twips.ToTwips() < 0f)
				{
					top += twips;
				}
			}
			else
			{
				Length length2 = length1 - top;
				if (length2.ToTwips() < 0f)
				{
					top += length2;
				}
				Length twips1 = top + height;
				if (twips1.ToTwips() < 0f)
				{
					top -= twips1;
				}
			}
			if (!width1)
			{
				Length twips2 = length - (left + width);
				if (twips2.ToTwips() < 0f)
				{
					left += twips2;
				}
			}
			else
			{
				Length length3 = length - left;
				if (length3.ToTwips() < 0f)
				{
					left += length3;
				}
				Length twips3 = left + width;
				if (twips3.ToTwips() < 0f)
				{
					left -= twips3;
				}
			}
		}

		/// <summary>
		/// Hidden from the property grid. SynchronizeWithDesigner sets it through
		/// SetShadowProperty. The getter pairs the start point with the base (signed) width and
		/// height, and the setter clamps the value to the parent in UpdateComponentBounds.
		/// </summary>
		[ShadowProperty("ComponentBounds", "Bounds of the component in design units")]
		[LocalizedCategory("Layout")]
		[Browsable(false)]
		private DesignBounds ComponentBounds
		{
			get
			{
				return new DesignBounds(this.ComponentLocation, new DesignSize(base.ComponentWidth, base.ComponentHeight));
			}
			set
			{
				this.UpdateComponentBounds(value);
			}
		}

		/// <summary>
		/// Zero counts as negative, so a horizontal line reports true here; GetLineEndPoints uses
		/// &gt;= 0 and treats zero as positive.
		/// </summary>
		internal bool IsHeightNegative
		{
			get
			{
				return this._size.Height <= 0;
			}
		}

		internal bool IsWidthNegative
		{
			get
			{
				return this._size.Width <= 0;
			}
		}

		/// <summary>
		/// LineBehavior assigns the signed resize rectangle's size here during a mouse resize,
		/// before the model is updated.
		/// </summary>
		internal Size LineSize
		{
			get
			{
				return this._size;
			}
			set
			{
				this._size = value;
			}
		}

		[ShadowProperty("PropertyAccessibleDescription", "PropertyAccessibleDescriptionDescription")]
		internal GrapeCity.Enterprise.Data.Expressions.ExpressionInfo AccessibleInfo
		{
			get
			{
				return this.ReportItem.AccessibleDescription;
			}
			set
			{
				this.ReportItem.AccessibleDescription = value;
			}
		}

		/// <summary>
		/// Line width is stored as the default border width of the item's style; the setter
		/// replaces the whole BorderWidth designer with the new value.
		/// </summary>
		[Category("Appearance")]
		[ShadowProperty("PropertyLineWidth", "PropertyLineWidthDescription")]
		internal GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LineWidth
		{
			get
			{
				return this.StyleDesigner.ComputedStyle.BorderWidth.Default;
			}
			set
			{
				this.StyleDesigner.BorderWidth = new BorderWidthDesigner(value);
			}
		}

		[Category("Appearance")]
		[ShadowProperty("PropertyLineColor", "PropertyLineColorDescription")]
		internal GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LineColor
		{
			get
			{
				return this.StyleDesigner.ComputedStyle.BorderColor.Default;
			}
			set
			{
				this.StyleDesigner.BorderColor = new BorderColorDesigner(value);
			}
		}

		[Category("Appearance")]
		[ShadowProperty("PropertyLineStyle", "PropertyLineStyleDescription")]
		internal GrapeCity.Enterprise.Data.Expressions.ExpressionInfo LineStyle
		{
			get
			{
				return this.StyleDesigner.ComputedStyle.BorderStyle.Default;
			}
			set
			{
				this.StyleDesigner.BorderStyle = new BorderStyleDesigner(value);
			}
		}

		/// <summary>
		/// End point is start plus signed size. The setter replaces negative coordinates with
		/// Length.Empty and caps coordinates beyond the parent's maximal size at it. It then stores
		/// the point as a new Width and Height measured from the unchanged Left and Top. Example:
		/// Left 1in with an end set at 0.5in gives Width -0.5in, a leftward line.
		/// </summary>
		[LocalizedCategory("Layout")]
		[ShadowProperty("PropertyEndPoint", "PropertyEndPointDescription")]
		internal DesignEndPoint EndPoint
		{
			get
			{
				Length width = this.ReportItem.Left + this.ReportItem.Width;
				Length height = this.ReportItem.Top + this.ReportItem.Height;
				return new DesignEndPoint(width, height);
			}
			set
			{
				DesignEndPoint designEndPoint = new DesignEndPoint((value.Horizontal.ToTwips() >= 0f ? value.Horizontal : Length.Empty), (value.Vertical.ToTwips() >= 0f ? value.Vertical : Length.Empty));
				if (this.Parent != null)
				{
					DesignSize maximalSize = this.Parent.MaximalSize;
					if (maximalSize != DesignSize.Empty && (value.Horizontal > maximalSize.Width || value.Vertical > maximalSize.Height))
					{
						designEndPoint = new DesignEndPoint((value.Horizontal > maximalSize.Width ? maximalSize.Width : value.Horizontal), (value.Vertical > maximalSize.Height ? maximalSize.Height : value.Vertical));
					}
				}
				this.ReportItem.Width = designEndPoint.Horizontal - this.ReportItem.Left;
				this.ReportItem.Height = designEndPoint.Vertical - this.ReportItem.Top;
			}
		}

		/// <summary>
		/// For a zero or negative model height the top edge of the positive box is Top minus
		/// |Height|. Example: Top 2in and Height -0.5in give 1.5in. ComponentLeft applies the same
		/// rule to Width.
		/// </summary>
		public override Length ComponentTop
		{
			get
			{
				Length componentTop = base.ComponentTop;
				if (this.ReportItem.Height.ToTwips() <= 0f)
				{
					float single = Math.Abs(this.ReportItem.Height.ToTwips());
					return Length.FromTwips(componentTop.ToTwips() - single, componentTop.OriginalUnit);
				}
				return componentTop;
			}
		}

		public override Length ComponentLeft
		{
			get
			{
				Length componentLeft = base.ComponentLeft;
				if (this.ReportItem.Width.ToTwips() <= 0f)
				{
					float single = Math.Abs(this.ReportItem.Width.ToTwips());
					return Length.FromTwips(componentLeft.ToTwips() - single, componentLeft.OriginalUnit);
				}
				return componentLeft;
			}
		}

		/// <summary>
		/// Absolute height whenever the model height is zero or negative, so the control box never
		/// gets a negative size; ComponentWidth does the same for Width.
		/// </summary>
		public override Length ComponentHeight
		{
			get
			{
				Length componentHeight = base.ComponentHeight;
				if (this.ReportItem.Height.ToTwips() <= 0f)
				{
					return Length.FromTwips(Math.Abs(componentHeight.ToTwips()), componentHeight.OriginalUnit);
				}
				return componentHeight;
			}
		}

		public override Length ComponentWidth
		{
			get
			{
				Length componentWidth = base.ComponentWidth;
				if (this.ReportItem.Width.ToTwips() <= 0f)
				{
					return Length.FromTwips(Math.Abs(componentWidth.ToTwips()), componentWidth.OriginalUnit);
				}
				return componentWidth;
			}
		}

		/// <summary>
		/// Clamps incoming bounds to the parent's component size before writing them to the model.
		/// A start beyond the parent's bottom is moved onto that edge; for an upward line the
		/// height is shortened by the same overshoot so the end stays put. Example: parent height
		/// 3in, top 4in, height -2in become top 3in and height -1in, and the end is still at 2in.
		/// Positive sizes reaching past the parent are cut to end at its edge.
		/// </summary>
		private void UpdateComponentBounds(DesignBounds value)
		{
			Length top = value.Location.Top;
			Length left = value.Location.Left;
			Length width = value.Size.Width;
			Length height = value.Size.Height;
			if (this.Parent != null)
			{
				if (top > this.Parent.ComponentHeight)
				{
					if (height.ToTwips() < 0f)
					{
						height += top - this.Parent.ComponentHeight;
					}
					top = this.Parent.ComponentHeight;
				}
				if (left > this.Parent.ComponentWidth)
				{
					if (width.ToTwips() < 0f)
					{
						width += left - this.Parent.ComponentWidth;
					}
					left = this.Parent.ComponentWidth;
				}
				if (width.ToTwips() > 0f && left + width > this.Parent.ComponentWidth)
				{
					width = this.Parent.ComponentWidth - left;
				}
				if (height.ToTwips() > 0f && top + height > this.Parent.ComponentHeight)
				{
					height = this.Parent.ComponentHeight - top;
				}
			}
			this.ReportItem.Top = top;
			this.ReportItem.Left = left;
			this.ReportItem.Width = width;
			this.ReportItem.Height = height;
		}

		/// <summary>
		/// Display corner of the control that is the line's start: right or bottom edge for a
		/// negative axis. Example: _size (-50, 20) gives (Right, Top).
		/// </summary>
		private Point DesignerLocation
		{
			get
			{
				int width = (this._size.Width >= 0 ? base.Left : base.Right);
				int height = (this._size.Height >= 0 ? base.Top : base.Bottom);
				return new Point(width, height);
			}
		}

		/// <summary>
		/// Corner opposite DesignerLocation, taken from the same _size signs.
		/// </summary>
		private Point DesignerEndPoint
		{
			get
			{
				int width = (this._size.Width >= 0 ? base.Right : base.Left);
				int height = (this._size.Height >= 0 ? base.Bottom : base.Top);
				return new Point(width, height);
			}
		}

		/// <summary>
		/// The control is hidden while its bounds change and shown again afterwards. Hiding a
		/// focused control moves focus away, so focus is restored when the control had it.
		/// </summary>
		private void SetDesignerBounds(Rectangle newBounds)
		{
			bool isFocused = base.Focused;
			base.Visible = false;
			base.Bounds = newBounds;
			base.Visible = true;
			if (isFocused)
			{
				base.Focus();
			}
		}

		/// <summary>
		/// Smart-tag action list for a line; the constructor throws when the designer's ReportItem
		/// is not a Line.
		/// </summary>
		private sealed class LineActionList : DesignerActionList
		{
			private GrapeCity.ActiveReports.PageReportModel.Line _line;

			private readonly LineDesigner _designer;

			public LineActionList(LineDesigner designer) : base(designer.Component)
			{
				this._designer = designer;
				this._line = designer.ReportItem;
				if (this._line == null)
				{
					throw new ArgumentException("designer");
				}
			}

			/// <summary>
			/// Appearance and Data category headers come first. Next comes each shadow property
			/// that IsDesignerProperty accepts for Line. A descriptor declared on LineDesigner is
			/// bound to the designer, and any other descriptor to the model item, so edits reach
			/// the object that owns the property. General actions and inferred command items
			/// follow.
			/// </summary>
			public override DesignerActionItemCollection GetSortedActionItems()
			{
				DesignerActionItemCollection designerActionItemCollection = new DesignerActionItemCollection();
				designerActionItemCollection.Add(new ActionCategoryItem("Appearance"));
				designerActionItemCollection.Add(new ActionCategoryItem("Data"));
				foreach (PropertyDescriptor propertyDescriptor in this._designer.ShadowProperties.PropertyDescriptors)
				{
					if (!ReportComponentDesigner.IsDesignerProperty(propertyDescriptor, typeof(GrapeCity.ActiveReports.PageReportModel.Line)))
					{
						continue;
					}
					DesignerActionItemCollection designerActionItemCollection1 = designerActionItemCollection;
					PropertyDescriptor propertyDescriptor1 = propertyDescriptor;
					IComponent reportItem = (propertyDescriptor.ComponentType == typeof(LineDesigner) ? (IComponent)this._designer : this._designer.ReportItem);
					designerActionItemCollection1.Add(new PropertyActionItem(propertyDescriptor1, reportItem));
				}
				foreach (DesignerActionItem generalActionList in this._designer.GetGeneralActionList(this))
				{
					designerActionItemCollection.Add(generalActionList);
				}
				base.InferCommandItems(this, designerActionItemCollection);
				return designerActionItemCollection;
			}

			/// <summary>
			/// Command handler: for the two listed command IDs on a sited component it opens the
			/// smart-tag UI. It always reports NoError with no new items.
			/// </summary>
			[UICommand("5efc7975-14bc-11cf-9b2b-00aa00573819", 397)]
			private CommandStatus OnReportProperties(ICollection items, out ICollection newItems)
			{
				newItems = null;
				CommandID executionContext = base.PeekExecutionContext() as CommandID;
				if ((executionContext.ID == 397 || executionContext.ID == 28) && this.Component != null && this.Component.Site != null)
				{
					(this.Component.Site.GetService(typeof(DesignerActionUIService)) as DesignerActionUIService)?.ShowUI(this.Component);
				}
				return CommandStatus.NoError;
			}
		}

		/// <summary>
		/// Adorner glyph for a line. Its hit area and clip region follow the stroke, not the
		/// rectangle, and it draws handles only at the two ends.
		/// </summary>
		internal sealed class LineBodyGlyph : ControlBodyGlyph
		{
			/// <summary>
			/// 2pt converted to unscaled display pixels; added to the stroke width so clicks just
			/// beside a thin line still hit it.
			/// </summary>
			private static readonly int hitTestThreshold = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ConversionService.ToDisplayWidthUnscaled(new Length("2pt"));

			private readonly LineDesigner _designer;

			private Rectangle _startGrabHandle;

			private Rectangle _endGrabHandle;

			private LineDesigner Designer
			{
				get
				{
					return this._designer;
				}
			}

			/// <summary>
			/// Stroke widened by hitTestThreshold; GetHitTest uses it to decide whether the pointer
			/// is over the line body.
			/// </summary>
			private Region HitTestRegion
			{
				get
				{
					return this.GetOutlineRegion(LineDesigner.LineBodyGlyph.hitTestThreshold);
				}
			}

			protected override bool FullControlDrag
			{
				get
				{
					return true;
				}
			}

			/// <summary>
			/// Clip region is the stroke itself, with no extra threshold.
			/// </summary>
			public override Region ClipRegion
			{
				get
				{
					return this.GetOutlineRegion(0);
				}
			}

			/// <summary>
			/// Installs a LineBehavior so this glyph's mouse and drag events reach the
			/// line-specific resize logic.
			/// </summary>
			public LineBodyGlyph(BehaviorService behaviorService, LineDesigner designer) : base(behaviorService, designer, null)
			{
				this._designer = designer;
				base.Behavior = new LineDesigner.LineBehavior(designer);
			}

			/// <summary>
			/// Runs in two passes. In the selection-only pass it draws the two end handles when the
			/// line is selected, styled by whether the line is the primary selection. In the normal
			/// pass it strokes the line with the evaluated style, colour and width.
			/// </summary>
			public override void Paint(PaintEventArgs pe)
			{
				if (pe == null)
				{
					throw new ArgumentException("Invalind PaintEventArgs", "pe");
				}
				if (this.PaintSelectionOnly(pe))
				{
					if (this.Designer.IsComponentSelected)
					{
						Rectangle bounds = base.Bounds;
						// A non-empty clip rectangle replaces the glyph bounds when handle
						// positions are computed.
						if (!pe.ClipRectangle.IsEmpty)
						{
							bounds = pe.ClipRectangle;
						}
						this.CalculateGrabHandleAreas(bounds);
						bool flag = this.BehaviorService.GetPrimarySelection() == this.Component;
						ControlBodyGlyph.DrawGrabHandle(pe.Graphics, this._startGrabHandle, flag);
						ControlBodyGlyph.DrawGrabHandle(pe.Graphics, this._endGrabHandle, flag);
					}
					return;
				}
				string str = this._designer.Evaluator.EvaluateAsString(this._designer.LineStyle);
				using (Pen pen = this.GetPen(str))
				{
					// GetPen returns null for the None style, so such a line is not drawn at all.
					if (pen == null)
					{
						return;
					}
					bool isWidthNegative = this.Designer.IsWidthNegative;
					bool isHeightNegative = this.Designer.IsHeightNegative;
					int x = pe.ClipRectangle.X;
					int y = pe.ClipRectangle.Y;
					// The end points come from the clip rectangle's corners. A zero-width or
					// zero-height line uses the same x or y for both ends, so it is drawn as a
					// straight vertical or horizontal segment.
					int width = (this.Designer.LineSize.Width == 0 ? x : pe.ClipRectangle.Right);
					int height = (this.Designer.LineSize.Height == 0 ? y : pe.ClipRectangle.Bottom);
					// When exactly one axis is negative the line runs between the top-right and
					// bottom-left corners, so the x ends are swapped. Example: LineSize (-40, 30)
					// draws from (Right, Top) to (Left, Bottom).
					if (isWidthNegative != isHeightNegative)
					{
						int num = width;
						width = x;
						x = num;
					}
					// The Double style is matched by name, ignoring case, and drawn as two strokes
					// by DrawDoubleLine; every other style uses one DrawLine with the pen's dash
					// style.
					if (!string.Equals(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.LineStyle.Double.ToString(), str, StringComparison.InvariantCultureIgnoreCase))
					{
						pe.Graphics.DrawLine(pen, x, y, width, height);
					}
					else
					{
						GraphicsUnitConverter.DrawDoubleLine(pe.Graphics, pen, x, y, width, height);
					}
				}
			}

			/// <summary>
			/// Extends the base selection frame with both handle rectangles grown by one pixel, so
			/// redrawing the frame also covers the handles. It uses the handle rectangles from the
			/// most recent CalculateGrabHandleAreas.
			/// </summary>
			public override Region GetSelectionFrameBounds()
			{
				Region selectionFrameBounds = base.GetSelectionFrameBounds();
				selectionFrameBounds.Union(Rectangle.Inflate(this._startGrabHandle, 1, 1));
				selectionFrameBounds.Union(Rectangle.Inflate(this._endGrabHandle, 1, 1));
				return selectionFrameBounds;
			}

			/// <summary>
			/// Handles are tested first, only on a selected line that is not bound. The diagonal
			/// cursor depends on whether exactly one axis is negative: SizeNWSE when the signs
			/// differ, SizeNESW when they match. GetSizeMoveCapabilities treats either cursor as a
			/// resize. Outside the handles the widened stroke decides; a miss returns null.
			/// </summary>
			public override Cursor GetHitTest(Point point)
			{
				Cursor cursor = null;
				if (this.Designer.IsComponentSelected && !this.ControlIsBound)
				{
					this.CalculateGrabHandleAreas(base.Bounds);
					if (this._startGrabHandle.Contains(point) || this._endGrabHandle.Contains(point))
					{
						if (this.Designer.IsHeightNegative ^ this.Designer.IsWidthNegative)
						{
							cursor = Cursors.SizeNWSE;
						}
						else
						{
							cursor = Cursors.SizeNESW;
						}
					}
				}
				if (cursor != null)
				{
					return cursor;
				}
				if (this.HitTestRegion.IsVisible(point))
				{
					cursor = this.Behavior.Cursor;
				}
				return cursor;
			}

			/// <summary>
			/// The start handle always maps to HitUpperLeft and the end handle to HitLowerRight,
			/// whichever corner they sit on; GetMovingPoints relies on this pairing.
			/// </summary>
			internal override HitTestPoints GetHitTestPoints(Point pt)
			{
				if (this._startGrabHandle.Contains(pt))
				{
					return HitTestPoints.HitUpperLeft;
				}
				if (this._endGrabHandle.Contains(pt))
				{
					return HitTestPoints.HitLowerRight;
				}
				return HitTestPoints.HitNull;
			}

			internal override void DrawDragged(Rectangle r)
			{
				LineDesigner.LineBodyGlyph.DrawDragged(this.Component, r, this._designer.IsHeightNegative, this._designer.IsWidthNegative, this._designer.GetDesignerBackColor());
				this.DrawShadow(r);
			}

			/// <summary>
			/// Draws the drag preview as a snap-line decoration across the rectangle. When exactly
			/// one axis is negative it runs from bottom-left to top-right, matching the painted
			/// direction. Nothing is drawn when the component's site offers no DecorationManager.
			/// </summary>
			internal static void DrawDragged(IComponent component, Rectangle r, bool isHeightNegative, bool isWidthNegative, Color backColor)
			{
				Point location = r.Location;
				Point point = new Point(r.Right, r.Bottom);
				if (isHeightNegative ^ isWidthNegative)
				{
					location.Y = r.Bottom;
					point.Y = r.Top;
				}
				IServiceProvider site = component.Site;
				DecorationManager service = (site != null ? site.GetService(typeof(DecorationManager)) as DecorationManager : null);
				if (service != null)
				{
					service.AddBehind(new SnapLineDecoration(SnapLineType.Control, location, point, backColor));
				}
			}

			/// <summary>
			/// Snap points in twips, moved by the report offset so they share the snap engine's
			/// coordinate space. A whole-line move offers both ends. Dragging a handle offers only
			/// that end, for all four bound types, so either snap direction can catch it. Any other
			/// hit test gives no points.
			/// </summary>
			internal override IEnumerable<SnapPoint2> GetMovingPoints(HitTestPoints hittest)
			{
				ReportComponentDesigner reportComponentDesigner = this.ComponentDesigner as ReportComponentDesigner;
				if (reportComponentDesigner == null)
				{
					return new SnapPoint2[0];
				}
				SizeF reportOffset = reportComponentDesigner.GetReportOffset();
				DesignPoint designPoint = this._designer.ComponentLocation;
				PointF pointF = (new PointF(designPoint.Left.ToTwips(), designPoint.Top.ToTwips())) + reportOffset;
				DesignEndPoint endPoint = this._designer.EndPoint;
				PointF pointF1 = (new PointF(endPoint.Horizontal.ToTwips(), endPoint.Vertical.ToTwips())) + reportOffset;
				switch (hittest)
				{
					case HitTestPoints.HitMove:
					{
						return LineDesigner.LineBodyGlyph.GetMovingPoints(pointF, pointF1);
					}
					case HitTestPoints.HitUpperLeft:
					{
						return new SnapPoint2[] { new SnapPoint2(SnapLineType.BoundTop, pointF, HitTestPoints.HitUpperLeft), new SnapPoint2(SnapLineType.BoundBottom, pointF, HitTestPoints.HitUpperLeft), new SnapPoint2(SnapLineType.BoundLeft, pointF, HitTestPoints.HitUpperLeft), new SnapPoint2(SnapLineType.BoundRight, pointF, HitTestPoints.HitUpperLeft) };
					}
					case HitTestPoints.HitLowerRight:
					{
						return new SnapPoint2[] { new SnapPoint2(SnapLineType.BoundTop, pointF1, HitTestPoints.HitLowerRight), new SnapPoint2(SnapLineType.BoundBottom, pointF1, HitTestPoints.HitLowerRight), new SnapPoint2(SnapLineType.BoundLeft, pointF1, HitTestPoints.HitLowerRight), new SnapPoint2(SnapLineType.BoundRight, pointF1, HitTestPoints.HitLowerRight) };
					}
				}
				return new SnapPoint2[0];
			}

			/// <summary>
			/// Assigns each bound type to the end that lies on that side. Example: p1 (100, 300)
			/// and p2 (400, 200) give Top p2, Bottom p1, Left p1, Right p2. When the coordinates
			/// are equal, Top and Left go to p2.
			/// </summary>
			internal static IEnumerable<SnapPoint2> GetMovingPoints(PointF p1, PointF p2)
			{
				bool y = p1.Y < p2.Y;
				bool flag = p1.X < p2.X;
				return new SnapPoint2[] { new SnapPoint2(SnapLineType.BoundTop, (y ? p1 : p2), HitTestPoints.HitNull), new SnapPoint2(SnapLineType.BoundBottom, (!y ? p1 : p2), HitTestPoints.HitNull), new SnapPoint2(SnapLineType.BoundLeft, (flag ? p1 : p2), HitTestPoints.HitNull), new SnapPoint2(SnapLineType.BoundRight, (!flag ? p1 : p2), HitTestPoints.HitNull) };
			}

			/// <summary>
			/// Fixed points for other items to snap against are the same as the points of a
			/// whole-line move.
			/// </summary>
			internal override IEnumerable<SnapPoint2> GetFixedPoints()
			{
				return this.GetMovingPoints(HitTestPoints.HitMove);
			}

			/// <summary>
			/// Splits a rectangle into start and end points using the signs of LineSize. Zero
			/// counts as positive here, unlike IsWidthNegative and IsHeightNegative.
			/// </summary>
			internal void GetLineEndPoints(Rectangle r, out Point p1, out Point p2)
			{
				p1 = new Point();
				p2 = new Point();
				if (this._designer.LineSize.Width >= 0)
				{
					p1.X = r.Left;
					p2.X = r.Right;
				}
				else
				{
					p1.X = r.Right;
					p2.X = r.Left;
				}
				if (this._designer.LineSize.Height >= 0)
				{
					p1.Y = r.Top;
					p2.Y = r.Bottom;
					return;
				}
				p1.Y = r.Bottom;
				p2.Y = r.Top;
			}

			/// <summary>
			/// Builds a region around the stroke from DesignerLocation to DesignerEndPoint. The
			/// widening pen is the display line width plus the threshold minus one. Example: a
			/// 2-pixel line with a 3-pixel threshold widens the path with a 4-pixel pen. The region
			/// is moved by the parent glyph's location so it lines up with glyph coordinates. Each
			/// call returns a new Region.
			/// </summary>
			private Region GetOutlineRegion(int thresholdInPixels)
			{
				GraphicsPath graphicsPath = new GraphicsPath();
				graphicsPath.AddLine(this._designer.DesignerLocation, this._designer.DesignerEndPoint);
				int num = this._designer.ConversionService.ToDisplayWidth(this._designer.GetLineWidth()) + thresholdInPixels - 1;
				// Widening is skipped when the pen width is not positive or the line has no
				// length; the region is then just the bare path.
				if (num > 0 && this._designer.DesignerLocation != this._designer.DesignerEndPoint)
				{
					graphicsPath.Widen(this._designer.GetCachedBlackPen(num));
				}
				Region region = new Region(graphicsPath);
				if (this._designer.Parent != null && this._designer.Parent.ControlGlyph != null)
				{
					Point location = this._designer.Parent.ControlGlyph.Bounds.Location;
					region.Translate(location.X, location.Y);
				}
				return region;
			}

			/// <summary>
			/// Places 6x6 handles centred on the line's two end corners. The right and bottom
			/// corners are pulled in by one pixel so a handle sits on the last pixel of the box.
			/// Zero width or height puts both handles on the same column or row. Example: outline
			/// (10, 20, 100, 0) with LineSize height 0 puts the start handle at (7, 17) and the end
			/// handle at (106, 17).
			/// </summary>
			private void CalculateGrabHandleAreas(Rectangle outlineRectangle)
			{
				bool isWidthNegative = this.Designer.IsWidthNegative;
				bool isHeightNegative = this.Designer.IsHeightNegative;
				Size size = new Size(6, 6);
				int x = outlineRectangle.X - size.Width / 2;
				int y = outlineRectangle.Y - size.Height / 2;
				int x1 = (this.Designer.LineSize.Width == 0 ? x : outlineRectangle.Right - size.Width / 2 - 1);
				int y1 = (this.Designer.LineSize.Height == 0 ? y : outlineRectangle.Bottom - size.Height / 2 - 1);
				Point empty = Point.Empty;
				// For a negative axis the start handle takes the far coordinate and the end handle
				// the near one, so each handle stays on its own end of the line.
				int point = (isWidthNegative ? x1 : x);
				empty.X = point;
				point = (isHeightNegative ? y1 : y);
				empty.Y = point;
				Point point1 = Point.Empty;
				point = (isWidthNegative ? x : x1);
				point1.X = point;
				point = (isHeightNegative ? y : y1);
				point1.Y = point;
				this._startGrabHandle = new Rectangle(empty, size);
				this._endGrabHandle = new Rectangle(point1, size);
			}

			/// <summary>
			/// Returns null for None. A transparent colour is drawn in SystemColors.ControlText so
			/// the line stays visible on the design surface. The caller owns the pen and disposes
			/// it, as Paint does with using.
			/// </summary>
			private Pen GetPen(string lineStyle)
			{
				DashStyle? nullable = LineDesigner.LineBodyGlyph.DashStyleFromString(lineStyle);
				if (!nullable.HasValue)
				{
					return null;
				}
				Color color = DesignerHelpers.ColorFromString(this._designer.Evaluator.EvaluateAsString(this._designer.LineColor));
				if (color == Color.Transparent)
				{
					color = SystemColors.ControlText;
				}
				int num = this._designer.ConversionService.ToDisplayWidth(this._designer.GetLineWidth());
				return new Pen(color, (float)num)
				{
					DashStyle = nullable.Value
				};
			}

			/// <summary>
			/// Name match ignores case. Empty and unknown names, including Solid and Double, give
			/// Solid; only None gives null.
			/// </summary>
			private static DashStyle? DashStyleFromString(string lineStyle)
			{
				if (string.IsNullOrEmpty(lineStyle))
				{
					return new DashStyle?(DashStyle.Solid);
				}
				if (string.Compare("None", lineStyle, true, CultureInfo.InvariantCulture) == 0)
				{
					return null;
				}
				if (string.Compare("Dashed", lineStyle, true, CultureInfo.InvariantCulture) == 0 || string.Compare("Dash", lineStyle, true, CultureInfo.InvariantCulture) == 0)
				{
					return new DashStyle?(DashStyle.Dash);
				}
				if (string.Compare("Dotted", lineStyle, true, CultureInfo.InvariantCulture) == 0 || string.Compare("Dot", lineStyle, true, CultureInfo.InvariantCulture) == 0)
				{
					return new DashStyle?(DashStyle.Dot);
				}
				if (string.Compare("DashDot", lineStyle, true, CultureInfo.InvariantCulture) == 0)
				{
					return new DashStyle?(DashStyle.DashDot);
				}
				if (string.Compare("DashDotDot", lineStyle, true, CultureInfo.InvariantCulture) == 0)
				{
					return new DashStyle?(DashStyle.DashDotDot);
				}
				return new DashStyle?(DashStyle.Solid);
			}
		}

		private sealed class LineBehavior : LayerItemCursorBehavior
		{
			private readonly LineDesigner _lineDesigner;

			/// <summary>
			/// Replaces the base tracking info with a LineMouseTrackingInfo when it is of another
			/// type, so callers always get the line-specific type.
			/// </summary>
			private LineDesigner.LineBehavior.LineMouseTrackingInfo TrackingInfo
			{
				get
				{
					if (!(base.TrackingInfo is LineDesigner.LineBehavior.LineMouseTrackingInfo))
					{
						base.TrackingInfo = new LineDesigner.LineBehavior.LineMouseTrackingInfo();
					}
					return base.TrackingInfo as LineDesigner.LineBehavior.LineMouseTrackingInfo;
				}
				set
				{
					base.TrackingInfo = value;
				}
			}

			/// <summary>
			/// Lets a drag carry one end past the other; the line then reverses direction instead
			/// of being stopped at zero size.
			/// </summary>
			protected override bool AllowNegativeResize
			{
				get
				{
					return true;
				}
			}

			public LineBehavior(LineDesigner designer) : base(designer)
			{
				if (designer == null || designer.Component == null)
				{
					return;
				}
				this._lineDesigner = designer;
			}

			/// <summary>
			/// While tracking, a left-button release commits the resize and any other button
			/// restores the previous bounds. Tracking info and decorations are reset in every case,
			/// and the event is reported as handled.
			/// </summary>
			public override bool OnMouseUp(Glyph g, MouseButtons button)
			{
				if (this.TrackingInfo.Tracking)
				{
					LineDesigner.LineBehavior.ClearDraggedGlyphs(g);
					if (button != MouseButtons.Left)
					{
						LineDesigner.LineBehavior.RevertComponentDesigner(g);
					}
					else
					{
						this.ResizeComponent(g);
					}
				}
				this.TrackingInfo = new LineDesigner.LineBehavior.LineMouseTrackingInfo();
				DecorationManager decorationLayer = base.GetDecorationLayer(g);
				if (decorationLayer != null)
				{
					decorationLayer.Clear();
				}
				return true;
			}

			public override bool OnMouseMove(Glyph g, MouseButtons button, Point pt)
			{
				// Nothing happens unless a size drag is active and the pointer actually moved, so
				// repeated move events at one point do not redo the resize.
				if (!this.TrackingInfo.TrackSize || this.TrackingInfo.LastLocation == pt)
				{
					return false;
				}
				DefaultControlBehavior.ClearShadows(g.Component, false);
				bool flag = this.ResizeComponentDesigner(g, pt);
				this.TrackingInfo.LastLocation = pt;
				g.DrawShadow(g.Bounds);
				return flag;
			}

			/// <summary>
			/// Losing capture in the middle of a drag restores the original bounds.
			/// </summary>
			public override void OnLoseCapture(Glyph g, EventArgs e)
			{
				if (this.TrackingInfo.Tracking)
				{
					LineDesigner.LineBehavior.RevertComponentDesigner(g);
				}
				this.TrackingInfo = new LineDesigner.LineBehavior.LineMouseTrackingInfo();
			}

			/// <summary>
			/// Starts tracking at the drag entry point. A drag from outside the design surface
			/// clears the logical selection, and the drag state is reset.
			/// </summary>
			public override void OnDragEnter(Glyph g, DragEventArgs e)
			{
				this.TrackingInfo = new LineDesigner.LineBehavior.LineMouseTrackingInfo(new Point(e.X, e.Y));
				DefaultControlBehavior.DragDropInfo dragDropInfo = new DefaultControlBehavior.DragDropInfo(this, g, e, false);
				if (dragDropInfo.IsNonSurfaceDragDrop)
				{
					dragDropInfo.NotificationService.SetLogicalSelection(null);
				}
				this.DragDrop = new DefaultControlBehavior.DragDropInfo();
			}

			/// <summary>
			/// Refuses the drop when nothing is tracked, there is no data, or the container cannot
			/// accept it and there are no glyphs; otherwise it shows the allowed effect and a
			/// preview.
			/// </summary>
			public override void OnDragOver(Glyph g, DragEventArgs e)
			{
				if (e == null)
				{
					return;
				}
				if (!this.TrackingInfo.Tracking || g == null || e.Data == null)
				{
					e.Effect = DragDropEffects.None;
					return;
				}
				DefaultControlBehavior.DragDropInfo dragDropInfo = new DefaultControlBehavior.DragDropInfo(this, g, e, false);
				if (dragDropInfo.Glyphs == null && !dragDropInfo.CanContainerAccept(true))
				{
					e.Effect = DragDropEffects.None;
					return;
				}
				this.DragDrop = dragDropInfo;
				e.Effect = this.DragDrop.Effects;
				this.DrawDraggedGlyphs(g, new Point(e.X, e.Y));
			}

			public override void OnDragLeave(Glyph g, EventArgs e)
			{
				if (!this.TrackingInfo.Tracking)
				{
					base.OnDragLeave(g, e);
					return;
				}
				LineDesigner.LineBehavior.ClearDraggedGlyphs(g);
				this.TrackingInfo = new LineDesigner.LineBehavior.LineMouseTrackingInfo();
				this.DragDrop = new DefaultControlBehavior.DragDropInfo();
			}

			/// <summary>
			/// A drop is processed only during an active, tracked drag that allows Copy or Move.
			/// ProcessingMove stays set for the whole move and is cleared in the finally block even
			/// if the move throws.
			/// </summary>
			public override void OnDragDrop(Glyph g, DragEventArgs e)
			{
				DefaultControlBehavior.DragDropInfo dragDrop = this.DragDrop;
				if (!dragDrop.Dragging || !this.TrackingInfo.Tracking || g == null || e == null || e.Data == null || (e.AllowedEffect & (DragDropEffects.Copy | DragDropEffects.Move)) == DragDropEffects.None)
				{
					return;
				}
				LineDesigner.LineBehavior.ClearDraggedGlyphs(g);
				this.ProcessingMove = true;
				try
				{
					this.DragDrop = new DefaultControlBehavior.DragDropInfo(this, g, e, false);
					this.MoveSelectedComponents();
				}
				finally
				{
					this.ProcessingMove = false;
				}
				this.TrackingInfo = new LineDesigner.LineBehavior.LineMouseTrackingInfo();
				dragDrop = new DefaultControlBehavior.DragDropInfo();
				this.DragDrop = dragDrop;
			}

			/// <summary>
			/// Locked designers cannot change. A cursor that is not diagonal moves the whole line.
			/// A diagonal cursor means a handle was grabbed: the result is CanSize, plus a CanMove
			/// flag on each axis where the pointer is at the start end, so that start coordinate
			/// moves and the other end stays fixed.
			/// </summary>
			internal override SizeMoveCapabilities GetSizeMoveCapabilities(Glyph g, Point pt, Cursor mouseCursor)
			{
				if (DefaultControlBehavior.GetDesignerLock(g))
				{
					return SizeMoveCapabilities.None;
				}
				if (mouseCursor != Cursors.SizeNESW && mouseCursor != Cursors.SizeNWSE)
				{
					return SizeMoveCapabilities.CanMove;
				}
				SizeMoveCapabilities sizeMoveCapability = SizeMoveCapabilities.CanSize;
				bool flag = false;
				// On a nearly vertical line (|width| < 6 pixels) both handles overlap
				// horizontally, so the y position decides. Example: width 3, bounds top 0 and
				// bottom 100. A pointer at y 98 is on the end handle, so the start x does not
				// move. A pointer at (1, 2) gets CanMoveHorizontally.
				if (Math.Abs(this._lineDesigner.LineSize.Width) < 6)
				{
					if (this._lineDesigner.IsHeightNegative)
					{
						flag = pt.Y <= g.Bounds.Top + 4;
					}
					else
					{
						flag = pt.Y > g.Bounds.Bottom - 4;
					}
				}
				if (this._lineDesigner.IsWidthNegative)
				{
					if (!flag && pt.X > g.Bounds.Right - 4)
					{
						sizeMoveCapability |= SizeMoveCapabilities.CanMoveHorizontally;
					}
				}
				else if (!flag && pt.X <= g.Bounds.Left + 4)
				{
					sizeMoveCapability |= SizeMoveCapabilities.CanMoveHorizontally;
				}
				bool flag1 = false;
				// The same test with the axes swapped covers nearly horizontal lines, where the x
				// position decides which handle was grabbed.
				if (Math.Abs(this._lineDesigner.LineSize.Height) < 6)
				{
					if (this._lineDesigner.IsWidthNegative)
					{
						flag1 = pt.X <= g.Bounds.Left + 4;
					}
					else
					{
						flag1 = pt.X > g.Bounds.Right - 4;
					}
				}
				if (this._lineDesigner.IsHeightNegative)
				{
					if (!flag1 && pt.Y > g.Bounds.Bottom - 4)
					{
						sizeMoveCapability |= SizeMoveCapabilities.CanMoveVertically;
					}
				}
				else if (!flag1 && pt.Y <= g.Bounds.Top + 4)
				{
					sizeMoveCapability |= SizeMoveCapabilities.CanMoveVertically;
				}
				return sizeMoveCapability;
			}

			internal override void OnMouseSizeCapture(Glyph g, SizeMoveEventArgs capabilities)
			{
				this.TrackingInfo = new LineDesigner.LineBehavior.LineMouseTrackingInfo(g, capabilities);
			}

			/// <summary>
			/// Works out the signed new rectangle from the pointer, snaps it, and keeps it inside
			/// the parent. The normalized rectangle becomes the control bounds, and the signed
			/// rectangle becomes LineSize, so the line keeps its direction. Returns whether the
			/// control bounds changed; dimension helper lines are drawn in every case.
			/// </summary>
			protected override bool ResizeComponentDesigner(Glyph g, Point pt)
			{
				if (!this.TrackingInfo.Tracking || g == null || g.ComponentDesigner == null || g.Component == null)
				{
					return false;
				}
				LineDesigner.LineBehavior.ClearDecorationLayer(g.Component);
				Rectangle bounds = g.ComponentDesigner.Bounds;
				Size size = new Size(this.TrackingInfo.GetHorizontalSizeChange(pt), this.TrackingInfo.GetVerticalSizeChange(pt));
				// Snap-line adjustment is added to the raw pointer delta before new bounds are
				// computed, so the moved end lands on the snap line.
				size = size + this.GetSnapToLinesAdjustment(g, size);
				Rectangle rectangle = this.TrackingInfo.GetNewBounds(g, size);
				// The normalized and the signed rectangles are fitted into the parent separately;
				// the signed one is used only for its size.
				Rectangle normalize = this.FitIntoParent(DesignerHelpers.Normalize(rectangle));
				rectangle = this.FitIntoParent(rectangle);
				if (bounds != normalize)
				{
					GrapeCity.ActiveReports.PageReportModel.ReportItem mReportItem = g.Component as GrapeCity.ActiveReports.PageReportModel.ReportItem;
					if (mReportItem != null && mReportItem.Site != null)
					{
						// Without a designer host the resize is abandoned and the control is left
						// unchanged.
						IDesignerHost service = mReportItem.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
						if (service == null)
						{
							return false;
						}
						// The composite designer is looked up from the model parent first, then
						// from the designer parent, and is told the child's new bounds.
						IReportItemCompositeDesigner designer = service.GetDesigner((IComponent)mReportItem.Parent) as IReportItemCompositeDesigner;
						if (designer == null)
						{
							designer = g.ComponentDesigner.Parent as IReportItemCompositeDesigner;
						}
						if (designer != null)
						{
							this.NotifyChildBoundsUpdate(normalize, mReportItem, service, designer);
						}
						IReportItemContainerDesigner designer1 = service.GetDesigner(mReportItem) as IReportItemContainerDesigner;
						if (designer1 != null && designer1.Designers != null)
						{
							rectangle = designer1.Designers.EnsureFitMinimalDesignersBounds(normalize);
							if (normalize == bounds)
							{
								return false;
							}
						}
					}
					LineDesigner dalteVikDesigner = g.ComponentDesigner as LineDesigner;
					if (dalteVikDesigner == null)
					{
						g.ComponentDesigner.Bounds = normalize;
					}
					else
					{
						dalteVikDesigner.SetDesignerBounds(normalize);
					}
					// LineSize is set after the control bounds so later painting and hit tests see
					// the new direction.
					this._lineDesigner.LineSize = rectangle.Size;
					if (g is ControlBodyGlyph)
					{
						LineDesigner.LineBehavior.InvalidateArea(g, bounds, normalize);
					}
				}
				this.DrawLineDimensionHelpers(g, bounds, normalize);
				return bounds != normalize;
			}

			/// <summary>
			/// Corner of the bounds that is the line's start: the right edge when the model width
			/// is negative, the bottom edge when the height is negative.
			/// </summary>
			protected override PointF GetMovedCorner(RectangleF boundsF)
			{
				PointF location = boundsF.Location;
				if (this._lineDesigner.Component.Width.ToTwips() < 0f)
				{
					location.X = boundsF.Right;
				}
				if (this._lineDesigner.Component.Height.ToTwips() < 0f)
				{
					location.Y = boundsF.Bottom;
				}
				return location;
			}

			/// <summary>
			/// Converts the display bounds to design units with grid spacing in the default unit
			/// and passes them to the parent. The undo service is turned off meanwhile, so these
			/// updates during the drag are not recorded; its earlier state comes back in the
			/// finally block.
			/// </summary>
			private void NotifyChildBoundsUpdate(Rectangle newBounds, GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem, IDesignerHost host, IReportItemCompositeDesigner parentDesigner)
			{
				UndoService service = host.GetService(typeof(UndoService)) as UndoService;
				bool flag = false;
				if (service != null)
				{
					flag = service.Enabled;
					service.Enabled = false;
				}
				try
				{
					parentDesigner.NotifyChildBoundsUpdate(reportItem, this._lineDesigner.ConversionService.DisplayPointToDesignPointWithGridSpacing(newBounds.Location, this._lineDesigner.DesignerCultureService.DefaultLengthUnit), this._lineDesigner.ConversionService.DisplaySizeToDesignSizeWithGridSpacing(newBounds.Size, this._lineDesigner.DesignerCultureService.DefaultLengthUnit));
				}
				finally
				{
					if (service != null)
					{
						service.Enabled = flag;
					}
				}
			}

			/// <summary>
			/// The area to repaint uses the smaller left and top and the larger width and height of
			/// the old and new bounds. It is mapped from the parent control into adorner-window
			/// coordinates and grown by twice the selection frame size so handles and frame are
			/// redrawn as well.
			/// </summary>
			private static void InvalidateArea(Glyph g, Rectangle oldBounds, Rectangle newBounds)
			{
				BehaviorService service = DesignerHelpers.GetService<BehaviorService>(g.Component.Site, "BehaviorService");
				Rectangle rectangle = new Rectangle(Math.Min(oldBounds.Left, newBounds.Left), Math.Min(oldBounds.Top, newBounds.Top), Math.Max(oldBounds.Width, newBounds.Width), Math.Max(oldBounds.Height, newBounds.Height));
				rectangle.Location = service.MapAdornerWindowPoint(g.ComponentDesigner.Parent.Handle, rectangle.Location);
				rectangle.Inflate(ControlBodyGlyph.SelectionFrameSize.Width * 2, ControlBodyGlyph.SelectionFrameSize.Height * 2);
				service.Invalidate(rectangle);
			}

			/// <summary>
			/// Keeps the rectangle's origin within 0 to the parent's client size. A positive width
			/// or height is trimmed to stop at the client edge; a negative one is stretched to stop
			/// at zero. Example: client width 200, X 50, Width -80 would end at -30, so Width
			/// becomes -50 and the line ends at 0.
			/// </summary>
			private Rectangle FitIntoParent(Rectangle newBounds)
			{
				if (this._lineDesigner == null || this._lineDesigner.Parent == null)
				{
					return newBounds;
				}
				if (newBounds.X > this._lineDesigner.Parent.ClientSize.Width)
				{
					newBounds.X = this._lineDesigner.Parent.ClientSize.Width;
				}
				else if (newBounds.X < 0)
				{
					newBounds.X = 0;
				}
				if (newBounds.Y > this._lineDesigner.Parent.ClientSize.Height)
				{
					newBounds.Y = this._lineDesigner.Parent.ClientSize.Height;
				}
				else if (newBounds.Y < 0)
				{
					newBounds.Y = 0;
				}
				if (newBounds.Width > 0)
				{
					if (newBounds.X > this._lineDesigner.Parent.ClientSize.Width)
					{
						newBounds.X = this._lineDesigner.Parent.ClientSize.Width;
					}
					if (newBounds.X + newBounds.Width > this._lineDesigner.Parent.ClientSize.Width)
					{
						newBounds.Width = this._lineDesigner.Parent.ClientSize.Width - newBounds.X;
					}
				}
				else
				{
					if (newBounds.X > this._lineDesigner.Parent.ClientSize.Width)
					{
						newBounds.X = this._lineDesigner.Parent.ClientSize.Width;
					}
					if (newBounds.X + newBounds.Width < 0)
					{
						newBounds.Width = -newBounds.X;
					}
				}
				if (newBounds.Height > 0)
				{
					if (newBounds.Y > this._lineDesigner.Parent.ClientSize.Height)
					{
						newBounds.Y = this._lineDesigner.Parent.ClientSize.Height;
					}
					if (newBounds.Y + newBounds.Height > this._lineDesigner.Parent.ClientSize.Height)
					{
						newBounds.Height = this._lineDesigner.Parent.ClientSize.Height - newBounds.Y;
					}
				}
				else
				{
					if (newBounds.Y > this._lineDesigner.Parent.ClientSize.Height)
					{
						newBounds.Y = this._lineDesigner.Parent.ClientSize.Height;
					}
					if (newBounds.Y + newBounds.Height < 0)
					{
						newBounds.Height = -newBounds.Y;
					}
				}
				return newBounds;
			}

			/// <summary>
			/// Helper lines are drawn only for body glyphs. The covering rectangle of old and new
			/// bounds is mapped to adorner coordinates, and the grabbed handle is taken from the
			/// current capabilities.
			/// </summary>
			private void DrawLineDimensionHelpers(Glyph g, Rectangle oldBounds, Rectangle newBounds)
			{
				if (g is ControlBodyGlyph)
				{
					BehaviorService service = DesignerHelpers.GetService<BehaviorService>(g.Component.Site, "BehaviorService");
					Rectangle rectangle = new Rectangle(Math.Min(oldBounds.Left, newBounds.Left), Math.Min(oldBounds.Top, newBounds.Top), Math.Max(oldBounds.Width, newBounds.Width), Math.Max(oldBounds.Height, newBounds.Height));
					rectangle.Location = service.MapAdornerWindowPoint(g.ComponentDesigner.Parent.Handle, rectangle.Location);
					HitTestPoints hitTestPointsForResize = DefaultControlBehavior.GetHitTestPointsForResize(this.TrackingInfo.Capabilities);
					this.DrawLineDimensionHelpers(g, rectangle, hitTestPointsForResize);
				}
			}

			/// <summary>
			/// g must be a LineBodyGlyph, or the cast throws InvalidCastException. For a line
			/// placed directly on a Page, guides are measured against the fixed-page designer's
			/// active page glyph; otherwise against the parent item's glyph.
			/// </summary>
			private void DrawLineDimensionHelpers(Glyph g, Rectangle newBounds, HitTestPoints pt)
			{
				Point point;
				Point point1;
				LineDesigner.LineBodyGlyph lineBodyGlyph = (LineDesigner.LineBodyGlyph)g;
				GrapeCity.ActiveReports.PageReportModel.Line component = (GrapeCity.ActiveReports.PageReportModel.Line)lineBodyGlyph.Component;
				lineBodyGlyph.GetLineEndPoints(newBounds, out point, out point1);
				GrapeCity.ActiveReports.PageReportModel.ReportComponent parent = component.Parent as GrapeCity.ActiveReports.PageReportModel.ReportComponent;
				Glyph glyph = (parent is Page ? DesignerHelpers.GetFplDesigner(DesignerHelpers.GetReportDefinition(component).Report, DesignerHelpers.GetService<IDesignerHost>(component.Site, "IDesignerHost")).ActivePageGlyph : DesignerHelpers.GetGlyph(parent));
				this.EnsureDimensionLinesController(g);
				this.DimensionLinesController.AddDimensionHelperLines(pt, glyph.Bounds, point, point1, glyph.ComponentDesigner.BackColor);
			}

			/// <summary>
			/// Tracking info for line drags; it counts as tracking as soon as any size or move
			/// capability is set.
			/// </summary>
			private sealed class LineMouseTrackingInfo : DefaultControlBehavior.MouseTrackingInfo
			{
				public bool Tracking
				{
					get
					{
						return this.Capabilities != SizeMoveCapabilities.None;
					}
				}

				public LineMouseTrackingInfo()
				{
				}

				public LineMouseTrackingInfo(Point p) : base(p)
				{
				}

				internal LineMouseTrackingInfo(Glyph g, SizeMoveEventArgs capabilities) : base(g, capabilities)
				{
				}

				/// <summary>
				/// Builds the new signed rectangle from the pointer delta s. The current display
				/// rectangle comes from the composite parent's position, or from the model when
				/// there is none. The parent's out offset (empty) serves as the anchor that the
				/// start may not pass. For a non-positive model width or height the position is
				/// shifted by that size's magnitude.
				/// </summary>
				public override Rectangle GetNewBounds(Glyph g, Size s)
				{
					LineDesigner lineDesigner = (g != null ? g.ComponentDesigner as LineDesigner : null);
					if (lineDesigner == null)
					{
						return new Rectangle();
					}
					Point empty = Point.Empty;
					IReportItemCompositeDesigner parent = lineDesigner.Parent as IReportItemCompositeDesigner;
					Point point;
					if (parent == null)
					{
						point = lineDesigner.ConversionService.ToDisplayPoint(lineDesigner.ReportItem.Left, lineDesigner.ReportItem.Top);
					}
					else
					{
						point = parent.GetComponentPosition(lineDesigner.Component, out empty);
						if (lineDesigner.ReportItem.Width.ToTwips() <= 0f)
						{
							point.X = point.X - lineDesigner.ConversionService.ToDisplayWidth(lineDesigner.ReportItem.Width);
						}
						if (lineDesigner.ReportItem.Height.ToTwips() <= 0f)
						{
							point.Y = point.Y - lineDesigner.ConversionService.ToDisplayWidth(lineDesigner.ReportItem.Height);
						}
					}
					Rectangle rectangle = new Rectangle(point, lineDesigner.ConversionService.ToDisplaySize(lineDesigner.ReportItem.Width, lineDesigner.ReportItem.Height));
					Rectangle rectangle1 = rectangle;
					bool flag = this.Capabilities.HasFlag(SizeMoveCapabilities.CanMoveHorizontally);
					bool flag1 = this.Capabilities.HasFlag(SizeMoveCapabilities.CanMoveVertically);
					// When the start moves horizontally, its new X is at least the anchor X and
					// the width changes so the right edge stays put. Example: X 100, width 50, dx
					// -30, anchor 20 give X 70 and width 80, right edge still 150. Otherwise only
					// the width grows by dx, and the right edge is held at or after the anchor.
					if (flag)
					{
						rectangle1.X = Math.Max(empty.X, rectangle.Left + s.Width);
						rectangle1.Width = rectangle1.Width + (rectangle.Left - rectangle1.Left);
					}
					else
					{
						rectangle1.Width = rectangle1.Width + s.Width;
						if (rectangle1.Right < empty.X)
						{
							rectangle1.Width = rectangle1.Width - (rectangle1.Right - empty.X);
						}
					}
					if (flag1)
					{
						rectangle1.Y = Math.Max(empty.Y, rectangle.Top + s.Height);
						rectangle1.Height = rectangle1.Height + (rectangle.Top - rectangle1.Top);
					}
					else
					{
						rectangle1.Height = rectangle1.Height + s.Height;
						if (rectangle1.Bottom < empty.Y)
						{
							rectangle1.Height = rectangle1.Height - (rectangle1.Bottom - empty.Y);
						}
					}
					if (g.Component == null)
					{
						return rectangle1;
					}
					rectangle1 = this.Adjust(rectangle1, lineDesigner, empty, rectangle, flag, flag1);
					return rectangle1;
				}

				/// <summary>
				/// Shift forces a straight line: a rectangle wider than tall becomes horizontal
				/// (height 0), otherwise vertical (width 0). Example: 80x30 with Shift becomes
				/// horizontal. The rectangle is snapped to grid and kept inside the parent. Each
				/// axis then gets its size back from the end that did not move, and fixed-page
				/// reports are clamped to the content area.
				/// </summary>
				private Rectangle Adjust(Rectangle rect, LineDesigner lineDesigner, Point anchorPoint, Rectangle oldLineRect, bool horizontalChange, bool verticalChange)
				{
					bool flag = false;
					bool flag1 = false;
					if (BehaviorService.IsShiftPressed)
					{
						if (Math.Abs(rect.Width) <= Math.Abs(rect.Height))
						{
							flag1 = true;
						}
						else
						{
							flag = true;
						}
					}
					rect = lineDesigner.ConversionService.SnapToGrid(rect, true);
					if (lineDesigner.Parent != null)
					{
						// The parent control's full size, taken from the anchor, bounds the
						// rectangle here; the page content size is applied afterwards and only to
						// fixed-page reports.
						rect = LineDesigner.LineBehavior.LineMouseTrackingInfo.FitIntoContainer(lineDesigner.Parent.Size, anchorPoint, rect);
					}
					Size containerContentSize = lineDesigner.GetContainerContentSize();
					bool flag2 = DesignerHelpers.IsFplReport(lineDesigner.ReportItem);
					if (horizontalChange)
					{
						// When the start moved horizontally the old right end is kept, and the
						// width is measured back to it; with a vertical lock the line collapses
						// onto that right edge.
						rect.Width = (flag1 ? 0 : oldLineRect.Right - rect.Left);
						if (flag1)
						{
							rect.X = oldLineRect.Right;
						}
						rect = this.AdjustRight(rect, anchorPoint.X, containerContentSize.Width, flag2);
					}
					else
					{
						rect.Width = (flag1 ? 0 : rect.Right - oldLineRect.Left);
						rect.X = oldLineRect.Left;
						rect = this.AdjustLeft(rect, anchorPoint.X, containerContentSize.Width, flag2);
					}
					if (verticalChange)
					{
						rect.Height = (flag ? 0 : oldLineRect.Bottom - rect.Top);
						if (flag)
						{
							rect.Y = oldLineRect.Bottom;
						}
						rect = this.AdjustBottom(rect, anchorPoint.Y, containerContentSize.Height, flag2);
					}
					else
					{
						rect.Height = (flag ? 0 : rect.Bottom - oldLineRect.Top);
						rect.Y = oldLineRect.Top;
						rect = this.AdjustTop(rect, anchorPoint.Y, containerContentSize.Height, flag2);
					}
					return rect;
				}

				/// <summary>
				/// Applies only to fixed-page reports, while the top end stays fixed. Height is
				/// capped so the bottom is not past anchorTop + maxSize. Example: anchor 10, max
				/// 500, top 400 cap the height at 110. An upward line whose end would pass above
				/// the anchor is cut to end at it.
				/// </summary>
				private Rectangle AdjustTop(Rectangle rect, int anchorTop, int maxSize, bool isFPLEmbed)
				{
					if (!isFPLEmbed)
					{
						return rect;
					}
					if (rect.Height > maxSize - rect.Top + anchorTop)
					{
						rect.Height = maxSize - rect.Top + anchorTop;
					}
					if (rect.Height < 0 && rect.Bottom < anchorTop)
					{
						rect.Height = anchorTop - rect.Top;
					}
					return rect;
				}

				/// <summary>
				/// Applies only to fixed-page reports, while the bottom end stays fixed and the
				/// start Y moves. A start past anchorTop + maxSize is moved back to that edge, and
				/// the height grows by the same amount so the bottom does not move. Example: anchor
				/// 10, max 500, Y 530, height -100: height becomes -80, Y 510, bottom still 430. A
				/// start above the anchor is moved onto it with the height unchanged.
				/// </summary>
				private Rectangle AdjustBottom(Rectangle rect, int anchorTop, int maxSize, bool isFPLEmbed)
				{
					if (!isFPLEmbed)
					{
						return rect;
					}
					if (rect.Height < rect.Bottom - maxSize - anchorTop)
					{
						rect.Height = rect.Bottom - maxSize - anchorTop;
					}
					if (rect.Y > maxSize + anchorTop)
					{
						rect.Y = maxSize + anchorTop;
					}
					if (rect.Y < anchorTop)
					{
						rect.Y = anchorTop;
					}
					return rect;
				}

				/// <summary>
				/// Horizontal counterpart of AdjustBottom: while the right end stays fixed, the
				/// start X is kept within anchorLeft to anchorLeft + maxSize.
				/// </summary>
				private Rectangle AdjustRight(Rectangle rect, int anchorLeft, int maxSize, bool isFPLEmbed)
				{
					if (!isFPLEmbed)
					{
						return rect;
					}
					if (rect.Width < rect.Right - maxSize - anchorLeft)
					{
						rect.Width = rect.Right - maxSize - anchorLeft;
					}
					if (rect.X > maxSize + anchorLeft)
					{
						rect.X = maxSize + anchorLeft;
					}
					if (rect.X < anchorLeft)
					{
						rect.X = anchorLeft;
					}
					return rect;
				}

				/// <summary>
				/// Horizontal counterpart of AdjustTop: while the left end stays fixed, the width
				/// is capped at the content edge, and a leftward end is stopped at the anchor.
				/// </summary>
				private Rectangle AdjustLeft(Rectangle rect, int anchorLeft, int maxSize, bool isFPLEmbed)
				{
					if (!isFPLEmbed)
					{
						return rect;
					}
					if (rect.Width > maxSize - rect.Left + anchorLeft)
					{
						rect.Width = maxSize - rect.Left + anchorLeft;
					}
					if (rect.Width < 0 && rect.Right < anchorLeft)
					{
						rect.Width = anchorLeft - rect.Left;
					}
					return rect;
				}

				/// <summary>
				/// Keeps the rectangle within the parent size measured from the anchor. A start
				/// past the far edge is moved onto it and the size grows by the same amount, so the
				/// other end stays put; an end past the edge is trimmed. Example: anchor 0, parent
				/// width 300, X 320, width -50 become X 300 and width -30, right end still 270.
				/// </summary>
				private static Rectangle FitIntoContainer(Size parentSize, Point anchorPoint, Rectangle rect)
				{
					if (rect.Left > anchorPoint.X + parentSize.Width)
					{
						int left = rect.Left - anchorPoint.X - parentSize.Width;
						rect.Width = rect.Width + left;
						rect.X = rect.X - left;
					}
					if (rect.Right > anchorPoint.X + parentSize.Width)
					{
						rect.Width = rect.Width - (rect.Right - anchorPoint.X - parentSize.Width);
					}
					if (rect.Top > anchorPoint.Y + parentSize.Height)
					{
						int height = rect.Top - anchorPoint.Y - parentSize.Height;
						rect.Height = rect.Height + height;
						rect.Y = rect.Y - height;
					}
					if (rect.Bottom > anchorPoint.Y + parentSize.Height)
					{
						rect.Height = rect.Height - (rect.Bottom - anchorPoint.Y - parentSize.Height);
					}
					return rect;
				}
			}
		}
	}
}
