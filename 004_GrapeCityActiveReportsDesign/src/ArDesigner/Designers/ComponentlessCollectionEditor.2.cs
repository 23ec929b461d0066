/*
 * Collection editors build chart areas and legends without registering them as designer
 * components. A modal font editor converts between the dialog's System.Drawing.Font and the
 * report's FontWrapper. A TextBox subclass raises a SelectionChanged event after mouse and
 * keyboard input that may change the selection.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Security.Permissions;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
    internal class ComponentlessCollectionEditor : CollectionEditor
    {
        public ComponentlessCollectionEditor(Type type) : base(type)
        {
        }

        /// <summary>
        /// Creates items with their public parameterless constructor through Activator, in place of
        /// the base CollectionEditor's creation path.
        /// </summary>
        protected override object CreateInstance(Type itemType)
        {
            return Activator.CreateInstance(itemType);
        }
    }

    internal sealed class ChartAreasEditor : ComponentlessCollectionEditor
    {
        public ChartAreasEditor(Type type)
            : base(type)
        { }

        protected override object CreateInstance(Type itemType)
        {
            // Every new item is a ChartArea created with a true argument, whatever itemType is
            // requested.
            return new GrapeCity.ActiveReports.Chart.ChartArea(true);
        }

        /// <summary>
        /// Item.Destroy(true) runs before base removal here. LegendsEditor does the reverse order
        /// and passes false.
        /// </summary>
        protected override void DestroyInstance(object instance)
        {
            var item = instance as Chart.Item;
            if (item != null)
            { item.Destroy(true); }

            base.DestroyInstance(instance);
        }
    }

    internal sealed class LegendsEditor : ComponentlessCollectionEditor
    {
        public LegendsEditor(Type type)
            : base(type)
        { }

        protected override void DestroyInstance(object instance)
        {
            base.DestroyInstance(instance);
            if (instance is Chart.Item)
            {
                ((Chart.Item)instance).Destroy(false);
            }
        }
    }

    [EditorBrowsable(EditorBrowsableState.Never)]
    public partial class ReportControlDesignerWithFont : ReportControlDesigner
    {
        [EditorBrowsable(EditorBrowsableState.Never)]
        [System.Security.SecurityCritical]
        [SecurityPermission(SecurityAction.Demand, Flags = SecurityPermissionFlag.UnmanagedCode)]
        [PermissionSet(SecurityAction.InheritanceDemand, Name = "FullTrust")]
        internal sealed partial class FontWrapperTypeEditor : UITypeEditor
        {
            /// <summary>
            /// One FontDialog is created on first use and reused by every later edit on this editor
            /// instance.
            /// </summary>
            public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
            {
                if (_fontDialog == null)
                {
                    _fontDialog = new System.Windows.Forms.FontDialog();
                }

                // The dialog gets a separate copy of the wrapped font. When value is not a
                // FontWrapper, the dialog keeps whatever font it last held.
                var wrapper = value as FontWrapper;
                if (wrapper != null)
                {
                    _fontDialog.Font = new System.Drawing.Font(wrapper.Font.Name, wrapper.Font.Size, wrapper.Font.Style,
                                                                wrapper.Font.Unit, wrapper.Font.GdiCharSet, wrapper.Font.GdiVerticalFont);
                }

                // Cancelling returns the original value unchanged. OK builds a new FontWrapper
                // around a Document.Drawing.Font copied from the dialog.
                if (_fontDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    var font = _fontDialog.Font;
                    value = new FontWrapper(new Document.Drawing.Font(font.Name, font.Size, font.Style, font.Unit, font.GdiCharSet, font.GdiVerticalFont));
                }
                return value;
            }

            /// <summary>
            /// Modal tells the property grid to show a button that opens this editor's dialog.
            /// </summary>
            public override System.Drawing.Design.UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
            {
                return UITypeEditorEditStyle.Modal;
            }
        }
    }

    /// <summary>
    /// Raises SelectionChanged after a left-button press, a mouse move while the left button is
    /// held, and any key press. Each event runs after the base handler, so listeners see the
    /// updated selection. Mouse-up and selection changes made in code raise nothing.
    /// </summary>
    internal sealed class SelectionTextBox : System.Windows.Forms.TextBox
    {
        public event EventHandler SelectionChanged;

        protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (this.SelectionChanged != null)
                {
                    this.SelectionChanged(this, EventArgs.Empty);
                }
            }
        }

        protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button == System.Windows.Forms.MouseButtons.Left)
            {
                if (this.SelectionChanged != null)
                {
                    this.SelectionChanged(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Every key raises the event, even ones that do not move the caret.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (this.SelectionChanged != null)
            {
                this.SelectionChanged(this, EventArgs.Empty);
            }
        }
    }
}
