/*
 * Builds designer action layouts from WinForms controls by composing small factory helpers:
 * headings, labels, radio buttons and typed value editors are created, then nested into horizontal
 * rows, vertical stacks, indented categories and grids. Every created control receives the panel's
 * service provider, which the constructor requires. Indentation is expressed as a left margin of
 * 16 pixels per level, so nested calls such as Category inside Stack produce stepped outlines.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    /// <summary>
    /// Represents layout panel for DesignerActionControls.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    [ToolboxItem(false)]
    public partial class DesignerActionPanel : Panel
    {
        ///<summary>
        ///Initializes a new instance of the <see cref="DesignerActionPanel" />class for the specified service provider.
        ///</summary>
        ///
        ///<param name="serviceProvider">An object that represents the service provider for this editor.
        ///</param><exception cref="T:System.ArgumentNullException"><paramref name="serviceProvider" /> is null.
        ///</exception>
        public DesignerActionPanel(IServiceProvider serviceProvider)
        {
            // Rejecting null here lets every factory helper pass ServiceProvider on without
            // checking it again.
            ServiceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        ///<summary>
        ///Represents the provider for editor services. This property is read-only.
        ///</summary>
        ///
        ///
        ///<returns>
        ///An object that represents the ser client and provider for this editor.
        ///</returns>
        protected IServiceProvider ServiceProvider { get; }

        internal Control PanelHeader(string text)
        {
            ChildPanelHeadingLabel header = new ChildPanelHeadingLabel(ServiceProvider);
            header.Text = text;

            // Gives the heading the lowest tab index, so within its parent it is not placed after
            // controls that have higher indexes.
            header.TabIndex = 0;
            return header;
        }

        internal ControlGroupHeadingLabel Header(string text)
        {
            ControlGroupHeadingLabel header = new ControlGroupHeadingLabel(ServiceProvider);
            header.Text = text;
            return header;
        }

        /// <summary>
        /// Same editor as the overload without a label, with the given text added as a caption to
        /// the label shown above the value.
        /// </summary>
        internal TypedValueEditor Editor(object component, string propertyPath, string dataSource, string label)
        {
            var ed = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, dataSource, component, propertyPath);
            ed.AddCaptionToLabel(label);
            return ed;
        }

        internal TypedValueEditor Editor(object component, string propertyPath, string dataSource)
        {
            return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, dataSource, component, propertyPath);
        }

        /// <summary>
        /// Differs from Editor only in using LayoutStyle.NoLabel, so no label is laid out above the
        /// value.
        /// </summary>
        internal TypedValueEditor CheckBox(object component, string propertyPath, string dataSource)
        {
            return new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, dataSource, component, propertyPath);
        }

        protected LabelEx Label(string text, bool autoSize = false)
        {
            LabelEx label = new LabelEx(ServiceProvider, null);
            label.Text = text;
            // Padding and margin are zeroed so the label sits flush inside rows and grids.
            label.Padding = Padding.Empty;
            label.Margin = Padding.Empty;
            label.AutoSize = autoSize;
            return label;
        }

        protected RadioButtonEx Radio(string text, bool autoSize = false)
        {
            RadioButtonEx radio = new RadioButtonEx(ServiceProvider);
            radio.Text = text;
            radio.AutoSize = autoSize;
            return radio;
        }

        internal RowPanel Row(int indent, bool fillWidth, params Control[] children)
        {
            // The left margin is indent * 16, so indent 2 shifts the row 32 pixels.
            RowPanel stack = new RowPanel() { Margin = new Padding(indent * 16, 0, 0, 0), Padding = Padding.Empty };
            for (int i = 0; i < children.Length; i++)
            {
                var child = children[i];
                // With fillWidth the first child keeps only its right margin and the last keeps
                // only its left, so the outer children reach the row edges while inner gaps stay.
                // Middle children keep their margins. With a single child only the first branch
                // runs, so its right margin survives.
                if (fillWidth)
                {
                    if (i == 0)
                        child.Margin = new Padding(0, 0, child.Margin.Right, 0);
                    else if (i == children.Length - 1)
                        child.Margin = new Padding(child.Margin.Left, 0, 0, 0);
                }
                stack.Controls.Add(child);
            }
            // Tags the container kind as a horizontal panel; Stack uses "VerticalPanel" for the
            // vertical kind.
            stack.AccessibleName = "HorizontalPanel";
            return stack;
        }

        internal RowPanel Row(params Control[] children)
        {
            return Row(0, false, children);
        }

        internal RowPanel Row(bool fillWidth, params Control[] children)
        {
            return Row(0, fillWidth, children);
        }

        /// <summary>
        /// Places the heading above the children, and the children are stacked one level (16
        /// pixels) further in.
        /// </summary>
        internal Control Category(string text, params Control[] children)
        {
            return Stack(
                Header(text),
                Stack(1, children)
            );
        }

        /// <summary>
        /// Padding is always cleared, while the margin is cleared only when clearMargin is true,
        /// letting callers keep the table's default spacing.
        /// </summary>
        protected Control Grid(Control[,] controls, bool clearMargin = true)
        {
            var grid = TableLayoutContainer.Create(ServiceProvider, controls);
            grid.Padding = Padding.Empty;
            if (clearMargin)
                grid.Margin = Padding.Empty;
            return grid;
        }

        internal StackPanel Stack(int indent, bool fillHeight, params Control[] children)
        {
            // AutoSize lets the stack grow to fit its docked children.
            StackPanel stack = new StackPanel() { AutoSize = true, Margin = new Padding(indent * 16, 0, 0, 0), Padding = Padding.Empty };
            foreach (var child in children)
            {
                // Each child is docked to the top, so children are laid out vertically and stretch
                // to the stack's width.
                child.Dock = DockStyle.Top;
                // With fillHeight every margin on every child is cleared, removing gaps between
                // stacked controls.
                if (fillHeight)
                    child.Margin = Padding.Empty;
                stack.Controls.Add(child);
            }
            stack.AccessibleName = "VerticalPanel";
            return stack;
        }

        internal StackPanel Stack(int indent, params Control[] children)
        {
            return Stack(indent, false, children);
        }

        internal StackPanel Stack(bool fillHeight, params Control[] children)
        {
            return Stack(0, fillHeight, children);
        }

        internal StackPanel Stack(params Control[] children)
        {
            return Stack(0, false, children);
        }

        /// <summary>
        /// Builds one label-above editor per property, bound through ComponentProperty.Create to
        /// the property's component and name, and carrying the property's Dock value.
        /// </summary>
        protected Control Row(int indent, params PropertyInfo[] properties)
        {
            IList<TypedValueEditor> editors = new List<TypedValueEditor>();
            foreach (PropertyInfo info in properties)
            {
                TypedValueEditor propertyEditor = new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove,
                    info.Label, ComponentProperty.Create(info.Component, info.PropertyName))
                { Dock = info.Dock };
                editors.Add(propertyEditor);
            }

            // A single-row table with one column per editor; three properties give a 1x3 grid. An
            // empty argument list gives a 1x0 table.
            Control[,] table = new Control[1, editors.Count()];
            for (int i = 0; i < editors.Count(); ++i)
                table[0, i] = editors[i];

            // The grid is wrapped in a stack only to apply the indent, with Grid clearing the
            // grid's own margin by default.
            return Stack(
                indent,
                Grid(table)
            );
        }

        protected partial class PropertyInfo
        {
        }
    }
}
