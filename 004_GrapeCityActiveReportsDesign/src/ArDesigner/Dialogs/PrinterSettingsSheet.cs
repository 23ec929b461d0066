/*
 * Lets the user edit a section report's printer page settings, and nothing reaches the report
 * until Apply runs. The constructor copies the report's PageSettings into working fields and
 * builds a small page preview. Load then fills the combo boxes and selects entries that match
 * those settings. The paper-size and paper-source lists are filled from printer data only once, on
 * first use. Combo, radio and numeric handlers update the working fields and the preview, using
 * m_bSelectGuard so the preview and the numeric boxes do not echo changes back into each other.
 * Apply builds a new PageSettings from the working fields and sets it on the report through its
 * property descriptor.
 */
#region Imports

using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Printing;
using static GrapeCity.ActiveReports.PageSettings;
using GrapeCity.ActiveReports.Viewer.Win;

using PaperKindCommon = GrapeCity.ActiveReports.Printing.PaperKind;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Resources;
using System.Linq;

#endregion

namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	internal partial class PrinterSettingsSheet : UserControl
	{
		#region constructors

		/// <summary>
		/// Reads the report's current settings into the working fields that Apply later writes
		/// back, and places a DPI-scaled MiniPagePreview inside the preview group box.
		/// </summary>
		public PrinterSettingsSheet(GrapeCity.ActiveReports.SectionReport report)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// The font is set before localization and DPI work, so controls are laid out and sized
			// with the application font.
			this.Font	=	DefaultFontFactory.ApplicationDefaultFont;

			LocalizeComponent();

			// The report has to be stored before any later call, because InitializePaperSize and
			// InitializePaperSource return early while it is null.
			this.report	=	report;
			PageSettings pgSettings		=	report.PageSettings;

			// applying DPI to the fixed controls
			m_picPrinter.Margin = new Padding(
				DpiScaler.ScaleToCurrentDpiX(m_picPrinter.Margin.Left),
				DpiScaler.ScaleToCurrentDpiX(m_picPrinter.Margin.Top),
				DpiScaler.ScaleToCurrentDpiX(m_picPrinter.Margin.Right),
				DpiScaler.ScaleToCurrentDpiX(m_picPrinter.Margin.Bottom));
			// The image, margins and minimum size are scaled by hand because these controls have
			// fixed pixel sizes.
			m_picPrinter.Image = m_picPrinter.Image.ScaleToCurrentDpi(m_picPrinter.Image.Size);
			m_picPrinter.MinimumSize = m_picPrinter.MinimumSize.ScaleToCurrentDpi();
			m_pagePreview = new MiniPagePreview();
			m_pagePreview.Location =
				new System.Drawing.Point(8, 16).ScaleToCurrentDpi();
			m_pagePreview.MirrorMargins = pgSettings.MirrorMargins;
			m_pagePreview.Name = "m_pagePreview";
			m_pagePreview.Size = new System.Drawing.Size(144, 138).ScaleToCurrentDpi();
			m_pagePreview.TabIndex = 12;
			m_pagePreview.TabStop = false;
			// The preview draws swapped sides only when orientation is Landscape; Default and
			// Portrait both draw upright.
			m_pagePreview.Landscape = (pgSettings.Orientation == Document.Section.PageOrientation.Landscape);

			m_gbPreview.Controls.Add(m_pagePreview);

			float gutter = pgSettings.Gutter;
			// A gutter is passed to the preview only when it is positive and smaller than the
			// preview's MaxGutter; zero, negative or oversized gutters leave the preview's own
			// value in place.
			if ((gutter > 0) && (m_pagePreview.MaxGutter - gutter > 0))
			{
				m_pagePreview.Gutter = gutter;
			}
			// remember the settings in case the user cancels out.
			m_curPageOrientation = pgSettings.Orientation;

			// The orientation, paper size and kind must be in place before UpdateWidthHeight runs,
			// because that call reads the orientation to decide whether to swap width and height
			// in the numeric boxes.
			curDefaultPaperSize = pgSettings.DefaultPaperSize;
			curPaperKind = pgSettings.PaperKind.ToGdi();
			m_pagePreview.PageWidth = pgSettings.PaperWidth;
			m_pagePreview.PageHeight = pgSettings.PaperHeight;
			UpdateWidthHeight();
			curPaperName = pgSettings.PaperName;

			m_curCollate = pgSettings.Collate;
			m_curDuplex = pgSettings.Duplex.ToGdi();

			m_curDefaultPaperSource = pgSettings.DefaultPaperSource;
			// The paper-source kind and name are read only when the report names a specific
			// source; the name is kept only for the Custom kind.
			if (!m_curDefaultPaperSource)
			{
				m_curPaperSource = pgSettings.PaperSource.ToGdi();
				if (m_curPaperSource == PaperSourceKind.Custom)
					m_curPaperSourceName = pgSettings.PaperSourceName;
			}
		}

		/// <summary>
		/// Sets label texts from resources and refills the collate and duplex lists; the item order
		/// here is the index order their SelectedIndexChanged handlers translate.
		/// </summary>
		private void LocalizeComponent()
		{
			label1.Text = Resources.PrinterSettingsSheet_label1Text;
			label2.Text = Resources.PrinterSettingsSheet_label2Text;
			label3.Text = Resources.PrinterSettingsSheet_label3Text;
			label4.Text = Resources.PrinterSettingsSheet_label4Text;
			label5.Text = Resources.PrinterSettingsSheet_label5Text;
			label6.Text = Resources.PrinterSettingsSheet_label6Text;
			m_gbPreview.Text = Resources.PrinterSettingsSheet_m_gbPreviewText;
			m_rbnLandscape.Text = Resources.PrinterSettingsSheet_m_rbnLandscapeText;
			m_rbnPortrait.Text = Resources.PrinterSettingsSheet_m_rbnPortraitText;
			m_rbnDefault.Text = Resources.PrinterSettingsSheet_m_rbnDefaultText;
			m_gbOrientation.Text = Resources.PrinterSettingsSheet_m_gbOrientationText;

			this.m_cbCollate.Items.Clear();
			this.m_cbCollate.Items.AddRange(new object[] {
				Resources.m_cbCollate_Items,
				Resources.m_cbCollate_Items1,
				Resources.m_cbCollate_Items2});

			this.m_cbDuplex.Items.Clear();
			this.m_cbDuplex.Items.AddRange(new object[] {
				Resources.m_cbDuplex_Items,
				Resources.m_cbDuplex_Items1,
				Resources.m_cbDuplex_Items2,
				Resources.m_cbDuplex_Items3});
		}
		#endregion constructors

		#region event handlers

		#region page setup event handlers

		/// <summary>
		/// Selects the list entries that match the report's settings. Setting each selection raises
		/// the matching change handler, so the working fields and the preview are refreshed along
		/// the way.
		/// </summary>
		private void PrinterSettingsSheet_Load(object sender, System.EventArgs e)
		{
			if (!m_bPaperSizeInitialized)
				InitializePaperSize();

			if (report.PageSettings.DefaultPaperSize)
			{
				this.m_cbPaperSize.SelectedIndex = 0;
			}
			else
			{
				PaperSize paperSize = null;
				int count = m_cbPaperSize.Items.Count;
				int i = 0;
				// Matches on kind; Custom entries must also match on paper name, because several
				// custom sizes can share that kind.
				for (; i < count; i++)
				{
					paperSize = m_cbPaperSize.Items[i] as PaperSize;
					if (paperSize != null && paperSize.Kind == report.PageSettings.PaperKind.ToGdi() &&
						(paperSize.Kind != PaperKind.Custom || paperSize.PaperName == report.PageSettings.PaperName))
					{
						break;
					}
				}

				// When no entry matches, paperSize still holds the last item checked, so the index
				// test is what shows whether a match was found.
				if (count != i && paperSize != null)
				{
					// update control values
					if (report.PageSettings.PaperKind == PaperKindCommon.Custom && CommonResources.CUSTOMPAPER == curPaperName)
					{
						// A matched custom paper is resized to the report's dimensions before it
						// is selected. Selecting it reads its Width and Height back into the
						// preview, so doing this the other way round would overwrite the report's
						// size.
						paperSize.Width = (int)((m_pagePreview.PageWidth * OneHundred) + 0.5);
						paperSize.Height = (int)((m_pagePreview.PageHeight * OneHundred) + 0.5);
					}
					else
						curPaperName = paperSize.PaperName;
					this.m_cbPaperSize.SelectedIndex = i;
				}
				else
				{
					// most likely we get here if undefined printer is selected
					// set default paper size to make to ensure selected paper size 
					// is set to an actual value from paper sizes collection determined by printer.
					this.m_cbPaperSize.SelectedIndex = 0;
					// Falls back to the first list entry and marks the sheet as using the default
					// size; the report takes it only when Apply is called.
					this.curDefaultPaperSize = true;
				}
			}

			int index = 0;
			// Duplex values not listed here keep index 0, the Default entry.
			switch (report.PageSettings.Duplex)
			{
				case DuplexPrinting.Default:
					index = 0;
					break;
				case DuplexPrinting.Simplex:
					index = 1;
					break;
				case DuplexPrinting.Horizontal:
					index = 2;
					break;
				case DuplexPrinting.Vertical:
					index = 3;
					break;
			}
			this.m_cbDuplex.SelectedIndex = index;
			
			// This treats the collate value as the list position, in the same None, First, Last
			// order that m_cbCollate_SelectedIndexChanged maps back.
			this.m_cbCollate.SelectedIndex = (int)report.PageSettings.Collate;
			// Any failure while listing printer sources is swallowed, so the sheet still opens
			// with the default source entry selected.
			try
			{
				// init default value of paper source
				this.m_cbPaperSource.SelectedIndex = 0;
				InitializePaperSource();
				if (!report.PageSettings.DefaultPaperSource)
				{
					foreach (object obj in m_cbPaperSource.Items)
					{
						if (obj is PaperSource && report.PageSettings.PaperSource.ToGdi() == ((PaperSource)obj).Kind)
						{
							if (report.PageSettings.PaperSource.ToGdi() != PaperSourceKind.Custom)
							{
								m_cbPaperSource.SelectedItem = obj;
								break;
							}
							else if (report.PageSettings.PaperSourceName == ((PaperSource)obj).SourceName)
							{
								m_cbPaperSource.SelectedItem = obj;
								break;
							}
						}
					}
				}
			}
			catch (Exception)
			{
			}

			// Checking a button raises its CheckedChanged handler. Because the constructor already
			// set m_curPageOrientation to this value, that handler does not call UpdateWidthHeight
			// again.
			switch (report.PageSettings.Orientation)
			{
				case GrapeCity.ActiveReports.Document.Section.PageOrientation.Default:
					m_rbnDefault.Checked = true;
					return;
				case GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait:
					m_rbnPortrait.Checked = true;
					return;
				case GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape:
					m_rbnLandscape.Checked = true;
					return;
			}
		}

#endregion

		#region orientation event handlers

		/// <summary>
		/// Each orientation handler acts only when its own button becomes checked and the stored
		/// orientation differs. Unchecking the other buttons therefore changes nothing.
		/// </summary>
		private void m_rbnDefault_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_curPageOrientation != GrapeCity.ActiveReports.Document.Section.PageOrientation.Default)
			{
				if(m_rbnDefault.Checked)
				{
					m_curPageOrientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Default;
					this.UpdateWidthHeight();
				}
			}
		}

		private void m_rbnPortrait_CheckedChanged(object sender, System.EventArgs e)
		{
			if (m_curPageOrientation != GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait)
			{
				if(m_rbnPortrait.Checked)
				{
					m_curPageOrientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait;
					this.UpdateWidthHeight();
				}
			}
		}

		private void m_rbnLandscape_CheckedChanged(object sender, System.EventArgs e)
		{
			try
			{
				if (m_curPageOrientation != GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape)
				{
					if (m_rbnLandscape.Checked)
					{
						m_curPageOrientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
						this.UpdateWidthHeight();
					}
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Copies the preview's page size into the numeric boxes. Width and height are swapped for
		/// landscape, and values are converted when the designer uses metric units.
		/// </summary>
		private void UpdateWidthHeight()
		{
			float width = m_pagePreview.PageWidth;
			float height = m_pagePreview.PageHeight;

			if (DesignerOptions.DesignUnits == MeasurementUnits.Metric)
			{
				// The preview holds inches, and this multiplies by DesignerOptions.CmToInch for
				// metric display; the ValueChanged handlers divide by the same factor to go back.
				width = width * DesignerOptions.CmToInch;
				height = height * DesignerOptions.CmToInch;
			}
			m_pagePreview.Landscape = (m_curPageOrientation == Document.Section.PageOrientation.Landscape) ? true : false;
			// Setting a NumericUpDown value outside its Minimum or Maximum throws; that error is
			// swallowed here and the box keeps its previous value.
			try
			{
				if (m_curPageOrientation == Document.Section.PageOrientation.Landscape)
				{
					m_nudWidth.Value = (decimal)height;
					m_nudHeight.Value = (decimal)width;
				}
				else
				{
					m_nudWidth.Value = (decimal)width;
					m_nudHeight.Value = (decimal)height;
				}
			}
			catch (Exception)
			{
			}

		}

#endregion

		#region paper event handlers

		/// <summary>
		/// Loads the selected paper's size into the preview and records which paper is chosen.
		/// Entry 0 means the printer default, and so does any selection that is not a PaperSize.
		/// </summary>
		private void m_cbPaperSize_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_bSelectGuard)
				return;
			try
			{			
				PaperSize paperSize = m_cbPaperSize.SelectedItem as PaperSize;
				if (paperSize != null)
				{
					// The guard is raised while the numeric boxes are refreshed, so their
					// ValueChanged handlers return at once instead of writing the rounded values
					// back into the preview or the paper entry.
					m_bSelectGuard = true;
					try
					{
						// PaperSize dimensions are in hundredths of an inch; dividing by
						// OneHundred gives the preview's units.
						m_pagePreview.PageWidth = (paperSize.Width / OneHundred);
						m_pagePreview.PageHeight = (paperSize.Height / OneHundred);

						UpdateWidthHeight();
					}
					catch (Exception exp)
					{
						MessageBox.Show(exp.ToString());
					}
					finally
					{
						m_bSelectGuard = false;
					}

					if (m_cbPaperSize.SelectedIndex == 0)
					{
						curDefaultPaperSize = true;
					}
					else
					{
						PaperSize curSelectedPaperSize = (PaperSize)m_cbPaperSize.SelectedItem;
						if (curSelectedPaperSize != null)
						{
							curDefaultPaperSize = false;
							curPaperKind = curSelectedPaperSize.Kind;
							curPaperName = curSelectedPaperSize.PaperName;
						}
						else
						{
							curDefaultPaperSize = true;
						}
					}
				}
				else
				{
					curDefaultPaperSize = true;
				}
				// Width and height can be edited only when a specific, non-default paper is
				// selected and IsCustomPaperSize holds.
				bool enable = !curDefaultPaperSize && IsCustomPaperSize;
				m_nudWidth.Enabled = enable;
				m_nudHeight.Enabled = enable;
			}
			catch (Exception exp)
			{
				MessageBox.Show(exp.ToString());
			}
		}

		private void m_cbCollate_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch (m_cbCollate.SelectedIndex)
			{
				case 0:
					m_curCollate = PrinterCollate.None;
					break;
				case 1:
					m_curCollate = PrinterCollate.First;
					break;
				case 2:
					m_curCollate = PrinterCollate.Last;
					break;
			}
		}

		private void m_cbDuplex_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			switch (m_cbDuplex.SelectedIndex)
			{
				case 0:
					m_curDuplex = Duplex.Default;
					break;
				case 1:
					m_curDuplex = Duplex.Simplex;
					break;
				case 2:
					m_curDuplex = Duplex.Horizontal;
					break;
				case 3:
					m_curDuplex = Duplex.Vertical;
					break;
			}
		}

		/// <summary>
		/// Entry 0 is the printer-default string that InitializePaperSource adds first. A real
		/// PaperSource sets the kind, and its name is kept only for Custom kinds, so Apply writes a
		/// name only where it means something.
		/// </summary>
		private void m_cbPaperSource_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (m_cbPaperSource.SelectedIndex == 0)
			{
				m_curDefaultPaperSource = true;
			}
			else if (m_cbPaperSource.SelectedItem is PaperSource)
			{
				m_curDefaultPaperSource = false;
				m_curPaperSource = ((PaperSource)m_cbPaperSource.SelectedItem).Kind;
				if (m_curPaperSource == PaperSourceKind.Custom)
				{
					m_curPaperSourceName = ((PaperSource)m_cbPaperSource.SelectedItem).SourceName;
				}
				else
				{
					m_curPaperSourceName = "";
				}
			}
			else
			{
				m_curDefaultPaperSource = true;
			}
		}

		/// <summary>
		/// Writes an edited width back into the preview and, for a custom paper, into the selected
		/// list entry. In landscape the box shows the page's height, so the value goes to
		/// PageHeight instead.
		/// </summary>
		private void m_nudWidth_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_bSelectGuard)
				return;
			m_bSelectGuard = true;

			if (m_bPaperSizeInitialized == false)
				this.InitializePaperSize();

			if (m_cbPaperSize.Items.Count > 0)
			{
				PaperSize paperSize = m_cbPaperSize.SelectedItem as PaperSize;

				float width = (float)m_nudWidth.Value;

				if (DesignerOptions.DesignUnits == MeasurementUnits.Metric)
					width = width / DesignerOptions.CmToInch;

				if(m_pagePreview.Landscape)
				{
					// switch hieghts in width nudwidth is
					// tied to paperwidth which is lower of the
					// landscape sides.
					m_pagePreview.PageHeight = width;	//swapped w/h and w/l 

					// Adding 0.5 and truncating rounds to the nearest hundredth: for example,
					// 849.7 becomes 850.2 and then 850.
					if (paperSize != null && IsCustomPaperSize)
						paperSize.Height = (int)(width * OneHundred + 0.5);
				}
				else
				{
					// switch width is normal.
					m_pagePreview.PageWidth = width;

					if (paperSize != null && IsCustomPaperSize)
						paperSize.Width = (int)(width * OneHundred +0.5);
				}				
			} // item check
			m_bSelectGuard =  false;
		}

		/// <summary>
		/// This mirrors the width handler: in landscape the height box stands for the page width,
		/// so the value lands in PageWidth and in the entry's Width.
		/// </summary>
		private void m_nudHeight_ValueChanged(object sender, System.EventArgs e)
		{
			if (m_bSelectGuard)
				return;

			m_bSelectGuard = true;

			if (m_bPaperSizeInitialized == false)
				this.InitializePaperSize();

			if (m_cbPaperSize.Items.Count > 0)
			{
				PaperSize paperSize = (PaperSize)m_cbPaperSize.SelectedItem;

				float height = (float)m_nudHeight.Value;

				if (DesignerOptions.DesignUnits == MeasurementUnits.Metric)
					height = height / DesignerOptions.CmToInch;

				if (m_pagePreview.Landscape)
				{
					// flip widths height is not active for landscape.
					m_pagePreview.PageWidth = height; // swapped w/l and h/w
					if (paperSize != null && IsCustomPaperSize)
						paperSize.Width = (int)(height * OneHundred + 0.5);
				}
				else
				{
					// set height normal for portrait.
					m_pagePreview.PageHeight = height;

					if (paperSize != null && IsCustomPaperSize)
						paperSize.Height = (int)(height * OneHundred +0.5);
				}
			} // check items

			m_bSelectGuard = false;
		}

		internal MiniPagePreview PagePreview
		{
			get { return m_pagePreview; }
		}

		/// <summary>
		/// Fills the paper-size list only once, and only after a report is set. It is called from
		/// Load, from the drop-down and from the numeric handlers, whichever comes first.
		/// </summary>
		private void InitializePaperSize()
		{
			if (m_bPaperSizeInitialized || report == null)
				return;

			Cursor.Current = Cursors.WaitCursor;
			this.m_cbPaperSize.Items.Clear();
			this.m_cbPaperSize.DisplayMember = "PaperName";
			// Setting RawKind on each PaperSize makes its Kind report the source paper kind; Load
			// and the selection handler compare on that Kind.
			var paperSizes = WinPaperSizes.GetPaperSizes(true, false).Select(a => new PaperSize(a.PaperName, System.Convert.ToInt32(a.Width), System.Convert.ToInt32(a.Height)) { RawKind = (int)a.PaperKind });
			this.m_cbPaperSize.Items.AddRange(paperSizes.ToArray());
			m_bPaperSizeInitialized = true;
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Lists the paper sources of the printer that a new PrintDocument uses, after a leading
		/// printer-default string. If that query fails, the list holds only the default string.
		/// </summary>
		private void InitializePaperSource()
		{
			if (m_bPaperSourceInitialized || report == null)
				return;

			Cursor.Current = Cursors.WaitCursor;
			this.m_cbPaperSource.Items.Clear();
			m_cbPaperSource.Items.Add(WinPaperSizes.PrinterDefaultString);
			try
			{
				using (PrintDocument printDoc = new PrintDocument())
				{
					foreach (System.Drawing.Printing.PaperSource paperSource in printDoc.PrinterSettings.PaperSources)
					{
						m_cbPaperSource.Items.Add(paperSource);
					}
				}
			}
			catch (Exception)
			{
			}
			this.m_cbPaperSource.DisplayMember = "SourceName";
			m_bPaperSourceInitialized = true;
			m_cbPaperSource.SelectedIndex = 0;
			Cursor.Current = Cursors.Default;
		}

		private void m_cbPaperSize_DropDown(object sender, System.EventArgs e)
		{
			InitializePaperSize();
		}

		private void m_cbPaperSource_DropDown(object sender, System.EventArgs e)
		{
			InitializePaperSource();
		}
		#endregion

		#endregion event handlers

		#region public methods

		/// <summary>
		/// Copies the working fields into a new PageSettings and sets it on the report through its
		/// PropertyDescriptor, so the change goes through the component model. Margins, mirror
		/// margins and gutter are kept from the report. It always returns true.
		/// </summary>
		public bool Apply()
		{
			PageSettings pgSettings = report.PageSettings;
			PropertyDescriptor pd	=	TypeDescriptor.GetProperties(typeof(SectionReport))["PageSettings"];

			if (pd != null)
			{
				var pageSettings = new PageSettings
				{
					Margins = report.PageSettings.Margins,
					MirrorMargins = report.PageSettings.MirrorMargins,
					Gutter = report.PageSettings.Gutter,
					Collate = this.m_curCollate,
					Duplex = m_curDuplex.ToCommon(),
					DefaultPaperSource = m_curDefaultPaperSource,
					Orientation = m_curPageOrientation,
				};

				// If default paper source is selected, DO NOT assign the paper source kind / value
				// to page setup, as this will throw error on printing, as valid paper source is not assigned
				if (m_curDefaultPaperSource == false)
				{
					// A source kind is written only when a specific source was chosen, and a
					// source name only for the Custom kind.
					pageSettings.PaperSource = m_curPaperSource.ToCommon();
					if (m_curPaperSource == PaperSourceKind.Custom)
						pageSettings.PaperSourceName = m_curPaperSourceName;
				}

				pageSettings.DefaultPaperSize = this.curDefaultPaperSize;
				if (curDefaultPaperSize == false)
				{
					pageSettings.PaperKind = this.curPaperKind.ToCommon();
					// Explicit width, height and name are written only for a custom paper kind;
					// any other kind is defined by the kind alone.
					if (curPaperKind == PaperKind.Custom)
					{
						pageSettings.PaperWidth = this.m_pagePreview.PageWidth;
						pageSettings.PaperHeight = this.m_pagePreview.PageHeight;
						pageSettings.PaperName = this.curPaperName;
					}
				}

				pd.SetValue(report, pageSettings);
			}
			return true;
		}
		#endregion public methdos

		#region properties

		internal bool IsCustomPaperSize
		{
			// Both the name and the kind must match, so a printer paper that merely reports the
			// Custom kind does not count as the editable custom size.
			get { return (String.Compare(curPaperName, WinPaperSizes.CustomPaperString) == 0 && curPaperKind == PaperKind.Custom); }
		}

		internal bool PaperWidthEnabled
		{
            get { return m_nudWidth.Enabled; }
		}

		internal float PaperWidth
		{
			get { return (float)this.m_nudWidth.Value;	}
		}

		internal bool PaperHeightEnabled
		{
            get { return m_nudHeight.Enabled; }
		}

		internal float PaperHeight
		{
			get { return (float)this.m_nudHeight.Value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal Document.Section.PageOrientation PageOrientation
		{
			// The value is read from the radio buttons, not from m_curPageOrientation, and this
			// throws if no button is checked.
			get 
			{ 
				if (m_rbnDefault.Checked)
					return GrapeCity.ActiveReports.Document.Section.PageOrientation.Default;
				else if (m_rbnLandscape.Checked)
					return GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
				else if (m_rbnPortrait.Checked)
					return GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait;
				else
					throw new System.ApplicationException("Orientation is not initialized");
			}//get
			set
			{
				switch (value)
				{
					case GrapeCity.ActiveReports.Document.Section.PageOrientation.Default:
						m_rbnDefault.Checked = true;
						return;
					case GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait:
						m_rbnPortrait.Checked = true;
						return;
					case GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape:
						m_rbnLandscape.Checked = true;
						return;
					default:
						return;
				}
			}//set
		}
	
		internal PrinterSettings.PaperSizeCollection PaperSizes
		{
			get 
			{
				// This copies the current list items, which are empty if InitializePaperSize has
				// not run yet.
				PaperSize[] paperSizeList = new PaperSize[this.m_cbPaperSize.Items.Count];
				this.m_cbPaperSize.Items.CopyTo(paperSizeList,0);
				return new PrinterSettings.PaperSizeCollection(paperSizeList);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		internal PaperSize PaperSize
		{
			get { return (PaperSize)this.m_cbPaperSize.SelectedItem; }
			set { this.m_cbPaperSize.SelectedItem = value; }
		}

		internal PaperSize DefaultPaperSize
		{
			// Returns entry 0 of the list, and throws if the list has not been filled.
			get { return (PaperSize) m_cbPaperSize.Items[0]; }
		}

		#endregion properties
	}
}
