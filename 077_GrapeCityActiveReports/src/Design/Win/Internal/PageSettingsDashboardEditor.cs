/*
 * Builds the dashboard page-settings panel and keeps it in step with the view model. The left
 * column holds a group with width and height text boxes, and the right column holds the preview
 * from the base class. The constructor must create the controls before it subscribes and binds,
 * because both steps use the text box fields. Each committed width or height edit writes the
 * length to the model, recomputes orientation from the new dimensions, and redraws the preview.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using TextBox = System.Windows.Forms.TextBox;
	using System.Drawing;
	using System.Windows.Forms;
	using GrapeCity.ActiveReports.Design.DataBindingWizard;
	using GrapeCity.ActiveReports.PageReportModel;
	using GrapeCity.ActiveReports.Viewer.Common.Internal;

	using static GrapeCity.ActiveReports.Design.Win.Internal.ControlFactory;

	internal class PageSettingsDashboardEditor : PageSettingsEditorBase
	{
		/// <summary>
		/// Both boxes are assigned in CreatePaperGroup, so they are null until InitializeComponent
		/// has run.
		/// </summary>
		private TextBox widthTextBox;
		private TextBox heightTextBox;

		internal PageSettingsDashboardEditor(PageSettingsModel2 vm, ControlFactory wizard)
			: base(vm, wizard)
		{
			this.InitializeComponent();
			this.SubscribeOnModelChanges();
			this.BindToModel();
		}

		protected override void BindToModel()
		{
			// Existing bindings are dropped first, so calling this again rebinds instead of
			// stacking a second set on the same boxes.
			this.ClearBindings();

			// Each adapter shows a valid Length through CreateLengthRepresents but leaves invalid
			// input as typed. It parses text with GetValidLength and uses IsEqualLength to compare
			// values.
			this.AddBindings(
				ViewModel.TwoWayBind(this.widthTextBox, m => m.Width, (m, v) =>
				{
					m.Width = v;
					this.ViewModel.SetOrientation();
					this.UpdatePreview();
				},
					new TextBoxConverterAdapter<Length>(
						this.widthTextBox,
						a => a.IsValid ? this.CreateLengthRepresents(a) : this.widthTextBox.Text,
						a => this.ViewModel.GetValidLength(a),
						(a, b) => this.ViewModel.IsEqualLength(a, b),
						true)),
				ViewModel.TwoWayBind(this.heightTextBox, m => m.Height, (m, v) =>
				{
					m.Height = v;
					this.ViewModel.SetOrientation();
					this.UpdatePreview();
				},
					new TextBoxConverterAdapter<Length>(
						this.heightTextBox,
						a => a.IsValid ? this.CreateLengthRepresents(a) : this.heightTextBox.Text,
						a => this.ViewModel.GetValidLength(a),
						(a, b) => this.ViewModel.IsEqualLength(a, b),
						true)));
		}

		protected override void InitializeComponent()
		{
			this.SuspendLayout();
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.AutoScaleDimensions = new SizeF(96, 96);

			var container = CreateLayout();

			this.Controls.Add(VStack(
				Header(DataBindingWizardResources.PageSettingsDashboardTitle),
				container));

			this.SetTabIndexes();
			this.ResumeLayout(true);
		}

		private TableLayoutPanel CreateLayout()
		{
			var settingsLayout = this.CreateSettingsLayout();
			// Padding takes left, top, right, bottom, so only the right margin changes, to
			// ControlFactory.DefaultMargin.Bottom, which spaces the settings column from the
			// preview.
			settingsLayout.Margin = new Padding(
				settingsLayout.Margin.Left,
				settingsLayout.Margin.Top,
				ControlFactory.DefaultMargin.Bottom,
				settingsLayout.Margin.Bottom);

			var previewLayout = this.CreatePreviewLayout();

			var container = ControlFactory.DefaultTableLayout(
				2,
				() => ControlFactory.DefaultRowStyle,
				a =>
				{
					// The settings column gets 52% of the width and the preview gets the remaining
					// 48%.
					a.Add(ControlFactory.ColumnPercent(52));
					a.Add(ControlFactory.ColumnPercent(48));
				},
				(settingsLayout, 0, 0), (previewLayout, 1, 0));

			container.Controls.Add(settingsLayout, 0, 0);
			container.Controls.Add(previewLayout, 1, 0);
			return container;
		}

		private TableLayoutPanel CreateSettingsLayout()
		{
			var settingsLayout = VStack(
				this.CreatePaperGroup());
			settingsLayout.Dock = DockStyle.Fill;
			settingsLayout.Margin = CreateInternalMargin(settingsLayout);
			return settingsLayout;
		}

		private GroupBox CreatePaperGroup()
		{
			this.widthTextBox = ControlFactory.TextBox("PageSettingsDashboardWidth", false);
			this.widthTextBox.Name = "DefaultFocus";
			this.heightTextBox = ControlFactory.TextBox("PageSettingsDashboardHeight", false);

			var editors = ControlFactory.TableLayoutEditors(
				new[]
				{
					ControlFactory.ColumnAuto(),
					ControlFactory.ColumnPercent(100),
				},
				new[]
				{
					new Control[]{ ControlFactory.Label(DataBindingWizardResources.WidthLabelPageSettings), this.widthTextBox },
					new Control[]{ ControlFactory.Label(DataBindingWizardResources.HeightLabelPageSettings), this.heightTextBox }
				});

			return ControlFactory.Group(DataBindingWizardResources.PageSettingsDimensionsGroupHeader, editors);
		}

		/// <summary>
		/// Only the height box is given index 1, and the width box keeps the index it was created
		/// with.
		/// </summary>
		protected override void SetTabIndexes() => this.heightTextBox.TabIndex = 1;
	}
}
