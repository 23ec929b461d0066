namespace GrapeCity.ActiveReports.Design.Win.Internal {
    /// <summary>
    /// Provides a set of utility methods for the package.
    /// </summary>
    internal static partial class ReportDesignHelpers {
        /// <summary>
        /// Finds a target glyph for the specified container with glyph.
        /// </summary>
        /// <param name="containerGlyph">Container glyph.</param>
        /// <returns>A <see cref="Glyph" /> target object which is not necessarily the same glyph as passed in or a container for this glyph; e.g. tablix design members targets tablix designer.</returns>
        /// <param name="args">Drag and drop event args.</param>
        public static GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph GetDragTargetGlyph(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph containerGlyph, System.Windows.Forms.DragEventArgs args) {
            if (containerGlyph == null) {
                return null;
            }

            System.Windows.Forms.Control reportDesigner = containerGlyph.ComponentDesigner;
            if (args != null) {
                if (args.Data != null) {
                    // Data that carries a data object navigator onto a chart designer keeps the
                    // chart glyph as the target, so the drop never goes to the enclosing page.
                    object objFromDataObject = args.Data.GetData(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator));
                    if (objFromDataObject != null && reportDesigner is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart.ChartDesigner) {
                        return containerGlyph;//do not target fixed page for charts
                    }

                    if (objFromDataObject != null && reportDesigner is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.DvChartDesigner) {
                        return containerGlyph;//do not target fixed page for charts
                    }
                }
            }

            // Table of contents and composite designers receive drops on their own glyph rather
            // than on their parent.
            if (reportDesigner is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC.TocDesigner) {
                return containerGlyph;
            }

            //Use CD glyphs directly for content editing reports.
            if (reportDesigner is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner) {
                return containerGlyph;
            }

            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner cd = reportDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner;
            if (cd == null) {
                return containerGlyph;
            }

            //Target parent #Y009114
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner parent = cd.Parent;
            if (parent == null) {
                return containerGlyph;
            }

            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner parentDesigner = parent as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner;
            if (parentDesigner != null) {
                return parentDesigner.GetParentBandGlyph(containerGlyph);
            }

            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner fixedDesigner = parent as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner;
            if (fixedDesigner != null) {
                return fixedDesigner.ActivePageGlyph;
            }

            return parent.ControlGlyph;
        }

        /// <summary>
        /// Finds a target glyph for the specified container with glyph.
        /// </summary>
        /// <param name="containerGlyph">Container glyph.</param>
        /// <returns>A <see cref="Glyph" /> target object which is not necessarily the same glyph as passed in or a container for this glyph; e.g. tablix design members targets tablix designer.</returns>
        public static GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph GetDragTargetGlyph(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph containerGlyph) {
            return GetDragTargetGlyph(containerGlyph, null);
        }

        /// <summary>
        /// Returns a container glyph for the specified container glyph (SD or FPD).
        /// </summary>
        /// <param name="rootGlyph">Either SD or FPD glyph.</param>
        /// <param name="reportDesigner">CD either this or parent.</param>
        /// <returns>A <see cref="Glyph" /> container object.</returns>
        public static GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph GetContainerGlyph(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph rootGlyph, GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner reportDesigner) {
            if (rootGlyph == null || reportDesigner == null) {
                return rootGlyph;
            }

            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner bandedListDesigner = reportDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList.BandedListDesigner;
            if (bandedListDesigner != null) {
                return bandedListDesigner.GetParentBandGlyph(rootGlyph);
            }

            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner fixedPageDesigner = reportDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FixedPage.FixedPageDesigner;
            if (fixedPageDesigner != null) {
                return fixedPageDesigner.ActivePageGlyph;
            }

            return reportDesigner.ControlGlyph;
        }
        /// <summary>
        /// A check for given container whether it can accept given data
        /// </summary>
        /// <param name="containerGlyph">A container to check.</param>
        /// <param name="draggedDataNavigator">Navigator of the dragged data.</param>
        /// <param name="point">Use to check if composite container is inside the report item.</param>
        /// <param name="isOInsert">True if object insert mode is On.</param>
        /// <returns>True if yes, false otherwise.</returns>
        public static bool CanContainerAccept(GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph containerGlyph, GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator draggedDataNavigator, System.Drawing.Point point, bool isOInsert) {
            if (containerGlyph == null) {
                return false; //Invalid input argument
            }

            if (draggedDataNavigator == null) {
                return false; //Invalid input argument
            }

            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner compDesigner = containerGlyph.ComponentDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemCompositeDesigner;
            if (compDesigner == null) {
                // A non-composite container accepts only report-data items, and only when its
                // component is a report item.
                return containerGlyph.Component is GrapeCity.ActiveReports.PageReportModel.ReportItem && draggedDataNavigator.ObjectCategory == GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data.DataObjectNavigator.Category.ReportData;
            }

            // Insert mode checks acceptance at the given point; otherwise the check ignores
            // position.
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.CompositionCapabilities capacity = isOInsert ? compDesigner.CanAccept(point, draggedDataNavigator) : compDesigner.CanAccept(draggedDataNavigator);
            if (capacity) {
                return true;
            }

            // When the designer rejects the navigator and does not support other formats, the
            // rejection is returned as is.
            if (capacity.SupportsOtherFormats == false) {
                return capacity;
            }

            // Otherwise a second attempt is made with the object the navigator wraps.
            return isOInsert ? compDesigner.CanAccept(point, draggedDataNavigator.GetObject()) : compDesigner.CanAccept(draggedDataNavigator.GetObject());
        }

        static bool IsIntrinsicReportItem(System.Type type) {
            if (type == null) {
                return false;
            }

            return typeof(GrapeCity.ActiveReports.PageReportModel.ReportItem).IsAssignableFrom(type);
        }

        /// <summary>
        /// Returns a report item type name.
        /// </summary>
        /// <param name="type">Component type.</param>
        /// <returns>Name of a type as it should be serialized into RDL.</returns>
        public static string GetCustomItemTypeName(System.Type type) {
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IDesignConfiguration configuration = GrapeCity.ActiveReports.Design.Tools.GlobalServicesExtensions.EnsureDesignConfiguration(GrapeCity.ActiveReports.Design.GlobalServices.Instance, null);
            if (configuration == null) {
                return string.Empty;
            }

            return configuration.CustomItemDesigners.GetCustomTypeNameForDesigner(type);
        }

        static System.Collections.Generic.IEnumerable<System.Collections.Generic.KeyValuePair<string, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo>> GetCustomItemStyleDefaults(System.Type type) {
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IDesignConfiguration configuration = GrapeCity.ActiveReports.Design.Tools.GlobalServicesExtensions.EnsureDesignConfiguration(GrapeCity.ActiveReports.Design.GlobalServices.Instance, null);
            if (configuration == null) {
                return null;
            }
            return configuration.CustomItemDesigners.GetStyleDefaultsForDesigner(type);
        }

        internal static string GetBoundDataSetName(GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer component) {
            // Walks up the container chain until a data region or a custom item acting as one is
            // found; an empty string means none was found.
            while (component != null) {
                GrapeCity.ActiveReports.PageReportModel.DataRegion dr = component as GrapeCity.ActiveReports.PageReportModel.DataRegion;
                if (dr != null) {
                    // Can be empty if not set
                    return dr.DataSetName;
                }

                if (component is GrapeCity.ActiveReports.PageReportModel.CustomReportItem && ((GrapeCity.ActiveReports.PageReportModel.CustomReportItem)component).IsDataRegion) {
                    return (string)((GrapeCity.ActiveReports.PageReportModel.CustomReportItem)component).CustomData.DataSetName;
                }

                component = component.Parent;
            }

            return string.Empty;
        }

        /// <summary>
        /// Returns a section report instance from the specified service provider (design host).
        /// </summary>
        public static GrapeCity.ActiveReports.SectionReport GetSectionReportFromServiceProvider(System.IServiceProvider serviceProvider) {
            if (serviceProvider == null) {
                return null;
            }

            // The provider may itself be the designer host; otherwise the host is requested as a
            // service.
            System.ComponentModel.Design.IDesignerHost designerHost
                = (serviceProvider as System.ComponentModel.Design.IDesignerHost) ?? serviceProvider.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
            if (designerHost == null) {
                return null;
            }

            return designerHost.RootComponent as GrapeCity.ActiveReports.SectionReport;
        }

        public static GrapeCity.ActiveReports.PageReportModel.Report GetReportFromServiceProvider(System.IServiceProvider serviceProvider) {
            if (serviceProvider == null) {
                return null;
            }

            System.ComponentModel.Design.IDesignerHost designerHost
                = (serviceProvider as System.ComponentModel.Design.IDesignerHost) ?? serviceProvider.GetService(typeof(System.ComponentModel.Design.IDesignerHost)) as System.ComponentModel.Design.IDesignerHost;
            if (designerHost == null) {
                return null;
            }

            GrapeCity.ActiveReports.PageReport report = designerHost.RootComponent as GrapeCity.ActiveReports.PageReport;
            if (report == null) {
                return null;
            }

            return report.Report;
        }

        internal static System.Collections.Specialized.StringCollection GetFieldsForParentComponentsDataSet(System.IServiceProvider serviceProvider) {
            GrapeCity.ActiveReports.PageReportModel.Report report = GetReportFromServiceProvider(serviceProvider);
            if (report == null) {
                return EmptyStringCollection;
            }

            GrapeCity.ActiveReports.PageReportModel.IReportComponent drComponent = GetDataRegionComponent(GetPrimarySelection(serviceProvider));

            if (drComponent == null) {
                return EmptyStringCollection;
            }

            // Add fields for the parent.
            string dataSetName = GetDataSetName(GetParentComponent(drComponent) ?? drComponent);

            // Return fields.
            return GetDataSetFields(report, dataSetName);
        }

        internal static System.Collections.Specialized.StringCollection GetFieldsForSelectedComponentsDataSet(System.IServiceProvider serviceProvider) {
            GrapeCity.ActiveReports.PageReportModel.Report report = GetReportFromServiceProvider(serviceProvider);
            if (report == null) {
                return EmptyStringCollection;
            }

            GrapeCity.ActiveReports.PageReportModel.IReportComponent drComponent = GetDataRegionComponent(GetPrimarySelection(serviceProvider));

            if (drComponent == null) {
                return EmptyStringCollection;
            }

            // Add fields for the selected component.
            string dataSetName = GetDataSetName(drComponent);

            // Return fields.
            return GetDataSetFields(report, dataSetName);
        }

        static string GetDataSetName(object component) {
            // A custom item that is a data region but has no custom data falls through and, not
            // being a DataRegion, yields null.
            if (component is GrapeCity.ActiveReports.PageReportModel.CustomReportItem cri && cri.IsDataRegion) {
                if (cri.CustomData != null) {
                    return cri.CustomData.DataSetName;
                }

            }

            GrapeCity.ActiveReports.PageReportModel.DataRegion parentDR = component as GrapeCity.ActiveReports.PageReportModel.DataRegion;
            if (parentDR == null) {
                return null;
            }

            return parentDR.DataSetName;
        }

        static System.Collections.Specialized.StringCollection GetDataSetFields(GrapeCity.ActiveReports.PageReportModel.Report report, string dataSetName) {
            System.Collections.Specialized.StringCollection fields = new System.Collections.Specialized.StringCollection();

            // A null or unmatched name finds no data set, giving an empty collection; each field
            // becomes a value expression prefixed with "=".
            GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet = System.Linq.Enumerable.FirstOrDefault(report.DataSets, ds => string.Equals(dataSetName, ds.Name, System.StringComparison.InvariantCultureIgnoreCase));
            if (dataSet != null) {
                foreach (GrapeCity.ActiveReports.PageReportModel.Field field in GetVisibleDataSetFields(report, dataSet)) {
                    fields.Add(string.Format("={0}", GenerateFieldValueExpression(field.Name)));
                }
            }

            return fields;
        }

        internal static System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.PageReportModel.Field> GetDataSetFieldsFromReport(GrapeCity.ActiveReports.PageReportModel.Report report, string dataSetName) {
            if (string.IsNullOrWhiteSpace(dataSetName) || report == null) {
                return System.Linq.Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.Field>();
            }

            // Data set names are compared ordinally ignoring case; a blank name or a null report
            // gives an empty sequence.
            GrapeCity.ActiveReports.PageReportModel.IDataSet dataSet = System.Linq.Enumerable.FirstOrDefault(System.Linq.Enumerable.Where(report.DataSets, ds => ds.Name.Equals(dataSetName, System.StringComparison.OrdinalIgnoreCase)));
            if (dataSet == null) {
                return System.Linq.Enumerable.Empty<GrapeCity.ActiveReports.PageReportModel.Field>();
            }

            return GetVisibleDataSetFields(report, dataSet);
        }

        internal static System.Collections.Generic.IEnumerable<GrapeCity.ActiveReports.PageReportModel.Field> GetVisibleDataSetFields(GrapeCity.ActiveReports.PageReportModel.Report report, GrapeCity.ActiveReports.PageReportModel.IDataSet reportDataSet) {
            // Child data sets name a parent data set and a parent field; those parent fields are
            // collected so they can be dropped from the visible list. For example, a child whose
            // parent is "Orders" with parent field "Lines" hides "Lines" from "Orders".
            string[] hiddenFields = System.Linq.Enumerable.ToArray(
                System.Linq.Enumerable.Select(
                    System.Linq.Enumerable.Where(report.DataSets,
                        ds => reportDataSet.Name.Equals(GrapeCity.ActiveReports.Rdl.Model.DataSetExtensions.GetParentDataSetName(ds),
                            System.StringComparison.InvariantCultureIgnoreCase)),
                    dataSet => GrapeCity.ActiveReports.Rdl.Model.DataSetExtensions.GetParentFieldName(dataSet)));

            // The field-name match against hidden fields is ordinal and case-sensitive, unlike the
            // case-insensitive data set name match above.
            return System.Linq.Enumerable.Where(reportDataSet.Fields, f => System.Array.IndexOf(hiddenFields, f.Name) < 0);
        }

        static GrapeCity.ActiveReports.PageReportModel.IReportComponent GetDataRegionComponent(object component) {
            if (component == null) {
                return null;
            }

            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.TxMemberDesigner txMemberDesigner = component as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Tablix.TxMemberDesigner;
            if (txMemberDesigner != null) {
                // A tablix member selection resolves to the data region that holds the member.
                return GetDataRegionForTablixMember(txMemberDesigner.Component);
            }

            GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem = component as GrapeCity.ActiveReports.PageReportModel.ReportItem;
            if (reportItem == null) {
                // Selections that are not report items are mapped to their parent report item when
                // they expose one; anything else yields null.
                GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild child = component as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild;
                if (child != null) {
                    reportItem = child.Parent;
                }
                if (reportItem == null) {
                    return null;
                }
            }

            if (reportItem is GrapeCity.ActiveReports.PageReportModel.DataRegion) {
                return reportItem;
            }

            if (reportItem is GrapeCity.ActiveReports.PageReportModel.CustomReportItem && ((GrapeCity.ActiveReports.PageReportModel.CustomReportItem)reportItem).IsDataRegion) {
                return reportItem;
            }
            return GetParentDataRegion(reportItem);
        }

        static object GetPrimarySelection(System.IServiceProvider serviceProvider) {
            System.ComponentModel.Design.ISelectionService selectionService = serviceProvider.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;
            if (selectionService == null) {
                return null;
            }
            return selectionService.PrimarySelection;
        }

        static GrapeCity.ActiveReports.PageReportModel.IReportComponent GetParentComponent(GrapeCity.ActiveReports.PageReportModel.IReportComponent child) {
            // Recurses up the parents and returns the first data region or custom item acting as
            // one; null when the top is reached without one.
            GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer parent = child.Parent;
            if (parent == null) {
                return null;
            }
            if (parent is GrapeCity.ActiveReports.PageReportModel.DataRegion){
                return parent;
            }

            GrapeCity.ActiveReports.PageReportModel.CustomReportItem cri = parent as GrapeCity.ActiveReports.PageReportModel.CustomReportItem;
            if (cri != null && cri.IsDataRegion) {
                return cri;
            }

            return GetParentComponent(parent);
        }

        static GrapeCity.ActiveReports.PageReportModel.DataRegion GetDataRegionForTablixMember(GrapeCity.ActiveReports.PageReportModel.IReportComponentContainer component) {
            // Recurses through parents with no null check, so the member must sit under a
            // DataRegion.
            return (component.Parent as GrapeCity.ActiveReports.PageReportModel.DataRegion) ?? GetDataRegionForTablixMember(component.Parent);
        }

        /// <summary>
        /// Returns fields as the list that may be added as the section root control.
        /// </summary>
        /// <param name="serviceProvider">Report service provider.</param>
        /// <returns>List of fields with possible aggregates.</returns>
        /// <example>
        /// <parameter>=Fields!Field1.Value</parameter>
        /// <parameter>=Sum(Fields!Field1.Value)</parameter>
        /// <parameter>=First(Fields!Field1.Value)</parameter>
        /// </example>
        public static System.Collections.Specialized.StringCollection GetFieldsForSectionRootControl(System.IServiceProvider serviceProvider) {
            return GetFieldsForSectionRootControl(serviceProvider, string.Empty);
        }

        /// <summary>
        /// Returns fields as the list from the specified data set that may be added as the section root control.
        /// </summary>
        /// <param name="serviceProvider">Report service provider.</param>
        /// <param name="dataSetName">Data set to get fields from.</param>
        /// <returns>List of fields with possible aggregates.</returns>
        /// <example>
        /// <parameter>=Fields!Field1.Value</parameter>
        /// <parameter>=Sum(Fields!Field1.Value)</parameter>
        /// <parameter>=First(Fields!Field1.Value)</parameter>
        /// </example>
        public static System.Collections.Specialized.StringCollection GetFieldsForSectionRootControl(System.IServiceProvider serviceProvider, string dataSetName) {
            System.Collections.Specialized.StringCollection fields = new System.Collections.Specialized.StringCollection();
            GrapeCity.ActiveReports.PageReportModel.Report report = GetReportFromServiceProvider(serviceProvider);
            if (report == null) {
                return fields;
            }

            //020438 - Use DataSet definition instead of design time graph to retrieve available fields
            System.ComponentModel.Design.IDesignerHost host = GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceProviderExtension.GetService<System.ComponentModel.Design.IDesignerHost>(serviceProvider);
            if (host == null) {
                return fields;
            }

            DataSourceSchemaCache dataSetSchemaProvider = GrapeCity.ActiveReports.Core.Rendering.Tools.ServiceProviderExtension.GetService<DataSourceSchemaCache>(host);
            foreach (GrapeCity.ActiveReports.PageReportModel.DataSet dataSet in report.DataSets) {
                // An empty dataSetName means every data set is scanned; otherwise only the data
                // set whose name matches, ignoring case, is used.
                if (string.IsNullOrEmpty(dataSetName) || string.Compare(dataSet.Name, dataSetName, true, System.Globalization.CultureInfo.InvariantCulture) == 0) {
                    // Shared data sets carry no data source in the report, so the lookup below is
                    // skipped for them.
                    if (dataSet.SharedDataSet == null) //if this is shared dataset getting the data source from report data sources will fail.
                    {
                        // A nested data set takes its data source from its root data set; if no
                        // root is found the name is null and the lookup below fails.
                        string dataSourceName = (GrapeCity.ActiveReports.Rdl.Model.DataSetExtensions.IsNested(dataSet)) ? (GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSet.DataSetUtils.FindRootDataSet(dataSet, report.DataSets))?.Query.DataSourceName : dataSet.Query.DataSourceName;
                        // The first data set whose data source cannot be found ends the whole scan
                        // and returns only what was gathered so far.
                        if (GetDataSource(report, dataSourceName) == null) {
                            return fields;
                        }
                    }
                    // With a named data set all fields are listed as plain values, without
                    // aggregates and without hiding parent fields, and the scan stops at that data
                    // set.
                    if (!string.IsNullOrEmpty(dataSetName)) {
                        foreach (GrapeCity.ActiveReports.PageReportModel.Field field in dataSet.Fields) {
                            string expression = string.Format(System.Globalization.CultureInfo.InvariantCulture, "={0}", GenerateFieldValueExpression(field.Name));
                            fields.Add(expression);
                        }

                        return fields;
                    }

                    //Generate only expression for fields that marked as visible in the data model for the data set.
                    DataSchemaResult schema = dataSetSchemaProvider?.GetSchema(dataSet);
                    foreach (GrapeCity.ActiveReports.PageReportModel.Field field in GetVisibleDataSetFields(report, dataSet)) {
                        string aggregateName = GetAggregateForField(schema, field);
                        // Produces, for field Amount in data set Orders with a numeric type,
                        // "=Sum(Fields!Amount.Value, "Orders")".
                        string expression = string.Format(System.Globalization.CultureInfo.InvariantCulture, "={0}({1}, \"{2}\")", aggregateName,
                            GenerateFieldValueExpression(field.Name), dataSet.Name);
                        fields.Add(expression);
                    }
                }
            }

            return fields;
        }

        internal static string GenerateThemeImageExpression(string imageName) {
            // A valid identifier uses the bang form, for example Theme.Images!Logo; other names
            // use the quoted indexer, with no quote escaping.
            return string.Format(IsValidCLRIdentifier(imageName) ? "Theme.Images!{0}" : "Theme.Images(\"{0}\")", imageName);
        }

        static string GenerateFieldOrParameterValueExpression(string rawFieldName, ExpressionKind kind) {
            string fieldName = EscapeFieldOrParameterName(rawFieldName);
            // Quotes are doubled first, so the name "A"B" gives Fields.Item("A""B").Value; a valid
            // identifier such as Amount gives Fields!Amount.Value.
            return string.Format(IsValidCLRIdentifier(fieldName) ? "{0}!{1}.Value" : "{0}.Item(\"{1}\").Value",
                kind, fieldName);
        }

        static string EscapeShortName(string name) {
            System.Text.StringBuilder rs = new System.Text.StringBuilder();
            foreach (char ch in name) {
                if (System.Linq.Enumerable.Contains(EscapingSymbols, ch)) {
                    rs.Append('\\');
                }

                rs.Append(ch);
            }
            return rs.ToString();
        }

        static string UnescapeShortFieldOrParameterName(string name) {
            System.Text.StringBuilder rs = new System.Text.StringBuilder();
            // Each backslash makes the next character literal; a lone trailing backslash is
            // dropped.
            for (int i = 0; i < name.Length; i++) {
                if (name[i] == '\\') {
                    if (name.Length <= i + 1)
                        break;

                    ++i;
                }

                rs.Append(name[i]);
            }

            return rs.ToString();
        }

        static string EscapeFieldOrParameterName(string name) {
            return name.Replace(@"""", @"""""");
        }

        static string UnescapeFieldOrParameterName(string name) {
            return name.Replace(@"""""", @"""");
        }

        internal static string GenerateFieldValueExpression(string fieldName) {
            return GenerateFieldOrParameterValueExpression(fieldName, ExpressionKind.Fields);
        }

        internal static string GenerateParameterValueExpression(string paramName) {
            return GenerateFieldOrParameterValueExpression(paramName, ExpressionKind.Parameters);
        }

        internal static string GenerateGlobalValueExpression(string globalValueName) {
            string globalsCollectionName;
            // UserID and Language, in any letter case, are looked up in the user collection; all
            // other names go to the globals collection.
            if (string.Equals(globalValueName, "UserID", System.StringComparison.InvariantCultureIgnoreCase) ||
                string.Equals(globalValueName, "Language", System.StringComparison.InvariantCultureIgnoreCase)) {
                globalsCollectionName = _userCollectionName;
            } else {
                globalsCollectionName = _globalsCollectionName;
            }

            // As in the theme form, the name goes inside quotes unescaped when it is not a valid
            // identifier.
            return string.Format(IsValidCLRIdentifier(globalValueName) ? "{0}!{1}" : "{0}(\"{1}\")", globalsCollectionName, globalValueName);
        }

        static string GetAggregateForField(DataSchemaResult dataSetSchema, GrapeCity.ActiveReports.PageReportModel.Field field) {
            // Schema fields are matched by the model field's DataField, not its Name, ignoring
            // case.
            SchemaField schemaField = dataSetSchema != null ? System.Linq.Enumerable.FirstOrDefault(dataSetSchema.Fields, _ => string.Equals(_.Name, field.DataField, System.StringComparison.InvariantCultureIgnoreCase)) : null;
            return schemaField == null ? "First" : GetDataSetFieldPrefix(schemaField);
        }

        internal static string GetDataSetFieldPrefix(SchemaField schemaField) {
            // Only these numeric CLR types are summed; byte, sbyte and any other type fall back to
            // First.
            return (schemaField.DataType == typeof(short) || schemaField.DataType == typeof(int) ||
                    schemaField.DataType == typeof(long) || schemaField.DataType == typeof(decimal) ||
                    schemaField.DataType == typeof(double) || schemaField.DataType == typeof(float) ||
                    schemaField.DataType == typeof(ushort) || schemaField.DataType == typeof(uint) || schemaField.DataType == typeof(ulong))
                ? "Sum"
                : "First";
        }

        static GrapeCity.ActiveReports.PageReportModel.DataSource GetDataSource(GrapeCity.ActiveReports.PageReportModel.Report report, string name) {
            foreach (GrapeCity.ActiveReports.PageReportModel.DataSource ds in report.DataSources) {
                // Data source names are compared ordinally and case-sensitively, unlike the data
                // set lookups.
                if (ds.Name == name) {
                    return ds;
                }
            }

            return null;
        }

        /// <summary>
        /// Validate if the size falls below the minimal bounds.
        /// </summary>
        /// <param name="container">The container to verify the minimal bounds against.</param>
        /// <param name="size">The desired size to validate.</param>
        /// <returns>The size fits into minimal bounds or the new size which flips it to the bounds.</returns>
        public static GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize ValidateMinBounds(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemContainerDesigner container, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize size) {
            if (container == null || container.Designers == null) {
                return size;
            }

            GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignPoint point;
            GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize minSize;
            container.Designers.GetMinimalBounds(out point, out minSize);
            // The minimum extent is the children's offset plus their size; each dimension is
            // raised to it separately, so a width of 1in against a minimum of 2in becomes 2in
            // while a larger height is kept.
            GrapeCity.ActiveReports.PageReportModel.Length minWidth = point.Left + minSize.Width;
            GrapeCity.ActiveReports.PageReportModel.Length minHeight = point.Top + minSize.Height;
            if (size.Width < minWidth ||
                size.Height < minHeight) {
                return new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.DesignSize(size.Width < minWidth ? minWidth : size.Width,
                                                                      size.Height < minHeight ? minHeight : size.Height);
            }

            return size;
        }

        /// <summary>
        /// Determines if the member is member with synchronized location
        /// </summary>
        public static bool GetSynchLocation(System.ComponentModel.MemberDescriptor desc) {
            if (desc != null) {
                return (desc.Name == "ComponentLocation" || desc.Name == "Top" || desc.Name == "Left");
            }

            return false;
        }

        /// <summary>
        /// Determines if the member is member with synchronized size
        /// </summary>
        public static bool GetSynchSize(System.ComponentModel.MemberDescriptor desc) {
            if (desc != null) {
                return (desc.Name == "ComponentSize" || desc.Name == "Width" || desc.Name == "Height");
            }

            return false;
        }

        /// <summary>
        /// Try to disable themes if a control is not fully supporting Windows XP Style rendering)
        /// </summary>
        /// <param name="control">The control to disable visual styles support</param>
        internal static void UpdateThemeSettings(System.Windows.Forms.Control control) {
            if (DisableThemes) {
                // Passing an empty class list detaches the visual style from this window; child
                // controls are handled recursively after it.
                GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.SetWindowTheme(control.Handle, null, string.Empty);
                UpdateThemeSettingsControls(control.Controls);
            }
        }

        static void UpdateThemeSettingsControls(System.Collections.ICollection controls) {
            foreach (System.Windows.Forms.Control c in controls) {
                // Reading Handle forces creation of the native window for each child, so the theme
                // is cleared even on controls not yet shown.
                GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.SetWindowTheme(c.Handle, null, string.Empty);

                if (c.Controls.Count > 0) {
                    UpdateThemeSettingsControls(c.Controls);
                }
            }
        }

        static bool DisableThemes {
            get {
                try {
                    System.OperatingSystem os = System.Environment.OSVersion;

                    // The grouping makes the "Major > 5" test apply on any platform, not only
                    // Win32NT; any exception here falls through to the feature check below.
                    if (os.Platform == System.PlatformID.Win32NT && (os.Version.Major == 5 && os.Version.Minor >= 1) || (os.Version.Major > 5)) {
                        GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.DLLVERSIONINFO versionInfo = new GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.DLLVERSIONINFO();
                        versionInfo.cbSize = System.Runtime.InteropServices.Marshal.SizeOf(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.DLLVERSIONINFO));
                        // A zero return means the version query succeeded; only then is the
                        // reported major version trusted, and version 6 or higher keeps themes on.
                        if (GrapeCity.ActiveReports.Design.DdrDesigner.Tools.NativeMethods.DllGetVersion(ref versionInfo) == 0) {
                            if (versionInfo.dwMajorVersion >= 6) {
                                return false;
                            }
                        }
                    }
                } catch (System.Exception) { }

                // Reached when the version check fails, throws or reports a version below 6;
                // themes are disabled only if the OS reports theme support at all.
                return System.Windows.Forms.OSFeature.Feature.GetVersionPresent(System.Windows.Forms.OSFeature.Themes) != null;
            }
        }

        /// <summary>
        /// Returns whether the specified component supports composition.
        /// </summary>
        /// <param name="component">The report component.</param>
        /// <returns> true if the component supports composition, false otherwise.</returns>
        public static bool ItemSupportsComposition(GrapeCity.ActiveReports.PageReportModel.IReportComponent component) {
            if (component == null) {
                return false;
            }

            if (component is GrapeCity.ActiveReports.PageReportModel.TextItem ||
                component is GrapeCity.ActiveReports.PageReportModel.Image ||
                component is GrapeCity.ActiveReports.PageReportModel.Line ||
                component is GrapeCity.ActiveReports.PageReportModel.Chart ||
                component is GrapeCity.ActiveReports.PageReportModel.Subreport) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Returns the value whether the specified glyph is protected for drag/drop and
        /// selection operations when dealing with Page report designers in SD.
        /// </summary>
        /// <param name="masterContentService">Master content service.</param>
        /// <param name="glyph">Glyph to verify.</param>
        /// <returns>Whether the component is protected.</returns>
        public static bool IsGlyphProtected(GrapeCity.ActiveReports.PageReportModel.IMasterContentService masterContentService, GrapeCity.ActiveReports.Design.DdrDesigner.Behavior.Glyph glyph) {
            if (glyph == null) { return false; }
            if (glyph.Component == null) { return false; }
            if (glyph.Component is GrapeCity.ActiveReports.PageReportModel.Report) { return false; }
            GrapeCity.ActiveReports.Design.DdrDesigner.Designers.SectionDesigner sd = glyph.ComponentDesigner as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.SectionDesigner;
            // A section designer's glyph counts only when it is the designer's own control glyph;
            // other glyphs on that designer are never protected.
            if (sd != null && sd.ControlGlyph != glyph) { return false; }
            return IsItemProtected(masterContentService, glyph.Component as GrapeCity.ActiveReports.PageReportModel.IReportComponent);
        }

        /// <summary>
        /// Returns the value which indicates whether the specified object is protected for drag/drop and
        /// selection operations when dealing with Page report designers in SD.
        /// </summary>
        /// <param name="rcd">Report component designer</param>
        /// <returns>Whether the component is protected.</returns>
        public static bool IsItemProtected(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner rcd) {
            if (rcd == null) {
                return false;
            }
            return IsItemProtected(rcd.MasterContentService, rcd.Component as GrapeCity.ActiveReports.PageReportModel.IReportComponent);
        }

        /// <summary>
        /// Returns the value which indicates whether the specified object is protected for drag/drop and
        /// selection operations when dealing with Page report designers in SD.
        /// </summary>
        /// <param name="masterContentService">Master content service.</param>
        /// <param name="component">Report component.</param>
        /// <returns>Whether the component is protected.</returns>
        public static bool IsItemProtected(GrapeCity.ActiveReports.PageReportModel.IMasterContentService masterContentService, GrapeCity.ActiveReports.PageReportModel.IReportComponent component) {
            if (masterContentService == null || component == null) {
                return false;
            }

            // Items with no owner or owned by the child report stay editable; any other owner
            // marks them protected.
            return masterContentService.GetOwner(component) switch {
                GrapeCity.ActiveReports.PageReportModel.ItemOwners.None or GrapeCity.ActiveReports.PageReportModel.ItemOwners.Child => false,
                _ => true,
            };
        }

        /// <summary>
        /// Returns a value whether the specified component type is supported. Currently
        /// page reports have a limited support for designers of individual components in SD.
        /// </summary>
        /// <param name="component">A component to verify support for.</param>
        /// <returns>True if the component is supported, false otherwise.</returns>
        public static bool IsComponentSupported(System.ComponentModel.IComponent component) {
            // A body is supported only when the report is not a fixed page layout report.
            if (component is GrapeCity.ActiveReports.PageReportModel.Body) {
                return !IsFplReport(component);
            }

            return component is GrapeCity.ActiveReports.PageReportModel.Report or
                   GrapeCity.ActiveReports.PageReportModel.ReportItem or
                   GrapeCity.ActiveReports.PageReportModel.PageHeaderFooter;
        }

        /// <summary>
        /// Determines if the component is the content placeholder for the master report.
        /// This can be only for the master report.
        /// </summary>
        /// <param name="masterContentService">Component master content service.</param>
        /// <param name="reportItem">Component to get the parent from.</param>
        /// <returns>Returns true if the component is the content placeholder, otherwise returns false.</returns>
        public static bool IsProtectedContentPlaceHolder(GrapeCity.ActiveReports.PageReportModel.IMasterContentService masterContentService, GrapeCity.ActiveReports.PageReportModel.ReportItem reportItem) {
            if (masterContentService == null) {
                return false;
            }
            if (reportItem == null) {
                return false;
            }
            // A master report never treats its own placeholders as protected; only a content
            // report does.
            if (masterContentService.IsMaster) {
                return false;
            }
            GrapeCity.ActiveReports.PageReportModel.CustomReportItem cri = reportItem as GrapeCity.ActiveReports.PageReportModel.CustomReportItem;
            if (cri == null) {
                return false;
            }
            // The type name must match "ContentPlaceHolder" exactly, with letter case respected.
            return string.Compare(cri.Type, "ContentPlaceHolder", false) == 0;
        }

        /// <summary>
        /// Determines whether the report is a master report.
        /// </summary>
        /// <param name="report">Instance of the report.</param>
        /// <returns>True if the report is a master one.</returns>
        public static bool IsMasterReport(GrapeCity.ActiveReports.PageReport report) {
            if (report == null || report.Site == null) {
                return false;
            }
            // Without a site or a master content service the report is treated as not a master.
            GrapeCity.ActiveReports.PageReportModel.IMasterContentService masterContentService = report.Site.GetService(typeof(GrapeCity.ActiveReports.PageReportModel.IMasterContentService)) as GrapeCity.ActiveReports.PageReportModel.IMasterContentService;
            return masterContentService != null && masterContentService.IsMaster;
        }
    }
}
