/*
 * Designer for an overflow placeholder inside a fixed page. It finds the item that overflows into
 * it and grows itself to at least that item's origin size, keeping its position within the page's
 * client area. It hides data-output and navigation properties and paints itself as a white box
 * labelled with the overflowing item's name. The link is resolved through the FixedPageDesigner
 * got from the designer host: FindReferencingOverflowItem returns the item that names this
 * placeholder, and GetOverflowOrigin gives the origin whose size drives MinimalSize. OverflowName
 * changes that involve this placeholder's name cause the glyph to be repainted.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
	[ToolboxItem(false)]
	public sealed class OverflowPlaceHolderDesigner : ReportItemDesigner
	{
		/// <summary>
		/// Created on the first ControlGlyph read and reused after that.
		/// </summary>
		private OverflowBodyGlyph _controlGlyph;
		#region Overrides of ComponentDesigner
		/// <summary>
		/// Initializes the designer with the specified component.
		/// </summary>
		/// <param name="component">The <see cref="T:System.ComponentModel.IComponent"/> to associate with the designer. </param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Requires the component to be sited, since the accessible name comes from its site
			// name.
			AccessibleName = component.Site.Name;
			// Resolves the overflow item and, if needed, enlarges and repositions the placeholder
			// as soon as it is attached.
			SetOverflowItem();
		}
		#endregion
		#region Properties
		[Browsable(false)]
		protected DesignVisibility ComponentVisibility
		{ get; set; }
		public OverflowPlaceHolder Component => base.ReportItem as OverflowPlaceHolder;
		internal OverflowPlaceHolder ReportItem => base.ReportItem as OverflowPlaceHolder;
		#endregion
		#region Methods
		public override void CopyReportItemProperties(ReportItem fromItem)
		{/* overflow places don't copy properties from anything */
		}
		#endregion
		#region Overrides of ReportItemDesigner
		/// <summary>
		/// Created lazily so that BehaviorService is read only when the glyph is first needed.
		/// </summary>
		public override Glyph ControlGlyph => _controlGlyph ?? (_controlGlyph = new OverflowBodyGlyph(this.BehaviorService, this));
		#endregion
		#region Overrides of DesignerBase
		/// <summary>
		/// Determines whether the specified property should be serialized.
		/// </summary>
		/// <param name="propertyName">Name of the property</param>
		/// <returns>true if the property is applicable and false otherwise.</returns>
		protected override bool IsApplicable(string propertyName)
		{
			// These data-output, navigation and RepeatWith properties never apply to a
			// placeholder; every other name is left to the base designer.
			switch (propertyName)
			{
				case "DataElementName":
				case "DataElementOutput":
				case "Bookmark":
				case "Label":
				case "ToolTip":
				case "RepeatWith":
					return false;
				default:
					return base.IsApplicable(propertyName);
			}
		}
		#endregion
		#region Implementation
		#region Designer events
		/// <summary>
		/// OverflowName should be set after place holder is created (not inside constructor)
		/// </summary>
		private ReportItem _overflowItem;
		/// <summary>
		/// Re-runs the lookup when nothing is cached or when the cached item's overflow name no
		/// longer equals this placeholder's name. For example, after renaming the placeholder from
		/// P1 to P2, a cached item still naming P1 fails the ordinal compare and is looked up
		/// again.
		/// </summary>
		private ReportItem OverflowItem
		{
			get
			{
				if (_overflowItem == null || String.Compare(ReportDesignHelpers.GetOverflowName(_overflowItem), ReportItem.Name, StringComparison.InvariantCulture) != 0)
				{
					SetOverflowItem();
				}
				return _overflowItem;
			}
		}
		/// <summary>
		/// Returns early when there is no parent FixedPage or its designer. When no item references
		/// this placeholder, the field is set to null.
		/// </summary>
		private void SetOverflowItem()
		{
			GrapeCity.ActiveReports.PageReportModel.FixedPage reportPage = GetFixedPage();
			if (reportPage == null)
				return;
			FixedPageDesigner rep = GetDesignerHost().GetDesigner(reportPage) as FixedPageDesigner;
			if (rep == null)
				return;
			_overflowItem = rep.FindReferencingOverflowItem(ReportItem);
			if (_overflowItem == null)
				return;
			// MinimalSize is the origin item's size, or the base minimum when there is no origin.
			// Nothing changes if both dimensions already fit.
			var overflowSize = MinimalSize;
			if ((overflowSize.Width <= ComponentSize.Width) && (overflowSize.Height <= ComponentSize.Height))
				return;
			using (new ComponentUpdate(this.Component))
			{
				// Takes the larger value in each dimension. An origin of 2in by 1in and a
				// component of 1.5in by 3in give 2in by 3in.
				var compSize = new DesignSize(
					overflowSize.Width > ComponentSize.Width ? overflowSize.Width : ComponentSize.Width,
					overflowSize.Height > ComponentSize.Height ? overflowSize.Height : ComponentSize.Height);
				SetShadowProperty("ComponentSize", compSize);
				var parent = _overflowItem.Parent;
				var reportSize = rep.GetClientSize();
				Length top = this.ReportItem.Top;
				Length left = this.ReportItem.Left;
				// Pulls the item back so that its bottom and right edges stay within the page's
				// client size. For example, a height of 2in at top 9in on a 10in client area moves
				// the top to 8in.
				if (this.ReportItem.Top + this.ReportItem.Height > reportSize.Height)
					top = reportSize.Height - this.ReportItem.Height;
				if (this.ReportItem.Left + this.ReportItem.Width > reportSize.Width)
					left = reportSize.Width - this.ReportItem.Width;
				SetShadowProperty("ComponentLocation", new DesignPoint(left, top));
			}
		}
		/// <summary>
		/// Returns null when the placeholder has no parent or when the nearest data region above it
		/// is not a FixedPage.
		/// </summary>
		private GrapeCity.ActiveReports.PageReportModel.FixedPage GetFixedPage()
		{
			var containerElement = this.ReportItem.Parent;
			if (containerElement == null) return null;
			return ReportDesignHelpers.GetParentDataRegion(containerElement) as GrapeCity.ActiveReports.PageReportModel.FixedPage;
		}
		private ReportItem GetOverflowOrigin()
		{
			GrapeCity.ActiveReports.PageReportModel.FixedPage reportPage = GetFixedPage();
			if (reportPage == null)
				return null;
			FixedPageDesigner rep = GetDesignerHost().GetDesigner(reportPage) as FixedPageDesigner;
			if (rep == null)
				return null;
			// Goes through the OverflowItem getter, so a stale cached link is refreshed before the
			// origin is looked up.
			return rep.GetOverflowOrigin(OverflowItem);
		}
		/// <summary>
		/// Exposed to the designer as a shadow property in the Data category, reading and writing
		/// the report item's OverflowName directly.
		/// </summary>
		[ShadowProperty("PropertyOverflowName",
			"PropertyOverflowNameDescription")]
		[Category("Data")]
		string OverflowName
		{
			get { return this.ReportItem.OverflowName; }
			set { this.ReportItem.OverflowName = value; }
		}
		protected internal override DesignSize MinimalSize
		{
			get
			{
				ReportItem originItem = GetOverflowOrigin();
				if (originItem == null)
					return base.MinimalSize;
				return new DesignSize(originItem.Width, originItem.Height);
			}
		}
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			// Repaints only when an OverflowName change has this placeholder's name as its old or
			// new value, that is, when an item starts or stops overflowing into it.
			if (e != null && e.Member != null && e.Member.Name == "OverflowName" &&
					(Equals(e.OldValue, this.ReportItem.Name) || Equals(e.NewValue, this.ReportItem.Name)))
			{
				BehaviorService.Invalidate(ControlGlyph.Bounds);
			}
			base.OnComponentChanged(sender, e);
		}
		#endregion
		#endregion
		private sealed class OverflowBodyGlyph : ControlBodyGlyph
		{
			/// <summary>
			/// Filled with the overflow item's name, for example "TextBox1 Overflow Placeholder".
			/// The name is empty when no item is linked.
			/// </summary>
			private const string OverflowNameFormat = "{0} Overflow Placeholder";
			private readonly OverflowPlaceHolderDesigner _designer;
			public OverflowBodyGlyph(BehaviorService behaviorService, OverflowPlaceHolderDesigner designer) : base(behaviorService, designer, null)
			{
				_designer = designer;
				Behavior = new MoveCursorBehavior(designer);
			}
			public override void Paint(PaintEventArgs pea)
			{
				// The white fill is drawn after the base paint, so it covers it. The silver inset
				// border and the centered label are drawn on top of the fill, with the text kept 2
				// pixels inside the bounds.
				base.Paint(pea);
				Rectangle bounds = _designer.BehaviorService.ControlRectInAdornerWindow(_designer);
				// Paints the placeholder bounds white so the placeholder hides what lies beneath it.
				pea.Graphics.FillRectangle(Brushes.White, bounds);
				using (var pen = new Pen(Brushes.Silver))
				{
					pen.Alignment = PenAlignment.Inset;
					Rectangle r = bounds;
					pea.Graphics.DrawRectangle(pen, r);
				}
				using (Font font = GetTextFont())
				{
					Rectangle r = bounds;
					r.Inflate(-2, -2);
					// Cloned so that the alignment changes do not alter the shared GenericDefault
					// format.
					var format = (StringFormat.GenericDefault.Clone() as StringFormat);
					if (format != null)
					{
						format.LineAlignment = StringAlignment.Center;
						format.Alignment = StringAlignment.Center;
					}
					var name = _designer.OverflowItem == null ? string.Empty : _designer.OverflowItem.Name;
					pea.Graphics.DrawString(String.Format(OverflowNameFormat, name), font, Brushes.DimGray, r, format);
				}
			}
			private static Font GetTextFont()
			{
				// Returns a new 8-point sans-serif font on each call, and Paint disposes it
				// through its using block.
				return new Font(FontFamily.GenericSansSerif.Name, 8);
			}
		}
	}
}
