/*
 * Builds a page-settings panel whose width and height text boxes are bound two-way to the view
 * model, set beside a preview picture box that the base class supplies. The constructor builds the
 * controls, then attaches the preview paint handler, then binds, so both text box fields exist
 * before BindToModel uses them. Each accepted edit stores the length in the model, asks the view
 * model to recompute orientation, and repaints the preview. An invalid length is shown as the
 * box's current raw text rather than as formatted text.
 */
using System.Windows.Forms;
using System.Windows.Forms.Layout;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using PageSettingsViewModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsViewModel;
	internal partial class PageSettingsView2 : PageSettingsViewBase
	{
		internal PageSettingsView2(PageSettingsViewModel viewModel, ControlFactory creator)
			: base(viewModel, creator)
		{
			InitializeComponent();
			SubscribeOnModelChanges();
			BindToModel();
		}

		protected override void BindToModel()
		{
			// ClearBindings runs before AddBindings, so a repeat call to BindToModel rebinds from
			// scratch.
			ClearBindings();

			var bindings = new[] {
				ViewModel.TwoWayBind(
					widthTextBox,
					m => m.Width,
					(m, v) =>
					{
						// Width is stored before SetOrientation runs, so SetOrientation sees the
						// new value; UpdatePreview then repaints from a renderer that reads Width
						// from the model.
						m.Width = v;
						ViewModel.SetOrientation();
						UpdatePreview();
					},
					new TextBoxConverterAdapter<Length>(
						widthTextBox,
						a => a.IsValid ? CreateLengthRepresents(a) : widthTextBox.Text,
						a => ViewModel.GetValidLength(a),
						(a, b) => ViewModel.IsEqualLength(a, b)
					)),

				ViewModel.TwoWayBind(
					heightTextBox,
					m => m.Height,
					(m, v) =>
					{
						// Same order as for width: store Height, recompute orientation, then
						// repaint.
						m.Height = v;
						ViewModel.SetOrientation();
						UpdatePreview();
					},
					new TextBoxConverterAdapter<Length>(
						heightTextBox,
						a => a.IsValid ? CreateLengthRepresents(a) : heightTextBox.Text,
						a => ViewModel.GetValidLength(a),
						(a, b) => ViewModel.IsEqualLength(a, b)
						))
			};
			AddBindings(bindings);
		}

		protected override void InitializeComponent()
		{
			SuspendLayout();

			//
			// Properties
			//
			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

			//
			// Main Dashboard panel
			//
			var dashboardLayout = CreateLayout();
			Controls.Add(ControlFactory.VStack(
				ControlFactory.Header(DataBindingWizardResources.PageSettingsDashboardTitle),
				dashboardLayout));

			SetTabIndexes();
			ResumeLayout(true);
		}

		private TableLayoutPanel CreateLayout()
		{
			var settingsLayout = CreateSettingsLayout();
			// Keeps the left, top and bottom margins and replaces the right one with
			// ControlFactory.DefaultMargin.Bottom, spacing the settings column away from the
			// preview column.
			settingsLayout.Margin = new Padding(settingsLayout.Margin.Left, settingsLayout.Margin.Top,
				ControlFactory.DefaultMargin.Bottom, settingsLayout.Margin.Bottom);

			var previewLayout = CreatePreviewLayout();

			// The settings column takes 52% of the width and the preview column takes 48%.
			var panelLayout = ControlFactory.DefaultTableLayout(
				rowsCount: 2,
				createRow: () => ControlFactory.DefaultRowStyle,
				columns: columnCollection =>
				{
					columnCollection.Add(ControlFactory.ColumnPercent(52));
					columnCollection.Add(ControlFactory.ColumnPercent(48));
				},
				(settingsLayout, 0, 0),
				(previewLayout, 1, 0));

			// TableLayoutPanel.Controls.Add takes the column before the row, so settings go in
			// column 0 and preview in column 1, both in row 0.
			panelLayout.Controls.Add(settingsLayout, 0, 0);
			panelLayout.Controls.Add(previewLayout, 1, 0);

			return panelLayout;
		}

		private TableLayoutPanel CreateSettingsLayout()
		{
			var settingsLayout = ControlFactory.VStack(CreatePaperGroup());
			settingsLayout.Dock = DockStyle.Top;
			// Only the bottom margin changes, set to ControlFactory.DefaultMarginValue.
			settingsLayout.Margin = CreateInternalMargin(settingsLayout);
			return settingsLayout;
		}

		private GroupBox CreatePaperGroup()
		{
			widthTextBox = ControlFactory.TextBox("PageSettingsDashboardWidth");
			// The name given by the factory is overwritten with DefaultFocus.
			widthTextBox.Name = "DefaultFocus";
			heightTextBox = ControlFactory.TextBox("PageSettingsDashboardHeight");

			// Each inner array is one row; labels size to fit and the text boxes fill the rest of
			// the width.
			var sizeLayout = ControlFactory.TableLayoutEditors(
				columns: new[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100) },
				
				rows:    new[] {
					new Control[] {
						ControlFactory.Label(DataBindingWizardResources.WidthLabelPageSettings),
						widthTextBox },
					
					new Control[] {
						ControlFactory.Label(DataBindingWizardResources.HeightLabelPageSettings),
						heightTextBox }
			});

			return ControlFactory.Group(DataBindingWizardResources.PageSettingsDimensionsGroupHeader, sizeLayout);
		}

		protected override void SetTabIndexes()
		{
			// Only the height box gets an explicit TabIndex, set to 1.
			heightTextBox.TabIndex = 1;
		}
	}
}
