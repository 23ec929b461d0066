using System;
using System.ComponentModel;
using System.Globalization;
using System.Collections;
using System.Linq;
using System.Reflection;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.PageReportModel
{
    /// <summary>
    /// Provides access to the master report information.
    /// </summary>
    /// <remarks>
    /// This class can be used for determining report object origin and check, whether their properties are overridden.
    /// </remarks>
    public sealed class MasterContentService : IMasterContentService
    {
        /// <summary>
        /// CustomReportItem type name that marks a content placeholder. The match is ordinal and
        /// case-sensitive. Items inside such a placeholder belong to the child report even when an
        /// ancestor is a protected master section.
        /// </summary>
        private const string ContentPlaceHolderTypeName = "ContentPlaceHolder";

        private Report masterReport;
        private Report combinedReport;

        /// <summary>
        /// Initializes a new instance of the <see cref="MasterContentService"/> class.
        /// </summary>
        /// <param name="masterReport">The master report.</param>
        /// <param name="combinedReport">The combined report.</param>
        public MasterContentService(Report masterReport, Report combinedReport)
        {
            SetReports(masterReport, combinedReport);
        }

        /// <summary>
        /// Both reports are required. On a null argument nothing is assigned, so a throwing
        /// UpdateReports leaves the previous pair of reports in place.
        /// </summary>
        private void SetReports(Report masterReport, Report combinedReport)
        {
            if (masterReport == null)
            {
                throw new ArgumentNullException(nameof(masterReport));
            }

            if (combinedReport == null)
            {
                throw new ArgumentNullException(nameof(combinedReport));
            }

            this.masterReport = masterReport;
            this.combinedReport = combinedReport;
        }

        /// <summary>
        /// Updates the report documents with the new instances.
        /// </summary>
        /// <param name="masterReport"></param>
        /// <param name="combinedReport"></param>
        public void UpdateReports(Report masterReport, Report combinedReport)
        {
            // Same rules as the constructor: both reports must be non-null, and they are replaced
            // together.
            SetReports(masterReport, combinedReport);
        }

        /// <summary>
        /// Gets a value indicating whether this report defines content master report or not.
        /// </summary>
        /// <value>
        /// <see langword="True"/> if this report defines the content master report; otherwise, <see langword="false"/>.
        /// </value>
        public bool IsMaster => combinedReport.IsMaster;

        /// <summary>
        /// Identifies the master report of this content.
        /// </summary>
        /// <value>Master report.</value>
        public string MasterReport
        {
            get => combinedReport.MasterReport;
            set => combinedReport.MasterReport = value;
        }

        /// <summary>
        /// Retrieves owner of the report component.
        /// </summary>
        /// <param name="reportComponent">ReportComponent to retrieve the owner for.</param>
        /// <returns>Owner of the specified report component.</returns>
        public ItemOwners GetOwner(IComponent reportComponent)
        {
            // Components not sited in a designer are not classified at all.
            if (reportComponent == null || reportComponent.Site == null)
            {
                return ItemOwners.None;
            }

            var child = ItemOwners.Child;

            // A master edited on its own, or a report with no master reference, has no
            // master/child split, so the answer is None rather than Child.
            if (IsMaster || !HasMaster)
            {
                return ItemOwners.None;
            }

            // In a report with a master, the body itself always belongs to the master.
            if (reportComponent is Body)
            {
                return ItemOwners.Master;
            }

            // A page header or footer is the master's only when the master defines one in the same
            // place; otherwise the child added it.
            if (reportComponent is PageHeaderFooter)
            {
                if (!IsMasterHeaderFooter(reportComponent as IReportComponent))
                {
                    return child;
                }

                return ItemOwners.Master;
            }

            // The placeholder test comes first, so an item in a placeholder is Child even though
            // its ancestors reach the protected body. Items whose ancestor chain reaches the body
            // count as protected, because HasMaster is true here.
            if (IsInContentPlaceHolder(reportComponent as IReportComponent) || !IsInProtectedSection(reportComponent as IReportComponent))
            {
                return child;
            }

            return ItemOwners.Master;
        }

        /// <summary>
        /// Retrieves owner of the code class.
        /// </summary>
        /// <param name="codeClass">Code class to retrieve the owner for.</param>
        /// <returns>Owner of the specified code class.</returns>
        public ItemOwners GetOwner(CodeClass codeClass)
        {
            // Ownership of collection members is decided by the master report's own IsMaster flag,
            // not by the combined report's.
            if (!masterReport.IsMaster || codeClass == null)
            {
                return ItemOwners.None;
            }

            foreach (CodeClass cc in masterReport.Classes)
            {
                // Class names match ignoring case, but instance names must match exactly. For
                // example "Util"/"u" matches "UTIL"/"u" but not "Util"/"U".
                if (string.Compare(cc.ClassName, codeClass.ClassName, true, CultureInfo.InvariantCulture) == 0 && string.Compare(cc.InstanceName, codeClass.InstanceName, false, CultureInfo.InvariantCulture) == 0)
                {
                    return ItemOwners.Master;
                }
            }

            return ItemOwners.Child;
        }

        /// <summary>
        /// Retrieves owner of the report parameter.
        /// </summary>
        /// <param name="reportParameter">Report parameter to retrieve the owner for.</param>
        /// <returns>Owner of the specified report parameter.</returns>
        public ItemOwners GetOwner(ReportParameter reportParameter)
        {
            if (!masterReport.IsMaster || reportParameter == null)
            {
                return ItemOwners.None;
            }

            foreach (ReportParameter rp in masterReport.ReportParameters)
            {
                // Parameters match by name only, ignoring case. A same-named child parameter
                // therefore reports Master even if its other properties differ.
                if (string.Compare(rp.Name, reportParameter.Name, true, CultureInfo.InvariantCulture) == 0)
                {
                    return ItemOwners.Master;
                }
            }

            return ItemOwners.Child;
        }

        /// <summary>
        /// Retrieves owner of the embedded image.
        /// </summary>
        /// <param name="embeddedImage">Embedded image to retrieve the owner for.</param>
        /// <returns>Owner of the specified embedded image.</returns>
        public ItemOwners GetOwner(EmbeddedImage embeddedImage)
        {
            if (!masterReport.IsMaster || embeddedImage == null)
            {
                return ItemOwners.None;
            }

            foreach (EmbeddedImage ei in masterReport.EmbeddedImages)
            {
                if (string.Compare(ei.Name, embeddedImage.Name, true, CultureInfo.InvariantCulture) == 0)
                {
                    return ItemOwners.Master;
                }
            }

            return ItemOwners.Child;
        }

        /// <summary>
        /// Retrieves owner of the data source.
        /// </summary>
        /// <param name="dataSource">Data source to retrieve the owner for.</param>
        /// <returns>Owner of the specified data source.</returns>
        public ItemOwners GetOwner(DataSource dataSource)
        {
            if (!masterReport.IsMaster || dataSource == null)
            {
                return ItemOwners.None;
            }

            foreach (DataSource ds in masterReport.DataSources)
            {
                if (string.Compare(ds.Name, dataSource.Name, true, CultureInfo.InvariantCulture) == 0)
                {
                    return ItemOwners.Master;
                }
            }

            return ItemOwners.Child;
        }

        /// <summary>
        /// Retrieves owner of the data set.
        /// </summary>
        /// <param name="dataSet">Data set to retrieve the owner for.</param>
        /// <returns>Owner of the specified data set.</returns>
        public ItemOwners GetOwner(IDataSet dataSet)
        {
            if (!masterReport.IsMaster || dataSet == null)
            {
                return ItemOwners.None;
            }

            // The master data set is found by name ignoring case. Its fields and filters are then
            // checked against the passed data set.
            foreach (DataSet ds in masterReport.DataSets)
            {
                if (string.Compare(ds.Name, dataSet.Name, true, CultureInfo.InvariantCulture) == 0)
                {
                    // A master data set to which the child added fields or filters yields the
                    // combined flag Master | Child, so callers must test bits rather than compare
                    // for equality.
                    foreach (Field field in dataSet.Fields)
                    {
                        if (GetOwner(dataSet.Name, field) == ItemOwners.Child)
                        {
                            return ItemOwners.Master | ItemOwners.Child;
                        }
                    }

                    foreach (Filter filter in dataSet.Filters)
                    {
                        if (GetOwner(dataSet.Name, filter) == ItemOwners.Child)
                        {
                            return ItemOwners.Master | ItemOwners.Child;
                        }
                    }

                    // Every field and filter was found in the master's same-named data set.
                    return ItemOwners.Master;
                }
            }

            // The master has no data set of that name, so the whole data set was added by the
            // child.
            return ItemOwners.Child;
        }

        /// <summary>
        /// Retrieves owner of the embedded stylesheet.
        /// </summary>
        /// <param name="embeddedStyleSheet">embeddedStyleSheet to retrieve the owner for.</param>
        /// <returns>Owner of the specified stylesheet image.</returns>
        public ItemOwners GetOwner(EmbeddedStyleSheet embeddedStyleSheet)
        {
            if (!masterReport.IsMaster || embeddedStyleSheet == null)
            {
                return ItemOwners.None;
            }

            // Style sheets match by name ignoring case.
            if (masterReport.EmbeddedStyleSheets.Any(ss => string.Compare(embeddedStyleSheet.Name, ss.Name, true, CultureInfo.InvariantCulture) == 0))
            {
                return ItemOwners.Master;
            }

            return ItemOwners.Child;
        }

        /// <summary>
        /// Retrieves owner of the field.
        /// </summary>
        /// <param name="dataSetName">Data set of the field.</param>
        /// <param name="field">Field to retrieve the owner for.</param>
        /// <returns>Owner of the specified field.</returns>
        public ItemOwners GetOwner(string dataSetName, Field field)
        {
            if (!masterReport.IsMaster || field == null)
            {
                return ItemOwners.None;
            }

            DataSet ds = GetDataSetByName(dataSetName);
            return ds == null ? ItemOwners.Child : GetFieldOwner(ds, field);
        }

        private ItemOwners GetFieldOwner(IDataSet dataSet, Field field)
        {
            {
                foreach (Field f in dataSet.Fields)
                {
                    // Fields match by name only, ignoring case.
                    if (string.Compare(f.Name, field.Name, true, CultureInfo.InvariantCulture) == 0)
                    {
                        return ItemOwners.Master;
                    }
                }
            }

            return ItemOwners.Child;
        }

        /// <summary>
        /// Retrieves owner of the filter.
        /// </summary>
        /// <param name="dataSetName"></param>
        /// <param name="filter">Filter to retrieve the owner for.</param>
        /// <returns>Owner of the specified filter.</returns>
        public ItemOwners GetOwner(string dataSetName, Filter filter)
        {
            if (!masterReport.IsMaster || filter == null)
            {
                return ItemOwners.None;
            }

            DataSet ds = GetDataSetByName(dataSetName);
            return ds == null ? ItemOwners.Child : GetFilterOwner(ds, filter);
        }

        /// <summary>
        /// Retrieves owner of the localized resource.
        /// </summary>
        /// <param name="culture">Culture of the resource.</param>
        /// <param name="resourceName">Name of the localized resource.</param>
        /// <param name="resourceValue">Value of the localized resource.</param>
        /// <returns>Owner of the specified localized resource.</returns>
        public ItemOwners GetOwner(string culture, string resourceName, string resourceValue)
        {
            if (!masterReport.IsMaster)
            {
                return ItemOwners.None;
            }

            // A missing culture or resource name gives None rather than Child.
            if (string.IsNullOrEmpty(culture) || string.IsNullOrEmpty(resourceName))
            {
                return ItemOwners.None;
            }

            var localizationResource = masterReport.LocalizationResources[culture];
            // The master has no resources for this culture, so any resource in it comes from the
            // child.
            if (localizationResource.Count == 0)
            {
                return ItemOwners.Child;
            }

            // Resources match by value, not only by name, using a case-sensitive invariant-culture
            // comparison. A child that overrides a master resource with a different value gets
            // Child.
            return string.Equals(localizationResource.GetResourceValue(resourceName), resourceValue, StringComparison.InvariantCulture) ? ItemOwners.Master : ItemOwners.Child;
        }

        private ItemOwners GetFilterOwner(IDataSet dataSet, Filter filter)
        {
            for (int ii = 0, n = dataSet.Filters.Count; ii < n; ii++)
            {
                Filter flt = dataSet.Filters[ii];
                // Filter identity needs four things: the expression ignoring case, the same
                // operator, the same number of values, and each value expression equal ignoring
                // case in the same order. For example, values [A, B] against [b, a] give Child.
                if (string.Compare((string)flt.FilterExpression, (string)filter.FilterExpression, true, CultureInfo.InvariantCulture) == 0)
                {
                    if (flt.Operator == filter.Operator && filter.FilterValues.Count == flt.FilterValues.Count)
                    {
                        for (int i = 0, m = filter.FilterValues.Count; i < m; i++)
                        {
                            // The first value mismatch returns Child without looking at any later
                            // master filter that has the same expression.
                            if (string.Compare(filter.FilterValues[i].Expression, flt.FilterValues[i].Expression, true, CultureInfo.InvariantCulture) != 0)
                            {
                                return ItemOwners.Child;
                            }
                        }

                        return ItemOwners.Master;
                    }
                }
            }

            return ItemOwners.Child;
        }

        private DataSet GetDataSetByName(string dataSetName)
        {
            // The first match by name, ignoring case, wins. The result is null when nothing
            // matches.
            DataSet ds = null;

            foreach (DataSet dataSet in masterReport.DataSets)
            {
                if (string.Compare(dataSet.Name, dataSetName, true, CultureInfo.InvariantCulture) == 0)
                {
                    ds = dataSet;
                    break;
                }
            }
            return ds;
        }

        /// <summary>
        /// Checks whether the specified property exists in the parent object and its value is different from the one in the child report.
        /// </summary>
        /// <param name="propertyName">Specified property name.</param>
        /// <param name="propertyValue">Property value in the specified report.</param>
        /// <returns>Returns <see langword="true"/> if the specified property exists in the parent object and its value is different from the one in the child report.</returns>
        public bool IsUpdatedReportProperty(string propertyName, object propertyValue)
        {
            // Without a master, every property counts as changed by the child.
            if (!masterReport.IsMaster)
            {
                return true;
            }

            // An empty string or an empty expression never counts as an override of the master
            // value.
            if (propertyValue is string && propertyValue.ToString().Length == 0)
            {
                return false;
            }

            if (propertyValue is ExpressionInfo && ((ExpressionInfo)propertyValue).IsEmptyString)
            {
                return false;
            }

            // Looks up a public property on the master report by reflection. Unknown names give
            // false.
            PropertyInfo masterProperty = masterReport.GetType().GetProperty(propertyName);
            if (masterProperty == null)
            {
                return false;
            }

            object masterValue = masterProperty.GetValue(masterReport, new object[0]);
            // The Custom property is compared by its InnerXML text, case-sensitive. A null child
            // value is not an override, and a child value against a null master value is.
            if (string.Compare(propertyName, "Custom", false, CultureInfo.InvariantCulture) == 0)
            {
                var masterCustom = masterValue as Custom;
                var propertyCustom = propertyValue as Custom;
                if (propertyCustom == null)
                {
                    return false;
                }

                if (masterCustom == null)
                {
                    return true;
                }

                return string.Compare(masterCustom.InnerXML, propertyCustom.InnerXML, false, CultureInfo.InvariantCulture) != 0;
            }

            // Comparer.DefaultInvariant treats null as the smallest value. It throws
            // ArgumentException when non-null values are not comparable with each other.
            return Comparer.DefaultInvariant.Compare(masterValue, propertyValue) != 0;
        }

        /// <summary>
        /// Splits code from the combined content into child and parent part.
        /// </summary>
        /// <param name="combinedCode">Code from the combined report.</param>
        /// <returns>Master report content code.</returns>
        public MasterContentCode GetCode(string combinedCode)
        {
            // Without a master, all code belongs to the child.
            if (!masterReport.IsMaster)
            {
                return new MasterContentCode(string.Empty, combinedCode);
            }

            // The combined code is taken as the master code followed by the child code, and only
            // the length is used to split it. For example, master "ABC" and combined "ABCdef" give
            // master "ABC" and child "def".
            if (combinedCode.Length == masterReport.Code.Length)
            {
                return new MasterContentCode(masterReport.Code, string.Empty);
            }

            return new MasterContentCode(masterReport.Code, combinedCode.Remove(0, masterReport.Code.Length));
        }

        /// <summary>
        /// Gets the collection of master items by the property name.
        /// </summary>
        /// <param name="itemName">Specified property name.</param>
        /// <returns>A collection of master items.</returns>
        public ICollection GetMasterContent(string itemName)
        {
            // An empty array is returned instead of null so callers can always enumerate the
            // result.
            if (!masterReport.IsMaster)
            {
                return new object[0];
            }

            PropertyInfo masterProperty = masterReport.GetType().GetProperty(itemName);
            if (masterProperty == null)
            {
                return new object[0];
            }

            // A property that is not an ICollection also yields an empty result.
            var masterValue = masterProperty.GetValue(masterReport, new object[0]) as ICollection;
            if (masterValue == null)
            {
                return new object[0];
            }

            return masterValue;
        }

        /// <summary>
        /// A null or empty master reference means no master.
        /// </summary>
        private bool HasMaster => MasterReport != null && MasterReport.Length > 0;

        /// <summary>
        /// Walks up the Parent chain until a placeholder is found or the chain ends in null.
        /// </summary>
        private static bool IsInContentPlaceHolder(IReportComponent reportComponent)
        {
            var ri = reportComponent as CustomReportItem;
            if (ri != null && ri.Type == ContentPlaceHolderTypeName)
            {
                return true;
            }

            return reportComponent != null && IsInContentPlaceHolder(reportComponent.Parent);
        }

        /// <summary>
        /// Walks up to the nearest body or page header/footer. A chain that ends without reaching
        /// either gives false.
        /// </summary>
        private bool IsInProtectedSection(IReportComponent reportComponent)
        {
            if (reportComponent is null)
            {
                return false;
            }

            var parent = reportComponent.Parent;
            if (parent is null)
            {
                return false;
            }

            if (parent is Body)
            {
                return HasMaster;
            }
            else if (parent is PageHeaderFooter)
            {
                return IsMasterHeaderFooter(parent);
            }
            else
            {
                return IsInProtectedSection(parent);
            }
        }

        private bool IsMasterHeaderFooter(IReportComponent reportComponent)
        {
            if (reportComponent == null || reportComponent.Site == null || reportComponent.Parent == null)
            {
                return false;
            }

            // Identity check against the master's report-level and per-section page headers and
            // footers.
            if (reportComponent == masterReport.PageHeader || reportComponent == masterReport.PageFooter || masterReport.ReportSections.Any(rs => rs.Page.PageHeader == reportComponent || rs.Page.PageFooter == reportComponent))
            {
                return true;
            }

            // Combined sections are matched to master sections by index. Section i's header or
            // footer counts as the master's if master section i has one. When the master has fewer
            // sections, or is not a master, the report-level header or footer decides.
            if (combinedReport.ReportSections.Count > 0)
            {
                for (int i = 0; i < combinedReport.ReportSections.Count; i++)
                {
                    var rs = combinedReport.ReportSections[i];
                    if (reportComponent == rs.Page.PageHeader)
                    {
                        if (!masterReport.IsMaster || masterReport.ReportSections.Count <= i)
                        {
                            return masterReport.PageHeader != null;
                        }

                        return masterReport.ReportSections[i].Page.PageHeader != null;
                    }

                    if (reportComponent == rs.Page.PageFooter)
                    {
                        if (!masterReport.IsMaster || masterReport.ReportSections.Count <= i)
                        {
                            return masterReport.PageFooter != null;
                        }

                        return masterReport.ReportSections[i].Page.PageFooter != null;
                    }
                }
            }

            return false;
        }
    }
}
