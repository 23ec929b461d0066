/*
 * Edits a chart header or footer, with the flag passed in choosing which one: its title, its
 * horizontal and vertical alignment, and its color, font and text-decoration style. The title goes
 * through the report's localization helpers. The key is "Header.Title" or "Footer.Title" under the
 * chart's name, and the report is reached through the designer host's root PageReport.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.ChartTypes;
using GrapeCity.ActiveReports.Core.ReportItems.Chart.Definition;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.Win;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart
{
	internal class TextWithAlignDesigner : ItemDesignerBase<HeaderFooter>
	{
		private readonly bool _isHeader;
		private readonly Core.ReportItems.Chart.Definition.Chart _parent;

		public TextWithAlignDesigner(HeaderFooter headerFooter, bool isHeader, Core.ReportItems.Chart.Definition.Chart parent) : base(headerFooter)
		{
			_isHeader = isHeader;
			_parent = parent;
			AddProperty(this, x => x.Title, Categories.Appearance);
			// Center and Middle are declared as the defaults, so the grid shows those alignments
			// as unchanged values.
			ComponentProperty(m => m.HAlign, Categories.Appearance, new DescriptionAttribute(Resources.Ddr.Resources.PropertyTextAlignDescription), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyTextAlign), Attributes.Get<object, DefaultValueAttribute>(HAlign.Center));
			ComponentProperty(m => m.VAlign, Categories.Appearance, new DescriptionAttribute(Resources.Ddr.Resources.PropertyVerticalAlignDescription), new DisplayNameAttribute(Resources.Ddr.Resources.PropertyVerticalAlign), Attributes.Get<object, DefaultValueAttribute>(VAlign.Middle));
			Style = new StyleDesignerEx(headerFooter.Style, Styles.Color, Styles.Font, Styles.TextDecoration);
			GrabProperties(Style);
		}

		public StyleDesignerEx Style { get; }

		public ExpressionInfo Title
		{
			// The report comes from the chart's site, through its IDesignerHost and then the root
			// PageReport, and it is null when any step is missing. The stored header or footer
			// title and ExpressionInfo.FromString are passed along with it.
			get => DesignerUtilities.GetLocalizedValue<ExpressionInfo>(
				((((Component)_parent).Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as PageReport)?.Report,
				((ReportItem)_parent).Name,
				(_isHeader ? "Header." : "Footer.") + "Title",
				_isHeader ? _parent.Header.Title : _parent.Footer.Title,
				ExpressionInfo.FromString);
			set
			{
				// Only when SetLocalizedValue returns false is the value written straight to the
				// header or footer title.
				if (!DesignerUtilities.SetLocalizedValue(
					((((Component)_parent).Site?.GetService(typeof(IDesignerHost)) as IDesignerHost)?.RootComponent as PageReport)?.Report,
					((ReportItem)_parent).Name,
					(_isHeader ? "Header." : "Footer.") + "Title",
					value))
				{
					if (_isHeader)
						_parent.Header.Title = value;
					else
						_parent.Footer.Title = value;
				}
			}
		}
	}
}
