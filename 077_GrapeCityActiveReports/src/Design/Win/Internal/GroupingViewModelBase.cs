/*
 * Base class for grouping view models. It supplies NoneSchemaField, a single shared field typed as
 * object whose name is the localized None text and which stands for "no grouping".
 */
using System;
using GrapeCity.ActiveReports.Design.DataBindingWizard;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.Viewer.Common.Model;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class GroupingViewModelBase : ActiveModel
	{
		internal class NoneSchemaField : ISchemaField
		{
			#region Properties

			public string Name { get; }

			public Type DataType { get; } = typeof( object );

			#endregion

			#region Fields

			public static NoneSchemaField None = new NoneSchemaField( DataBindingWizardResources.NoneValue );

			#endregion

			#region Constructors

			/// <summary>
			/// The constructor is private, so None is the only instance and reference comparisons
			/// against it identify it.
			/// </summary>
			private NoneSchemaField( string name )
			{
				Name = name;
			}

			#endregion
		}
	}
}
