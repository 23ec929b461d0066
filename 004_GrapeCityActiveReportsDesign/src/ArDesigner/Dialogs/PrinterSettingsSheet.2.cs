/*
 * Lets the user edit a section report's printer page settings (paper size, paper source,
 * orientation, collation and duplex) and shows a scaled page preview of the choice. The
 * constructor copies the report's PageSettings into working fields and the preview, Load fills and
 * selects the combo boxes, and the change handlers keep the working fields, the preview and the
 * width/height boxes in step. The paper size and paper source lists are read from the printer
 * lazily, once each, on Load, on dropdown or on the first size edit. Apply builds a new
 * PageSettings from the working fields and writes it back to the report.
 */
namespace GrapeCity.ActiveReports.Design.ArDesigner.Dialogs
{
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using System.ComponentModel;
	using System.Drawing.Printing;
	using GrapeCity.ActiveReports.Design.Win.Internal;
	using GrapeCity.ActiveReports.Design.Resources;
	using GrapeCity.ActiveReports.Viewer.Win;
	using GrapeCity.ActiveReports.Win.Printing;

	internal partial class PrinterSettingsSheet : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Reads the report's settings into the working fields that Apply later writes back, so
		/// nothing changes on the report until Apply runs.
		/// </summary>
		public PrinterSettingsSheet(GrapeCity.ActiveReports.SectionReport report)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			Font = DefaultFontFactory.ApplicationDefaultFont;
			LocalizeComponent();
			this.report = report;

			// initialize our PageSettings
			var settings = report.PageSettings;

			// scale picture box
			m_picPrinter.Margin = new Padding(DpiScaler.ScaleToCurrentDpiX(m_picPrinter.Margin.Left), DpiScaler.ScaleToCurrentDpiX(m_picPrinter.Margin.Top), DpiScaler.ScaleToCurrentDpiX(m_picPrinter.Margin.Right), DpiScaler.ScaleToCurrentDpiX(m_picPrinter.Margin.Bottom));
			// The bitmap and its minimum size are scaled separately, so the picture box keeps its
			// proportions at high DPI.
			m_picPrinter.Image = DpiScaler.ScaleToCurrentDpi(m_picPrinter.Image, m_picPrinter.Image.Size);
			m_picPrinter.MinimumSize = DpiScaler.ScaleToCurrentDpi(m_picPrinter.MinimumSize);

			// scale miniPage
			this.m_pagePreview = new MiniPagePreview();
			this.m_pagePreview.Location = DpiScaler.ScaleToCurrentDpi(new Point(8, 16));
			this.m_pagePreview.MirrorMargins = settings.MirrorMargins;
			this.m_pagePreview.Name = "m_pagePreview";
			this.m_pagePreview.Size = DpiScaler.ScaleToCurrentDpi(new System.Drawing.Size(144, 138));
			this.m_pagePreview.TabIndex = 12;
			this.m_pagePreview.TabStop = false;

			// Sets the preview's landscape flag before UpdateWidthHeight runs, which recomputes it
			// from m_curPageOrientation anyway.
			m_pagePreview.Landscape = (settings.Orientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape);

			m_gbPreview.Controls.Add(m_pagePreview);

			var gutter = settings.Gutter;

			// The gutter is kept only when it is positive and below the preview's MaxGutter, so a
			// zero gutter or one too large to draw leaves the preview's own value.
			if (gutter > 0 && m_pagePreview.MaxGutter - gutter > 0)
			{
				m_pagePreview.Gutter = gutter;
			}

			// m_curPageOrientation is set here so that Load checking the matching radio button
			// does not look like a change and re-run UpdateWidthHeight.
			m_curPageOrientation = settings.Orientation;
			curDefaultPaperSize = settings.DefaultPaperSize;
			curPaperKind = settings.PaperKind.ToGdi();
			m_pagePreview.PageWidth = settings.PaperWidth;
			m_pagePreview.PageHeight = settings.PaperHeight;
			// Must follow the PageWidth/PageHeight assignments, because it reads them to fill the
			// width and height boxes.
			UpdateWidthHeight();
			curPaperName = settings.PaperName;
			m_curCollate = settings.Collate;
			m_curDuplex = settings.Duplex.ToGdi();
			m_curDefaultPaperSource = settings.DefaultPaperSource;

			// A paper source kind is kept only when the report does not use the printer's default
			// source, and a source name only for a Custom kind.
			if (!m_curDefaultPaperSource)
			{
				m_curPaperSource = settings.PaperSource.ToGdi();
				if (m_curPaperSource == PaperSourceKind.Custom)
					m_curPaperSourceName = settings.PaperSourceName;
			}
		}

		void LocalizeComponent()
		{
			this.label1.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.PrinterSettingsSheet_label1Text;
			this.label2.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.PrinterSettingsSheet_label2Text;
			this.label3.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.PrinterSettingsSheet_label3Text;
			this.label4.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.PrinterSettingsSheet_label4Text;
			this.label5.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.PrinterSettingsSheet_label5Text;
			this.label6.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.PrinterSettingsSheet_label6Text;
			this.m_gbPreview.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.PrinterSettingsSheet_m_gbPreviewText;
			this.m_rbnLandscape.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.PrinterSettingsSheet_m_rbnLandscapeText;
			this.m_rbnPortrait.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.PrinterSettingsSheet_m_rbnPortraitText;
			this.m_rbnDefault.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.PrinterSettingsSheet_m_rbnDefaultText;
			this.m_gbOrientation.Text = GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.PrinterSettingsSheet_m_gbOrientationText;
			m_cbCollate.Items.Clear();
			m_cbCollate.Items.AddRange(new object[] {
				GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.m_cbCollate_Items,
				GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.m_cbCollate_Items1,
				GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.m_cbCollate_Items2
			});
			m_cbDuplex.Items.Clear();
			m_cbDuplex.Items.AddRange(new object[] {
				GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.m_cbDuplex_Items,
				GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.m_cbDuplex_Items1,
				GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.m_cbDuplex_Items2,
				GrapeCity.ActiveReports.Design.ArDesigner.Dialogs.Resources.m_cbDuplex_Items3
			});
		}

		/// <summary>
		/// Selects combo items to match the report. Setting SelectedIndex, SelectedItem or Checked
		/// fires the change handlers, which update the working fields the constructor set.
		/// </summary>
		private void PrinterSettingsSheet_Load(object sender, System.EventArgs e)
		{
			if (!m_bPaperSizeInitialized) InitializePaperSize();

			// Item 0 of the paper size list stands for the printer default everywhere in this
			// class.
			if (report.PageSettings.DefaultPaperSize)
			{
				m_cbPaperSize.SelectedIndex = 0;
			}
			else
			{
				PaperSize selectedPaperSize = null;
				int n = m_cbPaperSize.Items.Count;
				int i;
				for (i = 0; i < n; i++)
				{
					selectedPaperSize = m_cbPaperSize.Items[i] as PaperSize;
					// A match needs the same kind; for Custom sizes, which share one kind, the
					// paper name must match as well.
					if(selectedPaperSize != null && (selectedPaperSize.Kind == report.PageSettings.PaperKind.ToGdi()) &&
						((report.PageSettings.PaperKind.ToGdi() != PaperKind.Custom) ||
						(selectedPaperSize.PaperName == report.PageSettings.PaperName)))
					{
						break;
					}
				}

				// When the loop finishes without a break, i equals n. That is the "not found"
				// case.
				if (n != i && selectedPaperSize != null)
				{
					// For the generic custom paper entry, the preview size is written into the
					// list item in PaperSize units. Adding 0.5 before the int cast rounds positive
					// values to the nearest unit, so 849.6 becomes 850 rather than 849.
					if ((report.PageSettings.PaperKind == GrapeCity.ActiveReports.Printing.PaperKind.Custom) && (CommonResources.CUSTOMPAPER == curPaperName))
					{
						selectedPaperSize.Width = (int)((m_pagePreview.PageWidth) * (OneHundred) + 0.5f);
						selectedPaperSize.Height = (int)((m_pagePreview.PageHeight) * (OneHundred) + 0.5f);
					}
					else
					{
						curPaperName = selectedPaperSize.PaperName;
					}
					m_cbPaperSize.SelectedIndex = i;
				}
				else
				{
					// The report's size is not offered by the current printer, so the sheet falls
					// back to the default entry. Apply will then store DefaultPaperSize = true.
					m_cbPaperSize.SelectedIndex = 0;
					curDefaultPaperSize = true;
				}
			}

			int index = 0;
			// The indexes follow the order of the four duplex items added in LocalizeComponent and
			// mirror m_cbDuplex_SelectedIndexChanged. Any other value selects index 0.
			switch (report.PageSettings.Duplex)
			{
				case GrapeCity.ActiveReports.Printing.Duplex.Default: index = 0; break;
				case GrapeCity.ActiveReports.Printing.Duplex.Simplex: index = 1; break;
				case GrapeCity.ActiveReports.Printing.Duplex.Horizontal: index = 2; break;
				case GrapeCity.ActiveReports.Printing.Duplex.Vertical: index = 3; break;
			}

			m_cbDuplex.SelectedIndex = index;
			// The enum value is used directly as the index. The collate handler maps 0, 1 and 2
			// back to FromPrinter, On and Off, so this round-trips only while the enum keeps that
			// numeric order.
			m_cbCollate.SelectedIndex = (int)report.PageSettings.Collate;
			try
			{
				m_cbPaperSource.SelectedIndex = 0;
				// InitializePaperSource selects item 0, which makes the handler set
				// m_curDefaultPaperSource to true. It stays true unless the loop below selects a
				// matching source.
				InitializePaperSource();
				if (!report.PageSettings.DefaultPaperSource)
				{
					foreach (object item in m_cbPaperSource.Items)
					{
						// Find item in paper source cobobox
						if (item is PaperSource &&
							(report.PageSettings.PaperSource.ToGdi() == ((PaperSource)item).Kind))
						{
							// As with paper sizes, a Custom source is matched by SourceName,
							// because all custom sources share the Custom kind.
							if (report.PageSettings.PaperSource.ToGdi() != PaperSourceKind.Custom)
							{
								m_cbPaperSource.SelectedItem = item;
								break;
							}
							else if (report.PageSettings.PaperSourceName == ((PaperSource)item).SourceName)
							{
								m_cbPaperSource.SelectedItem = item;
								break;
							}
						}
					}
				}
			}
			catch (Exception) { }

			// The handlers compare with m_curPageOrientation, which already holds this value, so
			// checking the matching button here does not recompute the boxes.
			switch (report.PageSettings.Orientation)
			{
				case GrapeCity.ActiveReports.Document.Section.PageOrientation.Auto:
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

		/// <summary>
		/// The three orientation handlers act only when their own button becomes checked and
		/// differs from the stored orientation. The handler of the button being unchecked does
		/// nothing.
		/// </summary>
		private void m_rbnDefault_CheckedChanged(object sender, System.EventArgs e)
		{
			if(m_curPageOrientation != GrapeCity.ActiveReports.Document.Section.PageOrientation.Auto)
			{
				if (this.m_rbnDefault.Checked)
				{
					m_curPageOrientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Auto;
					UpdateWidthHeight();
				}
			}
		}

		private void m_rbnPortrait_CheckedChanged(object sender, System.EventArgs e)
		{
			if(m_curPageOrientation != GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait)
			{
				if (this.m_rbnPortrait.Checked)
				{
					m_curPageOrientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait;
					UpdateWidthHeight();
				}
			}
		}

		private void m_rbnLandscape_CheckedChanged(object sender, System.EventArgs e)
		{
			try
			{
				if(m_curPageOrientation != GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape)
				{
					if (this.m_rbnLandscape.Checked)
					{
						m_curPageOrientation = GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
						UpdateWidthHeight();
					}
				}
			}
			catch (Exception) { }
		}

		/// <summary>
		/// Copies the preview's page size into the width and height boxes, converting with CmToInch
		/// when the design units are metric, and swapping the two values for landscape. The preview
		/// holds the portrait-ordered size; only the displayed boxes swap.
		/// </summary>
		private void UpdateWidthHeight()
		{
			float width = m_pagePreview.PageWidth;
			float height = m_pagePreview.PageHeight;

			if (DesignSettings.DesignUnits == GrapeCity.ActiveReports.Design.MeasurementUnits.Metric)
			{
				width *= DesignSettings.CmToInch;
				height *= DesignSettings.CmToInch;
			}


			if (m_curPageOrientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape)
			{
				m_pagePreview.Landscape = true;
			}
			else
			{
				m_pagePreview.Landscape = false;
			}
	
			// NumericUpDown throws when a value is outside its Minimum–Maximum range. Such a
			// failure is swallowed, leaving the boxes at their previous values.
			try
			{
				if(m_curPageOrientation == GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape)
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
			catch (Exception) {}
		}

		/// <summary>
		/// Loads the chosen paper size into the preview and working fields. m_bSelectGuard stops
		/// the width/height ValueChanged handlers, fired by UpdateWidthHeight, from writing the
		/// rounded box values back into the preview and the PaperSize item.
		/// </summary>
		private void m_cbPaperSize_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.m_bSelectGuard)
				return;
			try
			{
				var paperSize = this.m_cbPaperSize.SelectedItem as PaperSize;
				if (paperSize != null)
				{
					this.m_bSelectGuard = true;
					try
					{
						// PaperSize dimensions are divided by OneHundred to get the preview's page
						// units. This is the reverse of the multiplication used when custom sizes
						// are written back.
						m_pagePreview.PageWidth = paperSize.Width / OneHundred;
						m_pagePreview.PageHeight = paperSize.Height / OneHundred;

						UpdateWidthHeight();
					}
					catch (Exception ext)
					{
						System.Windows.Forms.MessageBox.Show(ext.ToString());
					}
					finally
					{
						this.m_bSelectGuard = false;
					}

					// Index 0 is the default entry, so no kind or name is recorded for it and
					// Apply stores DefaultPaperSize = true.
					if (this.m_cbPaperSize.SelectedIndex == 0)
					{
						curDefaultPaperSize = true;
					}
					else
					{
						PaperSize curSize = (PaperSize)this.m_cbPaperSize.SelectedItem;
						if (curSize != null)
						{
							curDefaultPaperSize = false;
							curPaperKind = curSize.Kind;
							curPaperName = curSize.PaperName;
						}
						else
						{
							curDefaultPaperSize = true;
						}
					}
				}
				else // default paper sise
				{
					curDefaultPaperSize = true;
				}

				// for custom paper size only
				bool bEnabled = (!curDefaultPaperSize && IsCustomPaperSize);

				m_nudWidth.Enabled = bEnabled;
				m_nudHeight.Enabled = bEnabled;
			}
			catch (Exception ext)
			{
				System.Windows.Forms.MessageBox.Show(ext.ToString());
			}
		}

		private void m_cbCollate_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Indexes 0–2 follow the three collate items in LocalizeComponent. A -1 selection
			// leaves m_curCollate unchanged.
			int index = m_cbCollate.SelectedIndex;
			switch (index)
			{
				case 0:
					m_curCollate = GrapeCity.ActiveReports.PageSettings.PrinterCollate.FromPrinter;
					break;
				case 1:
					m_curCollate = GrapeCity.ActiveReports.PageSettings.PrinterCollate.On;
					break;
				case 2:
					m_curCollate = GrapeCity.ActiveReports.PageSettings.PrinterCollate.Off;
					break;
			}
		}

		private void m_cbDuplex_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int index = m_cbDuplex.SelectedIndex;
			switch (index)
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

		private void m_cbPaperSource_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			// Index 0 is the printer-default string that InitializePaperSource adds first. Any
			// other entry is a PaperSource object from the printer.
			int index = m_cbPaperSource.SelectedIndex;
			if (index == 0)
			{
				m_curDefaultPaperSource = true;
			}
			else
			{
				if (m_cbPaperSource.SelectedItem is PaperSource)
				{
					m_curDefaultPaperSource = false;
					m_curPaperSource = ((PaperSource)m_cbPaperSource.SelectedItem).Kind;
					if (m_curPaperSource == PaperSourceKind.Custom)
						m_curPaperSourceName = ((PaperSource)m_cbPaperSource.SelectedItem).SourceName;
					else
						m_curPaperSourceName = "";
				}
				else
				{
					m_curDefaultPaperSource = true;
				}
			}
		}

		/// <summary>
		/// Writes an edited width back to the preview, converting metric input back with the
		/// inverse of UpdateWidthHeight. In landscape, the width box shows the page's height, so
		/// the edit goes to PageHeight. The guard stops this from re-entering while a paper size
		/// selection is updating the boxes.
		/// </summary>
		private void m_nudWidth_ValueChanged(object sender, System.EventArgs e)
		{
			if (this.m_bSelectGuard)
				return;
			this.m_bSelectGuard = true;

			if (!m_bPaperSizeInitialized) InitializePaperSize();

			// This is a non-empty check on the paper size list.
			if (m_cbPaperSize.Items.Count - 1 > -1)
			{
				PaperSize paperItem = this.m_cbPaperSize.SelectedItem as PaperSize;
				float value = (float)this.m_nudWidth.Value;
				if (DesignSettings.DesignUnits == GrapeCity.ActiveReports.Design.MeasurementUnits.Metric)
					value /= DesignSettings.CmToInch;
				if (m_pagePreview.Landscape)
				{
					m_pagePreview.PageHeight = value;
					if (paperItem != null)
					{
						if (IsCustomPaperSize)
						{
							// The PaperSize item is updated only for the generic custom size. This
							// keeps the list entry consistent when the user re-selects it, and the
							// 0.5 rounds to the nearest unit.
							paperItem.Height = (int)(value * OneHundred + 0.5f);
						}
					}
				}
				else
				{
					m_pagePreview.PageWidth = value;
					if (paperItem != null)
					{
						if (IsCustomPaperSize)
						{
							paperItem.Width = (int)(value * OneHundred + 0.5f);
						}
					}
				}
			}

			this.m_bSelectGuard = false;
		}

		/// <summary>
		/// Mirror of the width handler: in landscape, the height box shows the page width.
		/// </summary>
		private void m_nudHeight_ValueChanged(object sender, System.EventArgs e)
		{
			if (this.m_bSelectGuard)
				return;
			this.m_bSelectGuard = true;

			if (!m_bPaperSizeInitialized) InitializePaperSize();

			if (m_cbPaperSize.Items.Count - 1 > -1)
			{
				PaperSize paperItem = (PaperSize)this.m_cbPaperSize.SelectedItem;
				float value = (float)this.m_nudHeight.Value;
				if (DesignSettings.DesignUnits == GrapeCity.ActiveReports.Design.MeasurementUnits.Metric)
					value /= DesignSettings.CmToInch;
				if (m_pagePreview.Landscape)
				{
					m_pagePreview.PageWidth = value;
					if (paperItem != null)
					{
						if (IsCustomPaperSize)
						{
							paperItem.Width = (int)(value * OneHundred + 0.5f);
						}
					}
				}
				else
				{
					m_pagePreview.PageHeight = value;
					if (paperItem != null)
					{
						if (IsCustomPaperSize)
						{
							paperItem.Height = (int)(value * OneHundred + 0.5f);
						}
					}
				}
			}

			this.m_bSelectGuard = false;
		}

		internal MiniPagePreview PagePreview
		{
			get { return m_pagePreview; }
		}

		/// <summary>
		/// Fills the paper size list from the printer once. Later calls return at once, and so does
		/// any call with no report. The wait cursor covers the printer query.
		/// </summary>
		private void InitializePaperSize()
		{
			if (this.m_bPaperSizeInitialized || report == null)
				return;

			Cursor.Current = Cursors.WaitCursor;
			m_cbPaperSize.Items.Clear();
			m_cbPaperSize.DisplayMember = "PaperName";
			// The Printer is disposed as soon as its sizes are copied into the list.
			using (Printer curPrinter = new Printer())
			{
				var paperSizes = PrinterHelper.GetPaperSizes(curPrinter, true, false);
				m_cbPaperSize.Items.AddRange(paperSizes.ToArray());
			}
			this.m_bPaperSizeInitialized = true;
			Cursor.Current = Cursors.Default;
		}

		/// <summary>
		/// Builds the source list with the default string at index 0, followed by the sources of
		/// the default PrintDocument's printer. If the printer query fails, only the default entry
		/// remains. The flag still becomes true, so the query is not retried.
		/// </summary>
		private void InitializePaperSource()
		{
			if (this.m_bPaperSourceInitialized || report == null)
				return;

			Cursor.Current = Cursors.WaitCursor;
			m_cbPaperSource.Items.Clear();
			m_cbPaperSource.Items.Add(PrinterHelper.PrinterDefaultString);
			try
			{
				using (PrintDocument printDoc = new PrintDocument())
				{
					foreach (PaperSource source in printDoc.PrinterSettings.PaperSources)
					{
						m_cbPaperSource.Items.Add(source);
					}
				}
			}
			catch (Exception) { }
			m_cbPaperSource.DisplayMember = "SourceName";
			this.m_bPaperSourceInitialized = true;
			// Selecting index 0 fires the source handler, which resets m_curDefaultPaperSource to
			// true.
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


		/// <summary>
		/// Builds a new PageSettings rather than changing the existing one. Margins, mirror margins
		/// and gutter are carried over from the report, and everything else comes from the working
		/// fields. The result is assigned through the property descriptor instead of directly. It
		/// always returns true.
		/// </summary>
		public bool Apply()
		{
			// set our PageSettings
			var reportSettings = report.PageSettings;

			var prop = TypeDescriptor.GetProperties(typeof(GrapeCity.ActiveReports.SectionReport))["PageSettings"];

			if (prop != null)
			{
				GrapeCity.ActiveReports.PageSettings settings = new GrapeCity.ActiveReports.PageSettings()
				{
					Margins = report.PageSettings.Margins,
					MirrorMargins = report.PageSettings.MirrorMargins,
					Gutter = report.PageSettings.Gutter,
					Collate = m_curCollate,
					Duplex = m_curDuplex.ToCommon(),
					DefaultPaperSource = m_curDefaultPaperSource,
					Orientation = m_curPageOrientation
				};
				if (!m_curDefaultPaperSource)
				{
					settings.PaperSource = m_curPaperSource.ToCommon();
					if (m_curPaperSource == PaperSourceKind.Custom)
						settings.PaperSourceName = m_curPaperSourceName;
				}

				settings.DefaultPaperSize = curDefaultPaperSize;
				// Width, height and name are stored only for Custom kinds. Standard kinds are
				// fully described by PaperKind.
				if (!curDefaultPaperSize)
				{

					settings.PaperKind = curPaperKind.ToCommon();
					if (curPaperKind == PaperKind.Custom)
					{
						// The preview holds the portrait-ordered size in design-independent units,
						// so no metric conversion or landscape swap is needed here.
						settings.PaperWidth = m_pagePreview.PageWidth;
						settings.PaperHeight = m_pagePreview.PageHeight;
						settings.PaperName = curPaperName;
					}
				}
				prop.SetValue(report, settings);
			}
			return true;
		}

		/// <summary>
		/// True only when both the kind is Custom and the name equals the generic custom string.
		/// string.Compare here is case-sensitive and culture-aware.
		/// </summary>
		internal bool IsCustomPaperSize
		{
			get
			{
				bool isCustomPaperSize;
				if (string.Compare(curPaperName, PrinterHelper.CustomPaperString) == 0 && curPaperKind == PaperKind.Custom)
				{
					isCustomPaperSize = true;
				}
				else
				{
					isCustomPaperSize = false;
				}
				return isCustomPaperSize;
			}
		}

		internal bool PaperWidthEnabled
		{
			get { return this.m_nudWidth.Enabled; }
		}

		internal float PaperWidth
		{
			get { return (float)this.m_nudWidth.Value; }
		}

		internal bool PaperHeightEnabled
		{
			get { return this.m_nudHeight.Enabled; }
		}

		internal float PaperHeight
		{
			get { return (float)this.m_nudHeight.Value; }
		}

		/// <summary>
		/// The getter throws when no orientation button is checked, for example before Load has
		/// run. The setter works through the radio buttons, so their CheckedChanged handlers update
		/// the preview and boxes.
		/// </summary>
		internal GrapeCity.ActiveReports.Document.Section.PageOrientation PageOrientation
		{
			get
			{
				if (this.m_rbnDefault.Checked)
				{
					return GrapeCity.ActiveReports.Document.Section.PageOrientation.Auto;
				}
				else if (this.m_rbnLandscape.Checked)
				{
					return GrapeCity.ActiveReports.Document.Section.PageOrientation.Landscape;
				}
				else if (this.m_rbnPortrait.Checked)
				{
					return GrapeCity.ActiveReports.Document.Section.PageOrientation.Portrait;
				}
				else
				{
					throw (new ApplicationException("Orientation is not initialized"));
				}
			}
			set
			{
				switch(value)
				{
					case GrapeCity.ActiveReports.Document.Section.PageOrientation.Auto:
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
		}

		/// <summary>
		/// Copies the current list into a new collection. Before the list is filled, the collection
		/// is empty.
		/// </summary>
		internal PrinterSettings.PaperSizeCollection PaperSizes
		{
			get
			{
				var paperSizes = new PaperSize[m_cbPaperSize.Items.Count];
				m_cbPaperSize.Items.CopyTo(paperSizes, 0);
				return new PrinterSettings.PaperSizeCollection(paperSizes);
			}
		}

		internal PaperSize PaperSize
		{
			get { return (PaperSize)this.m_cbPaperSize.SelectedItem; }
			set { this.m_cbPaperSize.SelectedItem = value; }
		}

		/// <summary>
		/// Returns the first list entry, the default slot. It needs the list to be filled first, or
		/// the indexer throws.
		/// </summary>
		internal PaperSize DefaultPaperSize
		{
			get
			{
				return (PaperSize)this.m_cbPaperSize.Items[0];
			}
		}

	}
}
