/*
 * Holds the settings of one built legend: the plot it belongs to, the legend type, a visual type
 * string, the label, an optional format and the builder of its data model. Every value is set in
 * the constructor, and only the plot definition can be replaced afterwards. Two definitions count
 * as equal when they are the same object, or when both are _LegendEncodingDefinition instances
 * that hold the same plot definition reference. Interface queries are passed on to the plot
 * definition.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Dynamic;
using GrapeCity.DataVisualization.TypeScript;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;


namespace GrapeCity.DataVisualization.Chart
{
	public class _LegendEncodingDefinition: ILegendDefinition, IEquatable<ILegendDefinition>, IQueryInterface
	{
		public IPlotDefinition _plotDefinition
		{
			get
			{
				return this.plotDefinitionValue;
			}
			set
			{
				this.plotDefinitionValue = value;
			}
		}
		public GrapeCity.DataVisualization.Options.LegendType _legendType
		{
			get
			{
				return this.legendTypeValue;
			}private set
			{
				this.legendTypeValue = value;
			}
		}
		public string _legendVisualType
		{
			get
			{
				return this.legendVisualTypeValue;
			}private set
			{
				this.legendVisualTypeValue = value;
			}
		}
		private IPlotDefinition plotDefinitionValue;

		private GrapeCity.DataVisualization.Options.LegendType legendTypeValue;

		private string legendVisualTypeValue;
		public string _label
		{
			get
			{
				return this.labelValue;
			}private set
			{
				this.labelValue = value;
			}
		}
		private string labelValue;
		public string _format
		{
			get
			{
				return this.formatValue;
			}private set
			{
				this.formatValue = value;
			}
		}
		private string formatValue;
		public ILegendDataModelBuilder _legendDataModelBuilder
		{
			get
			{
				return this.legendDataModelBuilderValue;
			}private set
			{
				this.legendDataModelBuilderValue = value;
			}
		}
		private ILegendDataModelBuilder legendDataModelBuilderValue;
		/// <summary>
		/// The format is optional and stays null when the caller omits it.
		/// </summary>
		public _LegendEncodingDefinition(IPlotDefinition plotDefinition, GrapeCity.DataVisualization.Options.LegendType legendType, string legendVisualType, string label, ILegendDataModelBuilder legendDataModelBuilder, string format = null)
		{
			(this)._plotDefinition = (plotDefinition);
			(this)._legendType = (legendType);
			(this)._legendVisualType = (legendVisualType);
			(this)._label = (label);
			(this)._legendDataModelBuilder = (legendDataModelBuilder);
			(this)._format = (format);
		}
		public virtual bool equalsWith(ILegendDefinition definition)
		{
			if((object)this == (object)definition)
				return true;
			if(definition is _LegendEncodingDefinition)
			{
				// Only the plot reference is compared, so a color legend and a shape legend on the
				// same plot count as equal; type, label and format are ignored.
				if((object)(this)._plotDefinition != (object)definition._plotDefinition)
					return false;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Lookups go straight to the plot definition, so a null _plotDefinition throws a
		/// NullReferenceException here.
		/// </summary>
		public IQueryInterface queryInterface(string name)
		{
			return (this)._plotDefinition.queryInterface(name);
		}
	}
}
