/*
 * Base class for group items that supplies default grouping and document-map properties, which
 * subclasses can override. The label, the label value, the data element output and the custom
 * properties are left abstract for subclasses to provide.
 */
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    abstract class GroupItemBase : GrapeCity.ActiveReports.Extensibility.Rendering.IGroup, GrapeCity.ActiveReports.Extensibility.Rendering.Components.IDocumentMapItem
    {
        /// <summary>
        /// A null name is stored as an empty string, so Name and the names derived from it are
        /// never null.
        /// </summary>
        internal GroupItemBase(string name)
        {
            if (name == null)
                name = "";
            Name = name;
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            private set { _name = value; }
        }

        public abstract string Label { get; }

        public abstract object LabelValue { get; }

        public virtual string DataCollectionName
        {
            // Appends a fixed suffix to the name; for example, "Group1" gives "Group1_Collection".
            get { return this.Name + "_Collection"; }
        }

        public virtual string DataElementName
        {
            get { return this.Name; }
        }

        public abstract GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DataElementOutput { get; }

        public virtual GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation PageBreak
        {
            // By default no page break is requested, while EndSection defaults to PageBreak.
            get { return GrapeCity.ActiveReports.Extensibility.Rendering.Components.PageBreakLocation.None; }
        }

        public virtual GrapeCity.ActiveReports.Layout.EndSection EndSection
        {
            get { return GrapeCity.ActiveReports.Layout.EndSection.PageBreak; }
        }

        public virtual bool Hidden
        {
            get { return false; }
        }
        public virtual string Custom
        {
            get { return ""; }
        }
        public abstract GrapeCity.ActiveReports.Extensibility.Rendering.CustomPropertyCollection CustomProperties { get; }
    }
}
