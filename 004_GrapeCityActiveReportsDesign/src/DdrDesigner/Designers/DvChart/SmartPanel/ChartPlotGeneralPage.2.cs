/*
 * Builds the smart-panel page for a chart plot's general settings: plot name and tooltip editors,
 * a template-type selector and a breakdown (subtype) combo box. Picking a template in the selector
 * raises PlotTemplateChanged, applies the template to the designer, then rebuilds or hides the
 * subtype list. Picking a subtype joins its key to the selector's template name and applies the
 * matching enum value. The labels-page callback runs only when label support differs between the
 * old and new template. Final sizing waits for the first paint, when child controls have real
 * heights.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal class ChartPlotGeneralPage : ChartPageBase
	{
		/// <summary>
		/// Each Key is matched against DvChartTemplateType names, so these strings must stay equal
		/// to the enum name suffixes.
		/// </summary>
		private readonly SubType _plainSubType = new SubType { Key = "Plain", DisplayValue = DvChartSmartPanel.PlotClusterSubtypeMember };
		private readonly SubType _stackedSubType = new SubType { Key = "Stacked", DisplayValue = DvChartSmartPanel.PlotStackedSubtypeMember };
		private readonly SubType _percentSubType = new SubType { Key = "Percent", DisplayValue = DvChartSmartPanel.PlotPercentSubtypeMember };
		/// <summary>
		/// Size recorded by UpdateLayout when all content fit; UpdateTemplateTypesScroll only acts
		/// at this size.
		/// </summary>
		private Size _normalSize = Size.Empty;
		private DvChartTemplateType _currentTemplateType;
		/// <summary>
		/// Called with the new template when labels go from supported to unsupported or back.
		/// </summary>
		private readonly Action<DvChartTemplateType> _updateLabelsPageVisibility;

		private ControlGroupHeadingLabel _chartTypeEditorLabel;
		private ControlGroupHeadingLabel _chartCommonLabel;
		private TypedValueEditor _plotName;
		private TypedValueEditor _plotTooltip;
		private TemplateTypeSelector _templateTypeSelector;
		private LabelEx _subTypesLabel;
		private ComboBox _subTypes;
		private Panel _templateTypesLayout;
		private Panel _layout;

		public ChartPlotGeneralPage(DvChartDesigner designer, Action<DvChartTemplateType> updateLabelsPageVisibility)
			: base(designer, false, "PlotGeneral_Panel")
		{
			_updateLabelsPageVisibility = updateLabelsPageVisibility;
			// Resolved before InitializeComponent because the selector and the subtype list are
			// both seeded from it.
			_currentTemplateType = TemplateManager.ResolveCurrentTemplateType(ChartDesigner);
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			_chartTypeEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = DvChartSmartPanel.PlotTypeGroupLabel,
				Dock = DockStyle.Top,
			};

			_chartCommonLabel = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = DvChartSmartPanel.CommonGroupLabel,
				Dock = DockStyle.Top,
			};
			_plotName = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.PlotNameLabel, ChartDesigner.SelectedPlot, "Name")
			{
				Dock = DockStyle.Top
			};
			_plotTooltip = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.TooltipTemplateLabel, ChartDesigner.SelectedPlot, "Template")
			{
				Dock = DockStyle.Top
			};
			_templateTypeSelector = new TemplateTypeSelector(ServiceProvider, _currentTemplateType)
			{
				Dock = DockStyle.Top
			};
			_templateTypeSelector.TabStop = false;
			_templateTypeSelector.ChartPlotTemplateChanged += OnChartPlotTemplateChanged;
			_subTypesLabel = new LabelEx(ServiceProvider, null)
			{
				Text = DvChartSmartPanel.PlotBreakDownLabel,
				TextAlign = ContentAlignment.BottomLeft,
				Dock = DockStyle.Bottom,
			};
			Init_subTypeselector(_currentTemplateType);

			_templateTypesLayout = new Panel
			{
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				Controls = { _templateTypeSelector },
				Dock = DockStyle.Fill,
				AutoScroll = true,
			};
			_layout = new Panel
			{
				Margin = Padding.Empty,
				Padding = Padding.Empty,
				Dock = DockStyle.Top,
				Width = 500,
				Controls =
				{
					_templateTypesLayout,
					new Panel {
						Margin = Padding.Empty,
						Padding = Padding.Empty,
						Dock = DockStyle.Top,
						Height = 6,
					},
					_chartTypeEditorLabel,
					_plotTooltip,
					_plotName,
					_chartCommonLabel,
					_subTypesLabel,
					_subTypes,
				},
			};

			using (new SuspendLayoutTransaction(this, true))
			{
				Controls.Clear();
				Controls.Add(_layout);
			}

			Resize += (a, b) => UpdateTemplateTypesScroll();
			Paint += OnPaint;
		}

		/// <summary>
		/// Turning AutoScroll off and on again makes the panel recompute its scroll bar. This runs
		/// only when the page is at its recorded fitting size and a vertical bar is still showing.
		/// </summary>
		private void UpdateTemplateTypesScroll()
		{
			if (Size != _normalSize)
				return;

			if (!_templateTypesLayout.VerticalScroll.Visible)
				return;

			_templateTypesLayout.AutoScroll = false;
			_templateTypesLayout.AutoScroll = true;
		}

		private void UpdateLayout()
		{
			// The selector sits inside _templateTypesLayout, not directly in _layout, so it is
			// added to the sum; the +2 adds a small margin.
			var height =
				Enumerable.Union(_layout.Controls.Cast<Control>(), new[] { _templateTypeSelector })
					.Sum(a => a.Size.Height) + 2;

			// Taller content is clamped to the client height and scrolls; otherwise the current
			// size is remembered as the fitting size.
			if (height > ClientSize.Height)
				height = ClientSize.Height;
			else
				_normalSize = Size;

			_layout.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			_layout.Height = height;
			_layout.Width = ClientSize.Width;
		}

		private void OnPaint(object sender, PaintEventArgs e)
		{
			// only first paint event suits (we have to update some properties when control has been rendered)
			Paint -= OnPaint;
			// Layout must run before the scroll check, since the check compares against the size
			// UpdateLayout records.
			UpdateLayout();
			UpdateTemplateTypesScroll();
		}

		private void Init_subTypeselector(DvChartTemplateType type)
		{
			_subTypes = new ComboBox();
			_subTypes.DropDownStyle = ComboBoxStyle.DropDownList;
			_subTypes.ValueMember = "Key";
			_subTypes.DisplayMember = "DisplayValue";
			_subTypes.Dock = DockStyle.Bottom;

			Init_SubTypeItems(type);

			if (TemplateManager.HasSubTypes(type))
			{
				// Chosen by enum name, e.g. PieStacked contains "Stacked" and selects the stacked
				// item; a name with neither suffix selects Plain.
				if (type.ToString().Contains(_stackedSubType.Key))
					_subTypes.SelectedItem = _stackedSubType;
				else if (type.ToString().Contains(_percentSubType.Key))
					_subTypes.SelectedItem = _percentSubType;
				else
					_subTypes.SelectedItem = _plainSubType;
			}
			else
			{
				Hide_subTypes();
			}
			// Attached after the initial selection, so setting it above does not call SetTemplate.
			_subTypes.SelectedValueChanged += OnSelectedValueChanged;
		}

		private void Init_SubTypeItems(DvChartTemplateType type)
		{
			if (_subTypes != null)
			{
				// Pie, doughnut, pyramid and funnel templates offer only Plain and Stacked; every
				// other template also gets Percent.
				if (
					(type == DvChartTemplateType.Pie) ||
					(type == DvChartTemplateType.PieStacked) ||
					(type == DvChartTemplateType.Doughnut) ||
					(type == DvChartTemplateType.DoughnutStacked) ||
					(type == DvChartTemplateType.Pyramid) ||
					(type == DvChartTemplateType.PyramidStacked) ||
					(type == DvChartTemplateType.Funnel) ||
					(type == DvChartTemplateType.FunnelStacked))
				{
					_subTypes.Items.Add(_plainSubType);
					_subTypes.Items.Add(_stackedSubType);
					return;
				}
				else
				{
					_subTypes.Items.Add(_plainSubType);
					_subTypes.Items.Add(_stackedSubType);
					_subTypes.Items.Add(_percentSubType);
				}
			}
		}

		private void OnSelectedValueChanged(object sender, EventArgs e)
		{
			// Plain maps to an empty suffix: Pie plus Stacked gives "PieStacked", Pie plus Plain
			// gives "Pie". A name that does not parse leaves the template unchanged.
			var type = _templateTypeSelector.PlotTemplate.ToString() + ((SubType)_subTypes.SelectedItem).Key.ToString().Replace("Plain", "");
			var typeOut = _templateTypeSelector.PlotTemplate;
			if (Enum.TryParse<DvChartTemplateType>(type, out typeOut))
			{
				ChartDesigner.SetTemplate(typeOut);
			}
		}

		private void OnChartPlotTemplateChanged(object sender, EventArgs e)
		{
			PlotTemplateChanged.Invoke(this, new TemplateChangedEventArgs(_templateTypeSelector.PlotTemplate));
			ChartDesigner.SetTemplate(_templateTypeSelector.PlotTemplate);
			if (TemplateManager.HasSubTypes(_templateTypeSelector.PlotTemplate))
			{
				// The subtype handler is still attached here, so setting the default item also
				// applies the combined template, e.g. Pie becomes PieStacked.
				Init_subTypes();
				_subTypes.SelectedItem = GetDefaultSubType(_templateTypeSelector.PlotTemplate);
			}
			else
			{
				Hide_subTypes();
			}
			// Compared against the previous template before _currentTemplateType is overwritten
			// below.
			if (DvChartSmartPanelBuilder.IsLabelsSupported(_currentTemplateType) != DvChartSmartPanelBuilder.IsLabelsSupported(_templateTypeSelector.PlotTemplate))
				_updateLabelsPageVisibility(_templateTypeSelector.PlotTemplate);
			_currentTemplateType = _templateTypeSelector.PlotTemplate;
		}

		private void Init_subTypes()
		{
			using (SuspendLayoutTransaction.Create(this))
			{
				_subTypes.Items.Clear();
				Init_SubTypeItems(_templateTypeSelector.PlotTemplate);
				_subTypesLabel.Visible = true;
				_subTypes.Visible = true;
			}
		}

		private void Hide_subTypes()
		{
			using (SuspendLayoutTransaction.Create(this))
			{
				_subTypesLabel.Visible = false;
				_subTypes.Visible = false;
			}
		}

		/// <summary>
		/// Doughnut, Funnel, Pie and Pyramid default to Stacked; all other templates default to
		/// Plain.
		/// </summary>
		private SubType GetDefaultSubType(DvChartTemplateType type)
		{
			if (type == DvChartTemplateType.Doughnut || type == DvChartTemplateType.Funnel || type == DvChartTemplateType.Pie || type == DvChartTemplateType.Pyramid)
			{
				return _stackedSubType;
			}
			else
			{
				return _plainSubType;
			}
		}

		public event EventHandler<TemplateChangedEventArgs> PlotTemplateChanged;

		public override Guid UserContext => global::GrapeCity.ActiveReports.Design.Win.Internal.SmartPanelContexts.DvChartPlotGeneralContext;
	}
}
