/*
 * Gives report data regions a scope over one node of the data tree. FieldIndexMap maps each field
 * expression to its position, and DataScopeBase uses that position to read values straight from
 * Scope.Values. Any other expression goes to the evaluation context. FindRegion and FindDataScope
 * find a named region definition, take its data from the matching slot of Scope.Regions, and wrap
 * both in a GroupScope, TablixScope, SubreportScope or GroupMemberScope whose parent is this
 * scope. Two scopes are equal when they wrap the same Scope.
 */
#region usings

using System;
using System.Collections.Generic;
using System.Data;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.Enterprise.Data.DataEngine;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using Definitions = GrapeCity.Enterprise.Data.DataEngine.Definitions;

#endregion

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	internal class FieldIndexMap
	{
		/// <summary>
		/// The dictionary is built on the first lookup, not in the constructor.
		/// </summary>
		private readonly Lazy<IDictionary<ExpressionInfo, int>> fieldIndex;

		public FieldIndexMap(Definitions.Content content)
		{
			fieldIndex = new Lazy<IDictionary<ExpressionInfo, int>>(() =>
			{
				Dictionary<ExpressionInfo, int> dictionary = new Dictionary<ExpressionInfo, int>(content.Fields.Length);

				for (int i = 0; i < content.Fields.Length; i++)
				{
					// With the indexer, a repeated expression keeps its last position instead of
					// throwing.
					dictionary[content.Fields[i]] = i;
				}
				return dictionary;
			});
		}

		public int GetFieldIndex(ExpressionInfo ei)
		{
			// -1 means the expression is not a plain field of this content.
			return fieldIndex.Value.TryGetValue(ei, out int index) ? index : -1;
		}
	}
	internal abstract class DataScopeBase : IDataScopeInternal, IDataScope, IExpressionEvaluatorService
	{
		private readonly FieldIndexMap fieldInfoCollection;

		public int Id => Scope.Id;
		public Definitions.Content DataContent { get; private set; }
		public DataTree<object>.Scope Scope { get; private set; }

		protected DataScopeBase(Definitions.Content content, DataTree<object>.Scope scope, IEvaluationContext evalContext, IDataScope[] ancestorScopes, FieldIndexMap fieldInfoCollection = null)
		{
			if (content == null)
			{
				throw new ArgumentNullException(nameof(content));
			}

			if (scope == null)
			{
				throw new ArgumentNullException(nameof(scope));
			}

			if (evalContext == null)
			{
				throw new ArgumentNullException("evaluationContext");
			}

			// A map passed in is shared, so scopes over the same content can reuse one dictionary.
			this.fieldInfoCollection = fieldInfoCollection ?? new FieldIndexMap(content);
			DataContent = content;
			Scope = scope;
			// Null ancestors become an empty array, so Parents is never null and Ancestors can
			// loop over it.
			this.Parents = ancestorScopes ?? new IDataScope[0];
			EvaluationContext = evalContext;
		}

		public virtual string Name => string.Empty;
		public IDataScope[] Parents { get; private set; }

		public object GetFieldValue(int index) => Scope.Values[index];

		public IEvaluationContext EvaluationContext { get; private set; }

		public object Evaluate(ExpressionInfo expression)
		{
			if (expression == null)
			{
				return null;
			}

			// A constant skips the field lookup and goes straight to the evaluation context, as
			// does any expression that is not a field.
			int index = 0;
			if (!expression.IsConstant)
			{
				index = fieldInfoCollection.GetFieldIndex(expression);
				if (index >= 0)
				{
					return Scope.Values[index];
				}
			}

			return EvalServiceExtension.Evaluate(expression, EvaluationContext);
		}

		public bool IsValid(ExpressionInfo expression)
		{
			return true;
		}

		/// <summary>
		/// Looks through this content's regions. A data set whose name matches, or any data set
		/// when dataSetName is empty, is searched for inner regions named regionName; other regions
		/// are matched by their own name.
		/// </summary>
		internal IDataScopeInternal FindRegion(string regionName, string dataSetName, string childRegionName = null)
		{
			for (int i = 0; i < DataContent.Regions.Length; ++i)
			{
				var region = DataContent.Regions[i];
				if (region is Definitions.DataSet ds)
				{
					if (ds.Name == dataSetName || string.IsNullOrEmpty(dataSetName))
					{
						List<int> validIndices = new List<int>(ds.Content.Regions.Length);
						for (int j = 0; j < ds.Content.Regions.Length; ++j)
						{
							if (ds.Content.Regions[j].Name == regionName)
							{
								validIndices.Add(j);
							}
						}

						// If nothing inside the data set has that name, the data set itself may be
						// the region asked for; otherwise the search moves on.
						if (validIndices.Count <= 0)
						{
							if (region.Name == regionName)
							{
								// With a child region name, the region of that name inside the data set is wanted.
								var dataSetScope = FindDataScope(DataContent, Scope, i);
								return string.IsNullOrEmpty(childRegionName) ? dataSetScope : dataSetScope.GetRegion(childRegionName);
							}
							continue;
						}

						// With a child name, the first matching region that holds a child of that
						// name wins.
						if (!string.IsNullOrEmpty(childRegionName))
						{
							foreach (int childRegionIndex in validIndices)
							{
								int subRegionIndex = Array.FindIndex(ds.Content.Regions[childRegionIndex].Content.Regions, r => r.Name == childRegionName);
								if (subRegionIndex >= 0)
								{
									return FindDataScope(ds.Content.Regions[childRegionIndex].Content, Scope.Regions[i].Scope.Regions[childRegionIndex].Scope, subRegionIndex);
								}
							}
						}
						// Otherwise the first match is used: with regions named R at 1 and 3,
						// index 1.
						return FindDataScope(ds.Content, Scope.Regions[i].Scope, validIndices[0]);
					}
				}

				if (region.Name == regionName)
				{
					return FindDataScope(DataContent, Scope, i);
				}
			}
			return null;
		}

		/// <summary>
		/// With no data set name given, every data set is searched.
		/// </summary>
		public IDataScopeInternal GetRegion(string regionName)
		{
			return FindRegion(regionName, null);
		}

		/// <summary>
		/// A null or empty scope yields Empty data, so a wrapper is still built and scope.Regions
		/// is never cast.
		/// </summary>
		private IDataScopeInternal FindDataScope(Definitions.Content content, DataTree<object>.Scope scope, int index)
		{
			Definitions.Region region = content.Regions[index];
			if (region is Definitions.List l)
			{
				DataTree<object>.List list = scope.IsNull || scope.IsEmpty
					? DataTree<object>.List.Empty
					: (DataTree<object>.List)scope.Regions[index];

				return new GroupScope(l, list, EvaluationContext, this);
			}

			if (region is Definitions.Tablix tablix)
			{
				DataTree<object>.Tablix scopeValues = scope.IsNull || scope.IsEmpty
					? DataTree<object>.Tablix.Empty
					: (DataTree<object>.Tablix)scope.Regions[index];

				return new TablixScope(tablix, scopeValues, EvaluationContext, this);
			}

			DataTree<object>.List listDefaultScope = scope.IsNull || scope.IsEmpty
					? DataTree<object>.List.Empty
					: (DataTree<object>.List)scope.Regions[index];

			if (region is Definitions.Subreport sr)
			{
				// A subreport whose report name starts with "$" and has data is not wrapped.
				// Instead the code descends into the first region of its report's first region,
				// using the first group's data.
				if (sr.Report.Name.StartsWith("$") && listDefaultScope != DataTree<object>.List.Empty)
				{
					return FindDataScope(sr.Report.Content.Regions[0].Content, listDefaultScope.Groups[0].Regions[0].Scope, 0);
				}

				IDataScopeInternal scope1 = new SubreportScope(sr, listDefaultScope, EvaluationContext, this);
				return scope1;
			}

			// Any other kind of region becomes a GroupMemberScope over its list data.
			return new GroupMemberScope(listDefaultScope.Name, region.Content, listDefaultScope.Scope, EvaluationContext, this, null, null);
		}

		/// <summary>
		/// Equality depends only on Scope, and GetHashCode uses the same Scope, so the two stay
		/// consistent.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null) return false;
			if (obj == (object)this) return true;
			DataScopeBase region = obj as DataScopeBase;
			return region != null &&
				object.Equals(Scope, region.Scope);
		}

		public override int GetHashCode()
		{
			return Scope.GetHashCode();
		}
	}
}
