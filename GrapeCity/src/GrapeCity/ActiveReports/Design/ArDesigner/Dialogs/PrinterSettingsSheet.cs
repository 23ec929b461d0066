/*
 * Edits a section report's printer page settings and writes them back only when Apply is called.
 * These settings are paper size, custom width and height, orientation, collate, duplex and paper
 * source. The constructor copies the report's PageSettings into pending fields and a
 * MiniPagePreview. The Load handler then fills and selects the combo boxes, and each control's
 * handler updates the pending fields. Paper sizes and sources are queried from the printer lazily:
 * on Load, on first drop-down or on the first spinner change. m_bSelectGuard keeps the paper size
 * list and the width and height spinners from feeding changes back into each other, while the
 * preview's PageWidth and PageHeight, in portrait inches, are the shared source for the displayed
 * dimensions.
 */
using System;
using GrapeCity.ActiveReports.Viewer.Win.Internal;
using PaperEnumConverter = GrapeCity.ActiveReports.Design.PrinterExt;
using System.Windows.Forms;
using System.Drawing;

using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Document;
using DesignerDefaults2 = GrapeCity.ActiveReports.Design.PaperSizesDesignerContext;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	/// <summary>
	/// Summary description for PrinterSettingsSheet.
	/// </summary>
	internal class PrinterSettingsSheet : UserControl
	{
		/// <summary>
		/// Factor between System.Drawing PaperSize units (hundredths of an inch) and the inch
		/// values held by the preview.
		/// </summary>
		private const float OneHundred = 100f;

		#region Member Variables

		/// <summary>
		/// Pending paper selection; with curPaperKind it decides IsCustomPaperSize, and Apply
		/// writes the name only for a Custom kind.
		/// </summary>
		string curPaperName;
		System.Drawing.Printing.PaperKind curPaperKind;
		PageOrientation m_curPageOrientation;
		PageSettings.PrinterCollate m_curCollate;
		System.Drawing.Printing.Duplex m_curDuplex;
		System.Drawing.Printing.PaperSourceKind m_curPaperSource;
		Label paperSize;
		readonly SectionReport report;
		bool m_bSwitchingOrientation;
		string m_curPaperSourceName;
		/// <summary>
		/// When true, Apply writes DefaultPaperSize and leaves paper kind and size unset; it
		/// becomes true whenever index 0 or a non-PaperSize item is chosen.
		/// </summary>
		bool curDefaultPaperSize;
		bool m_curDefaultPaperSource;
        GroupBox m_gbPreview;
        /// <summary>
        /// Set while a paper size or spinner handler changes the other controls, so the events
        /// those changes raise return at once.
        /// </summary>
        bool m_bSelectGuard;
		/// <summary>
		/// Lazy-load flags: each printer list is built once, then later requests return at once.
		/// </summary>
		bool m_bPaperSizeInitialized;
		bool m_bPaperSourceInitialized;
		/// <summary>
		/// Holds the page width and height in inches, in portrait terms; UpdateWidthHeight swaps
		/// them for landscape display and Apply reads them for Custom paper.
		/// </summary>
		readonly MiniPagePreview m_pagePreview;
        ComboBox m_cbPaperSize;
        Label width;
        Label height;
        NumericUpDown m_nudWidth;
        NumericUpDown m_nudHeight;
        GroupBox m_gbOrientation;
        RadioButton m_rbnDefault;
        RadioButton m_rbnPortrait;
        RadioButton m_rbnLandscape;
        PictureBox m_picPrinter;
        Label label4;
        Label label5;
        Label label6;
        ComboBox m_cbCollate;
        ComboBox m_cbDuplex;
        TableLayoutPanel mainLayout;
        TableLayoutPanel tableLayoutPanel2;
        ComboBox m_cbPaperSource;
		#endregion

		#region Init

		public PrinterSettingsSheet(SectionReport a)
		{
			InitializeComponent();
			Font = Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			LocalizeComponent();
			report = a;
			var pageSettings = report.PageSettings;
			// Scales the printer picture's margin, image and minimum size to the current screen
			// DPI, as is done for the preview's location and size below.
			m_picPrinter.Margin = new Padding(DpiScaler.ScaleToCurrentDpiX(m_picPrinter.Margin.Left), DpiScaler.ScaleToCurrentDpiX(m_picPrinter.Margin.Top), DpiScaler.ScaleToCurrentDpiX(m_picPrinter.Margin.Right), DpiScaler.ScaleToCurrentDpiX(m_picPrinter.Margin.Bottom));
			m_picPrinter.Image = m_picPrinter.Image.ScaleToCurrentDpi(m_picPrinter.Image.Size);
			m_picPrinter.MinimumSize = m_picPrinter.MinimumSize.ScaleToCurrentDpi();
			m_pagePreview = new MiniPagePreview();
			m_pagePreview.Location = new Point(8 , 16).ScaleToCurrentDpi();
			m_pagePreview.MirrorMargins = pageSettings.MirrorMargins;
			m_pagePreview.Name = "m_pagePreview";
			m_pagePreview.Size = new Size(144 , 138).ScaleToCurrentDpi();
			m_pagePreview.TabIndex = 12;
			m_pagePreview.TabStop = false;
			m_pagePreview.Landscape = pageSettings.Orientation == PageOrientation.Landscape;
			m_gbPreview.Controls.Add(m_pagePreview);
			//set defaults
			float Gutter = pageSettings.Gutter;
			// The gutter is copied only when it is positive and below the preview's MaxGutter; a
			// gutter of 0, or one equal to MaxGutter, leaves the preview's own value.
			if ( Gutter > 0 && ( m_pagePreview.MaxGutter - Gutter ) > 0 )
				m_pagePreview.Gutter = Gutter;
			m_curPageOrientation = pageSettings.Orientation;
			curDefaultPaperSize = pageSettings.DefaultPaperSize;
			curPaperKind = pageSettings.PaperKind.ToGdi();
			m_pagePreview.PageWidth = pageSettings.PaperWidth;
			m_pagePreview.PageHeight = pageSettings.PaperHeight;
			// Setting the spinners here raises their ValueChanged handlers; since report is
			// already assigned, they load the paper size list during construction.
			UpdateWidthHeight();
			curPaperName = pageSettings.PaperName;
			m_curCollate = pageSettings.Collate;
			m_curDuplex = pageSettings.Duplex.ToGdi();
			m_curDefaultPaperSource = pageSettings.DefaultPaperSource;
			// The paper source kind, and for Custom its name, are read only for a non-default
			// source.
			if ( !m_curDefaultPaperSource )
			{
				m_curPaperSource = pageSettings.PaperSource.ToGdi();
				if ( m_curPaperSource == System.Drawing.Printing.PaperSourceKind.Custom )
					m_curPaperSourceName = pageSettings.PaperSourceName;
			}
		}
		/// <summary>
		/// Replaces designer texts and the collate and duplex item lists with localized resources;
		/// the item order must match the index switches in Load and in the collate and duplex
		/// handlers.
		/// </summary>
		private void LocalizeComponent()
		{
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

			m_cbCollate.Items.Clear();
			m_cbCollate.Items.AddRange(new object[] {
				Resources.m_cbCollate_Items,
				Resources.m_cbCollate_Items1,
				Resources.m_cbCollate_Items2
			});

			m_cbDuplex.Items.Clear();
			m_cbDuplex.Items.AddRange(new object[] {
				Resources.m_cbDuplex_Items,
				Resources.m_cbDuplex_Items1,
				Resources.m_cbDuplex_Items2,
				Resources.m_cbDuplex_Items3
			});
		}
		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrinterSettingsSheet));
            paperSize = new System.Windows.Forms.Label();
            m_gbPreview = new System.Windows.Forms.GroupBox();
            m_cbPaperSize = new System.Windows.Forms.ComboBox();
            width = new System.Windows.Forms.Label();
            height = new System.Windows.Forms.Label();
            m_nudWidth = new System.Windows.Forms.NumericUpDown();
            m_nudHeight = new System.Windows.Forms.NumericUpDown();
            m_gbOrientation = new System.Windows.Forms.GroupBox();
            tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            m_rbnDefault = new System.Windows.Forms.RadioButton();
            m_picPrinter = new System.Windows.Forms.PictureBox();
            m_rbnPortrait = new System.Windows.Forms.RadioButton();
            m_rbnLandscape = new System.Windows.Forms.RadioButton();
            m_cbCollate = new System.Windows.Forms.ComboBox();
            label4 = new System.Windows.Forms.Label();
            m_cbDuplex = new System.Windows.Forms.ComboBox();
            label5 = new System.Windows.Forms.Label();
            m_cbPaperSource = new System.Windows.Forms.ComboBox();
            label6 = new System.Windows.Forms.Label();
            mainLayout = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)m_nudWidth).BeginInit();
            ((System.ComponentModel.ISupportInitialize)m_nudHeight).BeginInit();
            m_gbOrientation.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)m_picPrinter).BeginInit();
            mainLayout.SuspendLayout();
            SuspendLayout();
            // 
            // paperSize
            // 
            resources.ApplyResources(paperSize, "paperSize");
            paperSize.Name = "paperSize";
            // 
            // m_gbPreview
            // 
            resources.ApplyResources(m_gbPreview, "m_gbPreview");
            m_gbPreview.Name = "m_gbPreview";
            mainLayout.SetRowSpan(m_gbPreview, 12);
            m_gbPreview.TabStop = false;
            // 
            // m_cbPaperSize
            // 
            resources.ApplyResources(m_cbPaperSize, "m_cbPaperSize");
            m_cbPaperSize.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_cbPaperSize.Items.AddRange(new object[] { resources.GetString("m_cbPaperSize.Items") });
            m_cbPaperSize.Name = "m_cbPaperSize";
            m_cbPaperSize.DropDown += new System.EventHandler(m_cbPaperSize_DropDown);
            m_cbPaperSize.SelectedIndexChanged += new System.EventHandler(m_cbPaperSize_SelectedIndexChanged);
            // 
            // width
            // 
            resources.ApplyResources(width, "width");
            width.Name = "width";
            // 
            // height
            // 
            resources.ApplyResources(height, "height");
            height.Name = "height";
            // 
            // m_nudWidth
            // 
            resources.ApplyResources(m_nudWidth, "m_nudWidth");
            m_nudWidth.DecimalPlaces = 2;
            m_nudWidth.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            m_nudWidth.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            m_nudWidth.Name = "m_nudWidth";
            m_nudWidth.Value = new decimal(new int[] { 85, 0, 0, 65536 });
            m_nudWidth.ValueChanged += new System.EventHandler(m_nudWidth_ValueChanged);
            m_nudWidth.Leave += new System.EventHandler(m_nudWidth_ValueChanged);
            // 
            // m_nudHeight
            // 
            resources.ApplyResources(m_nudHeight, "m_nudHeight");
            m_nudHeight.DecimalPlaces = 2;
            m_nudHeight.Increment = new decimal(new int[] { 1, 0, 0, 131072 });
            m_nudHeight.Maximum = new decimal(new int[] { 10000, 0, 0, 0 });
            m_nudHeight.Name = "m_nudHeight";
            m_nudHeight.Value = new decimal(new int[] { 11, 0, 0, 0 });
            m_nudHeight.ValueChanged += new System.EventHandler(m_nudHeight_ValueChanged);
            m_nudHeight.Leave += new System.EventHandler(m_nudHeight_ValueChanged);
            // 
            // m_gbOrientation
            // 
            resources.ApplyResources(m_gbOrientation, "m_gbOrientation");
            mainLayout.SetColumnSpan(m_gbOrientation, 2);
            m_gbOrientation.Controls.Add(tableLayoutPanel2);
            m_gbOrientation.Name = "m_gbOrientation";
            m_gbOrientation.TabStop = false;
            // 
            // tableLayoutPanel2
            // 
            resources.ApplyResources(tableLayoutPanel2, "tableLayoutPanel2");
            tableLayoutPanel2.Controls.Add(m_rbnDefault, 1, 0);
            tableLayoutPanel2.Controls.Add(m_picPrinter, 0, 0);
            tableLayoutPanel2.Controls.Add(m_rbnPortrait, 1, 1);
            tableLayoutPanel2.Controls.Add(m_rbnLandscape, 1, 2);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            // 
            // m_rbnDefault
            // 
            resources.ApplyResources(m_rbnDefault, "m_rbnDefault");
            m_rbnDefault.Checked = true;
            m_rbnDefault.Name = "m_rbnDefault";
            m_rbnDefault.TabStop = true;
            m_rbnDefault.CheckedChanged += new System.EventHandler(m_rbnDefault_CheckedChanged);
            // 
            // m_picPrinter
            // 
            resources.ApplyResources(m_picPrinter, "m_picPrinter");
            m_picPrinter.Name = "m_picPrinter";
            tableLayoutPanel2.SetRowSpan(m_picPrinter, 3);
            m_picPrinter.TabStop = false;
            // 
            // m_rbnPortrait
            // 
            resources.ApplyResources(m_rbnPortrait, "m_rbnPortrait");
            m_rbnPortrait.Name = "m_rbnPortrait";
            m_rbnPortrait.CheckedChanged += new System.EventHandler(m_rbnPortrait_CheckedChanged);
            // 
            // m_rbnLandscape
            // 
            resources.ApplyResources(m_rbnLandscape, "m_rbnLandscape");
            m_rbnLandscape.Name = "m_rbnLandscape";
            m_rbnLandscape.CheckedChanged += new System.EventHandler(m_rbnLandscape_CheckedChanged);
            // 
            // m_cbCollate
            // 
            resources.ApplyResources(m_cbCollate, "m_cbCollate");
            m_cbCollate.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_cbCollate.Items.AddRange(new object[] { resources.GetString("m_cbCollate.Items"), resources.GetString("m_cbCollate.Items1"), resources.GetString("m_cbCollate.Items2") });
            m_cbCollate.Name = "m_cbCollate";
            m_cbCollate.SelectedIndexChanged += new System.EventHandler(m_cbCollate_SelectedIndexChanged);
            // 
            // label4
            // 
            resources.ApplyResources(label4, "label4");
            label4.Name = "label4";
            // 
            // m_cbDuplex
            // 
            resources.ApplyResources(m_cbDuplex, "m_cbDuplex");
            m_cbDuplex.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_cbDuplex.Items.AddRange(new object[] { resources.GetString("m_cbDuplex.Items"), resources.GetString("m_cbDuplex.Items1"), resources.GetString("m_cbDuplex.Items2"), resources.GetString("m_cbDuplex.Items3") });
            m_cbDuplex.Name = "m_cbDuplex";
            m_cbDuplex.SelectedIndexChanged += new System.EventHandler(m_cbDuplex_SelectedIndexChanged);
            // 
            // label5
            // 
            resources.ApplyResources(label5, "label5");
            label5.Name = "label5";
            // 
            // m_cbPaperSource
            // 
            resources.ApplyResources(m_cbPaperSource, "m_cbPaperSource");
            m_cbPaperSource.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            m_cbPaperSource.Items.AddRange(new object[] { resources.GetString("m_cbPaperSource.Items") });
            m_cbPaperSource.Name = "m_cbPaperSource";
            m_cbPaperSource.SelectedIndexChanged += new System.EventHandler(m_cbPaperSource_SelectedIndexChanged);
            m_cbPaperSource.DropDown += new System.EventHandler(m_cbPaperSource_DropDown);
            // 
            // label6
            // 
            resources.ApplyResources(label6, "label6");
            label6.Name = "label6";
            // 
            // mainLayout
            // 
            resources.ApplyResources(mainLayout, "mainLayout");
            mainLayout.Controls.Add(paperSize, 0, 0);
            mainLayout.Controls.Add(m_cbPaperSize, 1, 0);
            mainLayout.Controls.Add(m_gbPreview, 2, 0);
            mainLayout.Controls.Add(width, 0, 2);
            mainLayout.Controls.Add(m_nudWidth, 1, 2);
            mainLayout.Controls.Add(height, 0, 4);
            mainLayout.Controls.Add(m_nudHeight, 1, 4);
            mainLayout.Controls.Add(m_gbOrientation, 0, 6);
            mainLayout.Controls.Add(label4, 0, 8);
            mainLayout.Controls.Add(m_cbCollate, 1, 8);
            mainLayout.Controls.Add(label5, 0, 10);
            mainLayout.Controls.Add(m_cbDuplex, 1, 10);
            mainLayout.Controls.Add(label6, 0, 12);
            mainLayout.Controls.Add(m_cbPaperSource, 1, 12);
            mainLayout.Name = "mainLayout";
            // 
            // PrinterSettingsSheet
            // 
            Controls.Add(mainLayout);
            Name = "PrinterSettingsSheet";
            resources.ApplyResources(this, "$this");
            Load += new System.EventHandler(PrinterSettingsSheet_Load);
            ((System.ComponentModel.ISupportInitialize)m_nudWidth).EndInit();
            ((System.ComponentModel.ISupportInitialize)m_nudHeight).EndInit();
            m_gbOrientation.ResumeLayout(false);
            m_gbOrientation.PerformLayout();
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)m_picPrinter).EndInit();
            mainLayout.ResumeLayout(false);
            mainLayout.PerformLayout();
            ResumeLayout(false);
        }
		#endregion
		#endregion Init

		#region Event handlers
		/// <summary>
		/// Fills the lists and moves each control to the report's current setting; each selection
		/// raises the matching handler, which sets the pending fields again.
		/// </summary>
		private void PrinterSettingsSheet_Load(object sender, System.EventArgs e)
		{
			if ( true != m_bPaperSizeInitialized )
			{
				InitializePaperSize();
			}
			// Select the paper size and PaperSizeKind
			if ( report.PageSettings.DefaultPaperSize )
			{
				m_cbPaperSize.SelectedIndex = 0;
			}
			else
			{
				int iMax = m_cbPaperSize.Items.Count;
				int i = 0;
				System.Drawing.Printing.PaperSize aSize = null;
				while ( i < iMax )
				{
					aSize = m_cbPaperSize.Items[i] as System.Drawing.Printing.PaperSize;
					// A match needs the same kind; for a Custom kind the paper name must match
					// too, since several entries may share that kind.
					if ( aSize != null && aSize.Kind == PaperEnumConverter.ToGdi(report.PageSettings.PaperKind) &&
						(((int) PaperEnumConverter.ToGdi(report.PageSettings.PaperKind) != (int) System.Drawing.Printing.PaperKind.Custom) || (aSize.PaperName == report.PageSettings.PaperName)) )
						break;
					++i;
				}
				// i below iMax means the loop broke on a match, so aSize holds the matched item
				// and not just the last one tried.
				if ( iMax != i && aSize != null )
				{
					// For the custom paper entry, the item's size is overwritten with the report's
					// size in hundredths, rounded half up: 8.505 in gives 850.5 + 0.5 = 851.
					if ( (int) report.PageSettings.PaperKind == (int) System.Drawing.Printing.PaperKind.Custom && GrapeCity.ActiveReports.Design.Resources.CommonResources.CUSTOMPAPER == curPaperName )
					{
						aSize.Width = (int) ( m_pagePreview.PageWidth * OneHundred + 0.5f );
						aSize.Height = (int) ( m_pagePreview.PageHeight * OneHundred + 0.5f );
					}
					else
						curPaperName = aSize.PaperName;
					// Selecting the item raises m_cbPaperSize_SelectedIndexChanged, which copies
					// its size into the preview and updates the spinners.
					m_cbPaperSize.SelectedIndex = i;
				}
				else
				{
					// With no match, the list falls back to the first entry, which the handlers
					// treat as the default size.
					m_cbPaperSize.SelectedIndex = 0;
					curDefaultPaperSize = true;
				}
			}

			// Select the duplex
			int num = 0;
			// Indices follow the duplex item order used by m_cbDuplex_SelectedIndexChanged:
			// Default 0, Simplex 1, Horizontal 2, Vertical 3; any other value selects 0.
			switch ( report.PageSettings.Duplex )
			{
				case GrapeCity.ActiveReports.Printing.Duplex.Default:
					num = 0;
					break;

				case GrapeCity.ActiveReports.Printing.Duplex.Simplex:
					num = 1;
					break;

				case GrapeCity.ActiveReports.Printing.Duplex.Horizontal:
					num = 2;
					break;

				case GrapeCity.ActiveReports.Printing.Duplex.Vertical:
					num = 3;
					break;

			}
			m_cbDuplex.SelectedIndex = num;

			//select the Collate
			m_cbCollate.SelectedIndex = (int) ( report.PageSettings.Collate );


			// Select the paper source
			try
			{
				// InitializePaperSource rebuilds the list with the printer default entry first and
				// selects it, so a source that matches no item leaves the default selected.
				m_cbPaperSource.SelectedIndex = 0;
				InitializePaperSource();
				if ( !report.PageSettings.DefaultPaperSource )
				{
					foreach ( object obj in m_cbPaperSource.Items )
					{
						// A source matches by kind, and a Custom source must also match by name.
						if ( obj is System.Drawing.Printing.PaperSource && PaperEnumConverter.ToGdi(report.PageSettings.PaperSource) == ( (System.Drawing.Printing.PaperSource) obj ).Kind )
						{
							if ( PaperEnumConverter.ToGdi(report.PageSettings.PaperSource) != System.Drawing.Printing.PaperSourceKind.Custom )
							{
								m_cbPaperSource.SelectedItem = obj;
								break;
							}
							else
							{
								if ( report.PageSettings.PaperSourceName == ( (System.Drawing.Printing.PaperSource) obj ).SourceName )
								{
									m_cbPaperSource.SelectedItem = obj;
									break;
								}
							}
						}
					}
				}
			}
			catch ( Exception )
			{

			}

			// Checking a radio button raises its CheckedChanged handler, which only acts when the
			// orientation differs from m_curPageOrientation, already set from the same settings in
			// the constructor.
			switch ( report.PageSettings.Orientation )
			{
				case PageOrientation.Default:
					m_rbnDefault.Checked = true;
					break;
				case PageOrientation.Portrait:
					m_rbnPortrait.Checked = true;
					break;
				case PageOrientation.Landscape:
					m_rbnLandscape.Checked = true;
					break;
			}
		}

		/// <summary>
		/// Each orientation handler acts only for the newly checked button and only when the
		/// pending orientation changes, then refreshes the spinners.
		/// </summary>
		private void m_rbnDefault_CheckedChanged( object sender , System.EventArgs e )
		{
			if ( m_curPageOrientation != PageOrientation.Default )
			{
				if ( m_rbnDefault.Checked )
				{
					m_curPageOrientation = PageOrientation.Default;
					UpdateWidthHeight();
				}
			}
		}

		private void m_rbnPortrait_CheckedChanged( object sender , System.EventArgs e )
		{
			if ( m_curPageOrientation != PageOrientation.Portrait )
			{
				if ( m_rbnPortrait.Checked )
				{
					m_curPageOrientation = PageOrientation.Portrait;
					UpdateWidthHeight();
				}
			}
		}
		private void m_rbnLandscape_CheckedChanged( object sender , System.EventArgs e )
		{
			try
			{
				if ( m_curPageOrientation != PageOrientation.Landscape )
				{
					if ( m_rbnLandscape.Checked )
					{
						m_curPageOrientation = PageOrientation.Landscape;
						UpdateWidthHeight();
					}
				}
			}
			catch ( Exception )
			{
			}
		}

		/// <summary>
		/// Shows the preview's portrait inches in the spinners, scaled by GridSettings2.CmToInch
		/// for Metric units and swapped for landscape: a page of 8.5 by 11 shows as width 11,
		/// height 8.5.
		/// </summary>
		private void UpdateWidthHeight()
		{
			//adjust the paper size -- accounting for portrait vs landscape
			float dimA, dimB;
			dimA = m_pagePreview.PageWidth;
			dimB = m_pagePreview.PageHeight;
			if ( GridSettings2.DesignUnits == MeasurementUnits.Metric )
			{
				dimA = ( dimA * GridSettings2.CmToInch );
				dimB = ( dimB * GridSettings2.CmToInch );
			}
			if ( m_curPageOrientation == PageOrientation.Landscape )
			{
				m_pagePreview.Landscape = true;
			}
			else
			{
				m_pagePreview.Landscape = false;
			}
			// Setting Value raises ValueChanged, which writes the value back into the preview
			// unless m_bSelectGuard is set; a value outside the spinner's range throws, and the
			// exception is dropped here.
			try
			{
				if ( m_curPageOrientation == PageOrientation.Landscape )
				{
					m_nudWidth.Value = (decimal) dimB;
					m_nudHeight.Value = (decimal) dimA;
				}
				else
				{
					m_nudWidth.Value = (decimal) dimA; ;
					m_nudHeight.Value = (decimal) dimB;
				}
			}
			catch ( Exception )
			{
			}
		}


		/// <summary>
		/// Copies the selected paper size into the preview under the guard, so the spinner handlers
		/// do not write intermediate values back.
		/// </summary>
		private void m_cbPaperSize_SelectedIndexChanged( object sender , System.EventArgs e )
		{
			if ( m_bSelectGuard )
			{
				return;
			}
			try
			{
				System.Drawing.Printing.PaperSize ps = m_cbPaperSize.SelectedItem as System.Drawing.Printing.PaperSize;
				if ( ps != null )
				{
					m_bSelectGuard = true;
					try
					{
						m_pagePreview.PageWidth = ps.Width / OneHundred;
						m_pagePreview.PageHeight = ps.Height / OneHundred;
						UpdateWidthHeight();
					}
					catch ( Exception err )
					{
						MessageBox.Show(err.ToString());
					}
					finally
					{
						m_bSelectGuard = false;
					}
					// Index 0 counts as the default paper size; any other PaperSize item becomes
					// the pending kind and name.
					if ( 0 == m_cbPaperSize.SelectedIndex )
					{
						curDefaultPaperSize = true;
					}
					else
					{
						System.Drawing.Printing.PaperSize paperSize = (System.Drawing.Printing.PaperSize) m_cbPaperSize.SelectedItem;
						if ( paperSize != null )
						{
							curDefaultPaperSize = false;
							curPaperKind = paperSize.Kind;
							curPaperName = paperSize.PaperName;
						}
						else
							curDefaultPaperSize = true;
					}
				}
				else
					curDefaultPaperSize = true;
				// The spinners are editable only when a non-default size is chosen and it is the
				// custom paper entry.
				bool enable = ( ( true != curDefaultPaperSize ) && ( true == IsCustomPaperSize ) );
				m_nudWidth.Enabled = enable;
				m_nudHeight.Enabled = enable;
			}
			catch ( Exception err )
			{
				MessageBox.Show(err.ToString());
			}
		}

		/// <summary>
		/// Index order matches the collate items set in LocalizeComponent; any other index, such as
		/// -1, keeps the previous value.
		/// </summary>
		private void m_cbCollate_SelectedIndexChanged( object sender , System.EventArgs e )
		{
			//Collate
			switch ( m_cbCollate.SelectedIndex )
			{
				case 0:
					m_curCollate = PageSettings.PrinterCollate.Default;
					break;
				case 1:
					m_curCollate = PageSettings.PrinterCollate.Collate;
					break;
				case 2:
					m_curCollate = PageSettings.PrinterCollate.DontCollate;
					break;
			}
		}

		/// <summary>
		/// Index order matches the duplex items; any other index keeps the previous pending duplex.
		/// </summary>
		private void m_cbDuplex_SelectedIndexChanged( object sender , System.EventArgs e )
		{
			switch ( m_cbDuplex.SelectedIndex )
			{
				case 0:
					m_curDuplex = System.Drawing.Printing.Duplex.Default;
					break;
				case 1:
					m_curDuplex = System.Drawing.Printing.Duplex.Simplex;
					break;
				case 2:
					m_curDuplex = System.Drawing.Printing.Duplex.Horizontal;
					break;
				case 3:
					m_curDuplex = System.Drawing.Printing.Duplex.Vertical;
					break;
			}
		}
		/// <summary>
		/// Index 0 is the printer default entry added by InitializePaperSource; the source name is
		/// kept only for a Custom kind.
		/// </summary>
		private void m_cbPaperSource_SelectedIndexChanged( object sender , System.EventArgs e )
		{
			if ( 0 == m_cbPaperSource.SelectedIndex )
			{
				m_curDefaultPaperSource = true;
			}
			else
			{
				if ( m_cbPaperSource.SelectedItem is System.Drawing.Printing.PaperSource )
				{
					m_curDefaultPaperSource = false;
					m_curPaperSource = ( (System.Drawing.Printing.PaperSource) m_cbPaperSource.SelectedItem ).Kind;
					if ( m_curPaperSource == System.Drawing.Printing.PaperSourceKind.Custom )
					{
						m_curPaperSourceName = ( (System.Drawing.Printing.PaperSource) m_cbPaperSource.SelectedItem ).SourceName;
					}
					else
					{
						m_curPaperSourceName = "";
					}
				}
				else
					m_curDefaultPaperSource = true;
			}
		}

		/// <summary>
		/// Writes a typed width back into the preview in inches. In landscape the displayed width
		/// is the page's height, so the value goes to PageHeight and, for the custom entry, to the
		/// item's Height in hundredths.
		/// </summary>
		private void m_nudWidth_ValueChanged( object sender , System.EventArgs e )
		{
			if ( m_bSelectGuard )
			{
				return;
			}
			m_bSelectGuard = true;
			if ( !m_bPaperSizeInitialized )
			{
				InitializePaperSize();
			}
			// Proceeds only when the paper size list has at least one item.
			if ( m_cbPaperSize.Items.Count - 1 > -1 )
			{
				System.Drawing.Printing.PaperSize ps = m_cbPaperSize.SelectedItem as System.Drawing.Printing.PaperSize;
				float dim = (float) m_nudWidth.Value;
				if ( GridSettings2.DesignUnits == MeasurementUnits.Metric )
				{
					// Reverses the Metric scaling that UpdateWidthHeight applied.
					dim = ( dim / GridSettings2.CmToInch );
				}
				if ( true == m_pagePreview.Landscape )
				{
					m_pagePreview.PageHeight = dim;
					if ( ps != null && IsCustomPaperSize )
					{
						ps.Height = (int) ( dim * OneHundred + 0.5f );
					}
				}
				else
				{
					m_pagePreview.PageWidth = dim;
					if ( ps != null && IsCustomPaperSize )
					{
						ps.Width = (int) ( dim * OneHundred + 0.5f );
					}
				}
			}
			m_bSelectGuard = false;
		}

		/// <summary>
		/// Mirror of m_nudWidth_ValueChanged for the displayed height: in landscape the value goes
		/// to PageWidth and the item's Width.
		/// </summary>
		private void m_nudHeight_ValueChanged( object sender , System.EventArgs e )
		{
			if ( m_bSelectGuard )
			{
				return;
			}
			m_bSelectGuard = true;
			if ( !m_bPaperSizeInitialized )
			{
				InitializePaperSize();
			}
			if ( m_cbPaperSize.Items.Count - 1 > -1 )
			{
				System.Drawing.Printing.PaperSize ps = (System.Drawing.Printing.PaperSize) m_cbPaperSize.SelectedItem;

				float dim = (float) m_nudHeight.Value;
				if ( GridSettings2.DesignUnits == MeasurementUnits.Metric )
				{
					dim = ( dim / GridSettings2.CmToInch );
				}
				if ( true == m_pagePreview.Landscape )
				{
					m_pagePreview.PageWidth = dim;
					if ( ps != null && IsCustomPaperSize )
					{
						ps.Width = (int) ( dim * OneHundred + 0.5f );
					}
				}
				else
				{
					m_pagePreview.PageHeight = dim;
					if ( ps != null && IsCustomPaperSize )
					{
						ps.Height = (int) ( dim * OneHundred + 0.5f );
					}
				}
			}
			m_bSelectGuard = false;
		}
		#endregion Event handlers

		internal MiniPagePreview PagePreview => m_pagePreview;

		/// <summary>
		/// Fills the paper size list from a Printer once; it returns at once when already loaded or
		/// when no report is set.
		/// </summary>
		void InitializePaperSize()
		{
			if ( m_bPaperSizeInitialized || null == report )
			{
				return;
			}
			Cursor.Current = Cursors.WaitCursor;
			m_cbPaperSize.Items.Clear();
			m_cbPaperSize.DisplayMember = "PaperName";
			using ( var printer = new GrapeCity.ActiveReports.Win.Printing.Printer() )
			{
				var paperSizes = DesignerDefaults2.GetPaperSizes(printer, true, false);
				m_cbPaperSize.Items.AddRange(paperSizes.ToArray());
			}
			m_bPaperSizeInitialized = true;
			Cursor.Current = Cursors.Default;
		}


		/// <summary>
		/// Builds the paper source list once, with a printer default entry at index 0 followed by
		/// the default printer's PaperSources; if the printer query throws, only that entry
		/// remains.
		/// </summary>
		void InitializePaperSource()
		{
			if ( m_bPaperSourceInitialized || null == report )
			{
				return;
			}
			Cursor.Current = Cursors.WaitCursor;
			m_cbPaperSource.Items.Clear();
			m_cbPaperSource.Items.Add( DesignerDefaults2.PrinterDefaultString );
			try
			{
				using ( System.Drawing.Printing.PrintDocument pd = new System.Drawing.Printing.PrintDocument() )
				{
					foreach ( System.Drawing.Printing.PaperSource ps in pd.PrinterSettings.PaperSources )
					{
						m_cbPaperSource.Items.Add( ps );
					}
				}
			}
			catch ( Exception ) { }
			m_cbPaperSource.DisplayMember = "SourceName";
			m_bPaperSourceInitialized = true;
			m_cbPaperSource.SelectedIndex = 0;
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Loads the list on first drop-down; later calls return at once.
		/// </summary>
		private void m_cbPaperSize_DropDown( object sender , EventArgs e )
		{
			InitializePaperSize();
		}

		private void m_cbPaperSource_DropDown( object sender , EventArgs e )
		{
			InitializePaperSource();
		}

		/// <summary>
		/// Builds a new PageSettings from the pending fields, keeping margins, mirror margins and
		/// gutter from the report, and assigns it through the PageSettings property descriptor.
		/// Paper source and kind are set only when not default, and width, height and name only for
		/// a Custom kind. Always returns true.
		/// </summary>
		public bool Apply()
		{
			var ps = report.PageSettings;

			// If SectionReport exposes no PageSettings property descriptor, nothing is written.
			var pd = System.ComponentModel.TypeDescriptor.GetProperties(typeof( SectionReport ) ) ["PageSettings"];
			if ( pd != null )
			{
				var pageSettings = new PageSettings
				{
					Margins = ps.Margins,
					MirrorMargins = ps.MirrorMargins,
					Gutter = ps.Gutter,
					Collate = m_curCollate,
					Duplex = m_curDuplex.ToCommon(),
					DefaultPaperSource = m_curDefaultPaperSource,
					Orientation = m_curPageOrientation
				};
				if ( !m_curDefaultPaperSource )
				{
					pageSettings.PaperSource = m_curPaperSource.ToCommon();
					if ( m_curPaperSource == System.Drawing.Printing.PaperSourceKind.Custom )
						pageSettings.PaperSourceName = m_curPaperSourceName;

				}

				pageSettings.DefaultPaperSize = curDefaultPaperSize;
				if ( !curDefaultPaperSize )
				{
					pageSettings.PaperKind = curPaperKind.ToCommon();
					if ( curPaperKind == System.Drawing.Printing.PaperKind.Custom )
					{
						pageSettings.PaperWidth = m_pagePreview.PageWidth;
						pageSettings.PaperHeight = m_pagePreview.PageHeight;
						pageSettings.PaperName = curPaperName;
					}
				}

				pd.SetValue(report, pageSettings);
			}
			return true;
		}
		#region Accessors

		#region public

		#region Width
		/// <summary>
		/// True when the pending paper is the custom entry by both name and kind.
		/// </summary>
		internal bool IsCustomPaperSize => string.Compare(curPaperName, DesignerDefaults2.CustomPaperString) == 0 & curPaperKind == System.Drawing.Printing.PaperKind.Custom;

		internal bool PaperWidthEnabled => m_nudWidth.Enabled;

		internal float PaperWidth => (float) m_nudWidth.Value;

		internal bool PaperHeightEnabled => m_nudHeight.Enabled;

		internal float PaperHeight => (float) m_nudHeight.Value;

		/// <summary>
		/// The getter reads the radio buttons and throws if none is checked. The setter checks one
		/// button, whose CheckedChanged handler updates the pending orientation and the spinners;
		/// other values are ignored.
		/// </summary>
		internal PageOrientation PageOrientation
		{
			get
			{
				if ( m_rbnDefault.Checked )
				{
					return PageOrientation.Default;
				}
				else if ( m_rbnLandscape.Checked )
				{
					return PageOrientation.Landscape;
				}
				else if ( m_rbnPortrait.Checked )
				{
					return PageOrientation.Portrait;
				}
				throw new ApplicationException( "Orientation is not initialized" );
			}
			set
			{
				switch ( value )
				{
					case PageOrientation.Default:
						m_rbnDefault.Checked = true;
						break;
					case PageOrientation.Portrait:
						m_rbnPortrait.Checked = true;
						break;
					case PageOrientation.Landscape:
						m_rbnLandscape.Checked = true;
						break;
				}
			}
		}
		#endregion

		#region PaperSizes
		/// <summary>
		/// Copies the list's current items into a new collection, so it reflects whatever has been
		/// loaded at the time of the call.
		/// </summary>
		internal System.Drawing.Printing.PrinterSettings.PaperSizeCollection PaperSizes
		{
			get
			{
				System.Drawing.Printing.PaperSize[] ps = new System.Drawing.Printing.PaperSize[ m_cbPaperSize.Items.Count ];
				m_cbPaperSize.Items.CopyTo( ps , 0 );
				return new System.Drawing.Printing.PrinterSettings.PaperSizeCollection( ps );
			}
		}
		internal System.Drawing.Printing.PaperSize PaperSize
		{
			get
			{
				return (System.Drawing.Printing.PaperSize) m_cbPaperSize.SelectedItem;
			}
			set
			{
				m_cbPaperSize.SelectedItem = value;
			}
		}
		/// <summary>
		/// First list item, which the handlers treat as the default paper size.
		/// </summary>
		internal System.Drawing.Printing.PaperSize DefaultPaperSize => (System.Drawing.Printing.PaperSize) m_cbPaperSize.Items[0];

		#endregion

		#endregion public

		#endregion Accessors
	}// end of Class 
}// end of NameSpace
