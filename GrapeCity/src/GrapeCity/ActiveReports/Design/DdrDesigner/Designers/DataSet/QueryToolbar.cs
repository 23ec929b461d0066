/*
 * A 32-pixel-high toolbar for the query area that paints a query label on its left and puts a
 * separator, a hidden wait animation and the query designer, validate and expression editor
 * buttons on the right. The buttons are exposed as items so that handlers can be attached
 * elsewhere. The design button can only be shown when design support was enabled at construction.
 */
using System;
using System.Drawing;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet
{
	internal sealed class QueryToolbar : ToolbarEx, ILayoutElement
	{
		private readonly bool _designSupport;

		private ToolbarButton _validateButton;
		private ToolbarButton _buildExpressionButton;
		private ToolbarAnimatedImageItem _waitImageItem;
		private ToolbarButton _designButton;

		public ToolbarExItem ValidateItem => _validateButton;
		public ToolbarExItem BuildExpressionItem => _buildExpressionButton;
		public ToolbarExItem DesignItem => _designButton;

		internal bool DesignButtonVisible
		{
			set
			{
				// With design support off the setter is ignored, so the button stays hidden.
				if (_designSupport)
				{
					_designButton.Visible = value;
				}
			}
		}

		public QueryToolbar(IServiceProvider serviceProvider, bool designSupport) : base(serviceProvider, null)
		{
			_designSupport = designSupport;
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			Height = 32;

			_waitImageItem = new ToolbarAnimatedImageItem { Alignment = System.Windows.Forms.LeftRightAlignment.Right, Visible = false };
			//add query designer button
			_designButton = new ToolbarButton(ServiceProvider)
			{
				Image = ImageHelper2.MakeTransparentCopy(CommonResources.EditDataElement),
				Text = CommonResources.TipEditWithQueryDesigner,
				Alignment = System.Windows.Forms.LeftRightAlignment.Right,
				Visible = _designSupport
			};
			_designButton.Control.AccessibleName = CommonResources.QueryDesignerBtn_AccessibleName;
			//validate button
			_validateButton = new ToolbarButton(ServiceProvider)
			{
				Image = ImageHelper2.MakeTransparentCopy(CommonResources.validate),
				Text = CommonResources.ToolTipValidateDataSet,
				Alignment = System.Windows.Forms.LeftRightAlignment.Right
			};
			_validateButton.Control.AccessibleName = CommonResources.QueryValidateBtn_AccessibleName;
			//build expression editor button
			_buildExpressionButton = new ToolbarButton(ServiceProvider)
			{
				Image = ImageHelper2.MakeTransparentCopy(CommonResources.expressionEditor),
				Text = CommonResources.ToolTipExressionEditor,
				Alignment = System.Windows.Forms.LeftRightAlignment.Right
			};
			_buildExpressionButton.Control.AccessibleName = CommonResources.QueryExpressionEditorBtn_AccessibleName;

			var sep1 = new ToolbarSeparator { Alignment = System.Windows.Forms.LeftRightAlignment.Right };

			Items.Add(sep1);
			Items.Add(_waitImageItem);
			Items.Add(_designButton);
			Items.Add(_validateButton);
			Items.Add(_buildExpressionButton);
		}

		protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
		{
			var s = CommonResources.LabelQuery;
			// The base paint runs first, so the label is drawn over the toolbar background.
			base.OnPaint(e);
			var p = ClientRectangle.Location;
			// Centres the text vertically with integer division: a height of 32 and a font height
			// of 15 give a Y offset of 8.
			p.Y += (ClientSize.Height - Font.Height) / 2;
			e.Graphics.DrawString(s, Font, System.Drawing.SystemBrushes.ControlText, p);
		}

		public void ShowWaitImage(bool show)
		{
			_waitImageItem.Visible = show;
		}

		public Size GetDesiredSize(Size availableSize)
		{
			// Takes all available width but keeps the toolbar's fixed height.
			return new Size(availableSize.Width, Height);
		}

		internal void SetDesignerTooltip(string text)
		{
			_designButton.Text = text;
		}
	}
}
