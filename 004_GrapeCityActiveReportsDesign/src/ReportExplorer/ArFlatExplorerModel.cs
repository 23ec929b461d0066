/*
 * Supplies a report explorer presenter with flat-style node icons and adds tree actions for
 * parameters, calculated fields and deletion. Each image override returns one of the static
 * bitmaps, which are read from the FlatExplorerImages resources when the type is initialized. The
 * Add methods find a target node by comparing each node's Tag with a RootTag value and pass that
 * node to the base InsertItem. CanDelete decides from the node's Tag type and its position whether
 * the node may be removed, and DeleteItem forwards to the base delete.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.CredentialsHelper;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Resources;
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper;
using GrapeCity.ActiveReports.Data;

namespace GrapeCity.ActiveReports.Design.ReportExplorer
{
    internal class ArFlatExplorerModel : Win.Internal.ReportExplorerPresenter
    {
        /// <summary>
        /// Passes every argument straight to the base presenter; this class keeps no per-instance
        /// state of its own.
        /// </summary>
        public ArFlatExplorerModel(Control owner, Win.Internal.CredentialsService credentialsService,
            IUIThreadInvokerFactory factory) : base(owner, credentialsService, factory)
        {
        }

        /// <summary>
        /// Callers receive the shared static bitmap itself, not a copy, so disposing or altering it
        /// affects every instance of this type.
        /// </summary>
        protected override Image CmdReportImage => nodeReport;
        protected override Image CmdDetailImage => nodeBody;
        protected override Image CmdPageHeaderImage => nodePageHeader;
        protected override Image CmdPageFooterImage => nodePageFooter;
        protected override Image CmdControlImage => nodeControl;
        protected override Image CmdFieldsImage => nodeFields;
        protected override Image CmdBoundFieldsImage => nodeBoundFields;
        protected override Image CmdCalculatedFieldsImage => nodeCalculatedFields;
        protected override Image CmdBoundFieldImage => nodeBoundField;
        protected override Image CmdCalculatedFieldImage => nodeCalculatedField;
        protected override Image CmdParametersImage => nodeParameter;
        protected override Image CmdPropertiesImage => nodeProperties;
        protected override Image CmdXmlAttributeImage => nodeXmlAttribute;
        protected override Image CmdXmlNodeImage => nodeXmlNode;
        protected override Image CmdXmlArrowImage => nodeXmlArrow;

        /// <summary>
        /// Static field initializers run once for the type, before first use, so each resource
        /// bitmap is fetched once and then kept in its field.
        /// </summary>
        private static System.Drawing.Bitmap nodeReport =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeReport;

        private static System.Drawing.Bitmap nodeBody =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeBody;

        private static System.Drawing.Bitmap nodePageHeader =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodePageHeader;

        private static System.Drawing.Bitmap nodePageFooter =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodePageFooter;

        private static System.Drawing.Bitmap nodeControl =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeControl;

        private static System.Drawing.Bitmap nodeFields =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeFields;

        private static System.Drawing.Bitmap nodeBoundFields =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeBoundFields;

        private static System.Drawing.Bitmap nodeCalculatedFields =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeCalculatedFields;

        private static System.Drawing.Bitmap nodeBoundField =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeBoundField;

        private static System.Drawing.Bitmap nodeCalculatedField =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeCalculatedField;

        private static System.Drawing.Bitmap nodeParameter =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeParameter;

        private static System.Drawing.Bitmap nodeProperties =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeProperties;

        private static System.Drawing.Bitmap nodeXmlAttribute =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeXmlAttribute;

        private static System.Drawing.Bitmap nodeXmlNode =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeXmlNode;

        private static System.Drawing.Bitmap nodeXmlArrow =
            GrapeCity.ActiveReports.Design.Resources.FlatExplorerImages.NodeXmlArrow;

        public void AddNewParameter()
        {
            // Finds the top-level node tagged RootTag.Parameters and has the base presenter insert
            // a new item under it; the match calls Equals on the RootTag value, so a node with a
            // null Tag does not match.
            InsertItem(Roots.FirstOrDefault(item => RootTag.Parameters.Equals(item.Tag)));
        }

        public void AddNewCalculatedField()
        {
            // Calculated fields sit one level down: the search finds the Fields root first, then
            // its child tagged RootTag.CalculatedFields, which becomes the insertion target.
            var rootItem = Roots.FirstOrDefault(item => RootTag.Fields.Equals(item.Tag));
            InsertItem(rootItem.Children.FirstOrDefault(item => RootTag.CalculatedFields.Equals(item.Tag)));
        }

        public bool CanDelete(Win.Internal.ITreeNode item)
        {
            // Because && binds tighter than ||, any ARControl node is deletable whatever
            // EnabledNodes holds, while Parameter nodes qualify only when the Parameters flag is
            // set; for example, without that flag a Parameter node fails here and falls through to
            // the Field check.
            if (GrapeCity.ActiveReports.Design.Win.Internal.ReflectionHelper.InheritsFrom(item.Tag?.GetType(), typeof(ARControl)) ||
                EnabledNodes.HasFlag(ReportExplorerEnabledNodes.Parameters) &&
                GrapeCity.ActiveReports.Design.Win.Internal.ReflectionHelper.InheritsFrom(item.Tag?.GetType(), typeof(GrapeCity.ActiveReports.SectionReportModel.Parameter)))
            {
                return true;
            }

            // A Field is deletable only when it is a direct child of the calculated fields node
            // under the Fields root; a field under any other node returns false.
            if (GrapeCity.ActiveReports.Design.Win.Internal.ReflectionHelper.InheritsFrom(item.Tag?.GetType(), typeof(Field)))
            {
                var fieldsRootItem = Roots.FirstOrDefault(root => RootTag.Fields.Equals(root.Tag));
                var calculatedFieldRootItem = fieldsRootItem.Children
                    .FirstOrDefault(root => RootTag.CalculatedFields.Equals(root.Tag));
                if (calculatedFieldRootItem.Children.Contains(item))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Hides the base DeleteItem with an internal member that forwards to it; it does not
        /// consult CanDelete, so the caller decides whether deletion is allowed.
        /// </summary>
        new internal void DeleteItem(Win.Internal.ITreeNode item)
        {
            base.DeleteItem(item);
        }
    }
}
