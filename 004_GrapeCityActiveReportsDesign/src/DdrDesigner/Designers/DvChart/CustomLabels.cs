/*
 * Edits a plot's custom labels. Each label's text, X and Y offsets and a limited set of style
 * settings (color, font, decoration and writing mode) appear in the property grid. The collection
 * creates new labels with the next free "Label" name and a half-inch vertical offset, then wraps
 * each one in a designer. The editor lists labels by the display name of their text.
 */
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Rendering;
using GrapeCity.ActiveReports.Design.Ddr;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System.Collections.ObjectModel;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal class CustomLabelDesigner : ItemDesignerBase<CustomLabel>, IPlotItem, IReportItemChild, IComponent, IDisposable
	{
		private readonly ReportItem _parent;
		private readonly Plot _plot;

		/// <summary>
		/// Text is added through this designer so that its setter's checks apply. OffsetX and
		/// OffsetY are bound by name to the model.
		/// </summary>
		public CustomLabelDesigner(CustomLabel component, ReportItem parent, Plot plot) : base(component)
		{
			_parent = parent;
			_plot = plot;
			this.AddProperty(this, (Expression<Func<CustomLabelDesigner, object>>)(x => x.Text), Categories.Config, new DisplayNameAttribute(Resources.Ddr.Resources.CustomLabelDesigner_Text_DisplayName), new DescriptionAttribute(Resources.Ddr.Resources.CustomLabelDesigner_Text_Description));
			base.AddProperty(component, "OffsetX", null, null, Categories.Config, new DisplayNameAttribute(Resources.Ddr.Resources.CustomLabelDesigner_OffsetX_DisplayName), new DescriptionAttribute(Resources.Ddr.Resources.CustomLabelDesigner_OffsetX_Description));
			base.AddProperty(component, "OffsetY", null, null, Categories.Config, new DisplayNameAttribute(Resources.Ddr.Resources.CustomLabelDesigner_OffsetY_DisplayName), new DescriptionAttribute(Resources.Ddr.Resources.CustomLabelDesigner_OffsetY_Description));
			this.Style = new StyleDesignerEx(component.Style, new[]
			{
				Styles.Color,
				Styles.Font,
				Styles.TextDecoration,
				Styles.WritingMode
			});
			this.AddProperty(this, (Expression<Func<CustomLabelDesigner, object>>)(x => x.Style), Categories.Labels);
		}

		public ReportItem Parent => _parent;
		public Plot ParentPlot => _plot;

		public ExpressionInfo Text
		{
			get { return Component.Text; }
			set
			{
				// Empty or whitespace-only text is refused with an exception, which the grid shows
				// as an error.
				if (value.IsEmptyString || string.IsNullOrWhiteSpace(value))
				{
					throw new Exception(Resources.Ddr.Resources.TextEmptyErrorMessage);
				}

				// An expression with leading or trailing whitespace is dropped without an error,
				// and the previous text stays.
				if (value.Expression != value.Expression.Trim())
					return;

				Component.Text = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public StyleDesignerEx Style { get; private set; }

		public override string ToString()
		{
			return Component.Text.GetDisplayName();
		}
	}

	internal sealed class LabelsCollection : DesignCollection<CustomLabel, CustomLabelDesigner>
	{
		private Plot _plot;
		private ReportItem _parent;

		public LabelsCollection(Collection<CustomLabel> overlays, ReportItem parent, Plot plot)
		{
			_parent = parent;
			_plot = plot;
			this.Initialize(overlays);
		}

		protected override CustomLabel CreateItem(Type type)
		{
			// The name is picked from the plot's current custom label texts rather than from this
			// collection's designers. The new label starts half an inch down.
			return new CustomLabel()
				{
					Text = (ExpressionInfo)DvUtils.GetNextItemName("Label", _plot.Config.CustomLabels.Select(x => x.Text)),
					OffsetY = new PageReportModel.Length("0.5in")
				};
		}

		public override CustomLabelDesigner CreateDesigner(CustomLabel item)
		{
			return new CustomLabelDesigner(item, _parent, _plot);
		}
	}

	internal sealed class LabelsCollectionEditor : CollectionEditorBase
	{
		public LabelsCollectionEditor(Type type) : base(type)
		{
		}

		protected override string GetDisplayText(object value)
		{
			// This is the designer's ToString, so the label's text display name is shown.
			return value.ToString();
		}
	}
}
