/*
 * Builds a designer action panel's layout from small factory helpers. Header, Label, Radio, Editor
 * and CheckBox each create one control and hand it the service provider given to the constructor.
 * Row, Stack, Grid and Category nest those controls into containers: Stack docks each child to the
 * top, Row places children side by side in an EditorGroupBase, and Grid wraps a two-dimensional
 * array in a table layout. An indent level becomes a left margin of 16 pixels per level, so an
 * indent of 2 gives 32.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.Win.Internal;
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls
{
    [ToolboxItem(false)]
    public partial class DesignerActionPanel : Panel
    {

        public DesignerActionPanel(IServiceProvider serviceProvider)
        {
            // Rejecting null here keeps every factory below from passing a null provider into the
            // controls it creates.
            ServiceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));
        }

        protected IServiceProvider ServiceProvider { get; }

        internal ControlGroupHeadingLabel Header(string text)
        {

            ControlGroupHeadingLabel header = new ControlGroupHeadingLabel(ServiceProvider);
            header.Text = text;

            return header;
        }

        internal TypedValueEditor Editor(object controls, string editorName, string label)
        {
            // Editor and CheckBox differ only in layout style: LabelAbove shows the label over the
            // editor, while NoLabel passes the label text without a separate label above.
            return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, label, controls, editorName);
        }

        internal TypedValueEditor CheckBox(object controls, string editorName, string label)
        {
            return new TypedValueEditor(ServiceProvider, LayoutStyle.NoLabel, label, controls, editorName);
        }

        protected LabelEx Label(string text, bool autoSize = false)
        {
            // Zero padding and margin let the label sit flush with its neighbours; when autoSize
            // is left false, the label keeps a fixed size rather than fitting its text.
            var label = new LabelEx(ServiceProvider, null)
            {
                Text = text,
                Padding = Padding.Empty,
                Margin = Padding.Empty,
                AutoSize = autoSize
            };
            return label;
        }

        protected RadioButtonEx Radio(string text, bool autoSize = false)
        {
            var label = new RadioButtonEx(ServiceProvider)
            {
                Text = text,
                AutoSize = autoSize
            };
            return label;
        }

        /// <summary>
        /// Control content of the same level.
        /// </summary>
        internal EditorGroupBase Row(int indent, bool dirty, params Control[] controls)
        {
            var result = new EditorGroupBase()
            {
                Margin = new Padding(indent * 16, 0, 0, 0),
                Padding = Padding.Empty
            };
            for (int i = 0; i < controls.Length; i++)
            {
                var control = controls[i];
                // When dirty is set, only the outer edges of the row are trimmed. The first
                // control loses its left, top and bottom margins, and the last loses its right,
                // top and bottom ones. Middle controls keep their margins. With a single control
                // only the first branch runs, so its right margin stays.
                if (dirty)
                {
                    if (i == 0)
                    {
                        control.Margin = new Padding(0, 0, control.Margin.Right, 0);
                    }
                    else if (i == controls.Length - 1)
                    {
                        control.Margin = new Padding(control.Margin.Left, 0, 0, 0);
                    }
                }
                result.Controls.Add(control);
            }
            return result;
        }

        internal EditorGroupBase Row(params Control[] controls)
        {
            // These overloads default to no indent and leave the children's margins untouched.
            return Row(0, false, controls);
        }

        internal EditorGroupBase Row(bool dirty, params Control[] controls)
        {
            return Row(0, dirty, controls);
        }

        /// <summary>
        /// Two containers - header and its content.
        /// </summary>
        internal Control Category(string text, params Control[] controls)
        {
            // The content stack is indented one level (16 pixels) and placed below the heading,
            // and both sit in an outer stack.
            return Stack(Header(text), Stack(1, controls));
        }

        protected Control Grid(Control[,] controls, bool clearMargin = true)
        {
            var grid = TableLayoutContainer.Create(ServiceProvider, controls);
            grid.Padding = Padding.Empty;
            // Padding is always cleared, but the margin is cleared only on request, so callers can
            // keep the table's default spacing.
            if (clearMargin)
            {
                grid.Margin = Padding.Empty;
            }
            return grid;
        }

        /// <summary>
        /// Dock each control in a stack one above the other.
        /// </summary>
        internal DesignerPanelBase Stack(int indent, bool dirty, params Control[] controls)
        {
            var stack = new DesignerPanelBase()
            {
                AutoSize = true,
                Margin = new Padding(indent * 16, 0, 0, 0),
                Padding = Padding.Empty
            };
            foreach (var control in controls)
            {
                control.Dock = DockStyle.Top;
                // Unlike Row, dirty here clears every side of each child's margin, not just the
                // outer edges.
                if (dirty)
                {
                    control.Margin = Padding.Empty;
                }
                stack.Controls.Add(control);
            }
            return stack;
        }

        internal DesignerPanelBase Stack(int indent, params Control[] controls)
        {
            return Stack(indent, false, controls);
        }

        internal DesignerPanelBase Stack(bool dirty, params Control[] controls)
        {
            return Stack(0, dirty, controls);
        }

        internal DesignerPanelBase Stack(params Control[] controls)
        {
            return Stack(0, false, controls);
        }

        protected Control Row(int indent, params PropertyInfo[] properties)
        {
            List<TypedValueEditor> editorControls = new List<TypedValueEditor>();

            // Each PropertyInfo is resolved to a ComponentProperty from its component and property
            // name, and its editor takes the entry's label and dock style.
            foreach (var componentProperty in properties)
            {
                var component = componentProperty.Component;
                var prop = ComponentProperty.Create(component, componentProperty.PropertyName);
                editorControls.Add(new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, componentProperty.Label, prop) { Dock = componentProperty.Dock });
            }

            // Builds a matrix of one row with a column per editor; three properties give a 1 by 3
            // array.
            var editorMatrix = new Control[1, editorControls.Count()];
            for (var i = 0; i < editorControls.Count(); i++)
            {
                editorMatrix[0, i] = editorControls[i];
            }

            // The grid keeps its default clearMargin, so its margin is zeroed before the indented
            // stack wraps it.
            return Stack(indent, Grid(editorMatrix));
        }

        protected partial class PropertyInfo
        {
            /// <summary>
            /// Has an empty body; Row reads Component, PropertyName, Label and Dock from each
            /// instance.
            /// </summary>
            public PropertyInfo()
            {
            }
        }
    }
}
