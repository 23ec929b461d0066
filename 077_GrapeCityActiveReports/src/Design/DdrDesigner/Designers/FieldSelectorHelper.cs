/*
 * Builds Windows Forms context menus that let a report item designer pick either a data field or a
 * global value. For an item whose container is bound to a data set, only that set's fields are
 * listed. Otherwise data sources, data sets and nested data sets become nested submenus, chosen by
 * how many sources and non-nested sets the report has. Each field item carries a DataObject
 * wrapping a navigator built from the cached schema, and it invokes the caller's click handler.
 * The global selector instead reads captions and values from an embedded XML resource, cached in a
 * static field after the first load, and turns a clicked value into an expression that is passed
 * back to the designer.
 */
using System;
using System.Xml;
using GrapeCity.ActiveReports.Common.Utility;
using GrapeCity.ActiveReports.Design.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Model;
using GrapeCity.ActiveReports.Viewer.Win.Theming;
using GrapeCity.Enterprise.Data.Expressions;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{

    static class FieldSelectorHelper
    {
        #region Fields

        /// <summary>
        /// Null until the first global selector is built; after that, every later call to
        /// BuildContextMenuResourseNodes returns this same node without parsing the resource again.
        /// </summary>
        private static XmlNode _contextMenuResourseNodes;

        #endregion

        #region Methods

        /// <summary>
        /// Builds fields selector dropdown.
        /// </summary>
        /// <param name="designer">Designer which needs dataitems selector.</param>
        /// <param name="itemClickCallback">Menu item click callback.</param>
        /// <returns></returns>
        public static ContextMenuStrip BuildFieldSelector(ReportItemDesigner designer, EventHandler itemClickCallback)
        {
            // A null designer is rejected before any cast is attempted.
            if (designer == null)
            {
                throw new ArgumentNullException(nameof(designer));
            }

            var fieldSelectorDesigner = designer as IFieldSelectorDesigner;
            // Designers that do not implement IFieldSelectorDesigner are rejected here with the
            // same exception type, so the null return in PopulateMenu is not reached through this
            // entry point.
            if (!(designer is IFieldSelectorDesigner))
            {
                throw new ArgumentNullException(nameof(designer));
            }
            var dataObjectService = fieldSelectorDesigner.DataObjectService;

           // Hands off to the overload that reads the report definition and the item's parent
           // container.
           return PopulateMenu(designer, itemClickCallback);
        }

        /// <summary>
        /// Builds the field selector.
        /// </summary>
        /// <param name="designer">The designer.</param>
        /// <param name="itemClickCallback">The item click callback.</param>
        /// <returns></returns>
        private static ContextMenuStrip PopulateMenu(ReportItemDesigner designer, EventHandler itemClickCallback)
        {
            var fieldSelectorDesigner = designer as IFieldSelectorDesigner;
            // Returns null instead of throwing when the designer cannot supply fields.
            if (fieldSelectorDesigner == null)
            {
                return null;
            }
            var report = fieldSelectorDesigner.GetReportDefinition();
            // The parent container, not the item itself, decides which data set name the menu is
            // filtered by.
            var parent = designer.ReportItem.Parent;
            return PopulateMenu(itemClickCallback, parent, report.Report, fieldSelectorDesigner);
        }

        /// <summary>
        /// Minimal ISchemaField used when a field must be shown under its report name, or when no
        /// schema type is known for it; both values are fixed at construction.
        /// </summary>
        private sealed class SchemaFieldImp : ISchemaField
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
                get { return _name; }
            }

            public Type DataType
            {
                get { return _dataType; }
            }
        }

        internal static ContextMenuStrip PopulateMenu(
            EventHandler itemClickCallback,
            IReportComponentContainer parent,
            Report report,
            IFieldSelectorDesigner fieldSelectorDesigner)
        {
            var ctx = new ContextMenuStrip();
            // Uses the shared themed renderer and always lays the menu out left to right, whatever
            // the UI culture.
            ctx.Renderer = ColorableToolStrip.Instance;

            ctx.RightToLeft = RightToLeft.No;

            // An empty name means the container is unbound, so the menu offers every reachable
            // data set rather than one.
            var dataSetName = parent.GetBoundDataSetName();

            if (dataSetName.Length == 0)
            {
                // Nested data sets are left out of this count because they appear under their
                // parent data set, not as top-level choices.
                int nonNestedDataSetCount = report.DataSets.Count(n => !n.IsNested());
                int dataSourceCount = report.DataSources.Count;

                // All shared data sets together count as one extra source, since they are listed
                // outside any data source. For example, one data source plus any shared data set
                // gives 2, so the grouped branch below is taken.
                if (report.DataSets.Any(o => o.SharedDataSet != null))
                {
                    dataSourceCount++;
                }

                if (dataSourceCount > 1)
                {
                    // More than one source: each data source becomes a submenu of its data sets.
                    // Shared data sets are not grouped under any data source; they follow at the root.
                    PopulateDataSources(report, ctx.Items, d => PopulateFields(report.DataSets,
                        fieldSelectorDesigner.DataSourceSchemaCacheService?.GetSchema(d), d, itemClickCallback, fieldSelectorDesigner));
                    // With a null source, PopulateDataSets selects only the shared data sets, so
                    // they are appended at the root after the data-source submenus.
                    ctx.Items.AddRange(PopulateDataSets(report.DataSets, null, d => PopulateFields(report.DataSets,
                        fieldSelectorDesigner.DataSourceSchemaCacheService?.GetSchema(d), d, itemClickCallback, fieldSelectorDesigner)).ToArray());
                }
                else if (nonNestedDataSetCount > 1 && dataSourceCount == 1)
                {
                    // There is one source and several non-nested sets, so each set of that source
                    // becomes a root submenu. The null guard covers a report whose single counted
                    // source comes only from shared data sets; PopulateDataSets then receives null
                    // and lists the shared sets.
                    var ds = report.DataSources.Count > 0 ? report.DataSources[0] : null;

                    ctx.Items.AddRange(PopulateDataSets(report.DataSets, ds, d => PopulateFields(report.DataSets,
                        fieldSelectorDesigner.DataSourceSchemaCacheService?.GetSchema(d), d, itemClickCallback, fieldSelectorDesigner)).ToArray());
                }
                else if (nonNestedDataSetCount == 1)
                {
                    // Exactly one non-nested set: its fields go straight to the root, followed by
                    // its nested sets as submenus. If no branch applies, for example when there
                    // are no non-nested sets, the menu is returned empty.
                    ctx.Items.AddRange(CreateDataSetChildItems(report.DataSets[0], report.DataSets, d => PopulateFields(
                        report.DataSets, 
                        fieldSelectorDesigner.DataSourceSchemaCacheService?.GetSchema(d),
                        d, itemClickCallback,
                        fieldSelectorDesigner)).ToArray());
                }
            }
            else
            {
                // else just add fields for the given dataset
                var dataSet = report.DataSets.FirstOrDefault(o => string.Equals(dataSetName, o.Name, StringComparison.InvariantCultureIgnoreCase));
                // When no data set matches the bound name, ignoring case, the menu stays empty.
                if (dataSet != null)
                {
                    if (dataSet.SharedDataSet == null) // it's a native dataset
                    {
                        // Fields are added once for each report data source whose name matches the
                        // set's source name, compared without regard to case.
                        foreach (var source in report.DataSources)
                        {
                            string sourceName = dataSet.Query.DataSourceName;
                            // A nested set is matched by its root data set's source. If no root is
                            // found, sourceName is null and no source matches, so no fields are
                            // added.
                            if (dataSet.IsNested())
                            {
                                var rootDataSet =
                                    DataSet.DataSetUtils.FindRootDataSet(dataSet, report.DataSets);
                                sourceName = rootDataSet?.Query.DataSourceName;
                            }
                            if (string.Compare(source.Name, sourceName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                            {
                                ctx.Items.AddRange(
                                    PopulateFields(
                                        report.DataSets,
                                        fieldSelectorDesigner.DataSourceSchemaCacheService?.GetSchema(dataSet),
                                        dataSet, itemClickCallback, fieldSelectorDesigner).ToArray());
                            }
                        }

                    }
                    else
                    {
                        // Shared data sets are not tied to a report data source, so their fields
                        // are added without any source matching.
                        ctx.Items.AddRange(
                            PopulateFields(
                                report.DataSets,
                                fieldSelectorDesigner.DataSourceSchemaCacheService?.GetSchema(dataSet),
                                dataSet, itemClickCallback, fieldSelectorDesigner).ToArray());
                    }


                }
            }

            // The menu is returned even when it has no items, so callers get an empty strip rather
            // than null.
            return ctx;
        }

        /// <summary>
        /// Adds one submenu per report data source, named after the source and holding its data
        /// sets. A source with no data sets still gets an empty submenu.
        /// </summary>
        private static void PopulateDataSources(Report report, ToolStripItemCollection collection, Func<IDataSet, IEnumerable<ToolStripMenuItem>> createFieldsFn)
        {
            foreach (var ds in report.DataSources)
            {
                var ctxItem = new ToolStripMenuItem
                {
                    Text = ds.Name,
                    Image = CommonResources.CoreDataExplorerDataSource.MakeTransparentCopy()
                };

                IEnumerable<ToolStripMenuItem> items = PopulateDataSets(report.DataSets, ds, createFieldsFn);
                ctxItem.DropDownItems.AddRange(items.ToArray());
                collection.Add(ctxItem);
            }
        }

        private static IEnumerable<ToolStripMenuItem> PopulateDataSets(
            DataSetCollection dataSets, DataSource dataSource, Func<IDataSet, IEnumerable<ToolStripMenuItem>> createFieldsFn)
        {

            // A null source selects shared data sets. Otherwise a set is selected when its query's
            // DataSourceName equals the source name by ordinal, case-sensitive comparison.
            Func<PageReportModel.DataSet, bool> dataSetPredicate = dataSource == null ? (PageReportModel.DataSet a) => a.SharedDataSet != null : (PageReportModel.DataSet a) => a.Query.DataSourceName == dataSource.Name;

            // The results are produced lazily; nothing is built until the caller enumerates them,
            // which here happens through ToArray.
            foreach (var dataSet in dataSets.OfType<PageReportModel.DataSet>().Where(dataSetPredicate))
            {
                yield return CreateDataSetMenuItem(dataSet, dataSets, createFieldsFn);
            }
        }

        /// <summary>
        /// Wraps a data set as a submenu named after it, holding its fields and nested sets.
        /// </summary>
        private static ToolStripMenuItem CreateDataSetMenuItem(IDataSet dataSet, DataSetCollection dataSets, Func<IDataSet, IEnumerable<ToolStripMenuItem>> createFieldsFn)
        {
            var ctxItem = new ToolStripMenuItem
            {
                Text = dataSet.Name,
                Image = CommonResources.dataSet.MakeTransparentCopy()
            };

            ctxItem.DropDownItems.AddRange(
                CreateDataSetChildItems(dataSet, dataSets, createFieldsFn).ToArray());

            return ctxItem;
        }

        /// <summary>
        /// Yields the set's own fields first, then each data set whose parent name equals this
        /// set's name as a submenu. Through CreateDataSetMenuItem this recurses as deep as the
        /// nesting chain goes.
        /// </summary>
        private static IEnumerable<ToolStripMenuItem> CreateDataSetChildItems(IDataSet dataSet, DataSetCollection dataSets, Func<IDataSet, IEnumerable<ToolStripMenuItem>> createFieldsFn)
        {

            // createFieldsFn is the caller's lambda, which looks up the set's cached schema and
            // calls PopulateFields.
            foreach (var i in createFieldsFn(dataSet))
            {
                yield return i;
            }

            foreach (var nested in dataSets.Where(a => a.GetParentDataSetName() == dataSet.Name))
            {
                yield return CreateDataSetMenuItem(nested, dataSets, createFieldsFn);
            }
        }



        /// <summary>
        /// Builds the context menu
        /// </summary>
        /// <param name="dataSets"></param>
        /// <param name="schemaView"></param>
        /// <param name="dataSet"></param>
        /// <param name="itemClickCallback"></param>
        /// <param name="fieldSelectorDesigner"></param>
        /// <returns></returns>
        private static IEnumerable<ToolStripMenuItem> PopulateFields(DataSetCollection dataSets, ISchemaModel schemaView,
            IDataSet dataSet,
            EventHandler itemClickCallback, IFieldSelectorDesigner fieldSelectorDesigner)
        {
            var dataObjectService = fieldSelectorDesigner.DataObjectService;
            // A field is skipped when it backs a nested data set, because that set is shown as its
            // own submenu by CreateDataSetChildItems.
            foreach (var field in dataSet.Fields)
            {
                // skip nested datasets.
                if (dataSets.Any(a => a.GetParentFieldName() == field.Name && a.GetParentDataSetName() == dataSet.Name))
                {
                    continue;
                }

                var dos = GetDataObjectNavigator(field, schemaView, dataSet, fieldSelectorDesigner, dataObjectService);
                // A navigator without child nodes means the field's schema type was not allowed,
                // so the field is left out of the menu entirely.
                if (dos == null || dos.Nodes.Count <= 0)
                {
                    continue;
                }

               // The caller's handler receives this item as sender, and the DataObject holding the
               // field's navigator is reached through Tag.
               var ctxItem =
                    new ToolStripMenuItem
                    {
                        Text = field.Name,
                        Tag = new DataObject(dos),
                        Image = CommonResources.field.MakeTransparentCopy()
                    };

                ctxItem.Click += itemClickCallback;
                yield return ctxItem;
            }
        }

        /// <summary>
        /// Returns a data-set navigator with at most one child node for the field; an empty result
        /// tells PopulateFields to hide the field.
        /// </summary>
        private static DataObjectNavigator GetDataObjectNavigator(Field field, ISchemaModel schemaView, IDataSet dataSet,
            IFieldSelectorDesigner fieldSelectorDesigner, IDataObjectNavigatorFactory dataObjectService)
        {
                var dos = dataObjectService.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData,
                    dataSet);
                // When the schema is missing or has no fields, the field is added as type object
                // with no allowed-type check.
                if (schemaView != null && schemaView.Fields.Count > 0)
                {
                    // The schema column is matched by the field's DataField, ignoring case, not by
                    // its report name.
                    var schemaField = schemaView.Fields.FirstOrDefault(a => string.Compare(a.Name, field.DataField, true, System.Globalization.CultureInfo.InvariantCulture) == 0);

                    if (schemaField != null)
            {
                        // When the designer rejects the type, no node is added and the field is
                        // dropped by PopulateFields.
                        if (fieldSelectorDesigner.IsFieldTypeAllowed(schemaField))
                {
                            // If the name equals the DataField, ignoring case, the schema field is
                            // used directly. Otherwise a wrapper keeps the report name but borrows
                            // the schema type: field "Total" bound to DataField "Amount" of type
                            // decimal gives a node named Total typed decimal.
                            if (string.Compare(field.Name, field.DataField, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
                    {
                        dos.Nodes.Add(
                            dataObjectService.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData,
                                schemaField));
                    }
                    else
                    {
                        dos.Nodes.Add(
                            dataObjectService.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData,
                                new SchemaFieldImp(field.Name, schemaField.DataType)));
                    }
                }
            }
            else
                    {
                        // When no schema column matches, the field is still offered as type
                        // object, without the allowed-type check.
                        dos.Nodes.Add(
                            dataObjectService.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData,
                                new SchemaFieldImp(field.Name, typeof(object))));
            }
                }
                else
                {
                    dos.Nodes.Add(
                        dataObjectService.CreateDataObjectNavigator(DataObjectNavigator.Category.ReportData,
                            new SchemaFieldImp(field.Name, typeof(object))));
                }
            return dos;
        }

        /// <summary>
        /// Builds global fields selector dropdown.
        /// </summary>
        /// <param name="designer">Designer which needs dataitems selector.</param>
        /// <returns>Context menu.</returns>
        internal static ContextMenuStrip BuildGlobalSelector(IFieldSelectorDesigner designer)
        {
            // Every call builds a fresh menu from the cached resource nodes.
            var ctx = BuildContextMenu();

            // With a null designer the menu is still built, but clicking an item does nothing.
            if (designer != null)
            {
                ctx.ItemClicked += 
                    (sender, args) =>
                    {
                        var text = args.ClickedItem.Tag as string;
                        // The Tag string set in BuildContextMenu is prefixed with "=" to form an
                        // expression, so a value X becomes "=X". A resource entry without a value
                        // element yields just "=".
                        var expressionInfo = ExpressionInfo.FromString("=" + text);
                        designer.OnFieldSelectorSetValue(null, expressionInfo);
                    };
            }

            return ctx;
        }

        private static XmlNode BuildContextMenuResourseNodes()
        {
            // The resource is parsed only once, and the resulting node is shared by all later
            // calls.
            if (_contextMenuResourseNodes != null)
            {
                return _contextMenuResourseNodes;
            }

            var categoriesDocument = new XmlDocument();
            // The XML comes from an embedded resource string, and the reader is disposed as soon
            // as loading finishes.
            using (XmlTextReader xmlTextReader = new XmlTextReader(new System.IO.StringReader(CommonResources.ExpressionFields)))
            {
                categoriesDocument.Load(xmlTextReader);
            }
            // SelectSingleNode returns null when no node matches, so if the Globals expressionNode
            // is missing, the chained call throws a NullReferenceException.
            _contextMenuResourseNodes =
                categoriesDocument.DocumentElement.SelectSingleNode("expressionNode[@name='Globals']")
                    .SelectSingleNode("nodes");
            return _contextMenuResourseNodes;
        }

        private static ContextMenuStrip BuildContextMenu()
        {
            var ctx = new ContextMenuStrip();
            ctx.Renderer = ColorableToolStrip.Instance;

            ctx.RightToLeft = RightToLeft.No;

            var resourseNodes = BuildContextMenuResourseNodes();

            // Each child of the nodes element becomes one menu item; every child must have a
            // caption attribute, or the indexer returns null and Value throws.
            foreach (XmlNode resourse in resourseNodes)
            {
                var ctxItem = new ToolStripMenuItem { Text = resourse.Attributes["caption"].Value };
                var valueNode = resourse.SelectSingleNode("value");
                // The value element's text is stored as a string Tag and is read back by the
                // ItemClicked handler in BuildGlobalSelector.
                ctxItem.Tag = valueNode == null ? string.Empty : valueNode.InnerText;
                ctxItem.Image = CommonResources.field.MakeTransparentCopy();
                ctx.Items.Add(ctxItem);
            }

            return ctx;
        }

        #endregion
    }
}
