/*
 * Pairs map shapes from a spatial data scope with members of a layer's data scope. GetScopeMembers
 * enumerates the members of list scopes, of group scopes whose unnamed region is a list, and of
 * custom data row groupings. ScopeLookup evaluates the binding expressions on each layer member
 * and indexes the members by the resulting CompositeKey. LazySpatialDataProvider evaluates the
 * same bindings on each spatial member, looks up the matching layer member and wraps both in a
 * SpatialData, reading named fields through the spatial member. Its scopes are evaluated only when
 * Data is first read.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data;
using GrapeCity.Enterprise.Data.Expressions;
#pragma warning disable CS0436

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal sealed class ScopeLookup
	{
		/// <summary>
		/// Returned by Lookup when no key matches, so an unmatched shape falls back to the whole
		/// layer scope rather than to null.
		/// </summary>
		private readonly IDataScopeInternal defaultScope;
		private readonly IDictionary<CompositeKey,IDataScopeInternal> scopes = new Dictionary<CompositeKey,IDataScopeInternal>();

		public ScopeLookup(IDataScopeInternal layerScope,IEnumerable<ExpressionInfo> bindings)
		{
			if(bindings == null)
				throw new ArgumentNullException(nameof(bindings));
			var template = bindings.ToArray();
			// Layer members whose binding values all match share one key; the first such member
			// is kept.
			scopes = GetScopeMembers(layerScope).GroupBy(member => CreateKey(member,template)).ToDictionary(group => group.Key,group => group.First());
			defaultScope = layerScope;
		}

		public IDataScopeInternal Lookup(CompositeKey key)
		{
			// TryGetValue leaves value null on a miss, which the fallback below replaces.
			scopes.TryGetValue(key,out var value);
			return value ?? defaultScope;
		}

		private static CompositeKey CreateKey(IDataScopeInternal member,ExpressionInfo[] template) => new CompositeKey(template.Select(member.Evaluate).ToArray());

		internal static IEnumerable<IDataScopeInternal> GetScopeMembers(IDataScopeInternal scope)
		{
			if(scope == null)
				return Enumerable.Empty<IDataScopeInternal>();
			if(scope is ListDataScope listScope)
				return listScope.GetMembers();
			// A group scope counts only when its region with the empty name is a list scope; any
			// other region yields no members.
			if(scope is GroupDataScope groupScope && groupScope.GetRegion(string.Empty) is ListDataScope regionScope)
				return regionScope.GetMembers();
			return scope is CustomData customData ? GetDataMemberScopes(customData) : Enumerable.Empty<IDataScopeInternal>();
		}

		private static IEnumerable<IDataScopeInternal> GetDataMemberScopes(CustomData customData)
		{
			for(int i = 0;i<customData.DataRowGroupings.Count;i++)
			{
				DataMemberCollection collection = customData.DataRowGroupings[i];
				foreach(IDataScopeInternal member in collection)
					yield return member;
			}
		}
	}
	/// <summary>
	/// Equality and hashing are element-wise, so keys built separately from equal evaluated values
	/// find the same dictionary entry.
	/// </summary>
	internal sealed class CompositeKey : IEquatable<CompositeKey>
	{
		private readonly object[] keys;

		public CompositeKey(params object[] keys) => this.keys = keys;

		public bool Equals(CompositeKey other)
		{
			if(other == null)
				return false;
			if(this == other)
				return true;
			if(other.GetType() != GetType())
				return false;
			if(keys == other.keys)
				return true;
			if(keys.Length != other.keys.Length)
				return false;
			// An element pair matches if both references are the same, both null included, or if
			// Equals holds; for example, boxed 1 and a separately boxed 1 match, while null
			// against "A" does not.
			return !keys.Where((key,index) => key != other.keys[index] && (key == null || !key.Equals(other.keys[index]))).Any();
		}

		public override bool Equals(object obj) => Equals(obj as CompositeKey);

		public override int GetHashCode()
		{
			if(keys == null || keys.Length == 0)
				return 0;
			Func<object,int> hash = key => key != null ? key.GetHashCode() : 0;
			// A one-element key hashes exactly like its single value.
			if(keys.Length == 1)
				return hash(keys[0]);
			// Combines the element hashes with the FNV offset basis and prime, multiplying before
			// each xor, so element order changes the result.
			uint result = 2166136261u;
			for(int i = 0; i<keys.Length; i++)
				result = (result*16777619) ^ (uint)hash(keys[i]);
			return (int)result;
		}
	}
	internal class SpatialDataSource : ISpatialDataProvider
	{
		private IEnumerable<SpatialData> data;

		/// <summary>
		/// Unlike the lazy provider, this keeps every member, including members whose shape is not
		/// a GeoShape, and uses the member itself as the evaluator.
		/// </summary>
		public SpatialDataSource(IDataScopeInternal data,ExpressionInfo dataExp) => Data = ScopeLookup.GetScopeMembers(data).Select(a => new { member = a, shape = a.Evaluate(dataExp) as GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoShape }).Select(a => new SpatialData(a.shape,(IExpressionEvaluatorService)a.member,true)).ToArray();

		public IEnumerable<SpatialData> Data
		{
			get => data;
			private set => data = value;
		}
	}
	internal sealed class LazySpatialDataProvider : ISpatialDataProvider
	{
		private readonly Lazy<ScopeLookup> scopeLookup;
		private readonly Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<SpatialData>> spatialData;
		private Lazy<string[]> fieldNamesCache;

		public LazySpatialDataProvider(IEnumerable<GrapeCity.ActiveReports.PageReportModel.MapBindingFieldPair> bindingFieldPairs,IDataScopeInternal spatialScope,IDataScopeInternal layerScope,ExpressionInfo spatialFieldName,IEnumerable<string> fieldNames)
		{
			var fieldBindings = bindingFieldPairs?.Select(a => a.BindingExpression).ToList() ??
			                    throw new ArgumentNullException(nameof(bindingFieldPairs));
			scopeLookup = new Lazy<ScopeLookup>(() => new ScopeLookup(layerScope,fieldBindings));
			fieldNamesCache = new Lazy<string[]>(() => fieldNames.ToArray());
			// A constant field name becomes a field expression; for example, "Shape" gives
			// "=Fields!Shape.Value" and "My Shape" gives "=Fields.Item(\"My Shape\").Value".
			var fieldTemplate = spatialFieldName != null && spatialFieldName.IsConstant ? (ExpressionInfo)("=" + ToFieldExpression((string)spatialFieldName)) : spatialFieldName;
			// A null or empty field name yields an empty collection without touching either scope.
			spatialData = new Lazy<GrapeCity.ActiveReports.Extensibility.Rendering.Components.IItemCollection<SpatialData>>(() => string.IsNullOrEmpty((string)spatialFieldName)
				? Enumerable.Empty<SpatialData>().ToItemCollection()
				: EnumerateSpatialData(spatialScope,fieldBindings,fieldTemplate,fieldNamesCache).ToItemCollection());
		}

		public IEnumerable<SpatialData> Data => spatialData.Value;

		private IEnumerable<SpatialData> EnumerateSpatialData(IDataScopeInternal spatialScope,IEnumerable<ExpressionInfo> bindings,ExpressionInfo shapeExpression,Lazy<string[]> fieldNames)
		{
			if(spatialScope == null)
				yield break;
			var keyBindings = bindings.ToList();
			foreach(IDataScopeInternal spatialMember in ScopeLookup.GetScopeMembers(spatialScope))
			{
				var shape = spatialMember.Evaluate(shapeExpression) as GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData.GeoShape;
				// Members whose shape expression does not yield a GeoShape are dropped.
				if(shape == null)
					continue;
				var dataScope = scopeLookup.Value.Lookup(new CompositeKey(keyBindings.Select(spatialMember.Evaluate).ToArray()));
				// Because Lookup falls back to the layer scope, dataScope is null only when
				// layerScope itself is null.
				yield return new SpatialData(shape,CreateEvaluator(fieldNames,spatialMember,dataScope),dataScope != null);
			}
		}

		/// <summary>
		/// Named fields are resolved by evaluating a field expression against the spatial member,
		/// while the layer member is passed as the data evaluator.
		/// </summary>
		private static IExpressionEvaluatorService CreateEvaluator(Lazy<string[]> fieldNames,IExpressionEvaluatorService spatialEvaluator,IExpressionEvaluatorService dataEvaluator) => new TokenSubstitutingEvaluator(dataEvaluator,() => fieldNames.Value,name => spatialEvaluator.Evaluate((ExpressionInfo)("=" + ToFieldExpression(name))));

		internal static string ToFieldExpression(string name)
		{
			if(IsIdentifier(name))
				return $"Fields!{name}.Value";
			return $"Fields.Item(\"{name}\").Value";
		}

		private static bool IsIdentifier(string name)
		{
			if(string.IsNullOrEmpty(name))
				return false;
			// A leading digit or underscore forces the Item form, so "_id" becomes
			// Fields.Item("_id") while "Region2" becomes Fields!Region2.
			if(char.IsDigit(name,0) || name[0] == '_')
				return false;
			for(int i = 0; i<name.Length; i++)
			{
				if(!char.IsLetterOrDigit(name,i) && name[i] != '_')
					return false;
			}
			return true;
		}
	}
}
#pragma warning restore CS0436
