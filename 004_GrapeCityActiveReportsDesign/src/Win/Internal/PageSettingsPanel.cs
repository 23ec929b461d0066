/*
 * Page settings panel with width and height text boxes beside a paper preview. The constructor
 * order matters. InitializeComponent creates the text boxes, and SubscribeOnModelChanges hooks the
 * base class's paint handler. Only then does BindToModel wire the boxes, whose fields would still
 * be null earlier. Each committed edit writes the length to the view model, updates the
 * orientation and repaints the preview, which reads the new values back through the renderer's
 * delegates.
 */
using System.Drawing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.DataBindingWizard;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using ReportSettingsModel = GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.PageSettingsViewModel;

	using TextBox = global::System.Windows.Forms.TextBox;
	internal class PageSettingsPanel : PageSettingsPanelBase
	{
		private TextBox widthTextBox;
		private TextBox heightTextBox;
		/// <summary>
		/// The same object the base stores as IPageSettings, kept here as the concrete view-model
		/// type for the binding and orientation calls. This property hides the base's ViewModel.
		/// </summary>
		private ReportSettingsModel ViewModel { get; }

		internal PageSettingsPanel(ReportSettingsModel viewModel, DesignControlFactory ui) : base(viewModel, ui)
		{
			ViewModel = viewModel;

			InitializeComponent();
			SubscribeOnModelChanges();
			BindToModel();
		}

		/// <summary>
		/// For both boxes, an invalid Length is shown as the box's current text so the user's
		/// typing is not replaced, and a valid one is shown through ToString. Text is parsed with
		/// PaperSizeHelper.GetValidLength and compared with IsEqualLength.
		/// </summary>
		protected override void BindToModel()
		{
			ClearBindings();
			AddBindings(
				ViewModel.TwoWayBind(widthTextBox, m => m.Width, (t, v) =>
				{
					// The model is updated before SetOrientation and the repaint, so both see the
					// new width.
					t.Width = v;
					ViewModel.SetOrientation();
					UpdatePreview();
				}, new DataBindingWizard.Views.TextBoxConverterAdapter<Length>(widthTextBox, arg => !arg.IsValid ? widthTextBox.Text : CreateLengthRepresents(arg), arg => PaperSizeHelper.GetValidLength(arg), (str, lenght) => PaperSizeHelper.IsEqualLength(str, lenght), true)),

				ViewModel.TwoWayBind(heightTextBox, m => m.Height, (t, v) =>
				{
					// Same order as for width: store the value, then update the orientation, then
					// repaint.
					t.Height = v;
					ViewModel.SetOrientation();
					UpdatePreview();
				}, new DataBindingWizard.Views.TextBoxConverterAdapter<Length>(heightTextBox, arg => !arg.IsValid ? heightTextBox.Text : CreateLengthRepresents(arg), arg => PaperSizeHelper.GetValidLength(arg), (str, lenght) => PaperSizeHelper.IsEqualLength(str, lenght), true))
			);
		}

		/// <summary>
		/// Layout is suspended while the controls are built and resumed once at the end. Dpi mode
		/// with a 96 base means the sizes here are given for 96 dpi and scale with the screen DPI.
		/// </summary>
		protected override void InitializeComponent()
		{
			this.SuspendLayout();

			AutoScaleMode = AutoScaleMode.Dpi;
			AutoScaleDimensions = new SizeF(96F, 96F);

			TableLayoutPanel settingsLayout = CreateLayout();

			Controls.Add(DesignControlFactory.VStack(
				DesignControlFactory.Header(DataBindingWizardResources.PageSettingsDashboardTitle),
				settingsLayout));

			SetTabIndexes();
			this.ResumeLayout(true);
		}

		private TableLayoutPanel CreateLayout()
		{
			TableLayoutPanel settingsLayout = CreateSettingsLayout();
			// Padding order is left, top, right, bottom, so this sets the right gap to the
			// factory's default bottom margin and keeps the other three sides.
			settingsLayout.Margin = new Padding(
				settingsLayout.Margin.Left,
				settingsLayout.Margin.Top,
				DesignControlFactory.DefaultMargin.Bottom,
				settingsLayout.Margin.Bottom);

			GroupBox previewLayout = CreatePreviewLayout();

			// Two columns split 52/48, with the settings on the left and the preview on the right.
			TableLayoutPanel settingPage = DesignControlFactory.DefaultTableLayout(2,
				_ => DesignControlFactory.DefaultRowStyle,
				columnStyles =>
				{
					columnStyles.Add(DesignControlFactory.ColumnPercent(52));
					columnStyles.Add(DesignControlFactory.ColumnPercent(48));
				},
				(settingsLayout, 0, 0),
				(previewLayout, 1, 0));
			settingPage.Controls.Add(settingsLayout, 0, 0);
			settingPage.Controls.Add(previewLayout, 1, 0);

			return settingPage;
		}

		private TableLayoutPanel CreateSettingsLayout()
		{
			// The bottom margin is replaced through CreateInternalMargin before CreateLayout
			// changes the right side.
			var layout = DesignControlFactory.VStack(CreatePaperGroup());
			layout.Dock = DockStyle.Fill;
			layout.Margin = CreateInternalMargin(layout);
			return layout;
		}

		private GroupBox CreatePaperGroup()
		{
			// Assigns the fields that BindToModel binds, so this must run before binding.
			widthTextBox = DesignControlFactory.TextBox("PageSettingsDashboardWidth", false);
			widthTextBox.Name = "DefaultFocus";
			heightTextBox = DesignControlFactory.TextBox("PageSettingsDashboardHeight", false);

			var layout = DesignControlFactory.TableLayoutEditors(new ColumnStyle[]
			{
				DesignControlFactory.ColumnAuto(),
				DesignControlFactory.ColumnPercent(100),
			}, new[]
			{
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.WidthLabelPageSettings), widthTextBox },
				new Control[] { DesignControlFactory.Label(DataBindingWizardResources.HeightLabelPageSettings), heightTextBox },
			});

			return DesignControlFactory.Group(DataBindingWizardResources.PageSettingsDimensionsGroupHeader, layout);
		}

		/// <summary>
		/// Only the height box's tab index is set here.
		/// </summary>
		protected override void SetTabIndexes()
		{
			heightTextBox.TabIndex = 1;
		}
    }
}
