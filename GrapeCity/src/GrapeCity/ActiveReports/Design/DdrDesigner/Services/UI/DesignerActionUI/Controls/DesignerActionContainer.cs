/*
 * Base classes for smart-panel editors. DesignerActionPanel holds the required service provider
 * and has factory helpers that build labels, editors, rows, stacks, categories and grids with
 * shared indent and margin rules. DesignerActionContainer adds an optional vertical
 * StackLayoutManager, a container whose components are disposed with the panel, lazy
 * ControlRendering, and layout measurement. GetDesiredSize gets the height from the last control,
 * following nested layout containers down to their innermost last control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    internal class DesignerActionContainer : DesignerActionPanel, ILayoutContainer, ILayoutIndentable, ILayoutElement
    {
        /// <summary>
        /// Components added here, such as the stack layout manager, are disposed in Dispose
        /// together with the panel.
        /// </summary>
        protected readonly Container _componentsToDispose;
        private ControlRendering _controlRendering;
        private readonly IUserMessageProvider _userMessageProvider;

        public DesignerActionContainer(IServiceProvider serviceProvider) : this(
            serviceProvider, true)
        {
        }

        public DesignerActionContainer(IServiceProvider serviceProvider, bool createLayoutManager) : base(
            serviceProvider)
        {
            // Stays null when the provider has no IUserMessageProvider, because the lookup uses an
            // as-cast.
            _userMessageProvider = serviceProvider.GetService(typeof(IUserMessageProvider)) as IUserMessageProvider;
            _componentsToDispose = new Container();
            if (createLayoutManager)
            {
                // The stack layout manager is made for this panel and kept in the disposal
                // container so it is disposed along with the panel.
                var sm = new StackLayoutManager(this, serviceProvider);
                sm.Direction = StackLayoutDirection.Vertical;
                ComponentsToDispose.Add(sm);
            }
            UpdateStyle();
        }

        private void UpdateStyle()
        {
            // Clearing Opaque makes the control paint its background.
            SetStyle(ControlStyles.Opaque, false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_componentsToDispose != null)
                {
                    _componentsToDispose.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        protected Container ComponentsToDispose
        {
            get { return _componentsToDispose; }
        }

        protected ControlRendering ControlRendering
        {
            get
            {
                if (ServiceProvider == null)
                {
                    return null;
                }
                // Made on first use and reused afterwards.
                return _controlRendering ?? (_controlRendering = new ControlRendering(ServiceProvider));
            }
        }

        protected IUserMessageProvider UserMessageProvider
        {
            get { return _userMessageProvider; }
        }

        /// <summary>
        /// given an array of resources names, looks up those resources and fills the given combo box
        /// with them.
        /// </summary>
        /// <param name="targetCombo">the combobox to be filled</param>
        /// <param name="sourceNames">the resource names to be filled in targetCombo</param>
        public static void PopulateComboFromResources(ComboBox targetCombo, string[] sourceNames)
        {
            foreach (var resourceName in sourceNames)
            {
                // Names are looked up in order, so combo items follow the order of sourceNames.
                targetCombo.Items.Add(Design.Resources.Ddr.Resources.ResourceManager.GetString(resourceName));
            }
        }

        /// <summary>
        /// The first and last entries of Controls serve as the top and bottom controls for layout.
        /// </summary>
        public virtual Control TopControl
        {
            get
            {
                if (Controls.Count > 0)
                {
                    return Controls[0];
                }
                return null;
            }
        }

        public virtual Control BottomControl
        {
            get
            {
                var len = Controls.Count;
                if (len > 0)
                {
                    return Controls[len - 1];
                }
                return null;
            }
        }

        private int _indentions;

        public int Indentions
        {
            get { return _indentions; }
            set { _indentions = value; }
        }

        public virtual Size GetDesiredSize(Size constrainingSize)
        {
            var maxWidth = constrainingSize.Width;
            Control bottomControl;
            int myHeight;

            // The width is reduced by ClientSize.Width minus Left. For example, a constraint of
            // 300 with ClientSize.Width 120 and Left 20 gives 200.
            maxWidth -= (ClientSize.Width - Left);
            constrainingSize.Width = maxWidth;
            bottomControl = BottomControl;
            if (bottomControl == null)
            {
                // An empty container asks for no height.
                return new Size(constrainingSize.Width, 0);
            }
            myHeight = bottomControl.Top;
            // Adds each nested bottom control's Top offset to the total. For example, a bottom
            // container at Top 40 whose last child sits at Top 12 gives 52 before that child's
            // height is added.
            while (bottomControl is ILayoutContainer)
            {
                // A nested container with no children ends the walk and is measured itself.
                var innerControl = ((ILayoutContainer) bottomControl).BottomControl;
                if (innerControl == null)
                    break;
                bottomControl = innerControl;
                myHeight += bottomControl.Top;
            }
            // A layout element gives its own desired height for the reduced width; any other
            // control adds its current Height. Continuing the example, a child 20 high gives 72.
            if (bottomControl is ILayoutElement)
            {
                var layoutSize = ((ILayoutElement) bottomControl).GetDesiredSize(constrainingSize);
                return new Size(constrainingSize.Width, myHeight + layoutSize.Height);
            }
            return new Size(constrainingSize.Width, myHeight + bottomControl.Height);
        }

        /// <summary>
        /// One-entry resource name list in the string array shape that PopulateComboFromResources
        /// takes.
        /// </summary>
        public static readonly string[] ValueExpression = { "ValueExpression" };

    }

    [ToolboxItem(false)]
    public class DesignerActionPanel : Panel
    {
        public DesignerActionPanel(IServiceProvider serviceProvider)
        {
            // A null provider throws at construction, so helpers can use ServiceProvider without
            // checks.
            ServiceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        protected IServiceProvider ServiceProvider { get; }

        internal Control PanelHeader(string text)
        {
            ChildPanelHeadingLabel header = new ChildPanelHeadingLabel(ServiceProvider);
            header.Text = text;

            header.TabIndex = 0;
            return header;
        }

        internal ControlGroupHeadingLabel Header(string s)
        {
            return new ControlGroupHeadingLabel(ServiceProvider) { Text = s };
        }

        internal TypedValueEditor Editor(object component, string propertyName, string label)
        {
            // The label argument is passed in the editor's label slot with the label-above layout.
            return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, label,
               component, propertyName);
        }

        internal TypedValueEditor Editor(object component, string propertyPath, string dataSource, string label)
        {
            // Passes dataSource where the other overload passes the label text, then adds label
            // through AddCaptionToLabel.
            var ed = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, dataSource, component, propertyPath);
            ed.AddCaptionToLabel(label);
            return ed;
        }

        internal TypedValueEditor CheckBox(object component, string propertyName, string label)
        {
            // Uses NoLabel layout, so label text is passed to the editor without a separate label
            // line.
            return new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, label,
                component, propertyName);
        }

        protected LabelEx Label(string text, bool autoSize = false)
        {
            return new LabelEx(ServiceProvider) { Text = text, Padding = Padding.Empty, Margin = Padding.Empty, AutoSize = autoSize };
        }

        protected RadioButtonEx Radio(string text, bool autoSize = false)
        {
            return new RadioButtonEx(ServiceProvider) { Text = text, AutoSize = autoSize};
        }

        internal ColumnPanel Row(int indent, bool trimOuterControlMargins, params Control[] controls)
        {
            var result = new ColumnPanel()
            {
                Margin = new Padding(indent * 16, 0, 0, 0),
                Padding = Padding.Empty,
            };
            for (var i = 0; i < controls.Length; i++)
            {
                var ctrl = controls[i];
                if (trimOuterControlMargins)
                {
                    // Trimming keeps only the first control's right margin and the last control's
                    // left margin. With a single control only the first-control rule applies.
                    if (i == 0)
                        ctrl.Margin = new Padding(0, 0, ctrl.Margin.Right, 0);
                    else if (i == controls.Length - 1)
                        ctrl.Margin = new Padding(ctrl.Margin.Left, 0, 0, 0);
                }
                result.Controls.Add(ctrl);
            }
            return result;
        }

        internal ColumnPanel Row(params Control[] controls)
        {
            return Row(0, false, controls);
        }

        internal ColumnPanel Row(bool trimOuterControlMargins, params Control[] controls)
        {
            return Row(0, trimOuterControlMargins, controls);
        }

        /// <summary>
        /// Places a heading above the controls, which are stacked one indent level (16 pixels) in.
        /// </summary>
        internal Control Category(string title, params Control[] controls)
        {
            return Stack(
                Header(title),
                Stack(1, controls));
        }

        protected Control Grid(Control[,] controls, bool clearMargin = true)
        {
            var result = TableLayoutContainer.Create(ServiceProvider, controls);
            result.Padding = Padding.Empty;
            // Padding is always cleared, and the margin is cleared only when clearMargin is true.
            if (clearMargin)
            {
                result.Margin = Padding.Empty;
            }
            return result;
        }

        internal VerticalStackPanel Stack(int indent, bool clearControlMargins, params Control[] controls)
        {
            var result = new VerticalStackPanel()
            {
                AutoSize = true,
                Margin = new Padding(indent * 16, 0, 0, 0),
                Padding = Padding.Empty,
            };
            foreach (var ctrl in controls)
            {
                // Each child is docked to the top so children fill the width and stack in the
                // order they are added.
                ctrl.Dock = DockStyle.Top;
                if (clearControlMargins)
                {
                    ctrl.Margin = Padding.Empty;
                }
                result.Controls.Add(ctrl);
            }
            return result;
        }

        internal VerticalStackPanel Stack(int indent, params Control[] controls)
        {
            return Stack(indent, false, controls);
        }

        internal VerticalStackPanel Stack(bool trimControlMargins, params Control[] controls)
        {
            return Stack(0, trimControlMargins, controls);
        }

        internal VerticalStackPanel Stack(params Control[] controls)
        {
            return Stack(0, false, controls);
        }

        /// <summary>
        /// Builds one label-above editor for each property and puts them side by side in a one-row
        /// grid. The grid is wrapped in an indented stack.
        /// </summary>
        protected Control Row(int indent, params PropertyInfo[] properties)
        {
            var editors = new List<TypedValueEditor>();
            foreach (var property in properties)
            {
                var prop = ComponentProperty.Create(property.Component, property.PropertyName);
                editors.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, property.Label, prop) { Dock = property.Dock });
            }
            // The array is 1 by the editor count. For example, three properties give a 1 by 3 grid
            // with editors in columns 0 to 2.
            var controls = new Control[1, editors.Count()];
            for (var i = 0; i < editors.Count(); i++)
            {
                controls[0, i] = editors[i];
            }
            return Stack(indent, Grid(controls, true));
        }

        /// <summary>
        /// Describes one editor for Row: the object and property it edits, its label text and its
        /// dock style.
        /// </summary>
        protected class PropertyInfo
        {
            public object Component;
            public string PropertyName;
            public string Label;
            public DockStyle Dock;
        }
    }
}
