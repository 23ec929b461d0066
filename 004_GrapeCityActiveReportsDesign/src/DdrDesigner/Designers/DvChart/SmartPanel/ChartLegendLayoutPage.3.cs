/*
 * Builds a scrollable vertical stack of layout editors for a global or a per-legend designer:
 * visibility, position, orientation and padding. Only per-legend designers also get a relative
 * size editor, which is placed before the padding group.
 */
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.SmartPanel
{
	internal partial class ChartLegendLayoutPage : ChartPageBase
	{
		public ChartLegendLayoutPage(DvChartDesigner chartDesigner, bool isGlobal) : base(chartDesigner, false, "Layout_Panel")
		{
			this.InitializeComponent(isGlobal);
		}
		private void InitializeComponent(bool isGlobal)
		{
			IComponent selectedItem = base.ChartDesigner.SelectedItem;
			if (!isGlobal)
			{
				_ = ((LegendDesigner)selectedItem).Component.Style;
			}
			else
			{
				_ = ((GlobalLegendDesigner)selectedItem).Component.Style;
			}
			PaddingDesigner padding = isGlobal ? ((GlobalLegendDesigner)selectedItem).Padding : ((LegendDesigner)selectedItem).Padding;
			this._headingLabel = new ChildPanelHeadingLabel(ServiceProvider)
			{
				Text = DvChartSmartPanel.LayoutPageHeading
			};
			ComponentProperty componentProperty = ComponentProperty.Create(selectedItem, "Hidden");
			this._typedValueVisibility = new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, DvChartSmartPanel.HideLegendCheckLabel, componentProperty);
			ComponentProperty componentProperty2 = ComponentProperty.Create(selectedItem, "Position");
			this._typedValuePosition = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.PositionLabel, componentProperty2);
			ComponentProperty componentProperty3 = ComponentProperty.Create(selectedItem, "Orientation");
			this._typedValueOrientation = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, DvChartSmartPanel.OrientationLabel, componentProperty3);
			this._paddingEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
			{
				Text = DvChartSmartPanel.PaddingGroupLabel
			};
			this._paddingEditor = new PaddingEditControl(ServiceProvider, padding);
			List<Control> list = new List<Control>
			{
				this._headingLabel,
				this._typedValueVisibility,
				this._typedValuePosition,
				this._typedValueOrientation
			};
			if (!isGlobal)
			{
				this._relativeSizeEditorLabel = new ControlGroupHeadingLabel(ServiceProvider)
				{
					Text = DvChartSmartPanel.SizeLabel
				};
				this._relativeSizeEditor = new RelativeSizeEditor(ServiceProvider, selectedItem);
				list.AddRange(new Control[]
				{
					this._relativeSizeEditorLabel,
					this._relativeSizeEditor
				});
			}
			list.AddRange(new Control[]
			{
				this._paddingEditorLabel,
				this._paddingEditor
			});
			using (new SuspendLayoutTransaction(this))
			{
				base.Controls.Clear();
				base.Controls.Add(base.Stack(true, list.ToArray()));
				this.AutoScroll = true;
			}
		}
		public override Guid UserContext
		{
			get
			{
				return SmartPanelContexts.DvChartLegendLayoutContext;
			}
		}
	}
}
