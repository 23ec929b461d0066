/*
 * Supplies map shapes paired with the layer data that belongs to each one. Each member of the
 * spatial scope whose spatial field evaluates to a GeoShape is matched to a layer scope member
 * through a DataScopeLookup keyed on the binding expressions. The result wraps both members'
 * evaluators. The constructor defers all work into Lazy values, so scopes are enumerated and
 * evaluated only on the first read of Data, and only once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class LayerSpatialDataProvider : ISpatialDataProvider
	{
		public LayerSpatialDataProvider(IEnumerable<MapBindingFieldPair> bindingFieldPairs, IDataScopeInternal spatialScope, IDataScopeInternal layerScope, ExpressionInfo spatialFieldName, IEnumerable<string> fieldNames)
		{
			if (bindingFieldPairs == null)
			{
				throw new ArgumentNullException("bindingFieldPairs");
			}
			List<ExpressionInfo> fieldBindings = (from o in bindingFieldPairs
				select o.BindingExpression).ToList<ExpressionInfo>();
			this.scopeLookup = new Lazy<DataScopeLookup>(() => new DataScopeLookup(layerScope, fieldBindings), true);
			this.lazyFieldNames = new Lazy<string[]>(() => fieldNames.ToArray<string>());
			// A constant spatial field name becomes a field reference expression; for example, Geo
			// becomes =Fields!Geo.Value. A non-constant name is used as the expression itself.
			ExpressionInfo fieldTemplate = spatialFieldName != null && spatialFieldName.IsConstant ? ("=" + LayerSpatialDataProvider.ToFieldReference((string)spatialFieldName)) : spatialFieldName;
			this.spatialData = new Lazy<IItemCollection<SpatialData>>(delegate()
			{
				// Without a spatial field name there are no shapes at all.
				if (string.IsNullOrEmpty((string)spatialFieldName))
				{
					return Enumerable.Empty<SpatialData>().ToItemCollection<SpatialData>();
				}
				return this.EnumerateSpatialData(spatialScope, fieldBindings, fieldTemplate, this.lazyFieldNames).ToItemCollection<SpatialData>();
			}, true);
		}

		public IEnumerable<SpatialData> Data
		{
			get
			{
				return this.spatialData.Value;
			}
		}

		private IEnumerable<SpatialData> EnumerateSpatialData(IDataScopeInternal scope, IEnumerable<ExpressionInfo> bindings, ExpressionInfo template, Lazy<string[]> names)
		{
			// Each binding is evaluated against the spatial member in the same order
			// DataScopeLookup used for layer members, so equal values produce an equal ScopeKey.
			// The third SpatialData argument records whether the lookup returned a scope.
			return (from matrix in DataScopeLookup.GetScopeMembers(scope)
			let fieldExps = bindings.ToList<ExpressionInfo>()
			let spatialEvaluator = matrix
			let shape = spatialEvaluator.Evaluate(template) as GeoShape
			where shape != null
			let lookupMatrix = this.scopeLookup.Value.Lookup(new ScopeKey((from e in fieldExps
			select spatialEvaluator.Evaluate(e)).ToArray<object>()))
			select new SpatialData(shape, LayerSpatialDataProvider.CreateEvaluator(names, spatialEvaluator, lookupMatrix), lookupMatrix != null)).AsEnumerable<SpatialData>();
		}

		private static IExpressionEvaluatorService CreateEvaluator(Lazy<string[]> fieldNames, IExpressionEvaluatorService spatialEvaluator, IExpressionEvaluatorService layerEvaluator)
		{
			// Wraps the layer member's evaluator with the field names, which are read lazily, and
			// a callback that reads a named field from the spatial member.
			return new TokenAwareEvaluator(layerEvaluator, () => fieldNames.Value, (string name) => spatialEvaluator.Evaluate("=" + LayerSpatialDataProvider.ToFieldReference(name)));
		}

		internal static string ToFieldReference(string fieldName)
		{
			// For example, Region gives Fields!Region.Value, while Zip Code, which contains a
			// space, gives Fields.Item("Zip Code").Value.
			if (LayerSpatialDataProvider.IsSimpleIdentifier(fieldName))
			{
				return string.Format("Fields!{0}.Value", fieldName);
			}
			return string.Format("Fields.Item(\"{0}\").Value", fieldName);
		}

		private static bool IsSimpleIdentifier(string name)
		{
			if (string.IsNullOrEmpty(name))
			{
				return false;
			}
			// Names that start with a digit or an underscore, such as 2nd or _id, take the Item
			// form. So does any name containing a character other than a letter, digit or
			// underscore.
			if (char.IsDigit(name, 0) || name[0] == '_')
			{
				return false;
			}
			for (int i = 0; i < name.Length; i++)
			{
				if (!char.IsLetterOrDigit(name, i) && name[i] != '_')
				{
					return false;
				}
			}
			return true;
		}

		private readonly Lazy<DataScopeLookup> scopeLookup;

		private readonly Lazy<IItemCollection<SpatialData>> spatialData;

		private Lazy<string[]> lazyFieldNames;
	}
}
