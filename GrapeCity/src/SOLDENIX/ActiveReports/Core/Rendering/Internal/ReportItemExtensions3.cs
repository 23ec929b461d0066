/*
 * Builds text-box components that take another item's size and style, and forks items into copies
 * bound to a forked data scope. The text-box helpers create a PageReportModel.TextBox definition
 * at the origin, get its program from the item's rendering context and wrap it in a TextBox. Fork
 * forks the scope first, then re-creates the item by concrete type with its existing program and
 * the new scope. Types with no matching case come back unchanged.
 */
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Tools.Image;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal static class ReportItemExtensions3
	{
		/// <summary>
		/// The text box is bound to the caller's dataScope rather than the item's own; the cast at
		/// 624 throws InvalidCastException if the context returns a non-TextBox program.
		/// </summary>
		internal static ITextBox CreateTextBox(this IReportItedalteVik item, string name, ExpressionInfo value, IDataScopeInternal dataScope)
		{
			var definition = new GrapeCity.ActiveReports.PageReportModel.TextBox
			{
				Name = name,
				Value = value,
				Left = GrapeCity.ActiveReports.PageReportModel.Length.Zero,
				Top = GrapeCity.ActiveReports.PageReportModel.Length.Zero,
				Width = item.ReportItemDefinition.Width,
				Height = item.ReportItemDefinition.Height,
				Style = item.ReportItemDefinition.Style,
			};
			var program = (TextBoxProgram)item.Program.RenderingContext.GetProgram(definition, dataScope);
			return new TextBox(program, dataScope);
		}

		/// <summary>
		/// Covers the item with literal text under a derived name, for example item "Chart1" gives
		/// "Chart1_CoveringTextBox", and binds it to the item's own data scope.
		/// </summary>
		internal static ITextBox CreateCoveringTextBox(this IReportItedalteVik item, string text)
		{
			var definition = new GrapeCity.ActiveReports.PageReportModel.TextBox
			{
				Name = item.Name + "_CoveringTextBox",
				Value = (ExpressionInfo)text,
				Left = GrapeCity.ActiveReports.PageReportModel.Length.Zero,
				Top = GrapeCity.ActiveReports.PageReportModel.Length.Zero,
				Width = item.ReportItemDefinition.Width,
				Height = item.ReportItemDefinition.Height,
				Style = item.ReportItemDefinition.Style,
			};
			var program = (TextBoxProgram)item.Program.RenderingContext.GetProgram(definition, item.DataScope);
			return new TextBox(program, item.DataScope);
		}

		/// <summary>
		/// Forks the item, i.e. returns a copy of the object bound to a fork of its data scope.
		/// Items of other types are returned as they are.
		/// </summary>
		/// <returns>The <see cref="IReportItem"/> object.</returns>
		public static IReportItem Fork(this IReportItedalteVik item, RenderingContext renderingContext)
		{
			// Only this step uses renderingContext; the branches below build from each item's own
			// program and context.
			var dataScope = DataScopeExtensions.ForkScope(item.DataScope, renderingContext);
			switch (item)
			{
				case TextboxProxy textboxProxy:
					// The "as" cast leaves a null program if the proxy's program is not a
					// TextBoxProgram.
					var proxyTextBox = new TextBox(
						textboxProxy.Program as TextBoxProgram,
						dataScope);

					var innerStyle = textboxProxy.Style;
					// If the rebuilt box's font size differs from the proxy's, the fork is wrapped
					// in a new proxy set to the proxy's size in points, so the copy keeps the
					// adjusted font; otherwise the plain TextBox is returned.
					if (proxyTextBox.Style.FontSize != innerStyle.FontSize)
					{
						var service = proxyTextBox.GetService<IExpressionEvaluatorService>();
						var proxy = new TextboxProxy(proxyTextBox, service);
						proxy.SetFontSizePoints(innerStyle.FontSize.ToPoints());
						return proxy;
					}

					return proxyTextBox;

				case TextBox textBox:
					return new TextBox(textBox.Program, dataScope);

				case CheckBox checkBox:
					return new CheckBox(checkBox.Program, dataScope);

				case Line line:
					return new Line(line.Program, dataScope);

				case Rectangle rectangle:
					// Rectangle needs a ContainerProgram; this cast, like the TablixScope and
					// SubreportScope casts below, throws if the forked scope or program is of
					// another type.
					return new Rectangle((ContainerProgram)rectangle.Program, dataScope);

				case Shape shape:
					return new Shape(shape.Program, dataScope);

				case Image image:
					return new Image(image.Program, dataScope);

				case GrapeCity.ActiveReports.Rendering.Components.Chart.Chart chart:
					return new GrapeCity.ActiveReports.Rendering.Components.Chart.Chart(chart.Program, (TablixScope)dataScope);

				case GrapeCity.ActiveReports.Rendering.Components.Map.Map map:
					// The map gets a new image locator built from the report's
					// IImageLocatorService, null for its fourth argument, and keeps the original
					// license banner.
					return new GrapeCity.ActiveReports.Rendering.Components.Map.Map(map.Program, dataScope, new MapImageLocator(map.Program.Report.GetService<IImageLocatorService>()), null, map.MapLicenseBanner);

				case List list:
					return new List((ListProgram)list.Program, dataScope);

				case ListContent listContent:
					return new ListContent(listContent.Program, dataScope);

				case GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList list:
					return new GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList(list.Program, dataScope);

				case GrapeCity.ActiveReports.Rendering.Components.Table.Table table:
					return new GrapeCity.ActiveReports.Rendering.Components.Table.Table((TableProgram)table.Program, dataScope);

				case GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix matrix:
					return new GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix(matrix.Program, (TablixScope)dataScope);

				case GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix tablix:
					return new GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix(tablix.Program, (TablixScope)dataScope);

				case FixedPage fixedPage:
					// State such as LastFplPage, ErrorMessage and itemName is copied from the
					// source item so the fork behaves the same.
					return new FixedPage((FixedPage.ProgramImpl)fixedPage.Program, dataScope, fixedPage.LastFplPage);

				case Subreport subreport:
					return new Subreport(subreport.Program, (SubreportScope)dataScope, subreport.ErrorMessage);

				case TableOfContentsItem tableOfContentsItem:
					return new TableOfContentsItem(tableOfContentsItem.Program, dataScope, tableOfContentsItem.itemName);

				case ContentPlaceHolder contentPlaceHolder:
					return new ContentPlaceHolder(contentPlaceHolder.Program, dataScope);

				case GrapeCity.ActiveReports.Rendering.Components.Barcode.Barcode barcode:
					// Barcodes and input fields are re-created through the custom report item
					// factory, with their definition cast to CustomReportItem.
					return RenderReportItemFactory.Instance.CreateCustomReportItem(barcode.RenderingContext, (GrapeCity.ActiveReports.PageReportModel.CustomReportItem)barcode.ReportItemDefinition, dataScope, barcode.Program);

				case InputFieldBase inputField:
					return RenderReportItemFactory.Instance.CreateCustomReportItem(inputField.RenderingContext, (GrapeCity.ActiveReports.PageReportModel.CustomReportItem)inputField.ReportItemDefinition, dataScope, inputField.Program);

				case CustomReportItemWrapper customReportItemWrapper:
					return customReportItemWrapper.RenderingContext.CreateCustomReportItem((GrapeCity.ActiveReports.PageReportModel.CustomReportItem)customReportItemWrapper.ReportItemDefinition, dataScope, customReportItemWrapper.Program);

				case GrapeCity.ActiveReports.Rendering.Components.Table.Table.HollowItem hollowItem:
					// Hollow table items fork themselves with the already forked scope.
					return hollowItem.Fork(dataScope);

				default:
					// The same instance comes back, still bound to its original data scope.
					return item;
			}
		}
	}
}
