/*
 * Picks the renderer for a report item and validates a report store together with the subreports
 * it has to resolve. GetRenderer first unwraps proxy and wrapper items by recursing on the inner
 * item. It then lets items that supply their own renderers answer, and otherwise falls back to
 * shared singleton renderers chosen by the item's type and the requested renderer interface.
 * CreateGetDataSetFn builds a name lookup over a report's data sets and resolves shared data sets
 * when they are requested. ValidateReport walks the root report and its unresolved subreports
 * depth first, appending every validator's entries to one error list held in a shared context.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace GrapeCity.ActiveReports.Rendering.Tools
{
    using GrapeCity.ActiveReports.Core.Rendering.Internal;
    using GrapeCity.ActiveReports.Drawing;
    using GrapeCity.ActiveReports.Extensibility.Rendering;
    using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
    using GrapeCity.ActiveReports.FormattedText;
    using GrapeCity.ActiveReports.Rendering.Components;
    using GrapeCity.ActiveReports.Rendering.Components.Barcode;
    using GrapeCity.ActiveReports.Rendering.Components.Bullet;
    using GrapeCity.ActiveReports.Rendering.Components.Sparkline;
    using GrapeCity.ActiveReports.Rendering.Components.Table;
    using GrapeCity.ActiveReports.Rendering.GraphicalRenderers.InputField;
    using BandedList = GrapeCity.ActiveReports.Rendering.Components.BandedList;

    /// <summary>
    /// Factory for report item renderer.
    /// </summary>
    public sealed class RenderersFactory : Extensibility.Rendering.IRenderersFactory
    {
        /// <summary>
        /// The constructor is private, so every caller shares this one instance.
        /// </summary>
        public static readonly RenderersFactory Instance = new RenderersFactory();
        /// <summary>
        /// Bullet and sparkline renderers are wrapped in ErrorBoundaryRenderer with factory
        /// lambdas, and each wrapper is created once and reused for all items of that kind.
        /// </summary>
        private static readonly IGraphicsRenderer BulletGraphicalRenderer = new ErrorBoundaryRenderer(() => new BulletChartRenderer());
        private static readonly IGraphicsRenderer SparklineGraphicalRenderer = new ErrorBoundaryRenderer(
            () => new SparklineRenderer());

        private RenderersFactory()
        {
        }

        /// <summary>
        /// Returns renderer for specified report item. 
        /// </summary>
        /// <typeparam name="T"> Getting renderer type. </typeparam>
        /// <param name="item">specific <see cref="IReportItem" />. </param>
        /// <returns>Renderer for specific report item. </returns>
        public T GetRenderer<T>(IReportItem item) where T : class, IRenderer
        {
            // Cases are tested top to bottom, so the first matching wrapper type decides which
            // inner item the recursive call receives; nesting unwraps one layer per call.
            switch (item)
            {
                case TextboxProxy textboxProxy:
                    return GetRenderer<T>(textboxProxy.Prototype);
                case CustomReportItemWrapper customReportItemWrapper:
                    return GetRenderer<T>(customReportItemWrapper.OriginalReportItem);
                case ReportItemWrapper reportItemWrapper:
                    return GetRenderer<T>(reportItemWrapper.Original);
                case IReportItemRenderersFactory reportItemRenderersFactory:
                    {
                        // A renderer supplied by the item itself wins; a null answer breaks out of
                        // the switch to the type-based fallback below.
                        T renderer = reportItemRenderersFactory.GetRenderer<T>();
                        if (renderer != null)
                        {
                            return renderer;
                        }

                        break;
                    }
            }

            // The comparison is exact, so requesting any interface other than IGraphicsRenderer or
            // ITextRenderer returns null. The cast through object is required because a concrete
            // renderer cannot be converted directly to the open type T.
            if (typeof(T) == typeof(IGraphicsRenderer))
            {
                switch (item)
                {
                    case FormattedTextReportItem _:
                        return (T)(object)ContentRangeRenderer.Instance;
                    case Barcode _:
                        return (T)(object)BarcodeGraphicalRenderer.Instance;
                    case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.IMap _:
                        return (T)(object)MapAreaRenderer.Instance;
                    case IBulletChart _:
                        return (T)(object)BulletGraphicalRenderer;
                    case ISparklineChart _:
                        return (T)(object)SparklineGraphicalRenderer;
                    case InputFieldBase _:
                        return (T)(object)InputFieldRenderer.Instance;
                    case BandedList.Band _:
                    case BandedList.BandedList _:
                    case CheckBox _:
                    case TextBox _:
                    case ContentPlaceHolder _:
                    case GrapeCity.ActiveReports.Rendering.Components.Image _:
                    case GrapeCity.ActiveReports.ReportsCore.Rendering.Components.Tablix.Tablix _:
                    case Table _:
                    case GrapeCity.ActiveReports.Rendering.Components.Matrix.Matrix _:
                    case GrapeCity.ActiveReports.Rendering.Components.List _:
                    case ListContent _:
                    case GrapeCity.ActiveReports.Extensibility.Rendering.Components.Chart.IChart _:
                    case GrapeCity.ActiveReports.Extensibility.Rendering.Components.DV.IChart _:
                    case ITocList _:
                    case ILine _:
                    case FixedPage _:
                    case ShapeRenderComponent _:
                    case Subreport _:
                    case MemoryImage _:
                    case IRectangle _:
                        // Many item kinds share the general GraphicalRenderer; an item matching
                        // none of these cases falls out of the switch and gets null.
                        return (T)(object)GraphicalRenderer.Instance;
                }
            }
            else if (typeof(T) == typeof(ITextRenderer))
            {
                // Any ITextItem gets the shared text renderer, whatever its concrete type.
                if (item is ITextItem)
                {
                    return (T)(object)TextRenderer.Instance;
                }
            }

            // Null means no renderer is known for this item and interface pair, so callers must
            // handle it.
            return null;
        }
    }
}
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using GrapeCity.ActiveReports.PageReportModel;
    using Report = GrapeCity.ActiveReports.PageReportModel.Report;

    static class DataSetProvider
    {
        /// <summary>
        /// The dictionary is built once, when the function is created, so data sets added to the
        /// report later are not seen; ToDictionary throws if two data sets share a name.
        /// </summary>
        public static Func<string, IDataSet> CreateGetDataSetFn(this Report report, GrapeCity.ActiveReports.ResourceLocator resourceLocator)
        {
            Dictionary<string, IDataSet> dataSets = report.DataSets.ToDictionary<IDataSet, string, IDataSet>(d => d.Name, d => d);
            // An unknown name yields null. A data set that has SharedDataSet set is resolved
            // through the resource locator on every call, while a plain one is returned as it is.
            return name => dataSets.TryGetValue(name, out IDataSet dataSet) ? dataSet.SharedDataSet == null ? dataSet : DataSetResolver.ResolveSharedDataSet(dataSet, resourceLocator) : null;
        }
    }
}
namespace GrapeCity.ActiveReports.Rendering.Tools
{
    using Rdl.Validation;
    using PageReportModel;
    using GrapeCity.ActiveReports.Core.Rendering.Data;
    using GrapeCity.ActiveReports.Rdl.Tools;
    using System.Collections.Generic;
    using System.Linq;
    using Rendering.Subreports;

    public static class ReportStoreValidationExtensions
    {
        /// <summary>
        /// Holds the state shared across the whole recursion: the store, one SubreportService, the
        /// mode, and the accumulated error list.
        /// </summary>
        sealed class Context
        {
            public readonly ReportStore ReportStore;
            public readonly SubreportService SubreportService;
            public readonly ValidationMode ValidationMode;
            public readonly List<ValidationEntry> Errors = new List<ValidationEntry>();

            public Context(ReportStore store, ValidationMode validationMode)
            {
                ReportStore = store;
                SubreportService = new SubreportService(store, (SubreportsInfo)null);
                ValidationMode = validationMode;
            }
        }

        public static ValidationEntry[] ValidateReport(this ReportStore store, ValidationMode mode)
        {
            var context = new Context(store, mode);

            // The root report starts at recursion level 0.
            ValidateReport(context, store.RootReport, 0);

            return context.Errors.ToArray();
        }

        private static void ValidateReport(Context context, Report report, int recursionLevel)
        {
            // A fresh validator is made for each report, so its ValidationEntries hold only that
            // report's entries when they are appended.
            var validator = Validator.Create(context.ValidationMode);
            // This limits nesting depth. A cycle such as A to B to A climbs one level per step,
            // and the call at level 256 throws before validating. The exception propagates out of
            // the public ValidateReport, so the entries gathered so far are never returned.
            if (recursionLevel > 255)
            {
                throw new System.InvalidOperationException($"Exceeded the allowable number of subreports. Suspicion of cyclic dependence.");
            }

            validator.Validate(report);

            context.Errors.AddRange(validator.ValidationEntries);
            foreach (var subreport in report.GetAllReportItems().OfType<Subreport>())
            {
                // Subreports the store already holds are skipped. A subreport that cannot be
                // resolved throws instead of being recorded as a validation entry.
                if (context.ReportStore.GetSubReport(subreport) == null)
                {
                    var reportToValidate = context.SubreportService.ResolveSubreport(subreport, context.ReportStore.ResourceLocator);
                    if (reportToValidate == null)
                        throw ValidationReportException.SubreportNotFound(subreport.Name);

                    // The recursion is depth first, so a subreport's entries appear right after
                    // its parent's entries and before those of the parent's later siblings.
                    ValidateReport(context, reportToValidate, recursionLevel + 1);
                }
            }
        }
    }
}
namespace GrapeCity.ActiveReports.Rendering.Tools
{
    using System.IO;
    using GrapeCity.ActiveReports.Core.Rendering.Internal;

}
