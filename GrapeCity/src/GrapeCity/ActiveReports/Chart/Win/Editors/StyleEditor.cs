using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Win.Styling;

namespace GrapeCity.ActiveReports.Chart.Win.Editors
{
    /// <summary>
    /// Provides a style editor that allows user to pick a specific ChartStyle.
    /// </summary>
    [Browsable(false)]
    [EditorBrowsable(EditorBrowsableState.Never)]
    public sealed class StyleEditor : UITypeEditor
    {
        private IWindowsFormsEditorService mEditorService = null;

        /// <summary>
        /// Gets the editing style.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that can be used to gain additional context information.</param>
        /// <returns>
        /// A value indicating the editing style.
        /// </returns>
        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            // Without a component instance there is nothing to edit, so the base style (no
            // drop-down) is returned.
            if (context != null && context.Instance != null)
            {
                return UITypeEditorEditStyle.DropDown;
            }
            return base.GetEditStyle(context);
        }

        /// <summary>
        /// Edits the specified property with the UI presented by this instance.
        /// </summary>
        /// <param name="context">An <see cref="T:System.ComponentModel.ITypeDescriptorContext" /> that can be used to gain additional context information.</param>
        /// <param name="provider">A service provider object through which editing services can be obtained.</param>
        /// <param name="value">An instance of the value being edited.</param>
        /// <returns>
        /// The object that results from editing the specified <paramref name="value" />.
        /// </returns>
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // Missing context, instance, provider or editor service returns the value unchanged.
            if (context != null && context.Instance != null && provider != null)
            {
                mEditorService = (IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
                if (mEditorService != null)
                {
                    Type valueType = null;
                    if (value != null)
                    {
                        valueType = value.GetType();
                    }
                    else
                    {
                        // With a null value the runtime type is unknown, so the declared property
                        // type picks the converter and the list of choices.
                        valueType = context.PropertyDescriptor.PropertyType;
                    }

                    StyleEditorControl mEditorControl = new StyleEditorControl();

                    // Allows edit custom properties by adding null to poss. values
                    if (context.Instance is CustomProperties)
                    {
                        // Only for custom properties is null offered as a choice, letting the user
                        // clear the value.
                        mEditorControl.ShouldAddNullToAvailableValues = true;
                    }

                    mEditorControl.Type = valueType;
                    mEditorControl.ObjectValue = value;
                    // The current value is shown as its converter's string form, so the same
                    // converter must round-trip it in ConvertFrom below.
                    mEditorControl.Value = (string)TypeDescriptor.GetConverter(valueType)
                                                                 .ConvertTo(value, typeof(string));
                    // Closing the drop-down on the first change makes a single pick end the edit;
                    // the service field is checked because it is reassigned on each edit.
                    mEditorControl.ValueChanged += (o, e) => { if (mEditorService != null) mEditorService.CloseDropDown(); };
                    mEditorService.DropDownControl(mEditorControl);
                    // The drop-down blocks until it closes, so Value here is the user's choice or,
                    // if dismissed, the text set before opening; picking the custom item keeps the
                    // original value untouched.
                    if (mEditorControl.Value != StyleManager.ItemCustom)
                    {
                        value = TypeDescriptor.GetConverter(valueType).ConvertFrom(context, System.Globalization.CultureInfo.CurrentCulture, mEditorControl.Value);
                    }           
                }
            }
            return value;
        }
    }
}
