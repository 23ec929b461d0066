/*
 * Builds and copies rendering-side report items. Two helpers create a text box definition sized
 * and styled like an existing item, compile it through the item's rendering context, and wrap it
 * as a rendering TextBox bound to a data scope. Fork makes a new item of the same concrete type
 * over a data scope forked from the item's own scope. It reuses the compiled program, so only the
 * data binding changes. Custom items are re-created through the rendering context and wrapped
 * again, and types Fork does not recognise are returned as they are.
 */
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Encodings.Web;
using GrapeCity.ActiveReports.Core.Rendering.IO;
using GrapeCity.ActiveReports.Rendering.IO;
using GrapeCity.ActiveReports.Core.Rendering.Logging;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity.Rdl;
using GrapeCity.ActiveReports.Core.Rendering.Dom;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Interactivity;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix;
using GrapeCity.ActiveReports.Rendering.RenderingTree;
using ImageInfo = GrapeCity.ActiveReports.Rendering.Cache.ImageInfo;
using RsCore = GrapeCity.ActiveReports.Rendering.Core;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal {
    internal static class ReportItemExtensions3 {
        /// <summary>
        /// Creates a text box named name whose value is the given expression. It sits at the
        /// container's origin (Left and Top zero) and takes the width, height and style of this
        /// item's definition. The rendering context compiles the definition into a TextBoxProgram
        /// for dataScope, and the resulting component evaluates against that same scope, which need
        /// not be the item's own.
        /// </summary>
        internal static GrapeCity.ActiveReports.Extensibility.Rendering.Components.ITextBox CreateNamedTextBox(this IReportItemRender item, string name, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo value, GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope) {
            GrapeCity.ActiveReports.PageReportModel.TextBox textBox = new GrapeCity.ActiveReports.PageReportModel.TextBox();
            textBox.Name = name;
            textBox.Value = value;
            textBox.Left = GrapeCity.ActiveReports.PageReportModel.Length.Zero;
            textBox.Top = GrapeCity.ActiveReports.PageReportModel.Length.Zero;
            textBox.Width = item.ReportItemDefinition.Width;
            textBox.Height = item.ReportItemDefinition.Height;
            textBox.Style = item.ReportItemDefinition.Style;
            // The cast to TextBoxProgram relies on GetProgram returning that program type for a
            // TextBox definition; any other result makes the cast throw InvalidCastException.
            return new GrapeCity.ActiveReports.Rendering.Components.TextBox((TextBoxProgram)item.Program.RenderingContext.GetProgram((GrapeCity.ActiveReports.PageReportModel.ReportItem)textBox, dataScope), dataScope);
        }

        /// <summary>
        /// Built the same way as CreateNamedTextBox, but with a fixed string value and the item's
        /// own data scope, so the text box fills the same size and style as the item, measured from
        /// the origin.
        /// </summary>
        internal static GrapeCity.ActiveReports.Extensibility.Rendering.Components.ITextBox CreateCoveringTextBox(this IReportItemRender item, string value) {
            GrapeCity.ActiveReports.PageReportModel.TextBox textBox = new GrapeCity.ActiveReports.PageReportModel.TextBox();
            // The name is derived from the item: an item named Table1 yields
            // Table1_CoveringTextBox, so repeated calls for one item produce the same name.
            textBox.Name = item.Name + "_CoveringTextBox";
            textBox.Value = value;
            textBox.Left = GrapeCity.ActiveReports.PageReportModel.Length.Zero;
            textBox.Top = GrapeCity.ActiveReports.PageReportModel.Length.Zero;
            textBox.Width = item.ReportItemDefinition.Width;
            textBox.Height = item.ReportItemDefinition.Height;
            textBox.Style = item.ReportItemDefinition.Style;
            return new GrapeCity.ActiveReports.Rendering.Components.TextBox((TextBoxProgram)item.Program.RenderingContext.GetProgram((GrapeCity.ActiveReports.PageReportModel.ReportItem)textBox, item.DataScope), item.DataScope);
        }

        /// <summary>
        /// Returns a copy of item bound to a data scope forked from item.DataScope through
        /// renderingContext. Each branch tests one concrete type and builds a new instance of it
        /// around the existing Program, so compiled definitions are shared and only the scope
        /// differs. The tests run in order and the first match wins, so the general
        /// IForkableReportItem check is reached only when none of the concrete types matched.
        /// </summary>
        public static GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem Fork(this IReportItemRender item, RenderingContext renderingContext) {
            // Forked once up front and handed to whichever branch matches; the final fallback
            // leaves it unused.
            GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope = DataScopeFactory.ForkDataScope(item.DataScope, renderingContext);
            // A TextboxProxy is re-created as a plain TextBox over the proxy's program. Of the
            // proxy's style, only the font size is carried over, and only when it differs from
            // what the new TextBox computes.
            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.TextboxProxy) != null) {
                GrapeCity.ActiveReports.Rendering.Components.TextboxProxy textboxProxy = (GrapeCity.ActiveReports.Rendering.Components.TextboxProxy)(object)item;
                GrapeCity.ActiveReports.Rendering.Components.TextBox textBox = new GrapeCity.ActiveReports.Rendering.Components.TextBox((object)textboxProxy.Program as TextBoxProgram, dataScope);
                GrapeCity.ActiveReports.Extensibility.Rendering.Components.IStyle style = textboxProxy.Style;
                // Example: if the proxy reports 8pt but the new TextBox's style gives 10pt, a new
                // proxy is wrapped around the TextBox and set to 8 points; if both are 10pt the
                // bare TextBox is returned.
                if (textBox.Style.FontSize != style.FontSize) {
                    IExpressionEvaluatorService expressionEvaluatorService = (IExpressionEvaluatorService)textBox.GetService(typeof(IExpressionEvaluatorService));
                    GrapeCity.ActiveReports.Rendering.Components.TextboxProxy overrider = new GrapeCity.ActiveReports.Rendering.Components.TextboxProxy(textBox, expressionEvaluatorService);
                    GrapeCity.ActiveReports.PageReportModel.Length length = style.FontSize;
                    overrider.SetFontSizePoints(length.ToPoints());
                    return overrider;
                }

                return textBox;
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.TextBox) != null) {
                GrapeCity.ActiveReports.Rendering.Components.TextBox textBox2 = (GrapeCity.ActiveReports.Rendering.Components.TextBox)(object)item;
                return new GrapeCity.ActiveReports.Rendering.Components.TextBox(textBox2.Program, dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.CheckBox) != null) {
                GrapeCity.ActiveReports.Rendering.Components.CheckBox checkBox = (GrapeCity.ActiveReports.Rendering.Components.CheckBox)(object)item;
                return new GrapeCity.ActiveReports.Rendering.Components.CheckBox(checkBox.Program, dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.Line) != null) {
                GrapeCity.ActiveReports.Rendering.Components.Line line = (GrapeCity.ActiveReports.Rendering.Components.Line)(object)item;
                return new GrapeCity.ActiveReports.Rendering.Components.Line(line.Program, dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.Rectangle) != null) {
                GrapeCity.ActiveReports.Rendering.Components.Rectangle rectangle = (GrapeCity.ActiveReports.Rendering.Components.Rectangle)(object)item;
                // The Rectangle, List and Table constructors need a specific program type, hence
                // the casts of Program to ContainerProgram, ListProgram and TableProgram.
                return new GrapeCity.ActiveReports.Rendering.Components.Rectangle((ContainerProgram)(object)rectangle.Program, dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.Shape) != null) {
                GrapeCity.ActiveReports.Rendering.Components.Shape shape = (GrapeCity.ActiveReports.Rendering.Components.Shape)(object)item;
                return new GrapeCity.ActiveReports.Rendering.Components.Shape(shape.Program, dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.Image) != null) {
                GrapeCity.ActiveReports.Rendering.Components.Image image = (GrapeCity.ActiveReports.Rendering.Components.Image)(object)item;
                return new GrapeCity.ActiveReports.Rendering.Components.Image(image.Program, dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.Chart.Chart) != null) {
                GrapeCity.ActiveReports.Rendering.Components.Chart.Chart chart = (GrapeCity.ActiveReports.Rendering.Components.Chart.Chart)(object)item;
                // Chart, Matrix and Tablix take a TablixData, so for these types the forked scope
                // must be one; any other scope type makes the cast throw InvalidCastException.
                return new GrapeCity.ActiveReports.Rendering.Components.Chart.Chart(chart.Program, (GrapeCity.ActiveReports.Rendering.Data.TablixData)(object)dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.Map.Map) != null) {
                GrapeCity.ActiveReports.Rendering.Components.Map.Map map = (GrapeCity.ActiveReports.Rendering.Components.Map.Map)(object)item;
                // A Map also needs an image locator, built from the IImageLocatorService that the
                // report provides, and keeps the original map's MapLicenseBanner; the fourth
                // constructor argument is passed as null.
                return new GrapeCity.ActiveReports.Rendering.Components.Map.Map(map.Program, dataScope, new GrapeCity.ActiveReports.Rendering.Tools.Image.MapImageLocator(GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceProviderExtension.GetService<GrapeCity.ActiveReports.Extensibility.Rendering.IImageLocatorService>(map.Program.Report)), null, map.MapLicenseBanner);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.List) != null) {
                GrapeCity.ActiveReports.Rendering.Components.List list = (GrapeCity.ActiveReports.Rendering.Components.List)(object)item;
                return new GrapeCity.ActiveReports.Rendering.Components.List((ListProgram)(object)list.Program, dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.ListContent) != null) {
                GrapeCity.ActiveReports.Rendering.Components.ListContent listContent = (GrapeCity.ActiveReports.Rendering.Components.ListContent)(object)item;
                return new GrapeCity.ActiveReports.Rendering.Components.ListContent(listContent.Program, dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList) != null) {
                GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList bandedList = (GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList)(object)item;
                return new GrapeCity.ActiveReports.Rendering.Components.BandedList.BandedList(bandedList.Program, dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.Table.Table) != null) {
                GrapeCity.ActiveReports.Rendering.Components.Table.Table table = (GrapeCity.ActiveReports.Rendering.Components.Table.Table)(object)item;
                return new GrapeCity.ActiveReports.Rendering.Components.Table.Table((TableProgram)(object)table.Program, dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix) != null) {
                GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix matrix = (GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix)(object)item;
                return new GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix(matrix.Program, (GrapeCity.ActiveReports.Rendering.Data.TablixData)(object)dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix) != null) {
                GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix tablix = (GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix)(object)item;
                return new GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix(tablix.Program, (GrapeCity.ActiveReports.Rendering.Data.TablixData)(object)dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.FixedPage) != null) {
                GrapeCity.ActiveReports.Rendering.Components.FixedPage fixedPage = (GrapeCity.ActiveReports.Rendering.Components.FixedPage)(object)item;
                // A FixedPage copy carries over the source's LastFplPage along with its program.
                return new GrapeCity.ActiveReports.Rendering.Components.FixedPage((GrapeCity.ActiveReports.Rendering.Components.FixedPage.ProgramImpl)(object)fixedPage.Program, dataScope, fixedPage.LastFplPage);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.Subreport) != null) {
                GrapeCity.ActiveReports.Rendering.Components.Subreport subreport = (GrapeCity.ActiveReports.Rendering.Components.Subreport)(object)item;
                // Subreport requires the forked scope to be a SubreportScope and keeps the
                // source's ErrorMessage.
                return new GrapeCity.ActiveReports.Rendering.Components.Subreport(subreport.Program, (SubreportScope)(object)dataScope, subreport.ErrorMessage);
            }

            // A TableOfContentsItem copy keeps the source's LicenseBannerText.
            if ((object)(item as TableOfContentsItem) != null) {
                TableOfContentsItem tocItem = (TableOfContentsItem)(object)item;
                return new TableOfContentsItem(tocItem.Program, dataScope, tocItem.LicenseBannerText);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.ContentPlaceHolder) != null) {
                GrapeCity.ActiveReports.Rendering.Components.ContentPlaceHolder contentPlaceHolder = (GrapeCity.ActiveReports.Rendering.Components.ContentPlaceHolder)(object)item;
                return new GrapeCity.ActiveReports.Rendering.Components.ContentPlaceHolder(contentPlaceHolder.Program, dataScope);
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.Barcode.Barcode) != null) {
                GrapeCity.ActiveReports.Rendering.Components.Barcode.Barcode barcode = (GrapeCity.ActiveReports.Rendering.Components.Barcode.Barcode)(object)item;
                // Barcode and InputReportItem are not constructed directly. They go through the
                // shared RenderReportItemFactory as custom report items, using the item's
                // CustomReportItem definition and existing program with the forked scope.
                return GrapeCity.ActiveReports.Rendering.Components.RenderReportItemFactory.Instance.CreateCustomReportItem(barcode.RenderingContext, (GrapeCity.ActiveReports.PageReportModel.CustomReportItem)(object)barcode.ReportItemDefinition, dataScope, barcode.Program);
            }

            if ((object)(item as InputReportItem) != null) {
                InputReportItem inputItem = (InputReportItem)(object)item;
                return GrapeCity.ActiveReports.Rendering.Components.RenderReportItemFactory.Instance.CreateCustomReportItem(inputItem.RenderingContext, (GrapeCity.ActiveReports.PageReportModel.CustomReportItem)(object)inputItem.ReportItemDefinition, dataScope, inputItem.Program);
            }

            // Other custom items are rebuilt and rewrapped by ForkCustomReportItem.
            if ((object)(item as CustomReportItemAdapter) != null) {
                return ForkCustomReportItem((CustomReportItemAdapter)(object)item, dataScope);
            }

            // Table.HollowItem and IForkableReportItem implementations fork themselves and receive
            // the already forked scope.
            if ((object)(item as GrapeCity.ActiveReports.Rendering.Components.Table.Table.HollowItem) != null) {
                GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem itemFork = ((GrapeCity.ActiveReports.Rendering.Components.Table.Table.HollowItem)(object)item).Fork(dataScope);
                return itemFork;
            }

            if ((object)(item as GrapeCity.ActiveReports.Rendering.Facade.RenderingTree.IForkableReportItem) != null) {
                GrapeCity.ActiveReports.Rendering.Facade.RenderingTree.IForkableReportItem forkableReportItem = (GrapeCity.ActiveReports.Rendering.Facade.RenderingTree.IForkableReportItem)item;
                return forkableReportItem.Fork(dataScope);
            }

            // Any other item is returned unchanged and stays bound to its original data scope
            // rather than the forked one.
            return item;
        }

        /// <summary>
        /// Re-creates a custom report item from its CustomReportItem definition and program against
        /// dataScope, then wraps it through RenderReportItemFactory.WrapCustomReportItem. The new
        /// item is passed both as ICustomReportItem, which is null when it does not implement that
        /// interface, and as the plain IReportItem, so the wrapper receives it either way.
        /// </summary>
        private static GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem ForkCustomReportItem(CustomReportItemAdapter adapter, GrapeCity.ActiveReports.Rendering.IDataScopeInternal dataScope) {
            GrapeCity.ActiveReports.PageReportModel.CustomReportItem definition = (GrapeCity.ActiveReports.PageReportModel.CustomReportItem)(object)adapter.ReportItemDefinition;
            GrapeCity.ActiveReports.Extensibility.Rendering.Components.IReportItem reportItem = adapter.RenderingContext.CreateCustomReportItem(definition, dataScope, adapter.Program);
            return GrapeCity.ActiveReports.Rendering.Components.RenderReportItemFactory.WrapCustomReportItem(adapter.RenderingContext, definition, reportItem as GrapeCity.ActiveReports.Extensibility.Rendering.Components.ICustomReportItem, reportItem, dataScope, adapter.Program);
        }
    }
}
