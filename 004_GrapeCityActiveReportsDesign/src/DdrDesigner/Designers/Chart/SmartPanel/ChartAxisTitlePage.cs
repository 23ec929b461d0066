/*
 * Builds a smart-panel page that edits the selected chart axis's title: caption, position, text
 * orientation and font style. For the X axis the title editors are added straight to the page; for
 * an axis with a Name (the Y axes) InitializeComponentEx adds name, location and offset editors
 * once and groups them with the title editors. When the selection changes, OnSelectedAxisChanged
 * rebinds the existing editors to the new axis instead of recreating them. Name and offset edits
 * are checked on Validated and reported through the optional message provider.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.SmartPanel
{
	using GrapeCity.ActiveReports.Design.Controls;
	using GrapeCity.ActiveReports.Design.Controls.Layout;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
	using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls.StyleEditor;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.PageReportModel;
	using System;
	using System.Drawing;
	using System.Linq;
	using System.Windows.Forms;

	internal partial class ChartAxisTitlePage : ChartAxisPageBase
	{
		public override Guid UserContext
		{
			get
			{
				return IsXAxis ? SmartPanelContexts.ChartXAxisSPTitleContext : SmartPanelContexts.ChartYAxisSPTitleContext;
			}
		}

		public ChartAxisTitlePage(ChartDesigner chart, bool isXAxis, ChartYAxesListPage listOwner) : base(chart, isXAxis, "Title_Panel")
		{
			this._listOwner = listOwner;
			// The provider can be null, so both validation handlers check for it and return early.
			_userMessageProvider = ServiceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
			InitializeComponent();
		}

		/// <summary>
		/// The title editors are created for every axis, but only the X-axis branch adds them here;
		/// for named axes InitializeComponentEx places them inside a stacked layout.
		/// </summary>
		private void InitializeComponent()
		{
			var axisTitleStyleDesigner = new DdrDesigner.Designers.StyleDesigner(SelectedAxis.Title.Style, Chart)
			{
				Site = Chart.Site
			};
			_styleFontEditor = new StyleFontEditor(ServiceProvider, axisTitleStyleDesigner, Chart);

			_typedValueAxisTitle = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, this.AxisTitleLabel, SelectedAxis.Title, "Caption");
			_typedValueAxisTextAlignment = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisTextAlignmentLabel, SelectedAxis.Title, "Position");
			_typedValueAxisTextOrientation = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.ChartAxisTextOrientationLabel, SelectedAxis.Title, "TextOrientation");

			_headingLabel = new ChildPanelHeadingLabel(ServiceProvider);

			using (new SuspendLayoutTransaction(this))
			{
				Controls.Clear();
				if (IsXAxis)
				{
					_headingLabel.Text = ChartAxesSmartPanel.AxisTitleTitle;
					Controls.Add(_headingLabel);
					Controls.Add(_typedValueAxisTitle);
					Controls.Add(_typedValueAxisTextAlignment);
					Controls.Add(_typedValueAxisTextOrientation);
					Controls.Add(_styleFontEditor);

				}
			}
			InitializeComponentEx();
		}

		/// <summary>
		/// This needs _typedValueAxisName and _typedValueAxisLocation to exist, so it is only
		/// called after InitializeComponentEx and only for an axis with a non-null Name.
		/// </summary>
		internal void UpdateUi()
		{
			_typedValueAxisName.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Name");
			_typedValueAxisLocation.ComponentProperty = ComponentProperty.Create(SelectedAxis, "Location");
		}

		protected override void OnSelectedAxisChanged()
		{
			// This runs first so the name and location editors exist before UpdateUi rebinds them
			// when the selection moves to a named axis.
			InitializeComponentEx();
			if (SelectedAxis.Name != null)
			{
				UpdateUi();
				_lengthUpDownOffset.Value = SelectedAxis.Offset;
			}
			_typedValueAxisTitle.ComponentProperty = ComponentProperty.Create(SelectedAxis.Title, "Caption");
			_typedValueAxisTextAlignment.ComponentProperty = ComponentProperty.Create(SelectedAxis.Title, "Position");
			_typedValueAxisTextOrientation.ComponentProperty = ComponentProperty.Create(SelectedAxis.Title, "TextOrientation");
			// A new StyleDesigner wraps the newly selected axis's title style, so font edits apply
			// to that axis.
			var axisTitleStyleDesigner = new DdrDesigner.Designers.StyleDesigner(SelectedAxis.Title.Style, Chart)
			{
				Site = Chart.Site
			};
			_styleFontEditor.RebindStyle(axisTitleStyleDesigner);
		}

		private void InitializeComponentEx()
		{
			if (SelectedAxis.Name != null) //for Y and Y2 axes
			{
				// The null check means the extra rows are built only once; later selections only
				// rebind them.
				if (_typedValueAxisName == null)     //need to add some rows 
				{
					using (new SuspendLayoutTransaction(this, true))
					{
						_headingLabel.Text = ChartAxesSmartPanel.YAxisTitle;
						_headingLabel.Margin = Padding.Empty;
						_typedValueAxisName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.AxisNameLabel, SelectedAxis, "Name");
						_typedValueAxisName.Validated += OnNameChanged;

						_typedValueAxisLocation = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, ChartAxesSmartPanel.AxisLocationLabel, SelectedAxis, "Location");
						// Location and the offset control share one table row, and the title
						// category holds the caption plus the alignment and orientation pair.
						Controls.Add(Stack(true, _headingLabel, _typedValueAxisName, TableLayoutContainer.Create(ServiceProvider, new Control[,]
						{
							{_typedValueAxisLocation, GetOffsetControl()},
						}),
						Category(ChartAxesSmartPanel.AxisTitleTitle, _typedValueAxisTitle, // Axis Title category start
						TableLayoutContainer.Create(ServiceProvider, new Control[,] // The combo boxes are in the same table which forces the same width on both
						{
							{_typedValueAxisTextAlignment, _typedValueAxisTextOrientation}
						})),
						_styleFontEditor));
					}
				}
			}
		}

		private Control GetOffsetControl()
		{
			var labelAxisMargin = new LabelEx(ServiceProvider, null);
			labelAxisMargin.Text = ChartAxesSmartPanel.AxisMarginLabel;

			// The up-down is kept in a field so OnSelectedAxisChanged can load the selected axis's
			// Offset into it.
			_lengthUpDownOffset = new LengthUpDownEx(ServiceProvider);
			_lengthUpDownOffset.Validated += OnOffsetChanged;
			var panel = new AssociatedControlGroup(labelAxisMargin, _lengthUpDownOffset, ServiceProvider);
			panel.AutoSize = true;
			panel.CausesValidation = true;
			return panel;
		}

		private void OnOffsetChanged(object sender, EventArgs e)
		{
			if (_userMessageProvider == null)
			{
				return; // message provider is not always avalaible
			}

			MessageKind msgKind = MessageKind.None;
			string message = string.Empty;
			GrapeCity.ActiveReports.PageReportModel.Length value;

			// Text that does not parse as a Length is reported as an error and is not assigned to
			// the axis.
			if (!GrapeCity.ActiveReports.PageReportModel.Length.TryParse(((LengthUpDownEx)sender).Text, out value))
			{
				msgKind = MessageKind.Error;
				message = CommonResources.InvalidExpressionLength;
			}
			else
			{
				try
				{
					// An exception from the Offset setter is not rethrown; its message becomes the
					// error shown for the control.
					SelectedAxis.Offset = value;
				}
				catch (Exception ex)
				{
					msgKind = MessageKind.Error;
					message = ex.Message;
				}
			}

			// A message is sent even on success, with kind None and an empty text.
			UserMessage userMessage = new UserMessage(msgKind, message, sender as Control);
			_userMessageProvider.SetMessage(userMessage);
		}

		//handler for Name text changes
		private void OnNameChanged(object sender, EventArgs e)
		{
			if (_userMessageProvider == null) { return; } //message provider is not always avalaible
			MessageKind msgKind = MessageKind.None;
			string message = string.Empty;

			var nameStr = ((TypedValueEditor)sender).Value.ToString();
			// The list owner decides uniqueness against the other axes; a duplicate is reported as
			// an error, but the editor's value is not rolled back.
			if (!_listOwner.IsUniqueName(nameStr)) //don't allow the same name as other axes
			{
				msgKind = MessageKind.Error;
				message = CommonSmartPanel.NonUniqueAxisNameMessage;
			}
			UserMessage userMessage = new UserMessage(msgKind, message, sender as Control);
			_userMessageProvider.SetMessage(userMessage);
		}

		private partial class TwoColumnPanel : DesignerActionContainer
		{
			public TwoColumnPanel(IServiceProvider serviceProvider)
				: base(serviceProvider, false)
			{
				// An empty cached size means the layout must be computed again.
				_cachedLayoutSize = Size.Empty;
			}

			public override Size GetDesiredSize(Size proposedSize)
			{
				// The desired size comes from the cache; DoLayout recomputes it only when the
				// cache is empty.
				return DoLayout();
			}

			protected override void OnLayout(LayoutEventArgs e)
			{
				base.OnLayout(e);
				// The cache is cleared so that every layout pass positions the children again.
				_cachedLayoutSize = Size.Empty;
				DoLayout();
			}

			private Size DoLayout()
			{
				// Before the panel is Initialized, the cached size is returned unchanged.
				if (Initialized && _cachedLayoutSize.IsEmpty)
				{
					using (new SuspendLayoutTransaction(this, true))
					{
						var controls = Controls.OfType<Control>().ToArray();
						var y = 0;
						// Controls are placed in pairs, one pair per row; an unpaired last control
						// is not positioned.
						for (int i = 0; i + 1 < controls.Length; i += 2)
						{
							var control1 = controls[i];
							var control2 = controls[i + 1];

							var control1PreferredSize = control1.GetPreferredSize(Size);

							var indention = LayoutUtils.GetIndention(base.ControlRendering, control1);
							var gutter = LayoutUtils.GetGutter(base.ControlRendering, control1, control2);
							// Each column is half the width left after the indention, less half
							// the gutter. For example, width 300, indention 10 and gutter 8 give
							// 141, so the second control starts at 159 and ends at 300.
							var boundsWidth = (ClientSize.Width - indention) / 2 - gutter / 2;

							control1.SetBounds(indention, y, boundsWidth, control1PreferredSize.Height);
							// The second control keeps its own height because Height is not among
							// the specified bounds.
							control2.SetBounds(control1.Right + gutter, y, boundsWidth, 0, BoundsSpecified.X | BoundsSpecified.Y | BoundsSpecified.Width);

							if (i + 2 < controls.Length)
							{
								// The next row starts below the taller control of the pair, plus
								// the larger of the two gaps to the next control.
								y = Math.Max(control1.Bottom, control2.Bottom) + Math.Max(LayoutUtils.GetGap(base.ControlRendering, control1, controls[i + 2]), LayoutUtils.GetGap(base.ControlRendering, control2, controls[i + 2]));
							}
							else
							{
								y = Math.Max(control1.Bottom, control2.Bottom);
							}
						}

						// The result is the current width and the bottom of the last row.
						_cachedLayoutSize = new Size(Width, y);
					}
				}

				return _cachedLayoutSize;
			}
		}
	}
}
