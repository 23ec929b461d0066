/*
 * Edits a chart's plot collection and keeps the chart's axes in step with it. Each newly created
 * plot gets X and Y axes from the column template. Each plot taken out of the collection has its
 * name dropped from the axes that list it, and any axis left with no other plot is removed. A flag
 * set when the OK button is pressed decides whether removals are handled in DestroyInstance or in
 * SetItems.
 */
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.ComponentUpdate;
using GrapeCity.ActiveReports.Design.Win.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal sealed partial class PlotCollectionEditor : DesignCollectionEditor
	{
		public PlotCollectionEditor(System.Type type)
			: base(type)
		{
		}

		protected override CollectionForm CreateCollectionForm()
		{
			var form = base.CreateCollectionForm();
			// MouseDown comes before the click that closes the form, so _okClicked is already true
			// when the editor commits or discards items.
			form.Controls.Find("okButton", true).FirstOrDefault().MouseDown += OkButton_MouseDown;
			return form;
		}

		private void OkButton_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			_okClicked = true;
		}

		protected override void OnCollectionFormClosing(object sender, System.EventArgs e)
		{
			base.OnCollectionFormClosing(sender, e);
			// Resets the flag for the next editing session and moves the selection back to the
			// chart itself.
			_okClicked = false;

			if (_chartDesigner != null)
				_chartDesigner.SelectedItem = _chartDesigner.Component;
		}

		private void OnRemovedPlot(string plotName)
		{
			if (_chartDesigner == null)
				return;

			using (new ComponentUpdate(_chartDesigner.Component))
			{
				// ToList copies the matching axes first because the loop may remove axes; a
				// missing plot area or axis list yields an empty loop. For example, an axis
				// listing A and B just loses A, while an axis listing only A is removed.
				foreach (Axis axis in _chartDesigner.ReportItem.PlotArea?.Axes?.Where(b => b.Plots.Contains(plotName)).ToList() ?? new List<Axis>())
				{
					if (axis.Plots.Count == 1)
						_chartDesigner.RemoveAxis(axis);
					else
						axis.Plots.Remove(plotName);
				}
			}
		}

		protected override object CreateInstance(System.Type itemType)
		{
			var model = base.CreateInstance(itemType);

			var plot = (PlotDesigner)model;
			var host = GetService(typeof(IDesignerHost)) as IDesignerHost;
			// The other handlers depend on the chart designer found here; until a plot is created
			// it is null, and they return without doing anything.
			_chartDesigner = (DvChartDesigner)host.GetDesigner(plot.Parent);

			using (new ComponentUpdate(_chartDesigner.ReportItem))
			{
				// Applies the column template to a Plot carrying the new plot's name, then adds
				// the template's X and Y axes within one update scope.
				var ctx = TemplateManager.ApplyTemplate(_chartDesigner.ReportItem, new Plot { Name = plot.Component.Name }, null, null, DvChartTemplateType.Column, null);
				_chartDesigner.AddAxis(ctx.AxisX);
				_chartDesigner.AddAxis(ctx.AxisY);
			}

			return model;
		}

		protected override void OnListSelectionIndexChanged(object sender, System.EventArgs e)
		{
			base.OnListSelectionIndexChanged(sender, e);
			if (_chartDesigner == null)
				return;

			var dI = SelectedItem as PlotDesigner;
			if (dI != null)
				_chartDesigner.SelectedItem = dI;
		}

		protected override void DestroyInstance(object instance)
		{
			// When OK was not pressed, the axes of the destroyed plot are cleaned up here; on OK,
			// SetItems does it instead.
			if (!_okClicked && instance is PlotDesigner plot)
				OnRemovedPlot(plot.Component.Name);
			base.DestroyInstance(instance);
		}

		protected override object SetItems(object editValue, object[] value)
		{
			// Each plot that is in the old collection but absent from the committed items has its
			// axes cleaned before the base stores the new items.
			foreach (var plot in ((PlotCollection)editValue).Where(c => !value.Contains(c)))
				OnRemovedPlot(plot.Component.Name);
			return base.SetItems(editValue, value);
		}
	}
}
