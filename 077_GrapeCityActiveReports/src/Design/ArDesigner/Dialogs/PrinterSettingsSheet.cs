/*
 * Lets the user edit a section report's page settings: paper size, width and height, orientation,
 * collate, duplex and paper source. The constructor copies the report's PageSettings into private
 * "cur" fields and into a MiniPagePreview whose PageWidth/PageHeight hold the paper's own
 * dimensions. Load fills the combo boxes and selects the entries matching the report. The event
 * handlers keep the cur fields, the preview and the numeric boxes in step, using m_bSelectGuard to
 * stop re-entry. The report is untouched until Apply builds a new PageSettings from the cur fields
 * and assigns it through the PageSettings property descriptor.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
  using System;
  using System.ComponentModel;
  using System.Drawing;
  using System.Drawing.Printing;
  using System.Linq;
  using System.Windows.Forms;
  using GrapeCity.ActiveReports.Document;
  using GrapeCity.ActiveReports.Design.Win.Internal;
  internal class PrinterSettingsSheet : System.Windows.Forms.UserControl
  {
    /// <summary>
    /// Converts between System.Drawing.Printing.PaperSize units (hundredths of an inch) and preview
    /// units, e.g. 850 / 100 = 8.5.
    /// </summary>
    private const float OneHundred = 100;
    
    /// <summary>
    /// Name of the chosen paper; IsCustomPaperSize and Load compare it with the custom-paper
    /// strings, and Apply writes it only for Custom paper.
    /// </summary>
    private string curPaperName;
    
    /// <summary>
    /// Kind of the chosen paper, kept in GDI+ form and converted back with
    /// PrintEnumConverter.ToCommon in Apply.
    /// </summary>
    private System.Drawing.Printing.PaperKind curPaperKind;
    
    private GrapeCity.ActiveReports.Document.Section.PageOrientation m_curPageOrientation;
    
    private GrapeCity.ActiveReports.PageSettings.PrinterCollate m_curCollate;
    
    private System.Drawing.Printing.Duplex m_curDuplex;
    
    private System.Drawing.Printing.PaperSourceKind m_curPaperSource;
    
    private readonly SectionReport report;
    
    private bool m_bSwitchingOrientation;
    
    private string m_curPaperSourceName;
    
    /// <summary>
    /// True when the printer's default size is chosen (combo index 0); Apply then writes no kind,
    /// width, height or name.
    /// </summary>
    private bool curDefaultPaperSize;
    
    private bool m_curDefaultPaperSource;
    
    /// <summary>
    /// Set while one handler pushes values into the controls, so the SelectedIndexChanged and
    /// ValueChanged handlers it triggers return at once instead of writing back.
    /// </summary>
    private bool m_bSelectGuard;
    
    /// <summary>
    /// Paper and source lists are filled lazily, once per instance; these flags make the Initialize
    /// methods no-ops after the first call.
    /// </summary>
    private bool m_bPaperSizeInitialized;
    
    private bool m_bPaperSourceInitialized;
    
    /// <summary>
    /// Created in the constructor rather than InitializeComponent and added to m_gbPreview there.
    /// </summary>
    private readonly MiniPagePreview m_pagePreview;
    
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
    
    public PrinterSettingsSheet(SectionReport sectionReport)
    {
      // InitializeComponent must run first so the controls exist; LocalizeComponent then
      // overwrites their texts and the collate/duplex item lists.
      this.InitializeComponent();
      this.Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
      this.LocalizeComponent();
      this.report = sectionReport;
      GrapeCity.ActiveReports.PageSettings pageSettings = this.report.PageSettings;
      // Scales all four margins with the X factor, so vertical margins follow horizontal DPI too.
      this.m_picPrinter.Margin =
        new Padding(
          Win.Internal.DpiScaler.ScaleToCurrentDpiX(this.m_picPrinter.Margin.
            Left), Win.Internal.DpiScaler.ScaleToCurrentDpiX(this.m_picPrinter.
            Margin.Top), Win.Internal.DpiScaler.ScaleToCurrentDpiX(this.
            m_picPrinter.Margin.Right), Win.Internal.DpiScaler.
            ScaleToCurrentDpiX(this.m_picPrinter.Margin.Bottom));
      this.m_picPrinter.Image =
        (System.Drawing.Image)Win.Internal.DpiScaler.ScaleToCurrentDpi
          (this.m_picPrinter.Image, this.m_picPrinter.Image.Size);
      this.m_picPrinter.MinimumSize =
        Win.Internal.DpiScaler.ScaleToCurrentDpi
          (this.m_picPrinter.MinimumSize);
      this.m_pagePreview = new MiniPagePreview();
      this.m_pagePreview.Location =
        Win.Internal.DpiScaler.ScaleToCurrentDpi(new System.Drawing.Point(8, 16));
      // Location and Size are given at 96-DPI values and scaled like the printer picture, so the
      // preview lines up with the scaled layout.
      this.m_pagePreview.MirrorMargins = pageSettings.MirrorMargins;
      this.m_pagePreview.Name = "m_pagePreview";
      this.m_pagePreview.Size =
        Win.Internal.DpiScaler.ScaleToCurrentDpi(new System.Drawing.Size(144, 138));
      this.m_pagePreview.TabIndex = 12;
      this.m_pagePreview.TabStop = false;
      this.m_pagePreview.Landscape =
        pageSettings.Orientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
      m_gbPreview.Controls.Add(this.m_pagePreview);
      // The gutter reaches the preview only when it is positive and smaller than MaxGutter;
      // otherwise the preview keeps its own value.
      float someValue = pageSettings.Gutter;
      // sanity check
      if (someValue > 0f && m_pagePreview.MaxGutter - someValue > 0)
      {
        m_pagePreview.Gutter = someValue;
      }
      // Orientation is stored before UpdateWidthHeight runs, because that method reads it to
      // decide whether width and height are swapped in the boxes.
      this.m_curPageOrientation =
        pageSettings.Orientation;
      this.curDefaultPaperSize =
        pageSettings.DefaultPaperSize;
      this.curPaperKind =
        Win.Internal.PrintEnumConverter.ToGdi(pageSettings.PaperKind);
      this.m_pagePreview.PageWidth = pageSettings.PaperWidth;
      this.m_pagePreview.PageHeight = pageSettings.PaperHeight;
      // When the box values change, their ValueChanged handlers run here and write the values back
      // to the preview, mirroring the swap and unit scaling, so the preview keeps the same size;
      // they may also fill the paper list early.
      this.UpdateWidthHeight();
      this.curPaperName = pageSettings.PaperName;
      this.m_curCollate = pageSettings.Collate;
      this.m_curDuplex = GrapeCity.ActiveReports.Design.Win.Internal.PrintEnumConverter.ToGdi(pageSettings.Duplex);
      this.m_curDefaultPaperSource =
        pageSettings.DefaultPaperSource;
      // The paper source is read only when the report does not use the default source, and a
      // source name is kept only for the Custom kind.
      if (!this.m_curDefaultPaperSource)
      {
        this.m_curPaperSource =
          GrapeCity.ActiveReports.Design.Win.Internal.PrintEnumConverter.ToGdi(pageSettings.PaperSource);
        if (this.m_curPaperSource == System.Drawing.Printing.PaperSourceKind.Custom)
        {
          this.m_curPaperSourceName =
            pageSettings.PaperSourceName;
        }
      }
    }/*PrinterSettingsSheet*/
    
    /// <summary>
    /// Item order in the collate and duplex lists must match the index switches in
    /// m_cbCollate_SelectedIndexChanged, m_cbDuplex_SelectedIndexChanged and Load.
    /// </summary>
    private void LocalizeComponent()
    {
      this.paperSize.Text =
        Resources.PrinterSettingsSheet_label1Text;
      this.width.Text = Resources.PrinterSettingsSheet_label2Text;
      this.height.Text =
        Resources.PrinterSettingsSheet_label3Text;
      this.label4.Text =
        Resources.PrinterSettingsSheet_label4Text;
      this.label5.Text =
        Resources.PrinterSettingsSheet_label5Text;
      this.label6.Text =
        Resources.PrinterSettingsSheet_label6Text;
      this.m_gbPreview.Text =
        Resources.PrinterSettingsSheet_m_gbPreviewText;
      this.m_rbnLandscape.Text =
        Resources.PrinterSettingsSheet_m_rbnLandscapeText;
      this.m_rbnPortrait.Text =
        Resources.PrinterSettingsSheet_m_rbnPortraitText;
      this.m_rbnDefault.Text =
        Resources.PrinterSettingsSheet_m_rbnDefaultText;
      this.m_gbOrientation.Text =
        Resources.PrinterSettingsSheet_m_gbOrientationText;
      this.m_cbCollate.Items.Clear();
      this.m_cbCollate.Items.AddRange(new object[]
      {
          Resources.m_cbCollate_Items,
          Resources.m_cbCollate_Items1,
          Resources.m_cbCollate_Items2
      });
      this.m_cbDuplex.Items.Clear();
      this.m_cbDuplex.Items.AddRange(new object[]
      {
          Resources.m_cbDuplex_Items,
          Resources.m_cbDuplex_Items1,
          Resources.m_cbDuplex_Items2,
          Resources.m_cbDuplex_Items3
      });
    }/*LocalizeComponent*/
    
    /// <summary>
    /// Builds the layout from resources. The numeric boxes use two decimals with a 0.01 step and a
    /// 10000 maximum, and start at 8.5 and 11. Leave is routed to the same handlers as
    /// ValueChanged, so leaving a box re-applies its value. The paper size and source combos get a
    /// single resource item that the lazy Initialize methods later clear.
    /// </summary>
    private void InitializeComponent()
    {
      System.ComponentModel.ComponentResourceManager resources =
        new System.ComponentModel.ComponentResourceManager(
          typeof(PrinterSettingsSheet));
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
      this.mainLayout = new System.Windows.Forms.TableLayoutPanel();
      ((System.ComponentModel.ISupportInitialize)(this.m_nudWidth)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.m_nudHeight)).BeginInit();
      this.m_gbOrientation.SuspendLayout();
      this.tableLayoutPanel2.SuspendLayout();
      ((System.ComponentModel.ISupportInitialize)(this.m_picPrinter)).BeginInit();
      this.mainLayout.SuspendLayout();
      this.SuspendLayout();
      resources.ApplyResources(this.paperSize, "paperSize");
      this.paperSize.Name = "paperSize";
      resources.ApplyResources(this.m_gbPreview, "m_gbPreview");
      this.m_gbPreview.Name = "m_gbPreview";
      this.mainLayout.SetRowSpan(this.m_gbPreview, 12);
      this.m_gbPreview.TabStop = false;
      resources.ApplyResources(this.m_cbPaperSize, "m_cbPaperSize");
      this.m_cbPaperSize.DropDownStyle =
        System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cbPaperSize.Items.AddRange(new object[]{resources.GetString("m_cbPaperSize.Items")});
      this.m_cbPaperSize.Name = "m_cbPaperSize";
      this.m_cbPaperSize.DropDown +=
        new System.EventHandler(this.m_cbPaperSize_DropDown);
      this.m_cbPaperSize.SelectedIndexChanged +=
        new System.EventHandler(this.m_cbPaperSize_SelectedIndexChanged);
      resources.ApplyResources(this.width, "width");
      this.width.Name = "width";
      resources.ApplyResources(this.height, "height");
      this.height.Name = "height";
      resources.ApplyResources(this.m_nudWidth, "m_nudWidth");
      this.m_nudWidth.DecimalPlaces = 2;
      this.m_nudWidth.Increment = new decimal(new int[]{1, 0, 0, 131072});
      this.m_nudWidth.Maximum = new decimal(new int[]{10000, 0, 0, 0});
      this.m_nudWidth.Name = "m_nudWidth";
      this.m_nudWidth.Value = new decimal(new int[]{85, 0, 0, 65536});
      this.m_nudWidth.ValueChanged +=
        new System.EventHandler(this.m_nudWidth_ValueChanged);
      this.m_nudWidth.Leave +=
        new System.EventHandler(this.m_nudWidth_ValueChanged);
      resources.ApplyResources(this.m_nudHeight, "m_nudHeight");
      this.m_nudHeight.DecimalPlaces = 2;
      this.m_nudHeight.Increment = new decimal(new int[]{1, 0, 0, 131072});
      this.m_nudHeight.Maximum = new decimal(new int[]{10000, 0, 0, 0});
      this.m_nudHeight.Name = "m_nudHeight";
      this.m_nudHeight.Value = new decimal(new int[]{11, 0, 0, 0});
      this.m_nudHeight.ValueChanged +=
        new System.EventHandler(this.m_nudHeight_ValueChanged);
      this.m_nudHeight.Leave +=
        new System.EventHandler(this.m_nudHeight_ValueChanged);
      resources.ApplyResources(this.m_gbOrientation, "m_gbOrientation");
      this.mainLayout.SetColumnSpan(this.m_gbOrientation, 2);
      this.m_gbOrientation.Controls.Add(this.tableLayoutPanel2);
      this.m_gbOrientation.Name = "m_gbOrientation";
      this.m_gbOrientation.TabStop = false;
      resources.ApplyResources(this.tableLayoutPanel2, "tableLayoutPanel2");
      this.tableLayoutPanel2.Controls.Add(this.m_rbnDefault, 1, 0);
      this.tableLayoutPanel2.Controls.Add(this.m_picPrinter, 0, 0);
      this.tableLayoutPanel2.Controls.Add(this.m_rbnPortrait, 1, 1);
      this.tableLayoutPanel2.Controls.Add(this.m_rbnLandscape, 1, 2);
      this.tableLayoutPanel2.Name = "tableLayoutPanel2";
      resources.ApplyResources(this.m_picPrinter, "m_picPrinter");
      this.m_picPrinter.Name = "m_picPrinter";
      this.tableLayoutPanel2.SetRowSpan(this.m_picPrinter, 3);
            this.m_picPrinter.TabStop = false;
      resources.ApplyResources(this.m_rbnLandscape, "m_rbnLandscape");
      this.m_rbnLandscape.Name = "m_rbnLandscape";
      this.m_rbnLandscape.CheckedChanged +=
        new System.EventHandler(this.m_rbnLandscape_CheckedChanged);
      resources.ApplyResources(this.m_rbnPortrait, "m_rbnPortrait");
      this.m_rbnPortrait.Name = "m_rbnPortrait";
      this.m_rbnPortrait.CheckedChanged +=
        new System.EventHandler(this.m_rbnPortrait_CheckedChanged);
      resources.ApplyResources(this.m_rbnDefault, "m_rbnDefault");
      this.m_rbnDefault.Checked = true;
      this.m_rbnDefault.Name = "m_rbnDefault";
      this.m_rbnDefault.TabStop = true;
      this.m_rbnDefault.CheckedChanged +=
        new System.EventHandler(this.m_rbnDefault_CheckedChanged);
      resources.ApplyResources(this.m_cbCollate, "m_cbCollate");
      this.m_cbCollate.DropDownStyle =
        System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cbCollate.Items.AddRange(new object[]
      {
          resources.GetString("m_cbCollate.Items"),
          resources.GetString("m_cbCollate.Items1"),
          resources.GetString("m_cbCollate.Items2")
      });
      this.m_cbCollate.Name = "m_cbCollate";
      this.m_cbCollate.SelectedIndexChanged +=
        new System.EventHandler(this.m_cbCollate_SelectedIndexChanged);
      resources.ApplyResources(this.label4, "label4");
      this.label4.Name = "label4";
      resources.ApplyResources(this.m_cbDuplex, "m_cbDuplex");
      this.m_cbDuplex.DropDownStyle =
        System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cbDuplex.Items.AddRange(new object[]
      {
          resources.GetString("m_cbDuplex.Items"),
          resources.GetString("m_cbDuplex.Items1"),
          resources.GetString("m_cbDuplex.Items2"),
          resources.GetString("m_cbDuplex.Items3")
      });
      this.m_cbDuplex.Name = "m_cbDuplex";
      this.m_cbDuplex.SelectedIndexChanged +=
        new System.EventHandler(this.m_cbDuplex_SelectedIndexChanged);
      resources.ApplyResources(this.label5, "label5");
      this.label5.Name = "label5";
      resources.ApplyResources(this.m_cbPaperSource, "m_cbPaperSource");
      this.m_cbPaperSource.DropDownStyle =
        System.Windows.Forms.ComboBoxStyle.DropDownList;
      this.m_cbPaperSource.Items.AddRange(new object[]{resources.GetString("m_cbPaperSource.Items")});
      this.m_cbPaperSource.Name = "m_cbPaperSource";
      this.m_cbPaperSource.SelectedIndexChanged +=
        new System.EventHandler(this.m_cbPaperSource_SelectedIndexChanged);
      this.m_cbPaperSource.DropDown +=
        new System.EventHandler(this.m_cbPaperSource_DropDown);
      resources.ApplyResources(this.label6, "label6");
      this.label6.Name = "label6";
      resources.ApplyResources(this.mainLayout, "mainLayout");
      this.mainLayout.Controls.Add(this.paperSize, 0, 0);
      this.mainLayout.Controls.Add(this.m_cbPaperSize, 1, 0);
      this.mainLayout.Controls.Add(this.m_gbPreview, 2, 0);
      this.mainLayout.Controls.Add(this.width, 0, 2);
      this.mainLayout.Controls.Add(this.m_nudWidth, 1, 2);
      this.mainLayout.Controls.Add(this.height, 0, 4);
      this.mainLayout.Controls.Add(this.m_nudHeight, 1, 4);
      this.mainLayout.Controls.Add(this.m_gbOrientation, 0, 6);
      this.mainLayout.Controls.Add(this.label4, 0, 8);
      this.mainLayout.Controls.Add(this.m_cbCollate, 1, 8);
      this.mainLayout.Controls.Add(this.label5, 0, 10);
      this.mainLayout.Controls.Add(this.m_cbDuplex, 1, 10);
      this.mainLayout.Controls.Add(this.label6, 0, 12);
      this.mainLayout.Controls.Add(this.m_cbPaperSource, 1, 12);
      this.mainLayout.Name = "mainLayout";
      this.Controls.Add(this.mainLayout);
      this.Name = "PrinterSettingsSheet";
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
    }/*InitializeComponent*/
    
    /// <summary>
    /// Selects the controls' entries to match the report's current PageSettings; each selection
    /// raises the matching handler, which updates the cur fields.
    /// </summary>
    private void PrinterSettingsSheet_Load(object sender, System.EventArgs e)
    {
      if (!this.m_bPaperSizeInitialized)
      {
        this.InitializePaperSize();
      }
      int someValue;
      
      if (this.report.PageSettings.DefaultPaperSize)
      {
        // Index 0 is treated as the printer-default paper throughout this control.
        this.m_cbPaperSize.SelectedIndex = 0;
      }
      else
      {
        System.Drawing.Printing.PaperSize size = null;
        
        int count = this.m_cbPaperSize.Items.Count;
        someValue = 0;
        // Scans for the first PaperSize whose kind matches the report; for Custom paper the name
        // must also match, so several custom entries can be told apart. With no match the loop
        // ends with someValue equal to count.
        for (; someValue < count; someValue++)
        {
          size = this.m_cbPaperSize.Items[someValue] as System.Drawing.Printing.PaperSize;
          if (size != null && size.Kind == GrapeCity.ActiveReports.Design.Win.Internal.PrintEnumConverter.ToGdi(this.report.PageSettings.PaperKind))
          {
            if (GrapeCity.ActiveReports.Design.Win.Internal.PrintEnumConverter.ToGdi(this.report.PageSettings.PaperKind) == System.Drawing.Printing.PaperKind.Custom)
            {
              if (size.PaperName == this.report.PageSettings.PaperName)
              {
                break;
              }
              
              continue;
            }
            
            break;
          }
        }
        
        // size still holds the last item scanned even without a match, so the index test is what
        // decides whether a match was found.
        if (count != someValue && size != null)
        {
          // For the generic custom paper, the report's own dimensions are written into the list
          // item in hundredths, rounded by +0.5: 8.268 in gives 826.8 + 0.5 = 827.3, stored as
          // 827.
          if (this.report.PageSettings.PaperKind == Printing.PaperKind.Custom && GrapeCity.ActiveReports.Design.Resources.CommonResources.CUSTOMPAPER == this.curPaperName)
          {
            size.Width = (int)(this.m_pagePreview.PageWidth * OneHundred + 0.5f);
            size.Height = (int)(this.m_pagePreview.PageHeight * OneHundred + 0.5f);
          }
          else
          {
            this.curPaperName = size.PaperName;
          }
          
          // Raises m_cbPaperSize_SelectedIndexChanged, which copies the item's size into the
          // preview and enables the boxes for custom paper.
          this.m_cbPaperSize.SelectedIndex = someValue;
        }
        else
        {
          this.m_cbPaperSize.SelectedIndex = 0;
          // An unmatched paper falls back to the default size in the sheet only; the report is
          // changed when Apply is called.
          this.curDefaultPaperSize = true;
        }
      }
      
      someValue = 0;
      // Maps the report's duplex value to the item order set up in LocalizeComponent; any other
      // value leaves index 0.
      switch (this.report.PageSettings.Duplex)
      {
        case Printing.Duplex.Default: 
          someValue = 0;
          break;
        
        case Printing.Duplex.Simplex: 
          someValue = 1;
          break;
        
        case Printing.Duplex.Horizontal: 
          someValue = 2;
          break;
        
        case Printing.Duplex.Vertical: 
          someValue = 3;
          break;
      }
      
      this.m_cbDuplex.SelectedIndex = someValue;
      // Relies on the PrinterCollate enum values matching the collate item order.
      this.m_cbCollate.SelectedIndex = (int)this.report.PageSettings.Collate;
      // Failures while listing or matching paper sources are swallowed so that orientation is
      // still set below.
      try
      {
        // Selecting index 0 runs the source handler, which marks the default source; a successful
        // match below replaces that choice.
        this.m_cbPaperSource.SelectedIndex = 0;
        this.InitializePaperSource();
        if (!this.report.PageSettings.DefaultPaperSource)
        {
          foreach (object item in this.m_cbPaperSource.Items)
          {
            if (item is System.Drawing.Printing.PaperSource)
            {
              // Sources are matched by kind, and Custom sources must also match by SourceName;
              // with no match the default entry stays selected.
              if (GrapeCity.ActiveReports.Design.Win.Internal.PrintEnumConverter.ToGdi(this.report.PageSettings.PaperSource) == ((System.Drawing.Printing.PaperSource)item).Kind)
              {
                if (GrapeCity.ActiveReports.Design.Win.Internal.PrintEnumConverter.ToGdi(this.report.PageSettings.PaperSource) != System.Drawing.Printing.PaperSourceKind.Custom)
                {
                  this.m_cbPaperSource.SelectedItem = item;
                  break;
                }
                
                if (this.report.PageSettings.PaperSourceName == ((System.Drawing.Printing.PaperSource)item).SourceName)
                {
                  this.m_cbPaperSource.SelectedItem = item;
                  break;
                }
              }
            }
          }
        }
      }
      catch (System.Exception)
      {
      }
      
      // Checking a radio button raises CheckedChanged, but the handlers act only when the
      // orientation differs from m_curPageOrientation, which the constructor already set, so only
      // the buttons change here.
      switch (this.report.PageSettings.Orientation)
      {
        case GrapeCity.ActiveReports.Document.Section.PageOrientation.Default: 
          this.m_rbnDefault.Checked = true;
          break;
        
        case GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait: 
          this.m_rbnPortrait.Checked = true;
          break;
        
        case GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape: 
          this.m_rbnLandscape.Checked = true;
          break;
      }
    }/*PrinterSettingsSheet_Load*/
    
    /// <summary>
    /// Each orientation handler acts only when its button becomes checked and the orientation
    /// actually changes; the unchecked button's event is ignored.
    /// </summary>
    private void m_rbnDefault_CheckedChanged(object sender, System.EventArgs e)
    {
      if (this.m_curPageOrientation != GrapeCity.ActiveReports.Document.Section.PageOrientation.Default)
      {
        if (this.m_rbnDefault.Checked)
        {
          this.m_curPageOrientation =
            GrapeCity.ActiveReports.Document.Section.PageOrientation.Default;
          this.UpdateWidthHeight();
        }
      }
    }/*m_rbnDefault_CheckedChanged*/
    
    private void m_rbnPortrait_CheckedChanged(object sender, System.EventArgs e)
    {
      if (this.m_curPageOrientation != GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait)
      {
        if (this.m_rbnPortrait.Checked)
        {
          this.m_curPageOrientation =
            GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait;
          this.UpdateWidthHeight();
        }
      }
    }/*m_rbnPortrait_CheckedChanged*/
    
    /// <summary>
    /// Same as the other orientation handlers, but any exception from updating the boxes is
    /// swallowed.
    /// </summary>
    private void m_rbnLandscape_CheckedChanged(object sender, System.EventArgs e)
    {
      try
      {
        if (this.m_curPageOrientation != GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape)
        {
          if (this.m_rbnLandscape.Checked)
          {
            this.m_curPageOrientation =
              GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
            this.UpdateWidthHeight();
          }
        }
      }
      catch (System.Exception)
      {
      }
    }/*m_rbnLandscape_CheckedChanged*/
    
    /// <summary>
    /// Shows the preview's dimensions in the numeric boxes, swapping them for Landscape; Default is
    /// shown like Portrait. For example, PageWidth 8.5 and PageHeight 11 in Landscape give width 11
    /// and height 8.5.
    /// </summary>
    private void UpdateWidthHeight()
    {
      float pos0 = this.m_pagePreview.PageWidth;
      float pos1 = this.m_pagePreview.PageHeight;
      
      // In metric design units the values are multiplied by DesignSettings.CmToInch; the numeric
      // handlers divide by it to go back.
      if (GrapeCity.ActiveReports.Design.Win.Internal.DesignSettings.DesignUnits == MeasurementUnits.Metric)
      {
        pos0 *= GrapeCity.ActiveReports.Design.Win.Internal.DesignSettings.CmToInch;
        
        pos1 *= GrapeCity.ActiveReports.Design.Win.Internal.DesignSettings.CmToInch;
      }
      
      if (m_curPageOrientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape)
      {
        this.m_pagePreview.Landscape = true;
      }
      else
      {
        this.m_pagePreview.Landscape = false;
      }
      
      // Setting Value throws when the converted value is outside the box's range (0 to 10000); the
      // box then keeps its previous value.
      try
      {
        if (m_curPageOrientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape)
        {
          this.m_nudWidth.Value = (decimal)pos1;
          this.m_nudHeight.Value = (decimal)pos0;
        }
        else
        {
          this.m_nudWidth.Value = (decimal)pos0;
          this.m_nudHeight.Value = (decimal)pos1;
        }
      }
      catch (System.Exception)
      {
      }
    }/*UpdateWidthHeight*/
    
    /// <summary>
    /// Copies the chosen paper's size into the preview and records whether the default, a named or
    /// a custom paper is chosen.
    /// </summary>
    private void m_cbPaperSize_SelectedIndexChanged(
      object sender,
      System.EventArgs e)
    {
      if (this.m_bSelectGuard)
      {
        return;
      }
      
      try
      {
        System.Drawing.Printing.PaperSize paperSize =
          this.m_cbPaperSize.SelectedItem as System.Drawing.Printing.PaperSize;
        
        if (paperSize != null)
        {
          // The guard makes the box handlers triggered by UpdateWidthHeight return at once, so
          // they don't write rounded box values back into the selected PaperSize.
          this.m_bSelectGuard = true;
          try
          {
            try
            {
              // Hundredths of an inch to preview units: 1100 / 100 = 11.
              this.m_pagePreview.PageWidth =
                paperSize.Width / OneHundred;
              this.m_pagePreview.PageHeight =
                paperSize.Height / OneHundred;
              this.UpdateWidthHeight();
            }
            catch (System.Exception ex)
            {
              MessageBox.Show(ex.ToString());
            }
          }
          finally
          {
            this.m_bSelectGuard = false;
          }
          
          // Index 0 stands for the printer-default size, so no kind or name is recorded for it.
          if (this.m_cbPaperSize.SelectedIndex == 0)
          {
            this.curDefaultPaperSize = true;
          }
          else
          {
            System.Drawing.Printing.PaperSize actual_paperSize =
              (System.Drawing.Printing.PaperSize)
                this.m_cbPaperSize.SelectedItem;
            
            if (actual_paperSize != null)
            {
              this.curDefaultPaperSize = false;
              this.curPaperKind = actual_paperSize.Kind;
              this.curPaperName = actual_paperSize.PaperName;
            }
            else
            {
              this.curDefaultPaperSize = true;
            }
          }
        }
        else
        {
          this.curDefaultPaperSize = true;
        }
        
        // Width and height stay editable only for a non-default paper that is the generic custom
        // paper, both by name and by kind.
        bool sizeEditable = !curDefaultPaperSize && this
          .IsCustomPaperSize;
        this.m_nudWidth.Enabled = sizeEditable;
        this.m_nudHeight.Enabled = sizeEditable;
      }
      catch (System.Exception ex)
      {
        MessageBox.Show(ex.ToString());
      }
    }/*m_cbPaperSize_SelectedIndexChanged*/
    
    
    /// <summary>
    /// Indices outside 0 to 2, such as -1 when nothing is selected, leave m_curCollate unchanged.
    /// </summary>
    private void m_cbCollate_SelectedIndexChanged(
      object sender,
      System.EventArgs e)
    {
      switch (this.m_cbCollate.SelectedIndex)
      {
        case 0: 
          this.m_curCollate = GrapeCity.ActiveReports.PageSettings.PrinterCollate.Default;
          break;
        
        case 1: 
          this.m_curCollate = GrapeCity.ActiveReports.PageSettings.PrinterCollate.Collate;
          break;
        
        case 2: 
          this.m_curCollate = GrapeCity.ActiveReports.PageSettings.PrinterCollate.DontCollate;
          break;
      }
    }/*m_cbCollate_SelectedIndexChanged*/
    
    /// <summary>
    /// Indices outside 0 to 3 leave m_curDuplex unchanged.
    /// </summary>
    private void m_cbDuplex_SelectedIndexChanged(
      object sender,
      System.EventArgs e)
    {
      switch (this.m_cbDuplex.SelectedIndex)
      {
        case 0: 
          this.m_curDuplex = System.Drawing.Printing.Duplex.Default;
          break;
        
        case 1: 
          this.m_curDuplex = System.Drawing.Printing.Duplex.Simplex;
          break;
        
        case 2: 
          this.m_curDuplex = System.Drawing.Printing.Duplex.Horizontal;
          break;
        
        case 3: 
          this.m_curDuplex = System.Drawing.Printing.Duplex.Vertical;
          break;
      }
    }/*m_cbDuplex_SelectedIndexChanged*/
    
    /// <summary>
    /// Index 0 and any item that is not a PaperSource, such as the default string, mean the default
    /// source; SourceName is kept only for Custom sources.
    /// </summary>
    private void m_cbPaperSource_SelectedIndexChanged(
      object sender,
      System.EventArgs e)
    {
      if (this.m_cbPaperSource.SelectedIndex == 0)
      {
        this.m_curDefaultPaperSource = true;
      }
      else
      {
        if (this.m_cbPaperSource.SelectedItem is System.Drawing.Printing.PaperSource)
        {
          this.m_curDefaultPaperSource = false;
          this.m_curPaperSource = ((System.Drawing.Printing.PaperSource)this.m_cbPaperSource.SelectedItem).Kind;
          if (this.m_curPaperSource == System.Drawing.Printing.PaperSourceKind.Custom)
          {
            this.m_curPaperSourceName = ((System.Drawing.Printing.PaperSource)this.m_cbPaperSource.SelectedItem).SourceName;
          }
          else
          {
            this.m_curPaperSourceName = "";
          }
        }
        else
        {
          this.m_curDefaultPaperSource = true;
        }
      }
    }/*m_cbPaperSource_SelectedIndexChanged*/
    
    /// <summary>
    /// Runs on value change and on Leave, writing the width box back to the preview and, for custom
    /// paper, into the selected PaperSize.
    /// </summary>
    private void m_nudWidth_ValueChanged(object sender, System.EventArgs e)
    {
      if (this.m_bSelectGuard)
      {
        return;
      }
      
      this.m_bSelectGuard = true;
      if (!this.m_bPaperSizeInitialized)
      {
        this.InitializePaperSize();
      }
      
      // Acts only when the paper list has at least one item.
      if (this.m_cbPaperSize.Items.Count - 1 > -1)
      {
        System.Drawing.Printing.PaperSize item1 =
          this.m_cbPaperSize.SelectedItem as System.Drawing.Printing.PaperSize;
        
        float pos0 = (float)this.m_nudWidth.Value;
        // Undoes the metric scaling applied in UpdateWidthHeight, so the preview stays in the
        // units of the report.
        if (GrapeCity.ActiveReports.Design.Win.Internal.DesignSettings.DesignUnits == MeasurementUnits.Metric)
        {
          pos0 /= GrapeCity.ActiveReports.Design.Win.Internal.DesignSettings.CmToInch;
        }
        // In Landscape the width box shows the paper's height, so it writes PageHeight; e.g.
        // typing 11.69 stores 1169 (1169 + 0.5 truncated) as the item's Height.
        if (this.m_pagePreview.Landscape)
        {
          this.m_pagePreview.PageHeight = pos0;
          if (item1 != null && this.IsCustomPaperSize)
          {
            item1.Height = (int)(pos0 * OneHundred + 0.5f);
          }
        }
        else
        {
          this.m_pagePreview.PageWidth = pos0;
          if (item1 != null && this.IsCustomPaperSize)
          {
            item1.Width = (int)(pos0 * OneHundred + 0.5f);
          }
        }
      }
      
      this.m_bSelectGuard = false;
    }/*m_nudWidth_ValueChanged*/
    
    /// <summary>
    /// Mirror of m_nudWidth_ValueChanged: in Landscape the height box maps to the paper's width.
    /// </summary>
    private void m_nudHeight_ValueChanged(object sender, System.EventArgs e)
    {
      if (this.m_bSelectGuard)
      {
        return;
      }
      
      this.m_bSelectGuard = true;
      if (!this.m_bPaperSizeInitialized)
      {
        this.InitializePaperSize();
      }
      
      if (this.m_cbPaperSize.Items.Count - 1 > -1)
      {
        // Here a direct cast is used where the width handler uses "as"; an item that is not a
        // PaperSize throws instead of giving null.
        System.Drawing.Printing.PaperSize item1 = (System.Drawing.Printing.PaperSize)this.m_cbPaperSize.SelectedItem;
        
        float pos0 = (float)this.m_nudHeight.Value;
        if (GrapeCity.ActiveReports.Design.Win.Internal.DesignSettings.DesignUnits == MeasurementUnits.Metric)
        {
          pos0 /= GrapeCity.ActiveReports.Design.Win.Internal.DesignSettings.CmToInch;
        }
        if (this.m_pagePreview.Landscape)
        {
          this.m_pagePreview.PageWidth = pos0;
          if (item1 != null && this.IsCustomPaperSize)
          {
            item1.Width = (int)(pos0 * OneHundred + 0.5f);
          }
        }
        else
        {
          this.m_pagePreview.PageHeight = pos0;
          if (item1 != null && this.IsCustomPaperSize)
          {
            item1.Height = (int)(pos0 * OneHundred + 0.5f);
          }
        }
      }
      
      this.m_bSelectGuard = false;
    }/*m_nudHeight_ValueChanged*/
    
    /// <summary>
    /// Exposes the preview so other code can read or change margins and gutter shown on it.
    /// </summary>
    internal MiniPagePreview PagePreview
    {
      get
      {
        return this.m_pagePreview;
      }
    }/*PagePreview*/
    
    /// <summary>
    /// Replaces the designer placeholder with PaperSize objects from PaperSizeService, shown by
    /// PaperName. RawKind is copied from the service's kind so that the Kind comparisons in Load
    /// and in the paper-size handler work.
    /// </summary>
    private void InitializePaperSize()
    {
      if (this.m_bPaperSizeInitialized || this.report == null)
      {
        return;
      }
      
      // A wait cursor is shown because filling the list can be slow.
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
      this.m_cbPaperSize.Items.Clear();
      this.m_cbPaperSize.DisplayMember = "PaperName";
      var someValue =
        Win.Internal.PaperSizeService.GetPaperSizes(true, false)
          .Select(
            paper =>
              new System.Drawing.Printing.PaperSize
                  (paper.PaperName, Convert.ToInt32
                    (paper.Width), Convert.ToInt32(paper.Height))
                {RawKind = (int)paper.PaperKind}).ToArray();
      this.m_cbPaperSize.Items.AddRange(someValue);
      this.m_bPaperSizeInitialized = true;
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
    }/*InitializePaperSize*/
    
    /// <summary>
    /// Lists "printer default" first (index 0) and then the sources reported by a new
    /// PrintDocument's printer settings; if that enumeration throws, only the default entry
    /// remains.
    /// </summary>
    private void InitializePaperSource()
    {
      if (this.m_bPaperSourceInitialized || this.report == null)
      {
        return;
      }
      
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
      this.m_cbPaperSource.Items.Clear();
      this.m_cbPaperSource.Items.Add(GrapeCity.ActiveReports.Design.Win.Internal.PaperSizeService.PrinterDefaultString);
      
      try
      {
        using (System.Drawing.Printing.PrintDocument doc = new System.Drawing.Printing.PrintDocument())
        {
          foreach (System.Drawing.Printing.PaperSource paperSource in 
            doc.PrinterSettings.PaperSources)
          {
            this.m_cbPaperSource.Items.Add(paperSource);
          }
        }
      }
      catch (System.Exception)
      {
      }
      
      // String items ignore DisplayMember and show as themselves, so the default entry displays
      // its own text.
      this.m_cbPaperSource.DisplayMember = "SourceName";
      this.m_bPaperSourceInitialized = true;
      // Selecting index 0 runs the source handler, which resets the current source to the default.
      this.m_cbPaperSource.SelectedIndex = 0;
      System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
    }/*InitializePaperSource*/
    
    /// <summary>
    /// Fills the lists only when the user opens them, if Load or a box change has not done so
    /// already.
    /// </summary>
    private void m_cbPaperSize_DropDown(
      object sender,
      System.EventArgs e)
    {
      this.InitializePaperSize();
    }/*m_cbPaperSize_DropDown*/
    
    private void m_cbPaperSource_DropDown(
      object sender,
      System.EventArgs e)
    {
      this.InitializePaperSource();
    }/*m_cbPaperSource_DropDown*/
    
    /// <summary>
    /// Builds a new PageSettings instead of editing the existing one. Margins, mirror margins and
    /// gutter are taken from the report unchanged, and the rest comes from the cur fields. It
    /// returns true whenever it returns.
    /// </summary>
    public bool Apply()
    {
      GrapeCity.ActiveReports.PageSettings orig = this.report.PageSettings;
      
      // Assigning through the property descriptor rather than the setter lets a sited report raise
      // component change notifications in the designer.
      System.ComponentModel.PropertyDescriptor prop =
        System.ComponentModel.TypeDescriptor.GetProperties(
          typeof(SectionReport))["PageSettings"];
      
      if (prop != null)
      {
        var settings = new GrapeCity.ActiveReports.PageSettings()
        {
          Margins = orig.Margins,
          MirrorMargins = orig.MirrorMargins,
          Gutter = orig.Gutter,
          Collate = this.m_curCollate,
          Duplex =
            GrapeCity.ActiveReports.Design.Win.Internal.PrintEnumConverter
              .ToCommon(this.m_curDuplex),
          DefaultPaperSource = this.m_curDefaultPaperSource,
          Orientation = this.m_curPageOrientation
        };
        // PaperSource and PaperSourceName are set only for a non-default source, and the name only
        // for Custom.
        if (!this.m_curDefaultPaperSource)
        {
          settings.PaperSource =
            GrapeCity.ActiveReports.Design.Win.Internal.PrintEnumConverter
              .ToCommon(this.m_curPaperSource);
          if (this.m_curPaperSource ==
            System.Drawing.Printing.PaperSourceKind.Custom)
          {
            settings.PaperSourceName = this
              .m_curPaperSourceName;
          }
        }
        
        settings.DefaultPaperSize =
          this.curDefaultPaperSize;
        if (!this.curDefaultPaperSize)
        {
          settings.PaperKind =
            GrapeCity.ActiveReports.Design.Win.Internal.PrintEnumConverter
              .ToCommon(this.curPaperKind);
          // Width, height and name are written only for Custom paper; for standard kinds the kind
          // alone defines the size.
          if (this.curPaperKind ==
            System.Drawing.Printing.PaperKind.Custom)
          {
            settings.PaperWidth =
              this.m_pagePreview.PageWidth;
            settings.PaperHeight =
              this.m_pagePreview.PageHeight;
            
            settings.PaperName =
              this.curPaperName;
          }
        }
        
        prop.SetValue(this.report, settings);
      }
      
      return true;
    }/*Apply*/
    
    /// <summary>
    /// True only when both the name equals PaperSizeService.CustomPaperString (case-sensitive
    /// compare) and the kind is Custom; "&amp;" evaluates both sides.
    /// </summary>
    internal bool IsCustomPaperSize
    {
      get
      {
        return (System.String.Compare(
            this.curPaperName,
            GrapeCity.ActiveReports.Design.Win.Internal.PaperSizeService
              .CustomPaperString) == 0 & this.curPaperKind ==
          System.Drawing.Printing.PaperKind.Custom);
      }
    }/*IsCustomPaperSize*/
    
    /// <summary>
    /// These return the boxes' displayed values, which are swapped in Landscape and scaled in
    /// metric units, not the preview's dimensions.
    /// </summary>
    internal bool PaperWidthEnabled
    {
      get
      {
        return this.m_nudWidth.Enabled;
      }
    }/*PaperWidthEnabled*/
    
    internal float PaperWidth
    {
      get
      {
        return (float)this.m_nudWidth.Value;
      }
    }/*PaperWidth*/
    
    internal bool PaperHeightEnabled
    {
      get
      {
        return this.m_nudHeight.Enabled;
      }
    }/*PaperHeightEnabled*/
    
    internal float PaperHeight
    {
      get
      {
        return (float)this.m_nudHeight.Value;
      }
    }/*PaperHeight*/
    
    /// <summary>
    /// Reads the radio buttons, not m_curPageOrientation; throws when none is checked.
    /// </summary>
    [
    System.ComponentModel.DesignerSerializationVisibility(
      System.ComponentModel.DesignerSerializationVisibility.Visible)]
    internal GrapeCity.ActiveReports.Document.Section.PageOrientation PageOrientation
    {
      get
      {
        if (this.m_rbnDefault.Checked)
        {
          return GrapeCity.ActiveReports.Document.Section.PageOrientation.Default;
        }
        else if (this.m_rbnLandscape.Checked)
        {
          return GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
        }
        else if (this.m_rbnPortrait.Checked)
        {
          return GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait;
        }
        
        throw new System.ApplicationException("Orientation is not initialized");
      }
      // Checking a button raises its CheckedChanged handler, which updates m_curPageOrientation
      // and swaps the boxes.
      set
      {
        switch (value)
        {
          case GrapeCity.ActiveReports.Document.Section.PageOrientation.Default: 
            this.m_rbnDefault.Checked = true;
            break;
          
          case GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait: 
            this.m_rbnPortrait.Checked = true;
            break;
          
          case GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape: 
            this.m_rbnLandscape.Checked = true;
            break;
        }
      }
    }/*PageOrientation*/
    
    /// <summary>
    /// Copies the combo items into a new PaperSizeCollection; every item must be a PaperSize, so
    /// the list must already be filled by InitializePaperSize.
    /// </summary>
    internal System.Drawing.Printing.PrinterSettings.PaperSizeCollection
      PaperSizes
    {
      get
      {
        System.Drawing.Printing.PaperSize[] arr =
          new System.Drawing.Printing.PaperSize[this.m_cbPaperSize.
            Items.Count];
        
        this.m_cbPaperSize.Items.CopyTo(arr, 0);
        return new System.Drawing.Printing.PrinterSettings.PaperSizeCollection(arr);
      }
    }/*PaperSizes*/
    
    [
    System.ComponentModel.DesignerSerializationVisibility(
      System.ComponentModel.DesignerSerializationVisibility.Visible)]
    internal System.Drawing.Printing.PaperSize PaperSize
    {
      // Getter casts directly; the setter selects the item when it is in the list, which runs the
      // paper-size handler.
      get
      {
        return (System.Drawing.Printing.PaperSize)this.m_cbPaperSize.
          SelectedItem;
      }
      set
      {
        this.m_cbPaperSize.SelectedItem = value;
      }
    }/*PaperSize*/
    
    /// <summary>
    /// The first list item, which this control treats as the printer-default size.
    /// </summary>
    internal System.Drawing.Printing.PaperSize DefaultPaperSize
    {
      get
      {
        return (System.Drawing.Printing.PaperSize)this.m_cbPaperSize
          .Items[0];
      }
    }/*DefaultPaperSize*/
  }/*PrinterSettingsSheet*/
}/*GrapeCity.ActiveReports.Design.ArDesigner.Dialogs*/
