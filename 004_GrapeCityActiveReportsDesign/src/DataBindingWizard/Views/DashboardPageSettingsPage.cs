/*
 * Builds the wizard page where a dashboard's width and height are typed, and keeps a live preview
 * of that paper in step with the view model. The constructor needs its order. The base class first
 * creates the preview picture box and renderer. InitializeComponent then builds the text boxes and
 * places that picture box. SubscribeOnModelChanges hooks the preview's paint, and only then can
 * BindToModel tie the text boxes to the model. Each accepted edit writes the view model,
 * recomputes its orientation and repaints the preview.
 */
using System.Windows.Forms;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels;
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.Views
{
    using TextBox = System.Windows.Forms.TextBox;
    /// <summary>
    /// Represents a layout for updating the paper size of a report.
    /// </summary>
    internal class DashboardPageSettingsPage : PageSettingsPageBase
    {
        private TextBox widthTextBox;
        private TextBox heightTextBox;
        /// <summary>
        /// Hides the base ViewModel with the concrete PageSettingsViewModel this page is
        /// constructed with, so the bindings below work against that type.
        /// </summary>
        private PageSettingsViewModel ViewModel { get; }

        internal DashboardPageSettingsPage(PageSettingsViewModel viewModel, DataWizardUiFactory ui) : base(viewModel, ui)
        {
            this.ViewModel = viewModel;
            InitializeComponent();
            SubscribeOnModelChanges();
            BindToModel();
        }

        protected override void BindToModel()
        {
            // Removes earlier bindings first, so calling this again does not leave two bindings
            // feeding the same text box.
            ClearBindings();

            // For each box the adapter shows a valid Length in its ToString form and leaves
            // invalid input as typed. It parses text with GetValidLength and uses IsEqualLength to
            // compare the text with the current value.
            AddBindings(
                ViewModel.TwoWayBind(widthTextBox, m => m.Width, (t, v) =>
                {
                    // Runs when the width text converts to a Length. The width is stored, the
                    // orientation is recomputed from the new size, and the preview is repainted,
                    // in that order so the picture reflects the updated values.
                    t.Width = v;
                    ViewModel.SetOrientation();
                    UpdatePreview();
                },
                new TextBoxConverterAdapter<Length>(widthTextBox,
                    arg => arg.IsValid ? CreateLengthRepresents(arg) : widthTextBox.Text,
                    arg => PageSettingsHelper.GetValidLength(arg),
                    (str, lenght) => PageSettingsHelper.IsEqualLength(str, lenght),
                    true
                )),
                ViewModel.TwoWayBind(heightTextBox, m => m.Height, (t, v) =>
                {
                    // Mirrors the width handler for the height.
                    t.Height = v;
                    ViewModel.SetOrientation();
                    UpdatePreview();
                },
                new TextBoxConverterAdapter<Length>(heightTextBox,
                    arg => arg.IsValid ? CreateLengthRepresents(arg) : heightTextBox.Text,
                    arg => PageSettingsHelper.GetValidLength(arg),
                    (str, lenght) => PageSettingsHelper.IsEqualLength(str, lenght),
                    true
                ))
            );
        }

        protected override void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);

            var paperSettings = CreateLayout();

            this.Controls.Add(DataWizardUiFactory.VStack(DataWizardUiFactory.Header(DataBindingWizardResources.PageSettingsDashboardTitle), paperSettings));

            SetTabIndexes();
            this.ResumeLayout(performLayout: true);
        }

        private TableLayoutPanel CreateLayout()
        {
            var settingsLayout = CreateSettingsLayout();
            // Padding takes left, top, right, bottom, so only the right margin changes. It is set
            // to the factory default's bottom value, which leaves a gap between the settings
            // column and the preview column.
            settingsLayout.Margin = new Padding(settingsLayout.Margin.Left, settingsLayout.Margin.Top, DataWizardUiFactory.DefaultMargin.Bottom,
                settingsLayout.Margin.Bottom);
            var previewLayout = CreatePreviewLayout();

            // A two-column grid: settings on the left take 52 percent of the width and the preview
            // on the right takes 48 percent, both in row 0.
            var root = DataWizardUiFactory.DefaultTableLayout(2, _ => DataWizardUiFactory.DefaultRowStyle, columnStyles =>
                {
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(52));
                    columnStyles.Add(DataWizardUiFactory.ColumnPercent(48));
                }, (settingsLayout, 0, 0),
                (previewLayout, 1, 0));

            root.Controls.Add(settingsLayout, 0, 0);
            root.Controls.Add(previewLayout, 1, 0);
            return root;
        }

        private TableLayoutPanel CreateSettingsLayout()
        {
            var panel = DataWizardUiFactory.VStack(CreatePaperGroup());
            panel.Dock = DockStyle.Fill;
            panel.Margin = CreateInternalMargin(panel);
            return panel;
        }

        private GroupBox CreatePaperGroup()
        {
            // The text boxes are kept in fields because BindToModel and SetTabIndexes use them
            // after the layout is built.
            widthTextBox = DataWizardUiFactory.TextBox(nameof(DataBindingWizardResources.PageSettingsDashboardWidth));
            widthTextBox.Name = "DefaultFocus";
            heightTextBox = DataWizardUiFactory.TextBox(nameof(DataBindingWizardResources.PageSettingsDashboardHeight));
            var layout = DataWizardUiFactory.TableLayoutEditors(new[] { DataWizardUiFactory.ColumnAuto(), DataWizardUiFactory.ColumnPercent(100) },
                new[]
                {
                    new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.WidthLabelPageSettings), widthTextBox },
                    new Control[] { DataWizardUiFactory.Label(DataBindingWizardResources.HeightLabelPageSettings), heightTextBox }
                });

            return  DataWizardUiFactory.Group(DataBindingWizardResources.PageSettingsDimensionsGroupHeader, layout);
        }

        protected override void SetTabIndexes()
        {
            // Only the height box gets an explicit index; the width box keeps whatever index it
            // already has.
            heightTextBox.TabIndex = 1;
        }
    }
}
