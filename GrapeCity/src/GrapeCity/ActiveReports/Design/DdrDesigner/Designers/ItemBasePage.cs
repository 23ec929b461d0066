/*
 * Base pages for item smart panels, giving subclasses helpers to build and place property editors,
 * headings and tables of editors. The non-generic class holds the helpers, and each Add method
 * creates a control through the matching Create method and appends it to Controls. The generic
 * class ties a page to a designer: Attach stores the designer, optionally sets up vertical
 * stacking and has the subclass fill in the controls. Update later points the existing editors at
 * another designer without rebuilding them.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
    internal abstract class ItemBasePage : DesignerActionPage
    {
        protected ItemBasePage(IServiceProvider serviceProvider, string helpTopic = "") : base(serviceProvider, helpTopic)
        { }

        /// <summary>
        /// Builds a table container from a two-dimensional grid of editors, appends it and returns
        /// it; Update later reaches the editors inside it through its Items.
        /// </summary>
        protected TableLayoutContainer AddTable(TypedValueEditor[,] editors)
        {
            var panel = TableLayoutContainer.Create(ServiceProvider, editors);
            Controls.Add(panel);
            return panel;
        }

        protected void AddHeader(string text)
        {
            Controls.Add(new ControlGroupHeadingLabel(ServiceProvider) { Text = text });
        }

        protected TypedValueEditor AddEditor(string labelText, object component, string propertyName)
        {
            TypedValueEditor editor = CreateEditor(labelText, component, propertyName);
            Controls.Add(editor);
            return editor;
        }

        protected TypedValueEditor CreateEditor(string labelText, object component, string propertyName)
        {
            return new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, labelText, component, propertyName);
        }

        protected TypedValueEditor CreateEditor(string labelText, object component, string propertyName, 
            object bindingComponent, string bindingMemberName)
        {
            return new TypedValueEditor(this.ServiceProvider, LayoutStyle.LabelAbove, labelText, component, 
                propertyName, bindingComponent, bindingMemberName);
        }

        /// <summary>
        /// The enum member's name is used as the property name, so each Styles value must be
        /// spelled exactly like the property it edits.
        /// </summary>
        protected TypedValueEditor CreateEditor(string labelText, object component, Styles property)
        {
            var propertyName = property.ToString();
            return CreateEditor(labelText, component, propertyName);
        }

        protected TypedValueEditor AddEditor(string labelText, object component, Styles property)
        {
            TypedValueEditor editor = CreateEditor(labelText, component, property);
            Controls.Add(editor);
            return editor;
        }
    }

    /// <summary>
    /// Represents base class for ActiveReports item primitive pages.
    /// </summary>
    internal abstract class ItemBasePage<T> : ItemBasePage where T : ItemDesignerBase
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceProvider">The service provider.</param>
        /// <param name="helpTopic">The help topic.</param>
        protected ItemBasePage(IServiceProvider serviceProvider, string helpTopic) : base(serviceProvider, helpTopic)
        { }

        /// <summary>
        /// Set by Attach and by Update, and null until Attach has run, so subclasses should read it
        /// only after attaching.
        /// </summary>
        protected T Designer { get; private set; }

        /// <summary>
        /// Initializes the controls.
        /// </summary>
        /// <param name="collection">Controls collection.</param>
        /// <param name="item">Report item.</param>
        protected abstract void InitializeControls(Control.ControlCollection collection, T item);

        /// <summary>
        /// Stores the designer first so that InitializeControls can read Designer. If asked, it
        /// then adds a vertical StackLayoutManager held in ComponentsToDispose, so that it is
        /// disposed with the page. Controls are created while layout is suspended. Each call adds
        /// another layout manager and another set of controls, and the page itself is returned.
        /// </summary>
        public DesignerActionPage Attach(T designer, bool withLayoutManager = true)
        {
            Designer = designer;
            if (withLayoutManager)
                ComponentsToDispose.Add(new Design.Controls.StackLayoutManager(this, ServiceProvider) 
                { Direction = Design.Controls.StackLayoutDirection.Vertical });
            
            using (new Design.Controls.SuspendLayoutTransaction(this))
            {
                InitializeControls(Controls, designer);
            }
            return this;
        }

        /// <summary>
        /// Rebinds the current editors to a new designer without recreating them: each editor whose
        /// property is browsable gets a new ComponentProperty with the same property name, created
        /// on the designer. Editors for non-browsable properties keep their old binding, and no
        /// controls are added or removed.
        /// </summary>
        public void Update(T designer)
        {
            Designer = designer;
            foreach (TypedValueEditor control in Controls.OfType<TypedValueEditor>().Where(cd => cd.ComponentProperty.Property.IsBrowsable))
            {
                control.ComponentProperty = ComponentProperty.Create(designer, control.ComponentProperty.Property.Name);
            }
            // Editors placed in tables are not direct children of the page, so they are found
            // through each TableLayoutContainer's Items; editors nested in any other kind of
            // container are not rebound.
            foreach (TypedValueEditor control in Controls.OfType<TableLayoutContainer>()
                .SelectMany(ce => ce.Items).Where(cg => cg.ComponentProperty.Property.IsBrowsable))
            {
                control.ComponentProperty = ComponentProperty.Create(designer, control.ComponentProperty.Property.Name);
            }
        }
    }
}
