/*
 * Builds the pop-up menus that let a report item designer pick a data field or a global
 * expression. For field menus, the designer supplies the report definition and the item's parent
 * container, and the menu is laid out by data source, data set and nested data set according to
 * whether and how that container is bound. Each field leaf wraps a navigator in a DataObject and
 * fires the caller's click handler. For global menus, resource XML is parsed once into a static
 * cached node, and a click turns the item's stored text into an expression that is passed back to
 * the designer.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Rdl.Model;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    using Image = System.Drawing.Image;
    /// <summary>
    /// Provides methods to populate the field selector.
    /// </summary>
    internal static class FieldSelectorHelper
    {
        /// <summary>
        /// Minimal SchemaField that gives a navigator a name and a type when a report field has no
        /// schema column, has no schema at all, or is named differently from its data field.
        /// </summary>
        private sealed class SchemaFieldImp : SchemaField
        {
            private readonly string _name;
            private readonly Type _dataType;

            public SchemaFieldImp(string name, Type dataType)
            {
                _name = name;
                _dataType = dataType;
            }
            public string Name
            {
                get
                {
                    return _name;
                }
            }
            public Type DataType
            {
                get
                {
                    return _dataType;
                }
            }
        }

        /// <summary>
        /// Static cache of the "nodes" element under the Globals expression node. It is filled on
        /// the first call to BuildContextMenuResourseNodes and reused by every later global menu.
        /// </summary>
        private static XmlNode _contextMenuResourseNodes;

        /// <summary>
        /// Builds and populates a <see cref="ContextMenuStrip"/>.
        /// </summary>
        /// <param name="designer">Current item designer interface.</param>
        /// <param name="callback">Callback delegate to invoke when menu item was clicked</param> 
        /// <returns>Populated ContextMenuStrip.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="designer"/> is <see langword="null"/>.</exception>
        public static ContextMenuStrip BuildFieldSelector(ReportItemDesigner designer, EventHandler callback)
        {
            if (designer == null)
                throw new ArgumentNullException("designer");
            // A designer that does not implement IFieldSelectorDesigner is rejected with the same
            // exception type as a null one.
            if (!(designer is IFieldSelectorDesigner fieldSelectorDesigner))
                throw new ArgumentNullException("designer");

            _ = fieldSelectorDesigner.DataObjectService;
            return PopulateMenu(designer, callback);
        }

        /// <summary>
        /// Populates the a <see cref="ContextMenuStrip"/> with all data objects.
        /// </summary>
        /// <param name="designer">Current item designer interface.</param>
        /// <param name="callback">Callback delegate to invoke when menu item was clicked</param>
        /// <returns>Populated ContextMenuStrip.</returns>
        private static ContextMenuStrip PopulateMenu(ReportItemDesigner designer, EventHandler callback)
        {
            // Returns null, not an empty menu, when the designer cannot act as a field selector.
            if (!(designer is IFieldSelectorDesigner dlgDesigner))
                return null;

            PageReport pageReport = dlgDesigner.GetReportDefinition();
            // The item's parent container decides which data set, if any, the menu is bound to.
            var component = designer.ReportItem.Parent;
            return PopulateMenu(callback, component, pageReport.Report, dlgDesigner);
        }

        internal static ContextMenuStrip PopulateMenu(EventHandler callback,
            IReportComponentContainer component, Report report, IFieldSelectorDesigner fieldSelectorDesigner)
        {
            var contextMenu = new ContextMenuStrip
            {
                Renderer = ColorableToolStrip.Instance,
                RightToLeft = RightToLeft.No
            };

            // Binds the report's data sets, the cached schema for the data set, the callback and
            // the designer into one function, so the tree builders only pass a data set. The
            // schema is null when the designer has no schema cache service.
            IEnumerable<ToolStripMenuItem> PopulateFields(IDataSet dataSet) =>
                FieldSelectorHelper.PopulateFields(report.DataSets,
                    fieldSelectorDesigner.DataSourceSchemaCacheService?.GetSchema(dataSet), 
                    dataSet, callback, fieldSelectorDesigner);

            var dataSetName = ReportDesignHelpers.GetBoundDataSetName(component);
            // An empty bound name means no binding, so the layout is chosen from counts of root
            // data sets and data sources.
            if (dataSetName.Length == 0)
            {
                int rootDataSetsCount = report.DataSets.Count(ds => !ds.IsNested());
                var dataSourcesCount = report.DataSources.Count;
                // Shared data sets have no report data source, so their presence counts as one
                // extra source. For example, one data source plus a shared data set gives 2, which
                // selects the grouped layout.
                if (report.DataSets.Any(ds => ds.SharedDataSet != null))
                {
                    dataSourcesCount++;
                }

                // Grouped layout: one submenu per data source holding its data sets, then the
                // shared data sets at the root, selected by passing a null data source.
                if (dataSourcesCount > 1)
                {
                    //for all data sets to be combined; shared data sets follow at the root
                    PopulateDataSources(report, contextMenu.Items, PopulateFields);
                    contextMenu.Items.AddRange(PopulateDataSets(report.DataSets, null, PopulateFields).ToArray());
                }
                else if (rootDataSetsCount > 1 && dataSourcesCount == 1)
                {
                    //only data sets to be combined
                    var dataSource = report.DataSources.Count > 0 ? report.DataSources[0] : null;
                    contextMenu.Items.AddRange(PopulateDataSets(report.DataSets, dataSource, PopulateFields).ToArray());
                }
                else if (rootDataSetsCount == 1)
                {
                    //only one dataset, fields are representing first dataset fields
                    contextMenu.Items.AddRange(CreateDataSetChildItems(report.DataSets[0], report.DataSets, PopulateFields).ToArray());
                }
            }
            else
            {
                // The bound name is matched case-insensitively; an unknown name leaves the menu
                // empty.
                IDataSet dataSet = report.DataSets.FirstOrDefault(i => String.Equals(dataSetName, i.Name, StringComparison.InvariantCultureIgnoreCase) );
                if (dataSet != null)
                {
                    if (dataSet.SharedDataSet == null)
                    {
                        // Adds the fields once for each report data source whose name matches the
                        // data set's source, compared case-insensitively.
                        foreach (GrapeCity.ActiveReports.PageReportModel.DataSource ds in report.DataSources)
                        {
                            string dataSourceName = dataSet.Query.DataSourceName;
                            if (dataSet.IsNested())
                            {
                                // A nested set uses the data source of the root data set found for
                                // it; a null result matches no source.
                                dataSourceName = DataSetUtils.FindRootDataSet(dataSet, report.DataSets)?.Query.DataSourceName;
                            }
                            if (string.Compare(ds.Name, dataSourceName, true,
                                CultureInfo.InvariantCulture) == 0)
                            {
                                contextMenu.Items.AddRange(PopulateFields(dataSet).ToArray());
                            }
                        }
                    }
                    else
                    {
                        // Shared data sets skip the data source check.
                        contextMenu.Items.AddRange(PopulateFields(dataSet).ToArray());
                    }
                }
            }
            return contextMenu;
        }

        private static void PopulateDataSources(Report report, ToolStripItemCollection menuItems, Func<IDataSet, IEnumerable<ToolStripMenuItem>> createFieldsFn)
        {
            // A submenu is created for each data source, even one with no data sets.
            foreach (GrapeCity.ActiveReports.PageReportModel.DataSource dataSource in report.DataSources)
            {
                var dataSourceMenuItem = new ToolStripMenuItem
                {
                    Text = dataSource.Name,
                    Image = (Image)ImageHelper2.MakeTransparentCopy((Image)FlatExplorerImages.NodeDataSource)
                };

                var dataSetMenuItems = PopulateDataSets(report.DataSets, dataSource, createFieldsFn);

                dataSourceMenuItem.DropDownItems.AddRange(dataSetMenuItems.ToArray());
                menuItems.Add(dataSourceMenuItem);
            }
        }

        private static IEnumerable<ToolStripMenuItem> PopulateDataSets(DataSetCollection dataSets, PageReportModel.DataSource dataSource,
            Func<IDataSet, IEnumerable<ToolStripMenuItem>> createFieldsFn)
        {
            // Populates all data sets.
            foreach (var dataSet in dataSets.OfType<PageReportModel.DataSet>().Where(a => dataSource == null ? a.SharedDataSet != null : a.Query.DataSourceName == dataSource.Name))
            {
                yield return CreateDataSetMenuItem(dataSet, dataSets, createFieldsFn);
            }
        }

        /// <summary>
        /// Its drop-down is filled through CreateDataSetChildItems, which calls back here for
        /// nested sets.
        /// </summary>
        private static ToolStripMenuItem CreateDataSetMenuItem(IDataSet dataSet, DataSetCollection dataSets, Func<IDataSet, IEnumerable<ToolStripMenuItem>> createFieldsFn)
        {
            var dataSetMenuItem = new ToolStripMenuItem
            {
                Text = dataSet.Name,
                Image = (Image)ImageHelper2.MakeTransparentCopy((Image)FlatExplorerImages.NodeDataSet)
            };
            dataSetMenuItem.DropDownItems.AddRange(CreateDataSetChildItems(dataSet, dataSets, createFieldsFn).ToArray());

            return dataSetMenuItem;
        }

        /// <summary>
        /// Yields the data set's fields first, then a submenu for each set whose parent data set
        /// name equals this one. The mutual recursion with CreateDataSetMenuItem walks the nesting
        /// to any depth.
        /// </summary>
        private static IEnumerable<ToolStripMenuItem> CreateDataSetChildItems(IDataSet dataSet, DataSetCollection dataSets, Func<IDataSet, IEnumerable<ToolStripMenuItem>> createFieldsFn)
        {
            foreach (var item in createFieldsFn(dataSet))
            {
                yield return item;
            }

            foreach (var item in dataSets.Where(a => a.GetParentDataSetName() == dataSet.Name).Select(nestedSet => CreateDataSetMenuItem(nestedSet, dataSets, createFieldsFn)))
            {
                yield return item;
            }
        }

        /// <summary>
        /// Yields one clickable item per field of the data set, each carrying a navigator for that
        /// field.
        /// </summary>
        private static IEnumerable<ToolStripMenuItem> PopulateFields(DataSetCollection dataSets, ISchemaModel schemaView, IDataSet dataSet,
            EventHandler itemClickCallback, IFieldSelectorDesigner fieldSelectorDesigner)
        {
            var service = fieldSelectorDesigner.DataObjectService;
            foreach (var field in dataSet.Fields)
            {
                // Skips a field that serves as the parent field of a nested set under this data
                // set, because that set appears as its own submenu.
                if (dataSets.Any(ds =>
                    ds.GetParentFieldName() == field.Name &&
                    ds.GetParentDataSetName() == dataSet.Name ) )
                {
                    continue;
                } ;

                // Creates a fresh navigator per field, rooted at the data set; at most one child
                // node describing the field is added below.
                var dataObj = service.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, dataSet);

                if (schemaView != null && schemaView.Fields.Count > 0)
                {
                    // Looks up the schema column by the field's DataField, case-insensitively.
                    var schemaField = schemaView.Fields.FirstOrDefault(f => string.Compare(f.Name, field.DataField, true, CultureInfo.InvariantCulture) == 0);
                    if (schemaField != null)
                    {
                        // This check governs the whole if/else below. A rejected type adds no
                        // node, so the field is dropped at the count check.
                        if(fieldSelectorDesigner.IsFieldTypeAllowed(schemaField)) 
                        if (string.Compare(field.Name, field.DataField, true, CultureInfo.InvariantCulture) == 0)
                        {
                            dataObj.Nodes.Add(service.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, schemaField));
                        }
                        else
                        {
                            dataObj.Nodes.Add(service.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, new SchemaFieldImp(field.Name, schemaField.DataType)));
                        }
                    }
                    else
                    {
                        // A field missing from the schema is typed as object and is not passed to
                        // IsFieldTypeAllowed.
                        dataObj.Nodes.Add(service.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, new SchemaFieldImp(field.Name, typeof(object))));
                    }
                }
                else
                {
                    // Without a schema, every field is typed as object and bypasses the type
                    // check.
                    dataObj.Nodes.Add(service.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData, new SchemaFieldImp(field.Name, typeof(object))));

                }

                // Drops fields whose type check added no node.
                if (dataObj is null || dataObj.Nodes.Count <= 0)
                    continue;

                // The Click event passes this item as sender, so the callback can read the
                // DataObject from its Tag.
                var item = new ToolStripMenuItem
                {
                    Text = field.Name,
                    Tag = new DataObject(dataObj),
                    Image = (Image)ImageHelper2.MakeTransparentCopy((Image)FlatExplorerImages.NodeField)
                };
                item.Click += itemClickCallback;
                yield return item;
            }
        }

        /// <summary>
        /// Builds and populates a <see cref="ContextMenuStrip"/>.
        /// </summary>
        /// <param name="fieldSelectorDesigner">Current item designer interface.</param>
        /// <returns>Populated ContextMenuStrip.</returns>
        internal static ContextMenuStrip BuildGlobalSelector(IFieldSelectorDesigner fieldSelectorDesigner)
        {
            // The menu is built even with a null designer; only the click handling depends on the
            // designer.
            var menu = BuildContextMenu();
            if (fieldSelectorDesigner != null)
            {
                menu.ItemClicked += (s, e) =>
                {
                    // The Tag holds the value text from the resource XML, prefixed with "=" to
                    // parse it as an expression. An item without a value child yields just "=".
                    string expressionString = (e.ClickedItem.Tag as string);
                    var info = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString("=" + expressionString);
                    fieldSelectorDesigner.OnFieldSelectorSetValue(null, info);
                };
            }

            return menu;
        }

        /// <summary>
        /// Builds the context menu.
        /// </summary>
        private static ContextMenuStrip BuildContextMenu()
        {
            var contextMenu = new ContextMenuStrip
            {
                Renderer = ColorableToolStrip.Instance,
                RightToLeft = RightToLeft.No
            };

            // Each child of the cached element becomes one item, captioned from its "caption"
            // attribute.
            var arrChildNodes = BuildContextMenuResourseNodes();

            foreach (XmlNode nodeChild in arrChildNodes)
            {
                var item = new ToolStripMenuItem
                {
                    Text = nodeChild.Attributes["caption"].Value
                };

                var valueNode = nodeChild.SelectSingleNode("value");
                // A missing "value" child stores an empty string, so the click handler never
                // receives a null Tag.
                item.Tag = valueNode == null ? string.Empty : valueNode.InnerText;
                item.Image = (Image)ImageHelper2.MakeTransparentCopy((Image)FlatExplorerImages.NodeField);

                contextMenu.Items.Add(item);
            }

            return contextMenu;
        }

        /// <summary>
        /// Builds the context menu resourse nodes.
        /// </summary>
        private static XmlNode BuildContextMenuResourseNodes()
        {
            // Lazy cache: the resource XML is parsed only on the first call.
            if (_contextMenuResourseNodes != null)
                return _contextMenuResourseNodes;

            var xmlDoc = new XmlDocument();
            using (var txtReader = new XmlTextReader(new StringReader(CommonResources.ExpressionFields)))
                xmlDoc.Load(txtReader);
            // Walks from the document root to the expressionNode named Globals, then to its
            // "nodes" child; both lookups must succeed for the cache to be set.
            _contextMenuResourseNodes = xmlDoc.DocumentElement.SelectSingleNode("expressionNode[@name='Globals']").SelectSingleNode("nodes");
            return _contextMenuResourseNodes;
        }
    }
}
