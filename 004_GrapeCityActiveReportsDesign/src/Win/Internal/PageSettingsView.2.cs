/*
 * Builds the page-settings panel: paper and header/footer editors on the left, a preview column on
 * the right, each editor joined to the view model by a two-way binding. The constructor creates
 * the controls, subscribes to model changes, binds the editors, and then sets which header/footer
 * checkboxes are usable for the current report kind. Edits to size, orientation, paper or margins
 * write to the model and then call UpdatePreview. Width and height feed the orientation through
 * the model, and orientation feeds the width and height back.
 */
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
  using System;
  using System.Drawing;
  using System.ComponentModel;
  using System.Linq.Expressions;
  using System.Windows.Forms;
  using DataBindingWizard;
  using PageReportModel;
  using Viewer.Common.Internal;

  /// <summary>
  /// Create page layout panel.
  /// </summary>
  internal class PageSettingsView : PageSettingsViewBase
  {
    /// <summary>
    /// Initializes a new instance of the <see cref="PageSettingsView" /> class.
    /// </summary>
    public PageSettingsView(PageSettingsViewModel viewModel, ControlFactory controlFactory)
      : base(viewModel, controlFactory)
    {
      // Runs first because every later step reads the editor fields that the layout methods
      // create.
      InitializeComponent();
      SubscribeOnModelChanges();
      BindToModel();
      // Runs last so the enable and clear rules see the checkbox states left by the earlier steps.
      UpdatedFooterHeaderCheckboxes(viewModel.IsPageReport);
    }

    /// <summary>
    /// Sets the tab order of the panel editors.
    /// </summary>
    protected override void SetTabIndexes()
    {
      // Order runs from orientation to dimensions, then down the header column and across to the
      // footer column; the combo boxes get no index here.
      portraitOrientationRadioButton.TabIndex = 1;
      landscapeOrientationRadioButton.TabIndex = 2;
      widthTextBox.TabIndex = 3;
      heightTextBox.TabIndex = 4;
      includePageHeader.TabIndex = 5;
      showPageNumbers.TabIndex = 6;
      showReportName.TabIndex = 7;
      includePageFooter.TabIndex = 8;
      showCurrentDate.TabIndex = 9;
    }

    /// <inheritdoc cref="PageSettingsViewBase.InitializeComponent"/>
    protected override void InitializeComponent()
    {
      SuspendLayout();
      AutoScaleMode = AutoScaleMode.Dpi;
      AutoScaleDimensions = new SizeF(96F, 96F);

      var tableLayoutPanel1 = CreateLayout();
      Controls.Add(ControlFactory.VStack(ControlFactory.Header(DataBindingWizardResources.PageSettingsTitle), tableLayoutPanel1));

      SetTabIndexes();

      ResumeLayout(true);
    }

    /// <summary>
    /// Stacks the paper group above the header/footer group to fill the left column.
    /// </summary>
    private TableLayoutPanel CreateSettingsLayout()
    {
      var layout = ControlFactory.VStack(CreatePaperGroup(), CreateHeaderAndFooterGroup());
      layout.Dock = DockStyle.Fill;
      layout.Margin = CreateInternalMargin(layout);
      return layout;
    }

    private GroupBox CreateHeaderAndFooterGroup()
    {
      includePageHeader = ControlFactory.DefaultCheckBox(DataBindingWizardResources.IncludePageHeaderLabelPageSettings, DockStyle.Fill);
      showPageNumbers = ControlFactory.DefaultCheckBox(DataBindingWizardResources.ShowPageNumbersLabelPageSettings, DockStyle.Fill);
      showReportName = ControlFactory.DefaultCheckBox(DataBindingWizardResources.ShowReportNameLabelPageSettings, DockStyle.Top);
      includePageFooter = ControlFactory.DefaultCheckBox(DataBindingWizardResources.IncludePageFooterLabelPageSettings, DockStyle.Fill);
      showCurrentDate = ControlFactory.DefaultCheckBox(DataBindingWizardResources.ShowCurrentDateLabelPageSettings, DockStyle.Fill);

      // Tuples are (control, column, row). The header column holds header, page numbers and report
      // name; the footer column holds footer and current date.
      var tableLayout = ControlFactory.DefaultTableLayout(2, () => ControlFactory.DefaultRowStyle,
        a =>
        {
          a.Add(ControlFactory.ColumnPercent(50));
          a.Add(ControlFactory.ColumnPercent(50));
        },
        (includePageHeader, 0, 0),
        (showPageNumbers, 0, 1),
        (showReportName, 0, 2),
        (includePageFooter, 1, 0),
        (showCurrentDate, 1, 1));

      var group = ControlFactory.Group(DataBindingWizardResources.HeaderAndFooterTiitlePageSettings, tableLayout);
      group.Dock = DockStyle.Fill;
      group.Margin = ControlFactory.DefaultInternalMargin;

      return group;
    }

    private GroupBox CreatePaperGroup()
    {
      paperSizeComboBox = ControlFactory.ComboBox(false, true);
      widthTextBox = ControlFactory.TextBox("PageSettingsWidth", false);
      heightTextBox = ControlFactory.TextBox("PageSettingsHeight", false);
      marginsComboBox = ControlFactory.ComboBox(false, false);
      portraitOrientationRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.PortraitOrientationPageSettings);
      landscapeOrientationRadioButton = ControlFactory.RadioButton(DataBindingWizardResources.LandscapeOrientationPageSettings);

      // Each row is a label followed by its editors. The orientation row puts one radio button in
      // each auto column, and the other editors span both of those columns.
      var tableLayout = ControlFactory.TableLayoutEditors(
        new ColumnStyle[] { ControlFactory.ColumnAuto(), ControlFactory.ColumnAuto(), ControlFactory.ColumnPercent(100) },
        new[]
        {
          new Control[] { ControlFactory.Label(DataBindingWizardResources.SizeLabelPageSettings), paperSizeComboBox },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.OrientationLabelPageSettings), portraitOrientationRadioButton, landscapeOrientationRadioButton },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.WidthLabelPageSettings), widthTextBox },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.HeightLabelPageSettings), heightTextBox },
          new Control[] { ControlFactory.Label(DataBindingWizardResources.MarginsLabelPageSettings), marginsComboBox }
        }
      );
      // Pushes the landscape button to the right edge of its cell, away from the portrait button.
      landscapeOrientationRadioButton.Dock = DockStyle.Right;
      tableLayout.SetColumnSpan(paperSizeComboBox, 2);
      tableLayout.SetColumnSpan(widthTextBox, 2);
      tableLayout.SetColumnSpan(heightTextBox, 2);
      tableLayout.SetColumnSpan(marginsComboBox, 2);

      return ControlFactory.Group(DataBindingWizardResources.PaperTilePageSettings, tableLayout);
    }

    private TableLayoutPanel CreateLayout()
    {
      var settingsLayout = CreateSettingsLayout();
      // Keeps the internal left, top and bottom margins but replaces the right margin with
      // DefaultMargin.Bottom.
      settingsLayout.Margin = new Padding(settingsLayout.Margin.Left, settingsLayout.Margin.Top, ControlFactory.DefaultMargin.Bottom, settingsLayout.Margin.Bottom);
      var previewLayout = CreatePreviewLayout();
      
      var tableLayout = ControlFactory.DefaultTableLayout(
        2,
        () => ControlFactory.DefaultRowStyle,
        a =>
        {
          // Gives the settings column 52 percent of the width and the preview 48 percent.
          a.Add(ControlFactory.ColumnPercent(52));
          a.Add(ControlFactory.ColumnPercent(48));
        },
        (settingsLayout, 0, 0),
        (previewLayout, 1, 0)
      );

      tableLayout.Controls.Add(settingsLayout, 0, 0);
      tableLayout.Controls.Add(previewLayout, 1, 0);
      return tableLayout;
    }

    private void CheckedChanged(object sender, EventArgs e)
    {
      // Reapplies the header/footer rules after each checkbox change, reading the report kind from
      // the view model.
      UpdatedFooterHeaderCheckboxes(ViewModel.IsPageReport);
    }

    private void UpdatedFooterHeaderCheckboxes(bool isPageReport)
    {
      // A false IsPageReport selects the rules in which header and footer gate the three detail
      // options.
      if (!isPageReport)
        UpdatedFooterHeaderCheckboxesForRdlx();
      else
        UpdatedFooterHeaderCheckboxesForPage();
    }

    private void UpdatedFooterHeaderCheckboxesForPage()
    {
      // For page reports, header and footer are cleared and locked off while the three detail
      // options stay freely editable.
      includePageFooter.Enabled = false;
      includePageFooter.Checked = false;
      includePageHeader.Enabled = false;
      includePageHeader.Checked = false;
      showPageNumbers.Enabled = true;
      showCurrentDate.Enabled = true;
      showReportName.Enabled = true;
    }

    private void UpdatedFooterHeaderCheckboxesForRdlx()
    {
      // The detail options are usable only while header or footer is checked. For example,
      // unchecking both clears and disables all three; checking the header again re-enables them
      // but leaves them unchecked.
      var isHeaderAndFooterHasLayoutOptions = includePageFooter.Checked || includePageHeader.Checked;
      if (!isHeaderAndFooterHasLayoutOptions)
      {
        showPageNumbers.Checked = isHeaderAndFooterHasLayoutOptions;
        showCurrentDate.Checked = isHeaderAndFooterHasLayoutOptions;
        showReportName.Checked = isHeaderAndFooterHasLayoutOptions;
      }

      showPageNumbers.Enabled = isHeaderAndFooterHasLayoutOptions;
      showCurrentDate.Enabled = isHeaderAndFooterHasLayoutOptions;
      showReportName.Enabled = isHeaderAndFooterHasLayoutOptions;
    }

    private void PaperSizeComboBoxSelectedValueChanged(object sender, EventArgs e)
    {
      if (sender is ComboBox comboBox)
      {
        // A custom paper type makes width and height editable and disables orientation. A named
        // size does the reverse, locking the dimensions and freeing the orientation choice.
        var isCustom = ViewModel.IsCustomPaperType(comboBox.SelectedItem.ToString());

        widthTextBox.ReadOnly = !isCustom;
        heightTextBox.ReadOnly = !isCustom;
        portraitOrientationRadioButton.Enabled = !isCustom;
        landscapeOrientationRadioButton.Enabled = !isCustom;
      }
    }

    /// <inheritdoc cref="PageSettingsViewBase.BindToModel" />
    protected override void BindToModel()
    {
      // Removes earlier bindings so that a repeated call does not leave two bindings on one
      // editor.
      ClearBindings();

      // The combo box lists come from the view model's paper and margin names.
      paperSizeComboBox.Items.AddRange(ViewModel.PaperNames);
      marginsComboBox.Items.AddRange(ViewModel.MarginTypeNames);

      AddBindings(ViewModel.TwoWayBind(widthTextBox, m => m.Width,
          (m, v) =>
          {
            // After a width change, SetOrientation rederives the orientation from the new
            // dimensions before the preview is redrawn. The adapter shows valid lengths through
            // CreateLengthRepresents, leaves invalid input as typed, parses with GetValidLength
            // and compares with IsEqualLength.
            m.Width = v;
            ViewModel.SetOrientation();
            UpdatePreview();
          },
        new TextBoxConverterAdapter<Length>(
          widthTextBox,
          a => a.IsValid ? CreateLengthRepresents(a) : widthTextBox.Text,
          a => ViewModel.GetValidLength(a),
          (a, b) => ViewModel.IsEqualLength(a, b),
          true)),

        ViewModel.TwoWayBind(heightTextBox, m => m.Height,
          (m, v) =>
          {
            // Mirrors the width setter, so the orientation follows whichever dimension changed.
            m.Height = v;
            ViewModel.SetOrientation();
            UpdatePreview();
          },
        new TextBoxConverterAdapter<Length>(
          heightTextBox,
          a => a.IsValid ? CreateLengthRepresents(a) : heightTextBox.Text,
          a => ViewModel.GetValidLength(a),
          (a, b) => ViewModel.IsEqualLength(a, b),
          true)),

        ViewModel.TwoWayBind(landscapeOrientationRadioButton, m => m.Orientation,
            (m, v) =>
          {
            // Writes Landscape whatever value comes in, then has UpdateMeasurements adjust width
            // and height to match. The adapter shows the button as checked only while the model is
            // Landscape.
            m.Orientation = PaperOrientation.Landscape;
            ViewModel.UpdateMeasurements(PaperOrientation.Landscape);
            UpdatePreview();
          },
        new RadioConditionAdapter<PaperOrientation>(landscapeOrientationRadioButton,
          a => ViewModel.Orientation == PaperOrientation.Landscape,
          a => a ? PaperOrientation.Landscape : PaperOrientation.Portrait)),

        ViewModel.TwoWayBind(portraitOrientationRadioButton, m => m.Orientation,
            (m, v) =>
          {
            // Mirror of the landscape setter: forces Portrait and rearranges the measurements.
            m.Orientation = PaperOrientation.Portrait;
            ViewModel.UpdateMeasurements(PaperOrientation.Portrait);
            UpdatePreview();
          },
        new RadioConditionAdapter<PaperOrientation>(portraitOrientationRadioButton,
          a => ViewModel.Orientation == PaperOrientation.Portrait,
          a => a ? PaperOrientation.Portrait : PaperOrientation.Landscape)),

        ViewModel.TwoWayBind(includePageFooter, m => m.IncludePageFooter,
            (m, v) => m.IncludePageFooter = v,
          new CheckBoxAdapter(includePageFooter)),

        ViewModel.TwoWayBind(includePageHeader, m => m.IncludePageHeader,
            (m, v) => m.IncludePageHeader = v,
          new CheckBoxAdapter(includePageHeader)),

        ViewModel.TwoWayBind(showCurrentDate, m => m.ShowCurrentDate,
            (m, v) => m.ShowCurrentDate = v,
          new CheckBoxAdapter(showCurrentDate)),

        ViewModel.TwoWayBind(showPageNumbers, m => m.ShowPageNumbers,
            (m, v) => m.ShowPageNumbers = v,
          new CheckBoxAdapter(showPageNumbers)),

        ViewModel.TwoWayBind(showReportName, m => m.ShowReportName,
            (m, v) => m.ShowReportName = v,
          new CheckBoxAdapter(showReportName)),

        ViewModel.TwoWayBind(paperSizeComboBox, m => m.PaperName,
            (m, v) =>
          {
            // A paper change only stores the name and refreshes the preview; it does not call
            // SetOrientation or UpdateMeasurements.
            m.PaperName = v;
            UpdatePreview();
          },
        new ComboBoxValueAdapter<string>(paperSizeComboBox)),

        ViewModel.TwoWayBind(marginsComboBox, m => m.MarginType,
            (m, v) =>
          {
            // A margin-type change is stored and then shown through the preview.
            m.MarginType = v;
            UpdatePreview();
          },
        new ComboBoxValueAdapter<string>(marginsComboBox)));
    }
  }
}
