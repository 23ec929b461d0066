/*
 * Property-grid designers that expose a data region's dataset parameters, and for a banded list
 * also its filters, as editable properties in the Data category. Each designer keeps the component
 * it was built for and registers its properties through AddProperty, naming itself as the owner of
 * each property. DatasetParameterCollection wraps the component's own DataSetParameters list and
 * pairs each Parameter with a DatasetParameterDesigner, which in turn exposes that parameter's
 * Name and Value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.Resources.Ddr;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools.SmartPanelUITypeEditors;
using GrapeCity.ActiveReports.PageReportModel;
using Parameter = GrapeCity.ActiveReports.PageReportModel.Parameter;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
	/// <summary>
	/// Works for any DataRegion type; BandedListComponent has its own designer below because it
	/// adds a Filters property.
	/// </summary>
	internal sealed class DatasetParametersDesigner<T> : ItemDesignerBase, IItemDesigner<T> where T : DataRegion
	{
		public T Component { get; private set; }

		public DatasetParametersDesigner(T component)
		{
			if (component == null)
				throw new ArgumentNullException(nameof(component));
			Component = component;
			Site = component.Site;

			// The collection is built over the component's DataSetParameters list rather than a
			// copy of it.
			DatasetParameters = new DatasetParameterCollection(component.DataSetParameters);

			this.AddProperty(this, p => p.DatasetParameters,
				Categories.Data,
				new DisplayNameAttribute(Resources.PropertyDataSetParameters),
				new DescriptionAttribute(Resources.PropertyDataSetParametersDescription));
		}

		public DatasetParameterCollection DatasetParameters { get; private set; }
	}

	internal sealed class BandedListDatasetParametersDesigner : ItemDesignerBase, IItemDesigner<BandedListComponent>
	{
		public BandedListComponent Component { get; private set; }

		public BandedListDatasetParametersDesigner(BandedListComponent component)
		{
			if (component == null)
				throw new ArgumentNullException(nameof(component));
			Component = component;
			Site = component.Site;

			DatasetParameters = new DatasetParameterCollection(component.DataSetParameters);

			// ToList builds a new List holding the filters the component has at construction.
			Filters = component.Filters.ToList();

			this.AddProperty(this, p => p.DatasetParameters,
				Categories.Data,
				new DisplayNameAttribute(Resources.PropertyDataSetParameters),
				new DescriptionAttribute(Resources.PropertyDataSetParametersDescription));

			// The editor attribute attaches FiltersUiTypeEditor as the UITypeEditor used to edit
			// this list.
			this.AddProperty(this, p => p.Filters,
				Categories.Data,
				new EditorAttribute(typeof(FiltersUiTypeEditor<CustomReportItem>), typeof(System.Drawing.Design.UITypeEditor)),
				new DisplayNameAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyFilters),
				new DescriptionAttribute(GrapeCity.ActiveReports.Design.Resources.CommonResources.PropertyFiltersDescription));
		}

		public DatasetParameterCollection DatasetParameters { get; private set; }

		public List<Filter> Filters { get; private set; }
	}

	internal sealed class DatasetParameterDesigner : ItemDesignerBase, IItemDesigner<Parameter>
	{
		public Parameter Component { get; private set; }

		public DatasetParameterDesigner(Parameter component)
		{
			Component = component;

			// Both properties are registered on the Parameter itself, so edits go straight to the
			// model object.
			this.AddProperty(Component, p => p.Name,
				new DisplayNameAttribute(Resources.PropertyDatasetParameterName),
				new DescriptionAttribute(Resources.PropertyDatasetParameterNameDescription)
			);
			this.AddProperty(Component, p => p.Value,
				new DisplayNameAttribute(Resources.PropertyDatasetParameterValue),
				new DescriptionAttribute(Resources.PropertyDatasetParameterValueDescription)
			);
		}
	}

	internal sealed class DatasetParameterCollection : DesignCollection<Parameter, DatasetParameterDesigner>
	{
		/// <summary>
		/// New items get a name from GetNextName, which is handed each existing designer's
		/// parameter name to work from.
		/// </summary>
		protected override Parameter CreateItem(Type itemType)
		{
			return new Parameter
			{
				Name = GetNextName(by => by.Component.Name)
			};
		}

		/// <summary>
		/// Initialize is given the component's list, which is what the collection's items are taken
		/// from.
		/// </summary>
		public DatasetParameterCollection(IList<Parameter> component)
		{
			Initialize(component);
		}
	}
}
