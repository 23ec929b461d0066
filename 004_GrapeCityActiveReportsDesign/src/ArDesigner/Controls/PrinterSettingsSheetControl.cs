/*
 * Lets the user edit a section report's printer page settings: size source, paper size, width and
 * height, orientation, collate, duplex and paper source. The constructor builds a view model from
 * the report, creates the designer controls, sets localized texts, adds a mini page preview and
 * binds every input to the view model. Selections that need the view model's paper lists are
 * applied in the Load handler. Changes raised by the view model update the busy cursor and the
 * preview. Apply hands the result to the view model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Drawing.Printing;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Viewer.Win;
using GrapeCity.ActiveReports.Viewer.Common.Internal;
using GrapeCity.ActiveReports.Design.ArDesigner.Controls;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Controls
{
  internal class PrinterSettingsSheetControl : UserControl
  {
    /// <summary>
    /// Holds all settings state. Bindings, event handlers and Apply all read or write through this
    /// one instance.
    /// </summary>
    private readonly PrinterSettingsSheetViewModel _vm;
    /// <summary>
    /// The handle last handled by OnHandleCreated, so a repeated call for the same handle returns
    /// without scaling again.
    /// </summary>
    private IntPtr _lastHandle = IntPtr.Zero;
    /// <summary>
    /// Created in the constructor rather than in InitializeComponent, then added to m_gbPreview
    /// with its initial values taken from the view model.
    /// </summary>
    private readonly MiniPagePreviewControl m_pagePreview;
    private System.Windows.Forms.Label sizeSource;
    private System.Windows.Forms.ComboBox m_cbSizeSource;
    private System.Windows.Forms.Label paperSize;
    private System.Windows.Forms.GroupBox m_gbPreview;
    private System.Windows.Forms.ComboBox m_cbPaperSize;
    private System.Windows.Forms.Label width;
    private System.Windows.Forms.Label height;
    private System.Windows.Forms.NumericUpDown m_nudWidth;
    private System.Windows.Forms.NumericUpDown m_nudHeight;
    private System.Windows.Forms.GroupBox m_gbOrientation;
    private System.Windows.Forms.RadioButton m_rbnDefault;
    private System.Windows.Forms.RadioButton m_rbnPortrait;
    private System.Windows.Forms.RadioButton m_rbnLandscape;
    private System.Windows.Forms.PictureBox m_picPrinter;
    private System.Windows.Forms.Label label4;
    private System.Windows.Forms.Label label5;
    private System.Windows.Forms.Label label6;
    private System.Windows.Forms.ComboBox m_cbCollate;
    private System.Windows.Forms.ComboBox m_cbDuplex;
    private System.Windows.Forms.TableLayoutPanel mainLayout;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
    private System.Windows.Forms.ComboBox m_cbPaperSource;

    /// <summary>
    /// Order matters: controls must exist before texts and margins are set, and the preview must
    /// exist before BindToViewModel. View model change events update the preview.
    /// </summary>
    public PrinterSettingsSheetControl(GrapeCity.ActiveReports.SectionReport report)
    {
      _vm = new PrinterSettingsSheetViewModel(report);
      InitializeComponent();
      Font = DefaultFontFactory.ApplicationDefaultFont;
      LocalizeComponent();
      m_pagePreview = new MiniPagePreviewControl()
      {
        MirrorMargins = _vm.MirrorMargins,
        Name = "m_pagePreview",
        TabIndex = 12,
        TabStop = false,
        Landscape = _vm.PreviewIsLandscape,
        PageWidth = _vm.PagePreviewWidth,
        PageHeight = _vm.PagePreviewHeight,
      };
      m_gbPreview.Controls.Add(m_pagePreview);
      float gutter = _vm.Gutter;
      // The gutter is set only when it is positive and strictly below the preview's MaxGutter.
      // With MaxGutter 1.0, a gutter of 0.5 is applied, while 1.0 or 0 leaves the preview's Gutter
      // untouched.
      if (gutter > 0.0F && m_pagePreview.MaxGutter - gutter > 0.0F)
        m_pagePreview.Gutter = gutter;
      AlignTopToPreview();
      BindToViewModel();
    }

    private void LocalizeComponent()
    {
      sizeSource.Text = Resources.PrinterSettingsSizeSource_label1Text;
      paperSize.Text = Resources.PrinterSettingsSheet_label1Text;
      width.Text = Resources.PrinterSettingsSheet_label2Text;
      height.Text = Resources.PrinterSettingsSheet_label3Text;
      label4.Text = Resources.PrinterSettingsSheet_label4Text;
      label5.Text = Resources.PrinterSettingsSheet_label5Text;
      label6.Text = Resources.PrinterSettingsSheet_label6Text;
      m_gbPreview.Text = Resources.PrinterSettingsSheet_m_gbPreviewText;
      m_rbnLandscape.Text = Resources.PrinterSettingsSheet_m_rbnLandscapeText;
      m_rbnPortrait.Text = Resources.PrinterSettingsSheet_m_rbnPortraitText;
      m_rbnDefault.Text = Resources.PrinterSettingsSheet_m_rbnDefaultText;
      m_gbOrientation.Text = Resources.PrinterSettingsSheet_m_gbOrientationText;
      m_cbCollate.Items.AddRange(new object[]
      {
        Resources.m_cbCollate_Items,
        Resources.m_cbCollate_Items1,
        Resources.m_cbCollate_Items2
      });
      m_cbDuplex.Items.AddRange(new object[]
      {
        Resources.m_cbDuplex_Items,
        Resources.m_cbDuplex_Items1,
        Resources.m_cbDuplex_Items2,
        Resources.m_cbDuplex_Items3
      });
    }

    /// <summary>
    /// Adds half the preview group box's font height to the top margin of the first row's label and
    /// combo. A 14-pixel font height pushes both down by 7 pixels.
    /// </summary>
    private void AlignTopToPreview()
    {
      var preview = m_gbPreview;
      int halfHeight = preview.Font.Height / 2;
      var m1 = m_cbSizeSource.Margin;
      m_cbSizeSource.Margin = new Padding(m1.Left, m1.Top + halfHeight, m1.Right, m1.Bottom);
      var m2 = sizeSource.Margin;
      sizeSource.Margin = new Padding(m2.Left, m2.Top + halfHeight, m2.Right, m2.Bottom);
    }

    /// <summary>
    /// WinForms bindings with OnPropertyChanged write each edit to the view model at once. The
    /// Enabled bindings use Never, so they only flow from the view model to the controls. The paper
    /// source combo is filled later, in Load.
    /// </summary>
    private void BindToViewModel()
    {
      m_cbSizeSource.Items.AddRange(_vm.SizeSourceNames);
      m_cbSizeSource.SelectedIndexChanged += m_cbSizeSource_SelectedIndexChanged;
      // page orientation
      _vm.TwoWayBind(m_rbnDefault, m => m.IsOrientationDefault, (m, v) => m.IsOrientationDefault = v, new RadioButtonAdapter(m_rbnDefault));
      _vm.TwoWayBind(m_rbnPortrait, m => m.IsOrientationPortrait, (m, v) => m.IsOrientationPortrait = v, new RadioButtonAdapter(m_rbnPortrait));
      _vm.TwoWayBind(m_rbnLandscape, m => m.IsOrientationLandscape, (m, v) => m.IsOrientationLandscape = v, new RadioButtonAdapter(m_rbnLandscape));
      // width & height values
      m_nudWidth.DataBindings.Add("Value", _vm, nameof(_vm.DisplayWidth), false, DataSourceUpdateMode.OnPropertyChanged);
      m_nudHeight.DataBindings.Add("Value", _vm, nameof(_vm.DisplayHeight), false, DataSourceUpdateMode.OnPropertyChanged);
      m_nudWidth.DataBindings.Add("Enabled", _vm, nameof(_vm.IsWidthHeightEnabled), false, DataSourceUpdateMode.Never);
      m_nudHeight.DataBindings.Add("Enabled", _vm, nameof(_vm.IsWidthHeightEnabled), false, DataSourceUpdateMode.Never);
      // collate & duplex
      m_cbCollate.DataBindings.Add("SelectedIndex", _vm, nameof(_vm.CollateIndex), false, DataSourceUpdateMode.OnPropertyChanged);
      m_cbDuplex.DataBindings.Add("SelectedIndex", _vm, nameof(_vm.DuplexIndex), false, DataSourceUpdateMode.OnPropertyChanged);
      // paper size combo
      m_cbPaperSize.DisplayMember = nameof(PaperSize.PaperName);
      m_cbPaperSize.DataSource = _vm.PaperSizes;
      // Bound after DataSource is assigned, so the adapter selects within the bound list.
      _vm.TwoWayBind(m_cbPaperSize, m => m.SelectedPaperSize, (m, v) => m.SelectedPaperSize = v, new ComboBoxValueAdapter<PaperSize>(m_cbPaperSize));

      // paper source combo
      m_cbPaperSource.DisplayMember = "SourceName";
      // Attached here; PopulatePaperSourcesCombo detaches and reattaches it around each refill.
      m_cbPaperSource.SelectedIndexChanged += m_cbPaperSource_SelectedIndexChanged;

      // view-model so UI has changes from async initialization
      _vm.PropertyChanged += OnViewModelPropertyChanged;
    }
    
    /// <summary>
    /// A null selection leaves the view model unchanged. Otherwise the item's string is passed on
    /// as the size source name.
    /// </summary>
    private void m_cbSizeSource_SelectedIndexChanged(object sender, EventArgs e)
    {
      if (m_cbSizeSource.SelectedItem != null)
        _vm.SelectedSizeSource = m_cbSizeSource.SelectedItem.ToString();
    }

    /// <summary>
    /// Mirrors only the properties that have no binding. All other properties reach the controls
    /// through the bindings set up in BindToViewModel.
    /// </summary>
    private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      switch (e.PropertyName)
      {
        case nameof(_vm.IsBusy):
          // While busy, the size source combo is disabled, so no other source can be picked until
          // the view model finishes.
          Cursor = _vm.IsBusy ? Cursors.WaitCursor : Cursors.Default;
          m_cbSizeSource.Enabled = !_vm.IsBusy;
          break;
        case nameof(_vm.PagePreviewWidth):
          m_pagePreview.PageWidth = _vm.PagePreviewWidth;
          break;
        case nameof(_vm.PagePreviewHeight):
          m_pagePreview.PageHeight = _vm.PagePreviewHeight;
          break;
        case nameof(_vm.PreviewIsLandscape):
          m_pagePreview.Landscape = _vm.PreviewIsLandscape;
          break;
      }
    }

    /// <summary>
    /// Detaching from the view model's event removes its reference to this control. After disposal
    /// the handler can no longer run.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        _vm.PropertyChanged -= OnViewModelPropertyChanged;
        m_cbSizeSource.SelectedIndexChanged -= m_cbSizeSource_SelectedIndexChanged;
        m_cbPaperSource.SelectedIndexChanged -= m_cbPaperSource_SelectedIndexChanged;
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// Scales the printer image, its margins and the preview's fixed position (8,16) and size
    /// (144×138) for the control's DPI. Nothing is scaled in DesignMode.
    /// </summary>
    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);
      if (Handle == _lastHandle)
        return;
      _lastHandle = Handle;
      if (DesignMode)
        return;
      m_picPrinter.Margin = new Padding(
        DpiScaling.Scale(this, m_picPrinter.Margin.Left),
        DpiScaling.Scale(this, m_picPrinter.Margin.Top),
        DpiScaling.Scale(this, m_picPrinter.Margin.Right),
        DpiScaling.Scale(this, m_picPrinter.Margin.Bottom));
      m_picPrinter.Image = DpiScaling.ScaleImage(this, m_picPrinter.Image, m_picPrinter.Image.Size);
      m_picPrinter.MinimumSize = DpiScaling.Scale(this, m_picPrinter.MinimumSize);
      // scale Page Preview control
      m_pagePreview.Location = DpiScaling.Scale(this, new Point(8, 16));
      m_pagePreview.Size = DpiScaling.Scale(this, new Size(144, 138));
    }

    /// <summary>
    /// Designer layout. In mainLayout, labels sit in column 0, inputs in column 1 on even rows, and
    /// the preview group spans 12 rows in column 2. Both numeric boxes step by 0.01 up to 10000.
    /// They start at 8.5 and 11 until bindings replace those values.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterSettingsSheetControl));
      this.sizeSource = new System.Windows.Forms.Label();
      this.m_cbSizeSource = new System.Windows.Forms.ComboBox();
      this.paperSize = new System.Windows.Forms.Label();
      this.m_gbPreview = new System.Windows.Forms.GroupBox();
      this.m_cbPaperSize = new System.Windows.Forms.ComboBox();
      this.width = new System.Windows.Forms.Label();
      this.height = new System.Windows.Forms.Label();
      this.m_nudWidth = new System.Windows.Forms.NumericUpDown();
      this.m_nudHeight = new System.Windows.Forms.NumericUpDown();
      this.m_gbOrientation = new System.Windows.Forms.GroupBox();
      this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
      this.m_rbnDefault = new System.Windows.Forms.RadioButton();
      this.m_picPrinter = new System.Windows.Forms.PictureBox();
      this.m_rbnPortrait = new System.Windows.Forms.RadioButton();
      this.m_rbnLandscape = new System.Windows.Forms.RadioButton();
      this.m_cbCollate = new System.Windows.Forms.ComboBox();
      this.label4 = new System.Windows.Forms.Label();
      this.m_cbDuplex = new System.Windows.Forms.ComboBox();
      this.label5 = new System.Windows.Forms.Label();
      this.m_cbPaperSource = new System.Windows.Forms.ComboBox();
      this.label6 = new System.Windows.Forms.Label();
      this.mainLayout = new TableLayoutPanel();
      ((System.ComponentModel.ISupportInitialize)(this.m_nudWidth)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_nudHeight)).BeginInit();
      this.m_gbOrientation.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_picPrinter)).BeginInit();
      this.mainLayout.SuspendLayout();
      this.SuspendLayout();
      // 
      // sizeSource
      // 
      resources.ApplyResources(this.sizeSource, "sizeSource");
      this.sizeSource.Name = "sizeSource";
      // 
      // m_cbSizeSource
      // 
      resources.ApplyResources(this.m_cbSizeSource, "m_cbSizeSource");
      this.m_cbSizeSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cbSizeSource.Name = "m_cbSizeSource";
      // 
      // paperSize
      // 
      resources.ApplyResources(this.paperSize, "paperSize");
      this.paperSize.Name = "paperSize";
      // 
      // m_gbPreview
      // 
      resources.ApplyResources(this.m_gbPreview, "m_gbPreview");
      this.m_gbPreview.Name = "m_gbPreview";
      this.mainLayout.SetRowSpan(this.m_gbPreview, 12);
      this.m_gbPreview.TabStop = false;
      // 
      // m_cbPaperSize
      // 
      resources.ApplyResources(this.m_cbPaperSize, "m_cbPaperSize");
      this.m_cbPaperSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cbPaperSize.Name = "m_cbPaperSize";
      // 
      // width
      // 
      resources.ApplyResources(this.width, "width");
      this.width.Name = "width";
      // 
      // height
      // 
      resources.ApplyResources(this.height, "height");
      this.height.Name = "height";
      // 
      // m_nudWidth
      // 
      this.m_nudWidth.DecimalPlaces = 2;
      resources.ApplyResources(this.m_nudWidth, "m_nudWidth");
      this.m_nudWidth.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
      this.m_nudWidth.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.m_nudWidth.Name = "m_nudWidth";
      this.m_nudWidth.Value = new decimal(new int[] {
            85,
            0,
            0,
            65536});
      // 
      // m_nudHeight
      // 
      this.m_nudHeight.DecimalPlaces = 2;
      resources.ApplyResources(this.m_nudHeight, "m_nudHeight");
      this.m_nudHeight.Increment = new decimal(new int[] {
            1,
            0,
            0,
            131072});
      this.m_nudHeight.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
      this.m_nudHeight.Name = "m_nudHeight";
      this.m_nudHeight.Value = new decimal(new int[] {
            11,
            0,
            0,
            0});
      // 
      // m_gbOrientation
      // 
      resources.ApplyResources(this.m_gbOrientation, "m_gbOrientation");
      this.mainLayout.SetColumnSpan(this.m_gbOrientation, 2);
      this.m_gbOrientation.Controls.Add(this.tableLayoutPanel2);
      this.m_gbOrientation.Name = "m_gbOrientation";
      this.m_gbOrientation.TabStop = false;
      // 
      // tableLayoutPanel2
      // 
      resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
      this.tableLayoutPanel2.Controls.Add(this.m_rbnDefault, 1, 0);
      this.tableLayoutPanel2.Controls.Add(this.m_picPrinter, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this.m_rbnPortrait, 1, 1);
      this.tableLayoutPanel2.Controls.Add(this.m_rbnLandscape, 1, 2);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      // 
      // m_rbnDefault
      // 
      resources.ApplyResources(this.m_rbnDefault, "m_rbnDefault");
      this.m_rbnDefault.Name = "m_rbnDefault";
      this.m_rbnDefault.TabStop = true;
      // 
      // m_picPrinter
      // 
      resources.ApplyResources(this.m_picPrinter, "m_picPrinter");
      this.m_picPrinter.Name = "m_picPrinter";
      this.tableLayoutPanel2.SetRowSpan(this.m_picPrinter, 3);
      this.m_picPrinter.TabStop = false;
      // 
      // m_rbnPortrait
      // 
      resources.ApplyResources(this.m_rbnPortrait, "m_rbnPortrait");
      this.m_rbnPortrait.Name = "m_rbnPortrait";
      // 
      // m_rbnLandscape
      // 
      resources.ApplyResources(this.m_rbnLandscape, "m_rbnLandscape");
      this.m_rbnLandscape.Name = "m_rbnLandscape";
      // 
      // m_cbCollate
      // 
      resources.ApplyResources(this.m_cbCollate, "m_cbCollate");
      this.m_cbCollate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cbCollate.Name = "m_cbCollate";
      // 
      // label4
      // 
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      // 
      // m_cbDuplex
      // 
      resources.ApplyResources(this.m_cbDuplex, "m_cbDuplex");
      this.m_cbDuplex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cbDuplex.Name = "m_cbDuplex";
      // 
      // label5
      // 
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      // 
      // m_cbPaperSource
      // 
      resources.ApplyResources(this.m_cbPaperSource, "m_cbPaperSource");
      this.m_cbPaperSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cbPaperSource.Name = "m_cbPaperSource";
      // 
      // label6
      // 
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      // 
      // mainLayout
      // 
      resources.ApplyResources(this.mainLayout, "mainLayout");
      this.mainLayout.Controls.Add(this.sizeSource, 0, 0);
      this.mainLayout.Controls.Add(this.m_cbSizeSource, 1, 0);
      this.mainLayout.Controls.Add(this.paperSize, 0, 2);
      this.mainLayout.Controls.Add(this.m_cbPaperSize, 1, 2);
      this.mainLayout.Controls.Add(this.m_gbPreview, 2, 0);
      this.mainLayout.Controls.Add(this.width, 0, 4);
      this.mainLayout.Controls.Add(this.m_nudWidth, 1, 4);
      this.mainLayout.Controls.Add(this.height, 0, 6);
      this.mainLayout.Controls.Add(this.m_nudHeight, 1, 6);
      this.mainLayout.Controls.Add(this.m_gbOrientation, 0, 8);
      this.mainLayout.Controls.Add(this.label4, 0, 10);
      this.mainLayout.Controls.Add(this.m_cbCollate, 1, 10);
      this.mainLayout.Controls.Add(this.label5, 0, 12);
      this.mainLayout.Controls.Add(this.m_cbDuplex, 1, 12);
      this.mainLayout.Controls.Add(this.label6, 0, 14);
      this.mainLayout.Controls.Add(this.m_cbPaperSource, 1, 14);
      this.mainLayout.Name = "mainLayout";
      // 
      // PrinterSettingsSheetControl
      // 
      this.Controls.Add(this.mainLayout);
      this.Name = "PrinterSettingsSheetControl";
      resources.ApplyResources(this, "$this");
      this.Load += new System.EventHandler(this.PrinterSettingsSheet_Load);
      ((System.ComponentModel.ISupportInitialize)(this.m_nudWidth)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_nudHeight)).EndInit();
      this.m_gbOrientation.ResumeLayout(false);
      this.m_gbOrientation.PerformLayout();
      this.tableLayoutPanel2.ResumeLayout(false);
      this.tableLayoutPanel2.PerformLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_picPrinter)).EndInit();
      this.mainLayout.ResumeLayout(false);
      this.mainLayout.PerformLayout();
      this.ResumeLayout(false);

    }

    /// <summary>
    /// First restores the size source selection. The view model then picks paper size and source,
    /// and only after that is the paper source combo filled and its selection set.
    /// </summary>
    private void PrinterSettingsSheet_Load(object sender, EventArgs e)
    {
      m_cbSizeSource.SelectedItem = _vm.SelectedSizeSource;
      // initial selection for combo may become available only after Load event, not in control ctor.
      _vm.InitializePaperSizeSelection();
      _vm.InitializePaperSourceSelection();
      PopulatePaperSourcesCombo();
      m_cbPaperSource.SelectedItem = _vm.SelectedPaperSourceItem;
    }

    private void m_cbPaperSource_SelectedIndexChanged(object sender, EventArgs e)
    {
      // The selected item, which may be null, goes to the view model unchanged.
      _vm.SelectedPaperSourceItem = m_cbPaperSource.SelectedItem;
    }

    private void PopulatePaperSourcesCombo()
    {
      // Detached so that Clear and Add do not send temporary selections to the view model. It is
      // reattached after EndUpdate.
      m_cbPaperSource.SelectedIndexChanged -= m_cbPaperSource_SelectedIndexChanged;
      m_cbPaperSource.BeginUpdate();
      m_cbPaperSource.Items.Clear();
      foreach (object paperSource in _vm.PaperSources)
        m_cbPaperSource.Items.Add(paperSource);
      m_cbPaperSource.EndUpdate();
      m_cbPaperSource.SelectedIndexChanged += m_cbPaperSource_SelectedIndexChanged;
    }

    /// <summary>
    /// Returns whatever the view model's Apply returns.
    /// </summary>
    public bool Apply() => _vm.Apply();

    internal MiniPagePreviewControl PagePreview => m_pagePreview;
  }
}
