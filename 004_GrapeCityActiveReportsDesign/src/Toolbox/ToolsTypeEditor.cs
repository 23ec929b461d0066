using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.Toolbox {
    /// <summary>
    /// Specifies an editor for the <see cref="ToolsCollection"/> type collection.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public class ToolsTypeEditor : CollectionEditor {
        /// <summary>
        /// Only these two tool types appear in the editor's add list, and the array is returned
        /// directly rather than copied.
        /// </summary>
        private Type[] types = new Type[] { typeof(Button), typeof(LinkButton) };

        /// <summary>
        /// Initializes a new instance of the <see cref="ToolsTypeEditor"/> class using the specified collection type.
        /// </summary>
        /// <param name="type">A System.Type that represents the type of the collection for this editor to edit.</param>
        public ToolsTypeEditor(Type type) : base(type) { }

        /// <summary>
        /// Gets the data types that this collection editor can contain
        /// </summary>
        /// <returns>An array of available data item types</returns>
        protected override Type[] CreateNewItemTypes() {
            return types;
        }

        /// <summary>
        /// Overrides the default method to handle creating the item
        /// </summary>
        /// <param name="type">The type of tool to create</param>
        protected override object CreateInstance(Type type) {
            // Defers to the base class, so the new tool is created the same way the base class
            // creates any item.
            return base.CreateInstance(type);
        }

        /// <summary>
        /// See <see cref="CollectionEditor.GetEditStyle(ITypeDescriptorContext)"/>.
        /// </summary>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context) {
            // A modal dialog is offered only when there is an instance being edited. Without a
            // context or an instance, the base class decides the edit style.
            if (context != null)
                if (context.Instance != null)
                    return UITypeEditorEditStyle.Modal;
            return base.GetEditStyle(context);
        }
    }
}
