/*
 * Bundles an owning component, a data set name and a grouping into one read-only value for display
 * in a property grid. All three are set once by the constructor and never change. The two public
 * properties carry the converter and editor attributes the grid uses, while the parent is exposed
 * only inside the assembly.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.TypeConverters;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Runtime.InteropServices;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
    [StructLayout(LayoutKind.Auto)]
    public struct DesignFixedLayout
    {
        private readonly IComponent _parent;
        private readonly string _dataSetName;
        private readonly Grouping _grouping;

        public DesignFixedLayout(IComponent parent, string dataSetName, Grouping grouping)
        {
            _parent = parent;
            _dataSetName = dataSetName;
            _grouping = grouping;
        }

        internal IComponent Parent => _parent;

        [TypeConverter(typeof(DataSetNameConverter))]
        public string DataSetName => _dataSetName;

        [TypeConverter(typeof(SimpleGroupingConverter))]
        [Editor(typeof(GroupingUITypeEditor), typeof(UITypeEditor))]
        public Grouping Grouping => _grouping;
    }
}
