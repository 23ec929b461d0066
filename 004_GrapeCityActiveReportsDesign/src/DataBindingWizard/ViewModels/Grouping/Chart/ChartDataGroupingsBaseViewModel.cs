/*
 * Supplies the two ISchemaField implementations that the chart grouping view models use. One is a
 * named placeholder whose data type is object. The other is a wrapper that copies a source field
 * name and type from FieldSettings. The placeholder's shared instance, None, stands for "no
 * grouping", and the categories view model compares GroupBy against it with != on the interface
 * type, which compares references.
 */
using System;

using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Chart;
using GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.DataRegion.Table;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.DataBindingWizard.ViewModels.Grouping.Chart
{
    internal class ChartDataGroupingsBaseViewModel : ActiveModel
    {
        internal sealed class SchemaField : ISchemaField
        {
            /// <summary>
            /// The constructor is private, so this is the only placeholder instance. Its name comes
            /// from a resource string, so it shows as the None entry in field lists.
            /// </summary>
            public static ChartDataGroupingsBaseViewModel.SchemaField None = new ChartDataGroupingsBaseViewModel.SchemaField(DataBindingWizardResources.NoneValue);
            private SchemaField(string name)
            {
                Name = name;
            }

            public string Name { get; }
            public Type DataType { get; } = typeof(object);
        }

        internal sealed class ChartSchemaField : ISchemaField
        {
            /// <summary>
            /// Name and DataType are copied once here, so later changes to the FieldSettings are
            /// not reflected.
            /// </summary>
            public ChartSchemaField(FieldSettings fieldSettings)
            {
                Name = fieldSettings.SourceFieldName;
                DataType = fieldSettings.Type;
            }

            public string Name { get; }
            public Type DataType { get; }
        }
    }
}
