/*
 * Base type for the chart panel view models, carrying two nested ISchemaField implementations: a
 * shared "none" placeholder typed as object, and a field built from FieldSettings.
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ChartFieldContext : ActiveModel
	{
		internal sealed class NoneField : ISchemaField
		{
			public string Name { get; }
			public Type DataType { get; } = typeof(object);

			private NoneField(string name)
			{
				Name = name;
			}

			/// <summary>
			/// Single shared instance behind a private constructor; callers compare against it by
			/// reference.
			/// </summary>
			public static NoneField None = new NoneField(DataBindingWizardResources.NoneValue);
		}

		internal sealed class SettingsSchemaField : ISchemaField
		{
			public string Name { get; }
			public Type DataType { get; }

			public SettingsSchemaField(FieldSettings fieldSettings)
			{
				Name = fieldSettings.SourceFieldName;
				DataType = fieldSettings.Type;
			}
		}
	}
}
