/*
 * Hosts a ribbon-style toolbar that drives a report Designer. Each button, combo box and pop-up
 * turns a click into `ExecuteAction` with a `DesignerAction`. The designer's `SelectionChanged`,
 * `ReportChanged`, `StatusChanged` and `LayoutChanged` events flow back in as
 * `QueryActionEnabled`, `QueryActionChecked` and `QueryActionValue` calls, which set each
 * control's `Enabled`, `Active`, `Visible` or selected value. Most handlers, and the colour pop-up
 * lambdas, read `_reportDesigner` directly. So the `ReportDesigner` property must be assigned
 * before the user can click anything, and the constructor's setup steps must run in the order
 * shown.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Advanced.Win.Internal;
using GrapeCity.ActiveReports.Advanced.Win.Resources;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Advanced.Controls;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Viewer.Win.Controls;
using System.ComponentModel.Design;
using GrapeCity.ActiveReports.Design.Win.Controls;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Advanced.Win.Controls
{
	using ReportDesignHelpers = GrapeCity.ActiveReports.Advanced.Win.Internal.ReportDesignHelpers;
	internal partial class FlatRibbonContainerControl : UserControl
	{
		/// <summary>
		/// Colour picker attached to `foreColorBtn`; the constructor creates it, and the same
		/// instance is reused for every opening of the drop-down.
		/// </summary>
		private ColorEditorPopUpPanel _foreColorPanel;
		private ColorEditorPopUpPanel _backColorPanel;
		/// <summary>
		/// Created only when a non-null designer is assigned, so it stays null until then;
		/// `CommonBtnsEnabling` guards it with `?.` for that reason.
		/// </summary>
		private MasterReportPopUpPanel _masterPopUpPanel;
		private PlotTemplatesPopUpPanel _plotTemplatesPopUpPanel;
		/// <summary>
		/// Backing field for `ReportDesigner`; nearly every sync and click method dereferences it.
		/// </summary>
		private Designer _reportDesigner;

		/// <summary>
		/// Raised at the end of the `ReportDesigner` setter, after the ribbon has been synced to
		/// the new designer and the master pop-up has been built.
		/// </summary>
		public event EventHandler DesignerChanged;
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public Designer ReportDesigner
		{
			get => _reportDesigner;
			// Assigning null stores null and returns at once: no events are hooked, no refresh
			// runs and `DesignerChanged` is not raised. A non-null assignment adds the four
			// handlers to the new designer each time it is set.
			set
			{
				_reportDesigner = value;
				if (_reportDesigner == null)
					return;

				_reportDesigner.SelectionChanged += OnDesignerSelectionChanged;
				_reportDesigner.ReportChanged += OnReportChanged;
				_reportDesigner.LayoutChanged += OnLayoutChanged;
				_reportDesigner.StatusChanged += OnStatusChanged;
				// Syncs every button to the current selection before the combo boxes are filled,
				// so the combo sync calls here see an empty list and only set the raw value.
				OnDesignerSelectionChanged();
				// Fills font sizes in the format the report type expects, plus font names and
				// style names. The following sync events can then match items in those lists.
				InitComboBoxes();
				// The master pop-up needs the designer, so it can only be built here, not in the
				// constructor. Clicking any of its items closes the drop-down.
				_masterPopUpPanel = new MasterReportPopUpPanel(_reportDesigner);
				masterDDBtn.PopUpPanel = _masterPopUpPanel;
				_masterPopUpPanel.ClickAction += () => masterDDBtn.HidePopUp();
				DesignerChanged?.Invoke(this, EventArgs.Empty);
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public FilePanelControl FilePane { get; set; }
		public Panel HomePanel => homePanel;
		public Panel ReportPanel => reportPanel;
		public Panel RichTextBoxPanel => rtbPanel;
		public Panel ControlsAlignmentPanel => layoutPanel;
		public Panel ChartPanel => chartPanel;
		private List<string> _styleNames = new List<string>();

		/// <summary>
		/// `InitializeComponent` must run first because every later step uses the controls it
		/// creates. `InitBtns` must come before `ScaleToCurrentDpi`, since the header and footer
		/// images that `ScaleToCurrentDpi` rescales are null until `InitBtns` assigns them.
		/// </summary>
		public FlatRibbonContainerControl()
		{
			InitializeComponent();
			// Binds each custom horizontal scrollbar to the panel it scrolls: the home strip, the
			// layout strip and the report strip.
			scrollbar.SetScrolledControl(scrollablePanel);
			layoutPanelScrollbar.SetScrolledControl(alignmentPanel);
			reportPanelScrollbar.SetScrolledControl(reportInnerPanel);
			InitBtns();
			InitTooltips();
			_foreColorPanel = new ColorEditorPopUpPanel();
			foreColorBtn.PopUpPanel = _foreColorPanel;
			// Choosing a colour applies it to the selection as the fore colour, then closes both
			// the drop-down and the colour editor.
			_foreColorPanel.ClickAction += () =>
			                               {
			                                   _reportDesigner.ExecuteAction(DesignerAction.FormatForeColor, _foreColorPanel.Color);
			                                   foreColorBtn.HidePopUp();
			                                   _foreColorPanel.CloseEditor();
			                               };
			// Before the pop-up opens, it is preloaded with the selection's current fore colour.
			// When the designer returns null, for example for a mixed or empty selection, the
			// colour the panel last held is kept.
			foreColorBtn.BeforeShowAction += () =>
			{
				var clr = _reportDesigner.QueryActionValue(DesignerAction.FormatForeColor);
				if (clr != null)
				{
					_foreColorPanel.Color = (System.Drawing.Color)clr;
				}
				_foreColorPanel.ShowEditor();
			};
			_backColorPanel = new ColorEditorPopUpPanel();
			backColorBtn.PopUpPanel = _backColorPanel;
			// Same flow as the fore-colour panel, but it applies `FormatBackColor`.
			_backColorPanel.ClickAction += () =>
			                               {
			                                   _reportDesigner.ExecuteAction(DesignerAction.FormatBackColor, _backColorPanel.Color);
			                                   backColorBtn.HidePopUp();
			                                   _backColorPanel.CloseEditor();
			                               };
			// Preloads the selection's current back colour. A null answer leaves the previous
			// colour in the editor.
			backColorBtn.BeforeShowAction += () =>
			                                 {
			                                     var clr = _reportDesigner.QueryActionValue(DesignerAction.FormatBackColor);
			                                     if (clr != null)
			                                     {
			                                         _backColorPanel.Color = (System.Drawing.Color)clr;
			                                     }
			                                     _backColorPanel.ShowEditor();
			                                 };
			// Picking a plot template closes the drop-down first, then applies the template
			// through `DVHelper` to the current designer.
			_plotTemplatesPopUpPanel = new PlotTemplatesPopUpPanel(type =>
			{
				plotTemplateDDBtn.HidePopUp();
				DVHelper.ApplyPlotTemplate(ReportDesigner, type);
			});
			// The pop-up height is fixed here rather than derived from its contents.
			_plotTemplatesPopUpPanel.Height = 554;
			plotTemplateDDBtn.PopUpPanel = _plotTemplatesPopUpPanel;
			// Builds the five layout drop-downs. Their buttons carry `DesignerAction` tags that
			// `DropDownButtonEnabling` parses later.
			CreateControlsAlignmentDropDowns();
			ScaleToCurrentDpi();
		}

		/// <summary>
		/// Asks `DVHelper` which plot template the designer currently has and highlights it in the
		/// plot template pop-up.
		/// </summary>
		public void RefreshSelectedPlotBackground()
		{
			var plotTemplate = DVHelper.CheckPlotTemplate(ReportDesigner);
			_plotTemplatesPopUpPanel.RefreshSelectedPlotBackground(plotTemplate);
		}

		/// <summary>
		/// Each `DropDownPanel` stacks its buttons top-down at the given button size. It grows by
		/// one button height per entry, so the three-button alignment lists end up three buttons
		/// tall. The spacing lists use wider buttons (210 and 200) to fit their longer labels.
		/// Images come from this control's resource set by name, so renamed resources would yield
		/// null icons.
		/// </summary>
		private void CreateControlsAlignmentDropDowns()
		{
			var resources = new ComponentResourceManager(typeof(FlatRibbonContainerControl));
			var panel = new DropDownPanel(horizontalAlignmentDDBtn, new System.Drawing.Size(150, 40));
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("AlignRights"), DesignerAction.FormatAlignRight);
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("AlignCenters"), DesignerAction.FormatAlignCenter);
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("AlignLefts"), DesignerAction.FormatAlignLeft);
			horizontalAlignmentDDBtn.PopUpPanel = panel;
			panel = new DropDownPanel(verticalAlignmentDDBtn, new System.Drawing.Size(150, 40));
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("AlignBottoms"), DesignerAction.FormatAlignBottom);
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("AlignMiddles"), DesignerAction.FormatAlignMiddle);
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("AlignTops"), DesignerAction.FormatAlignTop);
			verticalAlignmentDDBtn.PopUpPanel = panel;
			panel = new DropDownPanel(correlateSizeDDBtn, new System.Drawing.Size(150, 40));
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("MakeSameSize"), DesignerAction.FormatSizeBoth);
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("MakeSameHeight"), DesignerAction.FormatSizeSameHeight);
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("MakeSameWidth"), DesignerAction.FormatSizeSameWidth);
			correlateSizeDDBtn.PopUpPanel = panel;
			panel = new DropDownPanel(horizontalSpacingDDBtn, new System.Drawing.Size(210, 40));
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("RemoveHorizontalSpacing"), DesignerAction.FormatSpaceRemoveHorizontal);
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("DecreaseHorizontalSpacing"), DesignerAction.FormatSpaceDecreaseHorizontal);
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("IncreaseHorizontalSpacing"), DesignerAction.FormatSpaceIncreaseHorizontal);
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("MakeHorizontalSpacingEqual"), DesignerAction.FormatSpaceEquallyHorizontal);
			horizontalSpacingDDBtn.PopUpPanel = panel;
			panel = new DropDownPanel(verticalSpacingDDBtn, new System.Drawing.Size(200, 40));
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("RemoveVerticalSpacing"), DesignerAction.FormatSpaceRemoveVertical);
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("DecreaseVerticalSpacing"), DesignerAction.FormatSpaceDecreaseVertical);
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("IncreaseVerticalSpacing"), DesignerAction.FormatSpaceIncreaseVertical);
			CreateButtonForDropdown(panel, (System.Drawing.Bitmap)resources.GetObject("MakeVerticalSpacingEqual"), DesignerAction.FormatSpaceEquallyVertical);
			verticalSpacingDDBtn.PopUpPanel = panel;
		}

		private void CreateButtonForDropdown(DropDownPanel dropDownPanel, System.Drawing.Bitmap icon, Design.DesignerAction designerAction)
		{
			// The click lambda captures `designerAction` and calls `ReportDesigner.ExecuteAction`
			// only when clicked, so it always uses whatever designer is current at that moment.
			var button = dropDownPanel.AddButton(icon, GetLocalizedString(designerAction), () => ReportDesigner.ExecuteAction(designerAction));
			// Stores the enum name as a string. `DropDownButtonEnabling` turns it back into the
			// action with `Enum.TryParse`, so the tag must stay the exact enum name.
			button.Tag = designerAction.ToString();
		}

		/// <summary>
		/// Maps the actions shown on the ribbon to localised labels.
		/// </summary>
		private string GetLocalizedString(Design.DesignerAction designerAction)
		{
			switch (designerAction)
			{
				case Design.DesignerAction.ZoomOut:
					return AdvancedResources.ZoomOut;
				case Design.DesignerAction.ZoomIn:
					return AdvancedResources.ZoomIn;
				case Design.DesignerAction.FormatAlignLeft:
					return AdvancedResources.FormatAlignLeft;
				case Design.DesignerAction.FormatAlignRight:
					return AdvancedResources.FormatAlignRight;
				case Design.DesignerAction.FormatAlignCenter:
					return AdvancedResources.FormatAlignCenter;
				case Design.DesignerAction.FormatAlignTop:
					return AdvancedResources.FormatAlignTop;
				case Design.DesignerAction.FormatAlignMiddle:
					return AdvancedResources.FormatAlignMiddle;
				case Design.DesignerAction.FormatAlignBottom:
					return AdvancedResources.FormatAlignBottom;
				case Design.DesignerAction.FormatSizeBoth:
					return AdvancedResources.FormatSizeBoth;
				case Design.DesignerAction.FormatSizeSameWidth:
					return AdvancedResources.FormatSizeSameWidth;
				case Design.DesignerAction.FormatSizeSameHeight:
					return AdvancedResources.FormatSizeSameHeight;
				case Design.DesignerAction.FormatSpaceRemoveHorizontal:
					return AdvancedResources.FormatSpaceRemoveHorizontal;
				case Design.DesignerAction.FormatSpaceRemoveVertical:
					return AdvancedResources.FormatSpaceRemoveVertical;
				case Design.DesignerAction.FormatSpaceIncreaseHorizontal:
					return AdvancedResources.FormatSpaceIncreaseHorizontal;
				case Design.DesignerAction.FormatSpaceIncreaseVertical:
					return AdvancedResources.FormatSpaceIncreaseVertical;
				case Design.DesignerAction.FormatSpaceDecreaseHorizontal:
					return AdvancedResources.FormatSpaceDecreaseHorizontal;
				case Design.DesignerAction.FormatSpaceDecreaseVertical:
					return AdvancedResources.FormatSpaceDecreaseVertical;
				case Design.DesignerAction.FormatSpaceEquallyHorizontal:
					return AdvancedResources.FormatSpaceEquallyHorizontal;
				case Design.DesignerAction.FormatSpaceEquallyVertical:
					return AdvancedResources.FormatSpaceEquallyVertical;
				case Design.DesignerAction.ConvertToMaster:
					return AdvancedResources.ConvertToMaster;
			}
			// Any action without a case falls back to its raw enum name, so a new action added to
			// a drop-down still gets a label, just unlocalised.
			return designerAction.ToString();
		}

		/// <summary>
		/// Sets `blockClick` on the text-alignment, colour and plot-template buttons. It also
		/// supplies the toggle images and texts for the header and footer buttons, which the
		/// designer file leaves null. Each button shows its Active pair when a header or footer
		/// exists and its InActive pair otherwise.
		/// </summary>
		private void InitBtns()
		{
			leftAlignBtn.blockClick = true;
			rightAlignBtn.blockClick = true;
			centerAlignBtn.blockClick = true;
			justifyAlignBtn.blockClick = true;
			topAlignBtn.blockClick = true;
			middleAlignBtn.blockClick = true;
			bottomAlignBtn.blockClick = true;
			foreColorBtn.blockClick = true;
			backColorBtn.blockClick = true;
			plotTemplateDDBtn.blockClick = true;
			
			addFooterBtn.InActiveImage = AdvancedResources.footer_add;
			addFooterBtn.InActiveText = AdvancedResources.AddFooterString;
			addFooterBtn.ActiveImage = AdvancedResources.footer_remove;
			addFooterBtn.ActiveText = AdvancedResources.RemoveFooterString;
			// The toggle buttons get the shared tooltip, presumably so they can update the text as
			// they switch between add and remove.
			addFooterBtn.ToolTip = toolTip;
			addFooterBtn.blockClick = true;
			
			addHeaderBtn.InActiveImage = AdvancedResources.header_add;
			addHeaderBtn.InActiveText = AdvancedResources.AddHeaderString;
			addHeaderBtn.ActiveImage = AdvancedResources.header_remove;
			addHeaderBtn.ActiveText = AdvancedResources.RemoveHeaderString;
			addHeaderBtn.ToolTip = toolTip;
			addHeaderBtn.blockClick = true;
		}

		/// <summary>
		/// Rescales every button image for the current DPI. The header and footer buttons keep
		/// separate active and inactive images, so each of their four images is rescaled from its
		/// own current size.
		/// </summary>
		private void ScaleToCurrentDpi()
		{
			cutBtn.ScaleImageToCurrentDpi();
			copyBtn.ScaleImageToCurrentDpi();
			pasteBtn.ScaleImageToCurrentDpi();
			deleteBtn.ScaleImageToCurrentDpi();
			boldBtn.ScaleImageToCurrentDpi();
			italicBtn.ScaleImageToCurrentDpi();
			underlineBtn.ScaleImageToCurrentDpi();
			foreColorBtn.ScaleImageToCurrentDpi();
			backColorBtn.ScaleImageToCurrentDpi();
			leftAlignBtn.ScaleImageToCurrentDpi();
			centerAlignBtn.ScaleImageToCurrentDpi();
			rightAlignBtn.ScaleImageToCurrentDpi();
			justifyAlignBtn.ScaleImageToCurrentDpi();
			topAlignBtn.ScaleImageToCurrentDpi();
			middleAlignBtn.ScaleImageToCurrentDpi();
			bottomAlignBtn.ScaleImageToCurrentDpi();
			alignToGridBtn.ScaleImageToCurrentDpi();
			sizeToGridBtn.ScaleImageToCurrentDpi();
			bringToFrontBtn.ScaleImageToCurrentDpi();
			sendToBackBtn.ScaleImageToCurrentDpi();
			horizontalAlignmentDDBtn.ScaleImageToCurrentDpi();
			verticalAlignmentDDBtn.ScaleImageToCurrentDpi();
			correlateSizeDDBtn.ScaleImageToCurrentDpi();
			horizontalSpacingDDBtn.ScaleImageToCurrentDpi();
			verticalSpacingDDBtn.ScaleImageToCurrentDpi();
			addHeaderBtn.ActiveImage = addHeaderBtn.ActiveImage.ScaleToCurrentDpi(addHeaderBtn.ActiveImage.Size);
			addHeaderBtn.InActiveImage = addHeaderBtn.InActiveImage.ScaleToCurrentDpi(addHeaderBtn.InActiveImage.Size);
			addFooterBtn.ActiveImage = addFooterBtn.ActiveImage.ScaleToCurrentDpi(addFooterBtn.ActiveImage.Size);
			addFooterBtn.InActiveImage = addFooterBtn.InActiveImage.ScaleToCurrentDpi(addFooterBtn.InActiveImage.Size);
			reportPartsBtn.ScaleImageToCurrentDpi();
			reportParametersBtn.ScaleImageToCurrentDpi();
			embeddedImagesBtn.ScaleImageToCurrentDpi();
			reportPropertiesBtn.ScaleImageToCurrentDpi();
			stylesheetEditorBtn.ScaleImageToCurrentDpi();
			masterDDBtn.ScaleImageToCurrentDpi();
			plotTemplateDDBtn.ScaleImageToCurrentDpi();
		}

		/// <summary>
		/// The size list format depends on the report type. Section reports use bare numbers such
		/// as "10", other reports use point strings such as "10pt". Both lists are cleared first so
		/// a report-type change does not mix formats.
		/// </summary>
		private void InitComboBoxes()
		{
			fontComboBox.Items.Clear();
			fontSizeComboBox.Items.Clear();
			if (_reportDesigner.ReportType == DesignerReportType.Section)
			{
				FillRpxFontSizes();
			}
			else
			{
				FillRdlFontSizes();
			}
			InitFontFamilyComboBox();
			FillStylesNameComboBox();
		}

		/// <summary>
		/// The three combo boxes get tooltips on their first child `Button`. `First()` throws if a
		/// combo has no such child, so this must run after `InitializeComponent`.
		/// </summary>
		private void InitTooltips()
		{
			toolTip.SetToolTip(copyBtn, AdvancedResources.Copy);
			toolTip.SetToolTip(pasteBtn, AdvancedResources.Paste);
			toolTip.SetToolTip(cutBtn, AdvancedResources.Cut);
			toolTip.SetToolTip(deleteBtn, AdvancedResources.Delete);
			toolTip.SetToolTip(fontComboBox.Controls.OfType<Button>().First(), AdvancedResources.FontFamily);
			toolTip.SetToolTip(fontSizeComboBox.Controls.OfType<Button>().First(), AdvancedResources.FontSize);
			toolTip.SetToolTip(styleNameComboBox.Controls.OfType<Button>().First(), AdvancedResources.StyleNames);
			toolTip.SetToolTip(boldBtn, AdvancedResources.Bold);
			toolTip.SetToolTip(italicBtn, AdvancedResources.Italic);
			toolTip.SetToolTip(underlineBtn, AdvancedResources.Underline);
			toolTip.SetToolTip(topAlignBtn, AdvancedResources.AlignTop);
			toolTip.SetToolTip(middleAlignBtn, AdvancedResources.AlignMiddle);
			toolTip.SetToolTip(bottomAlignBtn, AdvancedResources.AlignBottom);
			toolTip.SetToolTip(leftAlignBtn, AdvancedResources.AlignLeft);
			toolTip.SetToolTip(rightAlignBtn, AdvancedResources.AlignRight);
			toolTip.SetToolTip(centerAlignBtn, AdvancedResources.AlignCenter);
			toolTip.SetToolTip(justifyAlignBtn, AdvancedResources.AlignJustify);
			toolTip.SetToolTip(foreColorBtn, AdvancedResources.ForeColor);
			toolTip.SetToolTip(backColorBtn, AdvancedResources.BackColor);
		}

		/// <summary>
		/// Returns the names of all font families installed on the machine.
		/// </summary>
		private IList<string> GetFontFamilies()
		{
			return System.Drawing.FontFamily.Families.Select(f => f.Name).ToList();
		}

		private void FillRpxFontSizes()
		{
			foreach (var size in ReportDesignHelpers.GetAvailableFontSizes())
			{
				fontSizeComboBox.Items.Add(size.ToString());
			}
		}

		private void FillRdlFontSizes()
		{
			foreach (var size in ReportDesignHelpers.GetAvailableFontSizes())
			{
				fontSizeComboBox.Items.Add($"{size}pt");
			}
		}

		private void InitFontFamilyComboBox()
		{
			// Clears the list again even though `InitComboBoxes` already did, so this method is
			// also correct when called on its own.
			fontComboBox.Items.Clear();
			foreach (var fontName in ReportDesignHelpers.GetAvailableFontNames())
			{
				fontComboBox.Items.Add(fontName.ToString());
			}
		}

		/// <summary>
		/// Selects the list entry matching the selection's font name. When the name is not in the
		/// list, or the value is null, the index is -1 and the raw value is written to `Value`, so
		/// an unlisted font still shows. Exceptions from the designer query are swallowed, and the
		/// combo keeps its old state.
		/// </summary>
		private void SyncFontNameComboBox()
		{
			try
			{
				var value = _reportDesigner.QueryActionValue(Design.DesignerAction.FormatFontName);
				if (value != null)
					fontComboBox.SelectedIndex = fontComboBox.Items.IndexOf(value.ToString());
				else
					fontComboBox.SelectedIndex = -1;
				if (fontComboBox.SelectedIndex == -1)
					fontComboBox.Value = value;
			}
			catch (Exception)
			{}
		}

		/// <summary>
		/// Formats the queried size the same way the list was filled, then looks it up. For
		/// example, 12 becomes "12pt" in a page report and "12" in a section report. A size not in
		/// the list, such as 13 becoming "13pt", is shown through `Value`. A null answer clears
		/// both the selection and the text.
		/// </summary>
		private void SyncFontSizeComboBox()
		{
			try
			{
				var value = _reportDesigner.QueryActionValue(Design.DesignerAction.FormatFontSize);
				if (value != null)
				{
					var str = value.ToString();
					if (_reportDesigner.ReportType != DesignerReportType.Section)
					{
						str += "pt";
					}
					fontSizeComboBox.SelectedIndex = fontSizeComboBox.Items.IndexOf(str);
					if (fontSizeComboBox.SelectedIndex == -1)
						fontSizeComboBox.Value = str;
				}
				else
				{
					fontSizeComboBox.SelectedIndex = -1;
					fontSizeComboBox.Value = null;
				}
			}
			catch (Exception)
			{}
		}

		private void SyncStyleNameComboBox()
		{
			// An empty style list means there is nothing to select, so no designer query is made.
			if (styleNameComboBox.Items.Count == 0)
				return;
			try
			{
				var value = _reportDesigner.QueryActionValue(DesignerAction.FormatStyle);
				// A null style clears the selection only if something is selected. Otherwise the
				// combo is just repainted, which avoids an unneeded selection change on an already
				// cleared combo.
				if (value != null)
					styleNameComboBox.SelectedIndex = styleNameComboBox.Items.IndexOf(value.ToString());
				else if (styleNameComboBox.SelectedIndex != -1)
					styleNameComboBox.SelectedIndex = -1;
				else
					styleNameComboBox.Refresh();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Rebuilds the style list only when the names differ from `_styleNames`, in order as well
		/// as content. Because `OnStatusChanged` calls this often, an unchanged list keeps the
		/// user's current selection instead of being reset. Any failure, such as the report having
		/// no site, leaves the combo as it was.
		/// </summary>
		private void FillStylesNameComboBox()
		{
			try
			{
				var currentStylesNames = GetStyleNames();
				if (currentStylesNames.ToList().SequenceEqual(_styleNames))
					return;
				_styleNames = currentStylesNames.ToList();
				styleNameComboBox.Items.Clear();
				styleNameComboBox.SelectedIndex = -1;
				styleNameComboBox.Items.AddRange(currentStylesNames);
				styleNameComboBox.UpdateHeight();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Gets the style sheet names through the report component's site: `IDesignerHost` first,
		/// then `IVsPackageIntegration`. If either service is missing, it returns an empty array
		/// rather than null.
		/// </summary>
		private string[] GetStyleNames()
		{
			var host = ((IComponent)_reportDesigner.Report).Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			var service = host?.GetService(typeof(IVsPackageIntegration)) as IVsPackageIntegration;
			return service?.GetStyleSheets() ?? new string[0];
		}

		private void CopyCutPasteBtnsEnabling()
		{
			try
			{
				pasteBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.EditPaste);
				cutBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.EditCut);
				copyBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.EditCopy);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Clears both colour buttons' Active state before querying. If a query throws, the buttons
		/// are left inactive rather than showing a stale state.
		/// </summary>
		private void ColorBtnsEnabling()
		{
			try
			{
				foreColorBtn.Active = false;
				backColorBtn.Active = false;
				foreColorBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatForeColor);
				backColorBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatBackColor);
				foreColorBtn.Active = _reportDesigner.QueryActionChecked(Design.DesignerAction.FormatForeColor);
				backColorBtn.Active = _reportDesigner.QueryActionChecked(Design.DesignerAction.FormatBackColor);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// The Active reset is outside the try, so bold, italic and underline always start
		/// unpressed, even when the designer queries fail.
		/// </summary>
		private void FontBtnsEnabling()
		{
			boldBtn.Active = false;
			italicBtn.Active = false;
			underlineBtn.Active = false;
			try
			{
				boldBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatFontBold);
				italicBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatFontItalic);
				underlineBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatFontUnderline);
				fontComboBox.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatFontName);
				fontSizeComboBox.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatFontSize);
				boldBtn.Active = _reportDesigner.QueryActionChecked(Design.DesignerAction.FormatFontBold);
				italicBtn.Active = _reportDesigner.QueryActionChecked(Design.DesignerAction.FormatFontItalic);
				underlineBtn.Active = _reportDesigner.QueryActionChecked(Design.DesignerAction.FormatFontUnderline);
				styleNameComboBox.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatStyle);
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Lights the text-alignment buttons that are checked for the current selection. More than
		/// one can be lit if the designer reports several as checked.
		/// </summary>
		private void SyncAlignmentBtns()
		{
			try
			{
				topAlignBtn.Active = _reportDesigner.QueryActionChecked(Design.DesignerAction.FormatTextAlignTop);
				middleAlignBtn.Active = _reportDesigner.QueryActionChecked(Design.DesignerAction.FormatTextAlignMiddle);
				bottomAlignBtn.Active = _reportDesigner.QueryActionChecked(Design.DesignerAction.FormatTextAlignBottom);
				leftAlignBtn.Active = _reportDesigner.QueryActionChecked(Design.DesignerAction.FormatTextAlignLeft);
				rightAlignBtn.Active = _reportDesigner.QueryActionChecked(Design.DesignerAction.FormatTextAlignRight);
				centerAlignBtn.Active = _reportDesigner.QueryActionChecked(Design.DesignerAction.FormatTextAlignCenter);
				justifyAlignBtn.Active = _reportDesigner.QueryActionChecked(Design.DesignerAction.FormatTextAlignJustify);
			}
			catch (Exception)
			{
			}
		}

		private void AlignmentBtnsEnabling()
		{
			try
			{
				leftAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatTextAlignLeft);
				rightAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatTextAlignRight);
				centerAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatTextAlignCenter);
				justifyAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatTextAlignJustify);
				topAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatTextAlignTop);
				middleAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatTextAlignMiddle);
				bottomAlignBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatTextAlignBottom);
				// Alignment state is re-synced each time enabling is re-evaluated, so the checked
				// marks always follow the enabled state.
				SyncAlignmentBtns();
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Refreshes the report-level buttons. Everything sits in one try, so an exception part-way
		/// leaves the remaining buttons unchanged.
		/// </summary>
		private void CommonBtnsEnabling()
		{
			try
			{
				deleteBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.EditDelete);
				// The master content service is reached through the designer's
				// `IServiceContainer`. When either lookup fails it is null, and `IsInMasterReport`
				// receives null.
				var container = ((IARDesignerService)_reportDesigner).DesignerHost.GetService(typeof(IServiceContainer)) as IServiceContainer;
				var masterContentService = container?.GetService(typeof(IMasterContentService)) as IMasterContentService;
				// Header and footer buttons are hidden in dashboard reports and while editing
				// inside a master report, whatever the designer reports for the actions.
				var showHeaderFooter = !ReportDesignHelpers.IsDashboardReport(_reportDesigner.Report as PageReport) && !ReportDesignHelpers.IsInMasterReport(masterContentService);
				InitializeFooterHeaderButtons(showHeaderFooter, Design.DesignerAction.PageHeader, addHeaderBtn);
				InitializeFooterHeaderButtons(showHeaderFooter, Design.DesignerAction.PageFooter, addFooterBtn);
				reportParametersBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.ReportParams);
				// Converting to a multi-section report must be both enabled for the current state
				// and allowed by the designer. Otherwise the button is disabled and also hidden.
				var enableInsertMultiSectionLayoutChild = _reportDesigner.QueryActionEnabled(Design.DesignerAction.ConvertToMultiSection) &&
				                                          _reportDesigner.IsMultiSectionReportsAllowed();
				convertToMultiSectionBtn.Enabled = enableInsertMultiSectionLayoutChild;
				convertToMultiSectionBtn.Visible = enableInsertMultiSectionLayoutChild;
				embeddedImagesBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.ReportImages);
				reportPropertiesBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.ReportProperties);
				reportSlicersBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.ReportSlicers);
				reportSlicersBtn.Visible = _reportDesigner.QueryActionVisible(Design.DesignerAction.ReportSlicers);
				reportPartsBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.ReportParts);
				reportPartsBtn.Visible = _reportDesigner.QueryActionVisible(Design.DesignerAction.ReportParts);
				stylesheetEditorBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.StyleSheetEditor);
				// The master drop-down serves both converting to a master and removing the master,
				// so it is enabled if either action is.
				masterDDBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.ConvertToMaster) || 
				                      _reportDesigner.QueryActionEnabled(Design.DesignerAction.RemoveMasterProperty);
				if (masterDDBtn.Enabled)
				{
					// The pop-up refreshes its own item buttons only when the drop-down is usable.
					_masterPopUpPanel?.EnableButtons();
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Enables and shows the toggle only when the designer enables the action and the caller
		/// allows it. The Active state, which selects the add or remove image, is updated only for
		/// a shown button; a hidden one keeps its old state.
		/// </summary>
		private void InitializeFooterHeaderButtons(bool enableAndVisible, Design.DesignerAction designerAction, HoverButton targetButton)
		{
			var queryActionEnabled = _reportDesigner.QueryActionEnabled(designerAction) && enableAndVisible;
			targetButton.Enabled = queryActionEnabled;
			targetButton.Visible = queryActionEnabled;
			if (queryActionEnabled)
			{
				targetButton.Active = _reportDesigner.QueryActionChecked(designerAction);
			}
		}

		/// <summary>
		/// Unlike the other enabling methods this has no try, so a throwing query propagates to the
		/// event that called it.
		/// </summary>
		private void FormatButtonsEnabling()
		{
			bringToFrontBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatBringToFront);
			sendToBackBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatSendToBack);
			alignToGridBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatAlignToGrid);
			sizeToGridBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatSizeToGrid);
		}

		/// <summary>
		/// When bullets become unavailable while the rich-text tab is showing, the ribbon falls
		/// back to the Home panel and hides the other panels. This covers the selection moving off
		/// a rich-text box, since this check is keyed to bullets only.
		/// </summary>
		private void RTBButtonsEnabling()
		{
			bulletsBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatRTFBullets);
			increaseIndentBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatRTFIndent);
			decreaseIndentBtn.Enabled = _reportDesigner.QueryActionEnabled(Design.DesignerAction.FormatRTFOutdent);
			if (!bulletsBtn.Enabled && RichTextBoxPanel.Visible)
			{
				HomePanel.Visible = true;
				ReportPanel.Visible = false;
				RichTextBoxPanel.Visible = false;
				ControlsAlignmentPanel.Visible = false;
			}
		}
		
		private void AlignmentPanelControlsEnabling()
		{
			DropDownButtonEnabling(horizontalAlignmentDDBtn);
			DropDownButtonEnabling(verticalAlignmentDDBtn);
			DropDownButtonEnabling(correlateSizeDDBtn);
			DropDownButtonEnabling(horizontalSpacingDDBtn);
			DropDownButtonEnabling(verticalSpacingDDBtn);
		}

		/// <summary>
		/// The drop-down starts disabled and becomes enabled if any of its buttons is enabled. For
		/// example, if only "Align Lefts" is enabled for the selection, the horizontal alignment
		/// drop-down stays usable with two greyed items. A button whose tag does not parse keeps
		/// its previous `Enabled` value, which still counts toward the result.
		/// </summary>
		private void DropDownButtonEnabling(DropDownButton dropDownButton)
		{
			dropDownButton.Enabled = false;
			if (dropDownButton.PopUpPanel is DropDownPanel panel)
			{
				foreach (var button in panel.InnerPanel.Controls.OfType<Button>())
				{
					if (Enum.TryParse(button.Tag.ToString(), out Design.DesignerAction action))
					{
						button.Enabled = _reportDesigner.QueryActionEnabled(action);
					}
					dropDownButton.Enabled |= button.Enabled;
				}
			}
		}

		/// <summary>
		/// Public hook so owners can force a full resync, the same as a selection change.
		/// </summary>
		internal void RefreshRibbon()
		{
			OnDesignerSelectionChanged();
		}

		/// <summary>
		/// Full refresh of everything that depends on the selection. It runs on every selection
		/// change and once when a designer is assigned.
		/// </summary>
		private void OnDesignerSelectionChanged()
		{
			CopyCutPasteBtnsEnabling();
			CommonBtnsEnabling();
			FormatButtonsEnabling();
			FontBtnsEnabling();
			AlignmentBtnsEnabling();
			ColorBtnsEnabling();
			SyncFontNameComboBox();
			SyncFontSizeComboBox();
			SyncStyleNameComboBox();
		}

		/// <summary>
		/// A status change re-checks clipboard, font, rich-text and layout drop-down state. It also
		/// reloads style names, since style sheets may have been added or removed.
		/// </summary>
		private void OnStatusChanged(object sender, EventArgs e)
		{
			CopyCutPasteBtnsEnabling();
			FontBtnsEnabling();
			RTBButtonsEnabling();
			AlignmentPanelControlsEnabling();
			FillStylesNameComboBox();
		}

		/// <summary>
		/// A report change may alter the page header and footer, the master state and the selected
		/// element's formatting, so those are resynced. The clipboard state is not part of this
		/// refresh.
		/// </summary>
		private void OnReportChanged(object sender, EventArgs e)
		{
			CommonBtnsEnabling();
			FormatButtonsEnabling();
			AlignmentBtnsEnabling();
			SyncFontNameComboBox();
			SyncFontSizeComboBox();
			SyncStyleNameComboBox();
		}

		/// <summary>
		/// Only page-settings changes rebuild the combo lists; other layout changes are ignored
		/// here.
		/// </summary>
		private void OnLayoutChanged(object sender, LayoutChangedArgs e)
		{
			if (e.Type == LayoutChangeType.ReportPageSettings)
			{
				InitComboBoxes();
			}
		}

		/// <summary>
		/// Cutting changes the clipboard and the selection, so paste, cut and copy are re-evaluated
		/// right after.
		/// </summary>
		private void cutBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.EditCut);
			CopyCutPasteBtnsEnabling();
		}

		private void copyBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.EditCopy);
			CopyCutPasteBtnsEnabling();
		}

		private void pasteBtn_Click(object sender, EventArgs e)
		{
			// The check is repeated at click time because the button's `Enabled` state is
			// refreshed only on certain events and can be stale.
			if (_reportDesigner.QueryActionEnabled(Design.DesignerAction.EditPaste))
				_reportDesigner.ExecuteAction(Design.DesignerAction.EditPaste);
		}

		private void deleteBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.EditDelete);
		}

		private void boldBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatFontBold);
		}

		private void italicBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatFontItalic);
		}

		private void underlineBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatFontUnderline);
		}

		private void leftAlignBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatTextAlignLeft);
		}

		private void centerAlignBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatTextAlignCenter);
		}

		private void rightAlignBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatTextAlignRight);
		}

		private void justifyAlignBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatTextAlignJustify);
		}

		private void topAlignBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatTextAlignTop);
		}

		private void middleAlignBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatTextAlignMiddle);
		}

		private void bottomAlignBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatTextAlignBottom);
		}

		private void addHeaderBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.PageHeader);
		}

		private void convertToMultiSectionBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.ConvertToMultiSection);
		}

		private void addFooterBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.PageFooter);
		}

		/// <summary>
		/// Sends the selected entry's text as it appears in the list, so page reports receive
		/// strings such as "10pt" and section reports bare numbers such as "10".
		/// </summary>
		private void fontSizeComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatFontSize, fontSizeComboBox.SelectedItem.ToString());
		}

		/// <summary>
		/// Applies the chosen style sheet name to the selection.
		/// </summary>
		private void styleNameComboBox_SelectionChangeCommitted(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(DesignerAction.FormatStyle, styleNameComboBox.SelectedItem.ToString());
		}

		/// <summary>
		/// Sends the chosen font family name as the new font for the selection.
		/// </summary>
		private void OnFontSelected(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatFontName, fontComboBox.SelectedItem.ToString());
		}

		private void OpenReportParametersWindow(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.ReportParams);
		}

		private void OpenReportSlicersWindow(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.ReportSlicers);
		}

		private void OpenReportPartsWindow(object sender, EventArgs e)
		{ 
			_reportDesigner.ExecuteAction(Design.DesignerAction.ReportParts);
		}

		private void OpenEmdeddedImagesCollection(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.ReportImages);
		}

		private void OpenReportPropertiesWindow(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.ReportProperties);
		}

		private void OpenStylesheetEditor(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.StyleSheetEditor);
		}

		private void bringToFrontBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatBringToFront);
		}

		private void sendToBackBtn_Click(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatSendToBack);
		}

		private void SizeItemToGrid(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatSizeToGrid);
		}

		private void AlignItemToGrid(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatAlignToGrid);
		}

		private void DecreaseIndentRTB(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatRTFOutdent);
		}

		private void IncreaseIndentRTB(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatRTFIndent);
		}

		private void InsertBulletsToRTB(object sender, EventArgs e)
		{
			_reportDesigner.ExecuteAction(Design.DesignerAction.FormatRTFBullets);
		}
	}
}
