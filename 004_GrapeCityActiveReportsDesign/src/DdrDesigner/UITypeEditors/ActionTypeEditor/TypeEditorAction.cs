/*
 * Abstract named editing action: each subclass implements EditValue, which receives the descriptor
 * context, a service provider and the current value, and returns the edited value.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.UITypeEditors.ActionTypeEditor
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class TypeEditorAction
    {
        public string Name { get; private set; }

        protected TypeEditorAction(string name)
        {
            Name = name;
        }

        public abstract object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value);
    }
}
