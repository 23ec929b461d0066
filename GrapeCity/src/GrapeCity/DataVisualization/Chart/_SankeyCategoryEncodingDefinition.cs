/*
 * Describes a Sankey chart's category encoding as a pair of data fields, one for the source end of
 * each link and one for the target end. It lazily builds a grouping definition from those two
 * fields, adding a null-excluding filter when requested. Equality checks the base encoding
 * settings first, then both field definitions.
 */
using System;

namespace GrapeCity.DataVisualization.Chart
{
	public class _SankeyCategoryEncodingDefinition : _CategoryEncodingDefinition, ISankeyCategoryEncodingDefinition, ICategoryEncodingDefinition, IEncodingDefinition, IEquatable<IEncodingDefinition>
	{
		public _SankeyCategoryEncodingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition fromFieldDefinition, IDataFieldDefinition toFieldDefinition, bool excludeNulls, ISortDefinition sortDefinition, ISortDefinition dataSliceSortDefinition)
			: base(plotDefinition, excludeNulls, sortDefinition, dataSliceSortDefinition)
		{
			_fromFieldDefinition = fromFieldDefinition;
			_toFieldDefinition = toFieldDefinition;
			_sankeyGroupingDefinitionCache = null;
		}

		private ISankeyGroupingDefinition _sankeyGroupingDefinitionCache;

		private IDataFieldDefinition _fromField;

		private IDataFieldDefinition _toField;

		public IDataFieldDefinition _fromFieldDefinition
		{
			get { return this._fromField; }
			private set { this._fromField = value; }
		}

		public IDataFieldDefinition _toFieldDefinition
		{
			get { return this._toField; }
			private set { this._toField = value; }
		}

		/// <summary>
		/// The grouping is built on the first read and reused after that. This is consistent
		/// because the from and to fields, the only Sankey-specific inputs, are set only in the
		/// constructor.
		/// </summary>
		public ISankeyGroupingDefinition _sankeyGroupingDefinition => this._sankeyGroupingDefinitionCache == null ? (this._sankeyGroupingDefinitionCache = this._buildSankeyGroupingDefinition(this._plotDefinition, this._fromFieldDefinition, this._toFieldDefinition, this._excludeNulls, this._sortDefinition)) : this._sankeyGroupingDefinitionCache;

		public override bool equalsWith(IEncodingDefinition definition)
		{
			if (!base.equalsWith(definition))
				return false;
			// A definition that passes the base comparison but is not a Sankey category encoding
			// is reported as unequal.
			var t = default(ISankeyCategoryEncodingDefinition);
			if ((t = definition as ISankeyCategoryEncodingDefinition) == null)
				return false;
			// Both the from field and the to field must match; sharing only one end is not enough.
			return t._fromFieldDefinition.equalsWith(this._fromFieldDefinition) && t._toFieldDefinition.equalsWith(this._toFieldDefinition);
		}

		protected ISankeyGroupingDefinition _buildSankeyGroupingDefinition(IPlotDefinition plotDefinition, IDataFieldDefinition fromFieldDefinition, IDataFieldDefinition toFieldDefinition, bool excludeNulls, ISortDefinition sortDefinition)
		{
			// The filter is created only when nulls are excluded. It comes from the default
			// built-in category filter builders, resolved against the plot's plugin collection;
			// otherwise the grouping gets no filter.
			IFilter filter = excludeNulls
				? _BuildInCategoryFilterBuilderCollection._defaultBuildInFilterBuilders()._filter(null, plotDefinition._pluginCollection)
				: null;
			return new _SankeyGroupingDefinition(fromFieldDefinition, toFieldDefinition, null, filter);
		}
	}
}
