/*
 * An overflow placeholder inside a fixed page is designed here. On Initialize the
 * FixedPageDesigner is asked for the item that overflows into this placeholder. The placeholder is
 * then grown to at least that item's size and its location clamped inside the page's client area.
 * The overflow item is cached and resolved again whenever it is missing or its overflow name no
 * longer matches the placeholder's name. Some data properties are hidden and OverflowName is
 * exposed as a shadow property. A glyph paints the placeholder as a bordered white box with the
 * overflow item's name centred in it, and is repainted when an OverflowName change involves this
 * placeholder.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage
{
	[ToolboxItem(false)]
	[EditorBrowsable(EditorBrowsableState.Never)]
	internal sealed partial class OverflowPlaceHolderDesigner : ReportItemDesigner
	{
		#region Properties

		/// <summary>
		/// base.Initialize must run first, since SetOverflowItem reads ReportItem and the designer
		/// host.
		/// </summary>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);

			AccessibleName = component.Site.Name;
			SetOverflowItem();
		}

		/// <summary>
		/// Both properties cast the same report item and are null when it is not an
		/// OverflowPlaceHolder.
		/// </summary>
		public OverflowPlaceHolder Component => base.ReportItem as OverflowPlaceHolder;

		internal OverflowPlaceHolder ReportItem => base.ReportItem as OverflowPlaceHolder;

		#endregion

		#region Public

		public override void CopyReportItemProperties(PageReportModel.ReportItem component)
		{
			//nothing to do here. this component doesn't have any properties that should be copied
		}

		/// <summary>
		/// The glyph is created on first access and cached.
		/// </summary>
		public override Glyph ControlGlyph => _controlGlyph ?? (_controlGlyph = new OverflowBodyGlyph(BehaviorService, this));

		#endregion

		#region Protected

		// NOTE: we need to restrict certain properties so that we don't break the ability to
		// display an embedded FixedPage
		protected override bool IsApplicable(string propertyName)
		{
			switch (propertyName)
			{
				case nameof(ReportItem.DataElementName):
				case nameof(ReportItem.DataElementOutput):
				case nameof(ReportItem.Bookmark):
				case nameof(ReportItem.Label):
				case nameof(ReportItem.ToolTip):
				case nameof(ReportItem.RepeatWith):
					return false;
			}

			return base.IsApplicable(propertyName);
		}

		#endregion

		#region Private

		/// <summary>
		/// The cached item is resolved again when it is null, or when its overflow name no longer
		/// equals this placeholder's Name under a case-sensitive invariant-culture comparison, for
		/// example after the placeholder is renamed.
		/// </summary>
		private PageReportModel.ReportItem OverflowItem
		{
			get
			{
				if (_overflowItem == null || string.Compare(DesignerHelper.GetOverflowName(_overflowItem), ((PageReportModel.ReportItem)ReportItem).Name, StringComparison.InvariantCulture) != 0)
				{
					SetOverflowItem();
				}

				return _overflowItem;
			}
		}

		/// <summary>
		/// If there is no fixed page ancestor or no FixedPageDesigner, the method returns without
		/// assigning, so _overflowItem keeps its previous value; a null lookup result does clear
		/// it.
		/// </summary>
		private void SetOverflowItem()
		{
			var fixedPage = GetFixedPage();

			if (fixedPage == null)
				return;

			if (!(GetDesignerHost().GetDesigner(fixedPage) is FixedPageDesigner fixedPageDesigner))
				return;

			_overflowItem = fixedPageDesigner.FindReferencingOverflowItem(ReportItem);

			if (_overflowItem == null)
				return;

			DesignSize minimalSize = MinimalSize;

			// The placeholder is only ever grown: when it already meets the minimal size in both
			// dimensions, nothing changes.
			if (minimalSize.Width <= ComponentSize.Width && minimalSize.Height <= ComponentSize.Height)
				return;

			using (new ComponentUpdate(Component))
			{
				// Each dimension takes the larger value; minimal 3in x 1in against a current 2in x
				// 2in gives 3in x 2in.
				var minimalComponentSize = new DesignSize(minimalSize.Width > ComponentSize.Width ? minimalSize.Width : ComponentSize.Width,
					minimalSize.Height > ComponentSize.Height ? minimalSize.Height : ComponentSize.Height);

				SetShadowProperty("ComponentSize", minimalComponentSize);

				_ = _overflowItem.Parent;

				var parentSize = fixedPageDesigner.GetClientSize();

				Length top = ReportItem.Top;
				Length left = ReportItem.Left;

				// Items that would extend past the page are pulled back; with a page height of
				// 10in, Top 8in and Height 3in, top becomes 7in.
				if (ReportItem.Top + ReportItem.Height > parentSize.Height)
				{
					top = parentSize.Height - ReportItem.Height;
				}

				if (ReportItem.Left + ReportItem.Width > parentSize.Width)
				{
					left = parentSize.Width - ReportItem.Width;
				}

				SetShadowProperty("ComponentLocation", new DesignPoint(left, top));
			}
		}

		/// <summary>
		/// Returns null when the placeholder has no parent or when the nearest parent data region
		/// is not a FixedPage.
		/// </summary>
		private PageReportModel.FixedPage GetFixedPage()
		{
			var parentContainer = ReportItem.Parent;
			if (parentContainer == null)
				return null;
			return DesignerHelper.GetParentDataRegion(parentContainer) as PageReportModel.FixedPage;
		}

		private PageReportModel.ReportItem GetOverflowOrigin()
		{
			var fixedPage = GetFixedPage();
			if (fixedPage == null)
				return null;
			if (!(GetDesignerHost().GetDesigner(fixedPage) is FixedPageDesigner fixedPageDesigner))
				return null;
			return fixedPageDesigner.GetOverflowOrigin(OverflowItem);
		}

		/// <summary>
		/// The minimal size is the overflow origin's width and height, so the placeholder can hold
		/// the overflowing content; without an origin the base minimum applies.
		/// </summary>
		protected internal override DesignSize MinimalSize
		{
			get
			{
				var overflowOrigin = GetOverflowOrigin();
				if (overflowOrigin == null)
				{
					return base.MinimalSize;
				}
				return new DesignSize(overflowOrigin.Width, overflowOrigin.Height);
			}
		}

		/// <summary>
		/// The label shows which item overflows here, so the glyph is repainted when any
		/// OverflowName changes from or to this placeholder's name.
		/// </summary>
		protected override void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e != null)
			{
				if (e.Member != null)
				{
					if (e.Member.Name == nameof(ReportItem.OverflowName))
					{
						if (Equals(e.OldValue, ReportItem.Name) || Equals(e.NewValue, ReportItem.Name))
						{
							BehaviorService.Invalidate(ControlGlyph.Bounds);
						}
					}
				}
			}

			base.OnComponentChanged(sender, e);
		}

		#endregion

		#region Shadow properties

		/// <summary>
		/// Forwards to the model's OverflowName and is shown under the Data category.
		/// </summary>
		[ShadowProperty("PropertyOverflowName", "PropertyOverflowNameDescription")]
		[Category("Data")]
		private string OverflowName
		{
			get { return ReportItem.OverflowName; }
			set { ReportItem.OverflowName = value; }
		}

		#endregion

		private sealed partial class OverflowBodyGlyph : ControlBodyGlyph
		{
			public OverflowBodyGlyph(BehaviorService behaviorService, OverflowPlaceHolderDesigner component) : base(behaviorService, component, null)
			{
				_designer = component;
				Behavior = new DesignerGlyphBehavior(component);
			}

			public override void Paint(PaintEventArgs pe)
			{
				base.Paint(pe);

				var graphic = pe.Graphics;
				// The rectangle is in adorner-window coordinates, matching the Graphics passed to
				// the glyph.
				Rectangle dataRect = _designer.BehaviorService.ControlRectInAdornerWindow(_designer);

				// The control area is painted white first so that the label and border are drawn over
				// a clean background.
				graphic.FillRectangle(Brushes.White, dataRect);

				using (var pen = new Pen(Brushes.Silver))
				{
					// Inset alignment keeps the border inside the control rectangle.
					pen.Alignment = PenAlignment.Inset;
					graphic.DrawRectangle(pen, dataRect);
				}

				using (var font = GetTextFont())
				{
					var drawnTextBox = dataRect;
					// Text is kept 2 pixels away from each edge of the control rectangle.
					drawnTextBox.Inflate(-2, -2);

					var sf = StringFormat.GenericDefault.Clone() as StringFormat;
					// The as-cast can yield null, in which case DrawString uses its default
					// layout.
					if (sf != null)
					{
						sf.LineAlignment = StringAlignment.Center;
						sf.Alignment = StringAlignment.Center;
					}

					// OverflowItem may resolve the item again during painting; with no item, the
					// format is filled with an empty name.
					string overflowName = _designer.OverflowItem?.Name ?? string.Empty;
					graphic.DrawString(string.Format(OverflowNameFormat, overflowName), font, Brushes.DimGray, drawnTextBox, sf);
				}
			}

			/// <summary>
			/// A new font is returned on each call and disposed by the caller's using block.
			/// </summary>
			private static Font GetTextFont()
			{
				return new Font(FontFamily.GenericSansSerif.Name, 8);
			}
		}
	}
}
