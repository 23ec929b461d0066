/*
 * Hides EnableToggles from a property grid when the settings shown have Pagination on, which
 * matches the renderer dropping toggles for paginated output.
 */
using System;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Export.Excel.Page;

namespace GrapeCity.ActiveReports.Export.Excel.DDR.ExcelRenderingExtension
{
    internal sealed class ExcelRenderingExtensionSettingsConverter : ExpandableObjectConverter
    {
        public override PropertyDescriptorCollection GetProperties(
            ITypeDescriptorContext context, object value, Attribute[] attributes)
        {
            var props = base.GetProperties(context, value, attributes);

            // Null or any other value type gets the base list unchanged.
            if (value is ExcelRenderingExtensionSettings s && s.Pagination)
            {
                return new PropertyDescriptorCollection(
                    props.Cast<PropertyDescriptor>()
                        .Where(pd => pd.Name != nameof(ExcelRenderingExtensionSettings.EnableToggles))
                        .ToArray());
            }

            return props;
        }
    }
}
