/*
 * Holds shared helpers for designer action pages and a generic variant that binds a page to a
 * designer. The helpers build TypedValueEditor controls with the label above the value and
 * optionally add them to the page's Controls. The generic ItemBasePage<T> is first wired up
 * through Attach, which stores the designer and builds the controls. Update later retargets those
 * existing editors to a different designer of the same type.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.TaskPanes.PropertiesPanels;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal abstract class ItemBasePage : DesignerActionPage
    {
        protected ItemBasePage(IServiceProvider serviceProvider, string helpKeyword = "") : base(serviceProvider, helpKeyword) { }

        /// <summary>
        /// TableLayoutContainer.Create arranges the given 2-D grid of editors, and the table is
        /// added to Controls after that.
        /// </summary>
        protected TableLayoutContainer AddTable(TypedValueEditor[,] editors)
        {
            var table = TableLayoutContainer.Create(ServiceProvider, editors);
            Controls.Add(table);
            return table;
        }

        protected void AddHeader(string heading)
        {
            this.Controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = heading });
        }

        protected TypedValueEditor AddEditor(string text, object value, string componentPropName)
        {
            var editor = CreateEditor(text, value, componentPropName);
            this.Controls.Add(editor);
            return editor;
        }

        /// <summary>
        /// This only creates the editor; AddEditor is the variant that also puts it on the page.
        /// </summary>
        protected TypedValueEditor CreateEditor(string text, object value, string componentPropName)
        {
            return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, text, value, componentPropName);
        }

        protected TypedValueEditor CreateEditor(string text, object value, string componentPropName, object component, string guiPropName)
        {
            return new TypedValueEditor(ServiceProvider, LayoutStyle.LabelAbove, text, value, componentPropName, component, guiPropName);
        }

        protected TypedValueEditor CreateEditor(string text, object value, Styles element)
        {
            // The enum member's name is used as the component property name, so Styles.X binds the
            // editor to a property named "X".
            string prop = element.ToString();
            return CreateEditor(text, value, prop);
        }
        protected TypedValueEditor AddEditor(string text, object value, Styles element)
        {
            var editor = CreateEditor(text, value, element);
            this.Controls.Add(editor);
            return editor;
        }
    }

    internal abstract class ItemBasePage<T> : ItemBasePage where T : ItemDesignerBase
    {
        protected ItemBasePage(IServiceProvider serviceProvider, string helpKeyword) : base(serviceProvider, helpKeyword)
        {
        }

        /// <summary>
        /// The return value is this page, so a caller can create, attach and use it in one
        /// expression.
        /// </summary>
        public DesignerActionPage Attach(T designer, bool addLayoutManager = true)
        {
            Designer = designer;
            // The StackLayoutManager goes into ComponentsToDispose, tying its lifetime to the
            // page's disposal.
            if (addLayoutManager)
                ComponentsToDispose.Add(new StackLayoutManager(this, ServiceProvider) { Direction = StackLayoutDirection.Vertical });

            using (new SuspendLayoutTransaction(this, true))
            {
                // InitializeControls adds the concrete page's controls for this designer.
                InitializeControls(Controls, designer);
            }
            // Attach creates controls every time it is called, so each page instance should be
            // attached only once.
            return this;
        }

        /// <summary>
        /// Update creates no controls; it only rebinds editors already on the page, such as those
        /// made by Attach.
        /// </summary>
        public void Update(T designer)
        {
            Designer = designer;
            // Editors are matched by property name, so an editor bound to "Value" on the old
            // designer becomes ComponentProperty.Create(newDesigner, "Value"). Editors whose
            // property is not browsable keep their old binding.
            foreach (var editor in Controls.OfType<TypedValueEditor>().Where(e => e.ComponentProperty.Property.IsBrowsable))
            {
                editor.ComponentProperty = ComponentProperty.Create(designer, editor.ComponentProperty.Property.Name);
            }
            // Editors held inside TableLayoutContainers are not direct children of Controls, so
            // they are collected separately through each table's Items.
            foreach (var editor in Controls.OfType<TableLayoutContainer>().SelectMany(f => f.Items).Where(g => g.ComponentProperty.Property.IsBrowsable))
            {
                editor.ComponentProperty = ComponentProperty.Create(designer, editor.ComponentProperty.Property.Name);
            }
        }

    }
}
