/*
 * Builds a small settings page that edits the report's page layout order with two radio buttons,
 * and supplies the designer and glyph that draw a part item on the design surface. The editor
 * reads the current order from a designer shadow property once, at construction, and checks the
 * matching button. It writes the choice back through SetShadowProperty whenever the selection
 * changes. The part item glyph fills its clip area and adds a raised border when
 * DesignerUtilities.IsBound reports false. It then centres a caption built from the item's library
 * and part names.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	#region PageLayoutEditor
	internal sealed partial class PageLayoutEditor : ReportPageBase
	{
		public PageLayoutEditor(ReportDesigner designer) : base(designer, false)
		{
			_showErrorMessage = true;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_isInitialized = false;
			var layoutOrderLabel = Label(ReportSmartPanel.PagesLayoutOrder, true);
			layoutOrderLabel.TextAlign = ContentAlignment.MiddleLeft;

			var radioButtonZOrder = Radio(ReportSmartPanel.PagesLayoutOrderZ, true);
			var radioButtonNOrder = Radio(ReportSmartPanel.PagesLayoutOrderN, true);

			AttachToProperty(
				"LayoutPagesOrder",
				new KeyValuePair<PagesLayoutOrder, RadioButton>(PagesLayoutOrder.ZOrder, radioButtonZOrder),
				new KeyValuePair<PagesLayoutOrder, RadioButton>(PagesLayoutOrder.NOrder, radioButtonNOrder));

			DesignerUtilities.GetReportDefinitionDesigner(ReportDesigner.Report);

			_layout = Category(
				ReportSmartPanel.PageLayout,
			Row(layoutOrderLabel, radioButtonZOrder, radioButtonNOrder));

			using (SuspendLayoutTransaction.Create(this))
			{
				Controls.Add(_layout);
			}

			_isInitialized = true;
		}

		public override Size GetPreferredSize(Size proposedSize)
		{
			return _layout.GetPreferredSize(proposedSize);
		}

		/// <summary>
		/// Checks the button whose key equals the current shadow property value and wires later
		/// changes back to that property. It returns early if the named shadow property is absent,
		/// and First throws if no key matches the current value.
		/// </summary>
		private void AttachToProperty<T>(string shadowPropertyName, params KeyValuePair<T, RadioButton>[] radioButtons)
		{
			var shadowProperty = ReportDesigner.ShadowProperties[shadowPropertyName];
			if (shadowProperty == null)
				return;

			var currentProperty = (T)shadowProperty.GetValue(ReportDesigner.Component);
			var kvp = radioButtons.First(kvpInner => kvpInner.Key.Equals(currentProperty));
			if (kvp.Value != null)
				kvp.Value.Checked = true;

			// The handler hangs on the first button only. When the buttons share a group, any
			// switch between them changes that button's Checked, so every switch reaches this
			// handler.
			radioButtons[0].Value.CheckedChanged += (s, e) =>
			{
				// First throws if no button is checked at the moment the event fires.
				var checkedKvp = radioButtons.First(checkStruct => checkStruct.Value.Checked);
				if (checkedKvp.Value != null)
				{
					if (checkedKvp.Value.Checked)
						SetShadowProperty(shadowPropertyName, checkedKvp.Key);
				}
			};
		}

		internal bool ShowErrorMessage
		{
			get => _showErrorMessage;
			set => _showErrorMessage = value;
		}
	}
	#endregion

	[ToolboxItem(false)]
	public sealed partial class PartItemDesigner : ReportItemDesigner
	{
		internal PartItem ReportItem => Component as PartItem;

		/// <summary>
		/// Create/reuse the report item's glyph.
		/// </summary>
		public override Behavior.Glyph ControlGlyph
		{
			get
			{
				// The glyph is created lazily on first access and then reused for every later
				// request.
				if (_controlGlyph == null)
					_controlGlyph = new PartItemDesigner.PartItemGlyph(BehaviorService, this);
				return _controlGlyph;
			}
		}

		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			
			AccessibleName = component.Site.Name;
		}

		public override void CopyReportItemProperties(ReportItem fromItem)
		{
			// Nothing is copied unless both items are part items, and KeepTogether is the only
			// property carried over.
			if (ReportItem == null || fromItem as PartItem == null)
				return;
			ReportItem.KeepTogether = ((ReportItem) fromItem).KeepTogether;
		}

		private sealed partial class PartItemGlyph : Behavior.ControlBodyGlyph
		{
			public PartItemGlyph(Behavior.BehaviorService behaviorService, PartItemDesigner reportItem)
				: base(behaviorService, reportItem, null)
			{
				_designer = reportItem;
			}

			private PartItemDesigner Designer => _designer;

			public override void Paint(PaintEventArgs pe)
			{
				using (Brush backgroundBrush = GetBackgroundBrush())
				{
					pe.Graphics.FillRectangle(backgroundBrush, pe.ClipRectangle);
					if (!DesignerUtilities.IsBound(this, out _))
						ControlPaint.DrawBorder3D(pe.Graphics, pe.ClipRectangle, Border3DStyle.RaisedOuter);
					DrawCaption(pe);
				}
				// Base painting runs after the custom fill, border and caption, so whatever it
				// draws lies on top of them.
				base.Paint(pe);
			}

			private void DrawCaption(PaintEventArgs pe)
			{
				string textFormat = CommonResources.PartItemText;
				// Null library or part names appear as empty text in the caption.
				string library = Designer.ReportItem.Library ?? "";
				string partName = Designer.ReportItem.ReportPart ?? "";
				string text = string.Format(textFormat, library, partName);

				using (Brush foregroundBrush = GetForegroundBrush())
				using (Font font = GetCaptionFont())
				{
					Rectangle clientRect = pe.ClipRectangle;
					SizeF textSize = pe.Graphics.MeasureString(text, font, clientRect.Width);
					// If the measured text fits, it is centred. For example, a 200x50 clip with
					// 100x14 text starts at Left+50 and Top+18. Otherwise the whole clip rectangle
					// is used, and DrawString wraps or cuts the text within it.
					RectangleF layoutRectangle = textSize.Height <= clientRect.Height && textSize.Width <= clientRect.Width
						? new RectangleF(
							clientRect.Left + (clientRect.Width / 2.0f - textSize.Width / 2.0f),
							clientRect.Top + (clientRect.Height / 2.0f - textSize.Height / 2.0f),
							textSize.Width, textSize.Height)
						: clientRect;

					pe.Graphics.DrawString(text, font, foregroundBrush, layoutRectangle);
				}
			}

			// gray color rectangle
			private Brush GetBackgroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.Control));
			}

			private Brush GetForegroundBrush()
			{
				return new SolidBrush(Color.FromKnownColor(KnownColor.ControlText));
			}

			private Font GetCaptionFont()
			{
				return new Font(FontFamily.GenericSansSerif.Name, 8f);
			}
		}
	}
}
