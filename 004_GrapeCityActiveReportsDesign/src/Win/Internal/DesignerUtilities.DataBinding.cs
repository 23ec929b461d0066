/*
 * Helpers for the page-report designer that bind dropped data to report items, choose the command
 * UI context for a selection, work out which glyph takes a drag, and list the fields of the
 * dataset a selection is bound to. AdjustDataBinding reads a DataObjectNavigator, where GetObject
 * gives the source container and Nodes[0] the dropped item, turns it into expression and image
 * settings, and writes them as designer shadow properties inside a transaction. The drag helpers
 * move from a glyph's designer to its parent's container glyph, and CanContainerAccept then asks a
 * composite designer whether it takes the navigator or its raw object. The field-list helpers get
 * the designer host and selection service from a service provider, climb from the primary
 * selection to a data region, and return "=" field expressions for that region's dataset, leaving
 * out fields that child datasets use as their parent field.
 */
using CommandGroupIds = GrapeCity.ActiveReports.Design.Win.Internal.UIContexts;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.Configuration;
using GrapeCity.ActiveReports.Design.DdrDesigner;
using GrapeCity.ActiveReports.Design.DdrDesigner.Behavior;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Tools;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.Enterprise.Data.Expressions;
using Image = GrapeCity.ActiveReports.PageReportModel.Image;
using Container = GrapeCity.ActiveReports.PageReportModel.Container;

namespace GrapeCity.ActiveReports.Design.Win.Internal {
    internal static partial class DesignerUtilities {
        /// <summary>
        /// Returns false without changing anything when the designer, its item, the item's parent
        /// or the navigator is null, or when the designer is not an IFieldSelectorDesigner.
        /// Otherwise it builds the binding expression from the kind of container the navigator
        /// reports and returns true once the properties are set.
        /// </summary>
        public static bool AdjustDataBinding(this ReportItemDesigner designer, DataObjectNavigator navigator) {
            if (designer == null || designer.ReportItem == null || designer.ReportItem.Parent == null || navigator == null) {
                return false;
            }
            if (!(designer is IFieldSelectorDesigner)) {
                return false;
            }

            // The enclosing data region has two uses: it is the scope for resolving a dropped
            // field, and it is given the field's dataset name later if it has none yet.
            DataRegion parentDataRegion = GetParentDataRegion(designer.ReportItem);
            string DataSetName = string.Empty;
            string DataElementName = string.Empty;
            object @object = navigator.GetObject();

            ExpressionInfo expressionInfo;
            ExpressionInfo mimeType;
            ImageSource source = ImageSource.Database;
            if (@object is ReportParameterCollection) {
                // For a parameter drop the first node must be a ReportParameter; the value becomes
                // "=" followed by the generated parameter expression.
                ReportParameter reportParameter = navigator.Nodes[0].GetObject() as ReportParameter;
                if (reportParameter == null) {
                    return false;
                }
                expressionInfo = ExpressionInfo.FromString(string.Format(CultureInfo.InvariantCulture.NumberFormat, "={0}", new object[] {
                        GenerateParameterValueExpression(reportParameter.Name)
                    }));
            }
            else if (@object is Report) {
                // When the container is the Report itself, the first node must already be an
                // ExpressionInfo, and it is used unchanged.
                if (!(navigator.Nodes[0].GetObject() is ExpressionInfo expressionInfo2)) {
                    return false;
                }
                expressionInfo = expressionInfo2;
            }
            else {
                // Image drops finish inside this branch and return early, so they never assign the
                // parent region's dataset or DataElementName.
                if (@object is EmbeddedImageCollection) {
                    object droppedObject = navigator.Nodes[0].GetObject();
                    if (droppedObject == null) {
                        return false;
                    }
                    if (droppedObject is EmbeddedImage) {
                        source = ImageSource.Embedded;
                        // An embedded image binds by name and takes its own MIME type, with Source
                        // set to Embedded.
                        mimeType = ExpressionInfo.FromString((droppedObject as EmbeddedImage).MIMEType);
                        expressionInfo = ExpressionInfo.FromString((droppedObject as EmbeddedImage).Name);
                    }
                    else {
                        if (!(droppedObject is GrapeCity.ActiveReports.Rdl.Themes.Image image)) {
                            return false;
                        }
                        source = ImageSource.Database;
                        mimeType = ExpressionInfo.FromString(image.MIMEType);
                        // A theme image keeps Source as Database and binds to an expression that
                        // reads the theme image's ImageData.
                        expressionInfo = ExpressionInfo.FromString($"={GenerateThemeImageExpression(image.Name)}.ImageData");
                    }
                    // The four property writes share one transaction, and EndTransaction sits in
                    // finally so the transaction is closed even if a write throws.
                    designer.StartTransaction();
                    try {
                        designer.SetShadowProperty("Source", source);
                        designer.SetShadowProperty("MIMEType", mimeType);
                        designer.SetShadowProperty("Value", expressionInfo);
                        designer.SetShadowProperty("Sizing", ImageSizing.AutoSize);
                    }
                    finally {
                        designer.EndTransaction();
                    }
                    return true;
                }
                // The field expression is resolved against the enclosing data region when there is
                // one, otherwise against the item itself; the out values give the dataset and data
                // element names.
                expressionInfo = GetFieldValue(parentDataRegion ?? designer.ReportItem, navigator, false, false, out _, out DataSetName, out DataElementName);
                ISchemaField schemaField = navigator.Nodes[0].GetObject() as ISchemaField;
                // A byte[] field, or any node that is not a schema field, gives Database; a schema
                // field of a non-array type such as string, or with no DataType, gives Embedded.
                source = (schemaField == null || (schemaField.DataType != null && schemaField.DataType.IsArray)) ? ImageSource.Database : ImageSource.Embedded;
            }
            designer.StartTransaction();
            try {
                // Only when the parent region has no dataset yet and the field reported one is the
                // region bound, through the region's own designer, found via the designer host, so
                // that the change goes through the designer. The write happens inside this item's
                // open transaction.
                if (parentDataRegion != null && string.IsNullOrEmpty(parentDataRegion.DataSetName) && !string.IsNullOrEmpty(DataSetName)) {
                    IDesignerHost host = parentDataRegion.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
                    if (host != null) {
                        IDesigner designer2 = host.GetDesigner(parentDataRegion);
                        if (designer2 is ReportItemDesigner reportItemDesigner) {
                            reportItemDesigner.SetShadowProperty("DataSetName", DataSetName);
                        }
                    }
                }
                // Image items also get a fixed "image/bmp" MIME type and AutoSize sizing; other
                // items get only Value, plus DataElementName when it is not empty.
                if (designer.ReportItem is Image) {
                    designer.SetShadowProperty("Source", source);
                    designer.SetShadowProperty("MIMEType", ExpressionInfo.FromString("image/bmp"));
                    designer.SetShadowProperty("Value", expressionInfo);
                    designer.SetShadowProperty("Sizing", ImageSizing.AutoSize);
                }
                else {
                    designer.SetShadowProperty("Value", expressionInfo);
                    if (!string.IsNullOrEmpty(DataElementName)) {
                        designer.SetShadowProperty("DataElementName", DataElementName);
                    }
                }
            }
            finally {
                designer.EndTransaction();
            }
            return true;
        }

        /// <summary>
        /// True in two cases: a ReportData navigator with exactly one node whose type is
        /// EmbeddedImage, or a navigator over an IDataSet whose first node is a schema field of
        /// exactly byte[]. Any other array type, such as int[], gives false.
        /// </summary>
        public static bool IsDataSuitableForImage(this DataObjectNavigator navigator) {
            if (navigator == null) {
                return false;
            }
            if (navigator.ObjectCategory != DataObjectNavigator.Category.ReportData) {
                return false;
            }
            if (navigator.Nodes.Count == 1) {
                Type objectType = navigator.Nodes[0].ObjectType;
                if (objectType == typeof(EmbeddedImage)) {
                    return true;
                }
            }
            if (!(navigator.GetObject() is IDataSet) || navigator.Nodes.Count == 0) {
                return false;
            }
            if (!(navigator.Nodes[0].GetObject() is ISchemaField schemaField)) {
                return false;
            }
            return schemaField.DataType == typeof(byte[]);
        }

        /// <summary>
        /// The checks run in order and the first match wins, so an item that matches more than one
        /// type test gets the context of the earlier test. A null selection or host gives the
        /// default context.
        /// </summary>
        public static Guid GetUserContextForComponent(object selection, IDesignerHost host) {
            if (selection == null || host == null) {
                return CommandGroupIds.DefaultUIContext;
            }
            if (selection is Report) {
                return CommandGroupIds.ReportUIContext;
            }
            if (selection is PageHeaderFooter) {
                return CommandGroupIds.HeaderFooterUIContext;
            }
            if (selection is Body) {
                return CommandGroupIds.BodyUIContext;
            }
            if (selection is ReportSection) {
                return CommandGroupIds.ReportSectionUIContext;
            }
            if (selection is Container) {
                return CommandGroupIds.RectangleUIContext;
            }
            if (selection is Image) {
                return CommandGroupIds.ImageUIContext;
            }
            if (selection is Line) {
                return CommandGroupIds.LineUIContext;
            }
            if (selection is List) {
                return CommandGroupIds.ListUIContext;
            }
            if (selection is Subreport) {
                return CommandGroupIds.SubreportUIContext;
            }
            // Custom items are matched by banded-list detection first, then by Type, compared
            // without case under the invariant culture, so "Barcode" and "BARCODE" both give the
            // barcode context. Other custom items fall through to the designer lookup below.
            if (selection is CustomReportItem customReportItem) {
                if (IsBandedList(customReportItem)) {
                    return CommandGroupIds.BandedListUIContext;
                }
                if (string.Compare(customReportItem.Type, "formattedtext", ignoreCase: true, CultureInfo.InvariantCulture) == 0) {
                    return CommandGroupIds.FormattedTextUIContext;
                }
                if (string.Compare(customReportItem.Type, "barcode", ignoreCase: true, CultureInfo.InvariantCulture) == 0) {
                    return CommandGroupIds.BarcodeUIContext;
                }
            }
            // Anything not matched above uses the UI context of its designer's control glyph, and
            // a child object is looked up through its parent report item. The default context is
            // kept when no ReportComponentDesigner is found.
            Guid defaultUIContext = CommandGroupIds.DefaultUIContext;
            ReportItem reportItem = selection as ReportItem;
            if (reportItem == null && selection is IReportItemChild reportItemChild) {
                reportItem = reportItemChild.Parent;
            }
            if (reportItem != null && host.GetDesigner(reportItem) is ReportComponentDesigner reportComponentDesigner) {
                defaultUIContext = reportComponentDesigner.ControlGlyph.UIContext;
            }
            return defaultUIContext;
        }

        /// <summary>
        /// Services are looked up in this order: the context itself, then the context's Container
        /// if it is a designer host, then the Site of the context's Instance if that is a
        /// component. The first non-null result is returned, and null is returned if none supplies
        /// the service.
        /// </summary>
        internal static object GetServiceFromTypeDescriptorContext(Type serviceType, ITypeDescriptorContext context) {
            object service = context.GetService(serviceType);
            if (service == null && context.Container is IDesignerHost designerHost) {
                service = designerHost.GetService(serviceType);
            }
            if (!(context.Instance is IComponent component)) {
                return service;
            }
            if (service == null && component.Site != null) {
                service = component.Site.GetService(serviceType);
            }
            return service;
        }

        /// <summary>
        /// Reads, by reflection, a public Parent property on the context's runtime type and then a
        /// public Container property on that parent. Both must exist, because GetProperty returns
        /// null for a missing property and the chained call depends on it. The result is null when
        /// Container is not an IDesignerHost.
        /// </summary>
        internal static IDesignerHost GetDesignerHostFromContextParent(ITypeDescriptorContext context) {
            object value = context.GetType().GetProperty("Parent").GetValue(context, null);
            return value.GetType().GetProperty("Container").GetValue(value, null) as IDesignerHost;
        }

        /// <summary>
        /// Chooses the glyph that receives a drop. Chart and DvChart designers keep the drop only
        /// when the drag carries a DataObjectNavigator. ToC designers, composite designers,
        /// non-ReportComponentDesigners and designers with no parent keep their own glyph. Anything
        /// else passes to its parent's container glyph, so an item in a banded list hands the drop
        /// to its band's glyph.
        /// </summary>
        public static Glyph GetDragTargetGlyph(Glyph glyph, DragEventArgs e) {
            if (glyph == null) {
                return null;
            }
            Control componentDesigner = glyph.ComponentDesigner;
            if (e != null) {
                IDataObject data = e.Data;
                if (data != null) {
                    object dataObjectNavigator = data.GetData(typeof(DataObjectNavigator));
                    if (dataObjectNavigator != null && componentDesigner is ChartDesigner) {
                        return glyph;
                    }
                    if (dataObjectNavigator != null && componentDesigner is DvChartDesigner) {
                        return glyph;
                    }
                }
            }
            if (componentDesigner is TocDesigner) {
                return glyph;
            }
            if (componentDesigner is IReportItemCompositeDesigner) {
                return glyph;
            }
            if (!(componentDesigner is ReportComponentDesigner reportComponentDesigner)) {
                return glyph;
            }
            ReportComponentDesigner parent = reportComponentDesigner.Parent;
            if (parent == null) {
                return glyph;
            }
            // This redirect matches GetContainerGlyph's mapping: banded lists give the band glyph,
            // fixed pages give the active page glyph, and other parents give their control glyph.
            if (parent is BandedListDesigner bandedListDesigner) {
                return bandedListDesigner.GetParentBandGlyph(glyph);
            }
            if (parent is FixedPageDesigner fixedPageDesigner) {
                return fixedPageDesigner.ActivePageGlyph;
            }
            return parent.ControlGlyph;
        }

        /// <summary>
        /// With no drag data, chart designers do not get their special case and are redirected to
        /// their parent like ordinary items.
        /// </summary>
        public static Glyph GetDragTargetGlyph(Glyph glyph) {
            return GetDragTargetGlyph(glyph, null);
        }

        /// <summary>
        /// Maps a glyph to its parent designer's container glyph. A null glyph or parent returns
        /// the glyph unchanged.
        /// </summary>
        public static Glyph GetContainerGlyph(Glyph glyph, ReportComponentDesigner parentDesigner) {
            if (glyph == null || parentDesigner == null) {
                return glyph;
            }
            if (parentDesigner is BandedListDesigner bandedListDesigner) {
                return bandedListDesigner.GetParentBandGlyph(glyph);
            }
            if (parentDesigner is FixedPageDesigner fixedPageDesigner) {
                return fixedPageDesigner.ActivePageGlyph;
            }
            return parentDesigner.ControlGlyph;
        }

        /// <summary>
        /// Decides whether the glyph's designer can take the navigator's data, optionally at a
        /// given location. A null glyph or navigator gives false.
        /// </summary>
        public static bool CanContainerAccept(Glyph glyph, DataObjectNavigator dataObjectNavigator, Point location, bool checkLocation) {
            if (glyph == null) {
                return false;
            }
            if (dataObjectNavigator == null) {
                return false;
            }
            // A dataset drop onto a drop host that refuses datasets is rejected before any other
            // check.
            if (((dataObjectNavigator as IDataSetResolver)?.IsDataSet() ?? false) && glyph.ComponentDesigner is IDataSetItemDropHost dataSetItemDropHost && !dataSetItemDropHost.CanAccept()) {
                return false;
            }
            // Designers that are not composites accept only when the component is a ReportItem and
            // the navigator is not a dataset. A navigator that does not implement IDataSetResolver
            // counts as not a dataset.
            if (!(glyph.ComponentDesigner is IReportItemCompositeDesigner reportItemCompositeDesigner)) {
                if (glyph.Component is ReportItem) {
                    if (!(dataObjectNavigator is IDataSetResolver dataSetResolver)) {
                        return true;
                    }
                    return !dataSetResolver.IsDataSet();
                }
                return false;
            }
            // checkLocation picks between the location-aware and the location-free CanAccept
            // overloads, and the same choice is made again for the retry below.
            CompositionCapabilities compositionCapabilities = checkLocation ? reportItemCompositeDesigner.CanAccept(location, dataObjectNavigator) : reportItemCompositeDesigner.CanAccept(dataObjectNavigator);
            if ((bool)compositionCapabilities) {
                return true;
            }
            // If the navigator itself is refused but the designer reports other supported formats,
            // the raw object from GetObject is offered instead.
            if (!compositionCapabilities.SupportsOtherFormats) {
                return false;
            }
            return (bool)(checkLocation ? reportItemCompositeDesigner.CanAccept(location, dataObjectNavigator.GetObject()) : reportItemCompositeDesigner.CanAccept(dataObjectNavigator.GetObject()));
        }

        /// <summary>
        /// True for ReportItem and any type derived from it; null gives false.
        /// </summary>
        private static bool IsIntrinsicReportItem(Type reportItemType) {
            if (reportItemType == null) {
                return false;
            }
            return typeof(ReportItem).IsAssignableFrom(reportItemType);
        }

        /// <summary>
        /// Returns an empty string when no design configuration is available; otherwise the
        /// configured custom item designers map the type to its name.
        /// </summary>
        public static string GetCustomItemTypeName(Type reportItemType) {
            var designConfiguration = GlobalServices.Instance.EnsureDesignConfiguration(null);
            if (designConfiguration == null) {
                return string.Empty;
            }
            return designConfiguration.CustomItemDesigners.GetCustomTypeNameForDesigner(reportItemType);
        }

        /// <summary>
        /// Returns null, not an empty sequence, when no design configuration is available, so
        /// callers must check before enumerating.
        /// </summary>
        private static IEnumerable<KeyValuePair<string, ExpressionInfo>> GetCustomItemStyleDefaults(Type reportItemType) {
            var designConfiguration = GlobalServices.Instance.EnsureDesignConfiguration(null);
            if (designConfiguration == null) {
                return null;
            }
            return designConfiguration.CustomItemDesigners.GetStyleDefaultsForDesigner(reportItemType);
        }

        /// <summary>
        /// Walks up the Parent chain starting with the container itself, and the first DataRegion,
        /// or custom item acting as a data region, gives its dataset name. A null container or a
        /// chain with no region gives an empty string; a region's own null or empty name is
        /// returned as it is.
        /// </summary>
        internal static string GetBoundDataSetName(this IReportComponentContainer container) {
            if (container != null) {
                do {
                    if (container is DataRegion dataRegion) {
                        return dataRegion.DataSetName;
                    }
                    if (container is CustomReportItem customReportItem && customReportItem.IsDataRegion) {
                        return customReportItem.CustomData.DataSetName;
                    }
                    container = container.Parent;
                }
                while (container != null);
            }
            return string.Empty;
        }

        public static SectionReport GetSectionReportFromServiceProvider(IServiceProvider serviceProvider) {
            if (serviceProvider == null) {
                return null;
            }
            // The provider may be the designer host itself or only able to supply one; null is
            // returned when neither holds or the root component is not a SectionReport.
            IDesignerHost designerHost = serviceProvider as IDesignerHost ?? (serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);
            if (designerHost == null) {
                return null;
            }
            return designerHost.RootComponent as SectionReport;
        }

        /// <summary>
        /// Same host lookup as above, but it returns the Report held by a PageReport root and null
        /// for any other root.
        /// </summary>
        public static Report GetReportFromServiceProvider(this IServiceProvider serviceProvider) {
            if (serviceProvider == null) {
                return null;
            }
            IDesignerHost designerHost = serviceProvider as IDesignerHost ?? (serviceProvider.GetService(typeof(IDesignerHost)) as IDesignerHost);
            if (designerHost == null) {
                return null;
            }
            if (!(designerHost.RootComponent is PageReport pageReport)) {
                return null;
            }
            return pageReport.Report;
        }

        /// <summary>
        /// Uses the dataset of the nearest data region enclosing the selection's region, and falls
        /// back to the region itself when none encloses it. For a table nested in a list, this
        /// gives the list's fields.
        /// </summary>
        internal static StringCollection GetFieldsForParentComponentsDataSet(IServiceProvider serviceProvider) {
            Report reportFromServiceProvider = GetReportFromServiceProvider(serviceProvider);
            if (reportFromServiceProvider == null) {
                return EmptyStringCollection;
            }
            IReportComponent dataRegionComponent = GetDataRegionComponent(GetPrimarySelection(serviceProvider));
            if (dataRegionComponent == null) {
                return EmptyStringCollection;
            }
            string dataSetName = GetDataSetName(GetParentComponent(dataRegionComponent) ?? dataRegionComponent);
            return GetDataSetFields(reportFromServiceProvider, dataSetName);
        }

        /// <summary>
        /// Unlike the parent variant, this one uses the dataset of the selection's own data region.
        /// </summary>
        internal static StringCollection GetFieldsForSelectedComponentsDataSet(IServiceProvider serviceProvider) {
            Report reportFromServiceProvider = GetReportFromServiceProvider(serviceProvider);
            if (reportFromServiceProvider == null) {
                return EmptyStringCollection;
            }
            IReportComponent dataRegionComponent = GetDataRegionComponent(GetPrimarySelection(serviceProvider));
            if (dataRegionComponent == null) {
                return EmptyStringCollection;
            }
            string dataSetName = GetDataSetName(dataRegionComponent);
            return GetDataSetFields(reportFromServiceProvider, dataSetName);
        }

        /// <summary>
        /// A custom item acting as a data region needs CustomData to give a name; any component
        /// that is not a region gives null.
        /// </summary>
        private static string GetDataSetName(object component) {
            if (component is CustomReportItem customReportItem && customReportItem.IsDataRegion && customReportItem.CustomData != null) {
                return customReportItem.CustomData.DataSetName;
            }
            if (!(component is DataRegion dataRegion)) {
                return null;
            }
            return dataRegion.DataSetName;
        }

        private static StringCollection GetDataSetFields(Report report, string dataSetName) {
            StringCollection stringCollection = new StringCollection();
            // A region with no dataset name matches no dataset and gives an empty list. The name
            // match ignores case under the invariant culture.
            IDataSet dataSet = report.DataSets.FirstOrDefault((IDataSet x) => string.Equals(dataSetName, x.Name, StringComparison.InvariantCultureIgnoreCase));
            if (dataSet != null) {
                foreach (Field item in GetVisibleDataSetFields(report, dataSet)) {
                    // Each entry is the field wrapped as an expression: "=" followed by the
                    // generated field value expression.
                    stringCollection.Add(string.Format("={0}", new object[] {
                        GenerateFieldValueExpression(item.Name)
                    }));
                }
            }
            return stringCollection;
        }

        /// <summary>
        /// Gives an empty sequence for a blank name, a null report or an unknown dataset. The name
        /// match is ordinal and ignores case.
        /// </summary>
        internal static IEnumerable<Field> GetDataSetFieldsFromReport(Report report, string dataSetName) {
            if (string.IsNullOrWhiteSpace(dataSetName) || report == null) {
                return Enumerable.Empty<Field>();
            }
            IDataSet dataSet = report.DataSets.Where(d => d.Name.Equals(dataSetName, StringComparison.OrdinalIgnoreCase)).FirstOrDefault();
            if (dataSet == null) {
                return Enumerable.Empty<Field>();
            }
            return GetVisibleDataSetFields(report, dataSet);
        }

        /// <summary>
        /// A field is hidden when some dataset names this dataset as its parent and names that
        /// field as its parent field. For example, if dataset Lines has parent dataset Orders and
        /// parent field "Items", the "Items" field of Orders is left out. The hidden names are
        /// collected at once, but the returned filter runs only when enumerated, and Array.IndexOf
        /// compares field names with case.
        /// </summary>
        internal static IEnumerable<Field> GetVisibleDataSetFields(Report report, IDataSet reportDataSet) {
            string[] hiddenFields = (from x in report.DataSets
                                     where reportDataSet.Name.Equals(x.GetParentDataSetName(), StringComparison.InvariantCultureIgnoreCase)
                                     select x.GetParentFieldName()).ToArray();
            return from f in reportDataSet.Fields
                   where Array.IndexOf(hiddenFields, f.Name) < 0
                   select f;
        }

        /// <summary>
        /// Tablix member designers resolve to the data region above the member. Report items, and
        /// child objects through their parent item, resolve to themselves when they are regions, or
        /// otherwise to their enclosing data region.
        /// </summary>
        private static IReportComponent GetDataRegionComponent(object item) {
            if (item == null) {
                return null;
            }
            if (item is TxMemberDesigner txMemberDesigner) {
                return GetDataRegionForTablixMember(txMemberDesigner.Component);
            }
            if (!(item is ReportItem reportItem)) {
                if (!(item is IReportItemChild reportItemChild)) {
                    return null;
                }
                reportItem = reportItemChild.Parent;
                if (reportItem == null) {
                    return null;
                }
            }
            if (!(reportItem is DataRegion) && (!(reportItem is CustomReportItem customReportItem) || !customReportItem.IsDataRegion)) {
                return GetParentDataRegion(reportItem);
            }
            return reportItem;
        }

        /// <summary>
        /// Returns null when the provider offers no selection service.
        /// </summary>
        private static object GetPrimarySelection(IServiceProvider serviceProvider) {
            if (!(serviceProvider.GetService(typeof(ISelectionService)) is ISelectionService selectionService)) {
                return null;
            }
            return selectionService.PrimarySelection;
        }

        /// <summary>
        /// Starts from the component's parent, so the component itself is never returned. It
        /// recurses upward to the first DataRegion or custom item acting as a data region, and
        /// gives null at the root.
        /// </summary>
        private static IReportComponent GetParentComponent(IReportComponent component) {
            IReportComponentContainer parent = component.Parent;
            if (parent == null) {
                return null;
            }
            if (parent is DataRegion) {
                return parent;
            }
            if (parent is CustomReportItem customReportItem && customReportItem.IsDataRegion) {
                return customReportItem;
            }
            return GetParentComponent(parent);
        }

        /// <summary>
        /// Recurses through Parent until a DataRegion is found, so a DataRegion must exist above
        /// the member; at the top the next Parent would be null.
        /// </summary>
        private static DataRegion GetDataRegionForTablixMember(IReportComponentContainer componentContainer) {
            return (componentContainer.Parent as DataRegion) ?? GetDataRegionForTablixMember(componentContainer.Parent);
        }

        /// <summary>
        /// Calls the two-argument overload with an empty string as its second argument.
        /// </summary>
        public static StringCollection GetFieldsForSectionRootControl(IServiceProvider serviceProvider) {
            return GetFieldsForSectionRootControl(serviceProvider, string.Empty);
        }
    }
}
