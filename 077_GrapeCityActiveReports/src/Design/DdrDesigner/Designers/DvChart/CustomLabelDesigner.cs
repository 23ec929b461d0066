/*
 * Edits a chart custom label in the property grid. It exposes the label text, the X and Y offsets,
 * and a reduced style set (color, font, text decoration, writing mode). The text setter rejects
 * blank values, and the label's display text comes from its text expression.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.Core.ReportItems.Chart;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal class CustomLabelDesigner : ItemDesignerBase<CustomLabel>, IPlotItem, IReportItemChild, IComponent, IDisposable
	{
		private readonly ReportItem _parent;
		private readonly Plot _plot;

		public CustomLabelDesigner(CustomLabel i, ReportItem parent, Plot plot)
			: base(i)
		{
			this._parent = parent;
			this._plot = plot;
			this.AddProperty(this, (Expression<Func<CustomLabelDesigner, object>>) (x => (object) x.Text), Categories.Config, new DisplayNameAttribute(Resources.Ddr.Resources.CustomLabelDesigner_Text_DisplayName),
				new DescriptionAttribute(Resources.Ddr.Resources.CustomLabelDesigner_Text_Description));
			// The offsets are added from the model by property name; their display names and
			// descriptions are looked up as resources named "CustomLabelDesigner_" plus the
			// property name.
			this.InitProperties(i, new string[2]
			{
				"OffsetX",
				"OffsetY"
			});
			this.Style = new StyleDesignerEx(i.Style, Styles.Color, Styles.Font, Styles.TextDecoration, Styles.WritingMode);
			this.AddProperty(this, (Expression<Func<CustomLabelDesigner, object>>) (x => (object) x.Style), Categories.Labels);
		}

		public ReportItem Parent
		{
			get { return this._parent; }
		}

		public Plot ParentPlot
		{
			get { return this._plot; }
		}

		private void InitProperties(CustomLabel component, string[] properties)
		{
			// A local copy of the component is captured so the lambda uses the label passed in.
			CustomLabel component1 = component;
			CollectionHelper.ForEach<string>(properties, c =>
				this.AddProperty(component1, c, null, null, Categories.Config,
					new DisplayNameAttribute(Resources.Ddr.Resources.ResourceManager.GetString("CustomLabelDesigner_" + c + "_DisplayName")),
					new DescriptionAttribute(Resources.Ddr.Resources.ResourceManager.GetString("CustomLabelDesigner_" + c + "_Description"))));
		}

		public ExpressionInfo Text
		{
			get { return this.Component.Text; }
			set
			{
				// Empty or whitespace-only text throws, so a label can never be set blank.
				if (value.IsEmptyString || string.IsNullOrWhiteSpace((string)value))
					throw new Exception(Resources.Ddr.Resources.TextEmptyErrorMessage);
				// Text with leading or trailing spaces, such as " Label1 ", is dropped without
				// error and the old text stays.
				if (value.Expression != value.Expression.Trim())
					return;
				this.Component.Text = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public StyleDesignerEx Style { get; private set; }

		public override string ToString()
		{
			return this.Component.Text.GetDisplayName();
		}
	}
}
