/*
 * Base for data scopes pairing a data-tree scope with its content definition, parents and
 * evaluation context. Evaluate returns a stored field value when a non-constant expression maps to
 * a field, and otherwise evaluates it in the context. ScopeKey is a comma-separated chain of scope
 * ids built from the first DataScopeBase parent, unless a key was supplied. GetRegion finds a
 * named child region, optionally through a data set, and CreateDataScope wraps it by definition
 * type. Equality and hashing depend on Scope alone.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Core.Rendering;
using GrapeCity.ActiveReports.Core.Rendering.Expressions;

namespace GrapeCity.ActiveReports.Rendering.Data
{
    /// <summary>
    /// Serves as a base class for data scopes.
    /// </summary>
    public abstract class DataScopeBase : IDataScopeInternal
    {
        /// <summary>
        /// Maps expressions to positions in Scope.Values. Callers may pass a shared instance;
        /// otherwise one is built from the content.
        /// </summary>
        private readonly Core.Rendering.Internal.FieldIndexLookup _contentInfo;
        /// <summary>
        /// Cached key, preset from the constructor argument or built on the first ScopeKey read.
        /// </summary>
        private string _scopeKey;
        /// <summary>
        /// The data definition.
        /// </summary>
        public Enterprise.Data.DataEngine.Definitions.Content DataContent { get; private set; }

        /// <summary>
        /// The data scope.
        /// </summary>
        public Enterprise.Data.DataEngine.DataTree<object>.Scope Scope { get; private set; }

        /// <summary>
        /// The identifier.
        /// </summary>
        public int Id { get { return Scope.Id; } }

        /// <summary>
        /// Scope Path
        /// </summary>
        public virtual string ScopeKey => _scopeKey ?? (_scopeKey = BuildScopeKey());


        /// <summary>
        /// Only the first parent that is a DataScopeBase counts, and a root scope uses its own Id.
        /// With a parent key of "3", Id 7 gives "3,7", while Id 0 adds nothing and gives "3". Each
        /// level caches its own key.
        /// </summary>
        private string BuildScopeKey()
        {
            var parentScope = Parents.OfType<DataScopeBase>().FirstOrDefault();
            if (parentScope == null)
            {
                return Id.ToString();
            }
            return Id == 0 ? parentScope.ScopeKey : parentScope.ScopeKey + "," + Id;
        }

        /// <summary>
        /// Creates an instance of a <see cref="DataScopeBase"/> class.
        /// </summary>
        internal DataScopeBase(
            Enterprise.Data.DataEngine.Definitions.Content content,
            Enterprise.Data.DataEngine.DataTree<object>.Scope scope,
            IEvaluationContext evaluationContext,
            IDataScope[] parents,
            Core.Rendering.Internal.FieldIndexLookup contentInfo = null,
            ScopeKey? scopeKey = null)
        {
            if (content == null)
            {
                throw new ArgumentNullException(nameof(content));
            }

            if (scope == null)
            {
                throw new ArgumentNullException(nameof(scope));
            }

            if (evaluationContext == null)
            {
                throw new ArgumentNullException(nameof(evaluationContext));
            }

            _contentInfo = contentInfo ?? new Core.Rendering.Internal.FieldIndexLookup(content);
            DataContent = content;
            Scope = scope;
            // A null parent array becomes empty, so Parents is never null.
            Parents = parents ?? new IDataScope[0];
            EvaluationContext = evaluationContext;
            // A supplied key takes precedence over BuildScopeKey.
            _scopeKey = scopeKey?.ToString();
        }

        /// <summary>
        /// The data scope name.
        /// </summary>
        public virtual string Name { get { return string.Empty; } }

        /// <inheritdoc/>
        public IDataScope[] Parents { get; private set; }

        /// <inheritdoc/>
        public object GetFieldValue(int index)
        {
            // The index is a raw position in Scope.Values, with no lookup or bounds check.
            return Scope.Values[index];
        }
        /// <inheritdoc/>
        public IEvaluationContext EvaluationContext { get; private set; }

        /// <inheritdoc/>
        public object Evaluate(Enterprise.Data.Expressions.ExpressionInfo expression)
        {
            if (expression == null)
            {
                return null;
            }

            int index = 0;
            // Constant expressions always go to Evaluate. A non-constant expression found in the
            // lookup (index >= 0) returns the precomputed value without evaluating.
            if (!expression.IsConstant)
            {
                if ((index = _contentInfo.GetFieldIndex(expression)) >= 0)
                {
                    return Scope.Values[index];
                }
            }

            return expression.Evaluate(EvaluationContext);
        }

        public bool IsValid(Enterprise.Data.Expressions.ExpressionInfo expression)
        {
            // should be always valid
            return true;
        }

        /// <summary>
        /// Scans DataContent.Regions in order. Data-set entries match by dataSetName, or any data
        /// set when that name is empty, and are then searched for subregions called name. Other
        /// entries match on their own name. Returns null if nothing matches.
        /// </summary>
        internal IDataScopeInternal GetRegion(string name, string dataSetName, string childRegionName = null)
        {
            for (var i = 0; i < DataContent.Regions.Length; i++)
            {
                var child = DataContent.Regions[i];
                if (child is Enterprise.Data.DataEngine.Definitions.DataSet dataSet &&
                    (dataSet.Name == dataSetName || string.IsNullOrEmpty(dataSetName)))
                {
                    var sameSubRegions = new List<int>(dataSet.Content.Regions.Length);
                    for (var j = 0; j < dataSet.Content.Regions.Length; j++)
                    {
                        if (dataSet.Content.Regions[j].Name == name)
                        {
                            sameSubRegions.Add(j);
                        }
                    }

                    if (sameSubRegions.Count > 0)
                    {
                        if (!string.IsNullOrEmpty(childRegionName))
                        {
                            foreach (var index in sameSubRegions)
                            {
                                var indexChild = Array.FindIndex(dataSet.Content.Regions[index].Content.Regions, r => r.Name == childRegionName);
                                // Only the first same-named subregion containing childRegionName
                                // is used. If none contains it, the code falls through to the
                                // first same-named subregion.
                                if (indexChild >= 0)
                                    return CreateDataScope(dataSet.Content.Regions[index].Content, Scope.Regions[i].Scope.Regions[index].Scope, indexChild);
                            }
                        }
                        // Extends this key with the data set's scope id, e.g. "3" and 5 give
                        // "3,5". A list or tablix then appends its region id, giving for example
                        // "3,5,9".
                        var parentKey = ScopeKey + "," + Scope.Regions[i].Scope.Id;
                        return CreateDataScope(dataSet.Content, Scope.Regions[i].Scope, sameSubRegions[0], parentScopeKey: (ScopeKey)parentKey);
                    }
                    // Data-set entries are never matched against name themselves.
                    continue;
                }
                if (child.Name == name)
                {
                    return CreateDataScope(DataContent, Scope, i);
                }
            }

            return null;
        }

        /// <summary>
        /// Gets the <see cref="IDataScope"/> instance by the given data region name.s
        /// </summary>
        /// <param name="name">The data region name.</param>
        /// <returns></returns>
        public IDataScopeInternal GetRegion(string name)
        {
            // Searches every data set and asks for no child region.
            return GetRegion(name, null, null);
        }

        /// <summary>
        /// Picks the wrapper from the definition type: list, tablix, subreport, or otherwise a
        /// group. A null or empty scope yields a shared empty region instead of reading
        /// scope.Regions. A key is preset only when parentScopeKey is given; otherwise it is built
        /// lazily.
        /// </summary>
        private IDataScopeInternal CreateDataScope(Enterprise.Data.DataEngine.Definitions.Content content, Enterprise.Data.DataEngine.DataTree<object>.Scope scope, int index, ScopeKey? parentScopeKey = null)
        {
            var childDefinition = content.Regions[index];
            if (childDefinition is Enterprise.Data.DataEngine.Definitions.List listDefinition)
            {
                var region = scope.IsNull || scope.IsEmpty ? Enterprise.Data.DataEngine.DataTree<object>.List.Empty : (Enterprise.Data.DataEngine.DataTree<object>.List)scope.Regions[index];
                var listScopeKey = parentScopeKey is null ? default(ScopeKey?) : new ScopeKey($"{parentScopeKey}," + region.Scope.Id);
                return new Core.Rendering.Internal.ListDataScope(listDefinition, region, EvaluationContext, this, listScopeKey);
            }
            if (childDefinition is Enterprise.Data.DataEngine.Definitions.Tablix tablixDefinition)
            {
                var region = scope.IsNull || scope.IsEmpty ? Enterprise.Data.DataEngine.DataTree<object>.Tablix.Empty : (Enterprise.Data.DataEngine.DataTree<object>.Tablix)scope.Regions[index];
                var tablixScopeKey = parentScopeKey is null ? default(ScopeKey?) : new ScopeKey($"{parentScopeKey}," + region.Scope.Id);
                return new TablixData(tablixDefinition, region, EvaluationContext, this, tablixScopeKey);
            }
            // Any definition that is neither list nor tablix has its region read as a list.
            var dataRegion = scope.IsNull || scope.IsEmpty ? Enterprise.Data.DataEngine.DataTree<object>.List.Empty : (Enterprise.Data.DataEngine.DataTree<object>.List)scope.Regions[index];
            if (childDefinition is Enterprise.Data.DataEngine.Definitions.Subreport subreportDefinition)
            {
                // A subreport gets a SubreportScope unless its report name starts with "$" and it
                // has data. In that case the code recurses into the report's first region content
                // and the first group's first region scope, passing no key.
                if (!subreportDefinition.Report.Name.StartsWith("$") || dataRegion == Enterprise.Data.DataEngine.DataTree<object>.List.Empty)
                {
                    IDataScopeInternal result =
                        new Core.Rendering.Internal.SubreportScope(subreportDefinition, dataRegion, EvaluationContext, this);
                    return result;
                }
                return CreateDataScope(subreportDefinition.Report.Content.Regions[0].Content, dataRegion.Groups[0].Regions[0].Scope, 0);
            }

            // The group is named after the data region and builds its own field lookup. It gets no
            // preset key and no ParentLevel.
            return new Core.Rendering.Internal.GroupDataScope(
                dataRegion.Name,
                childDefinition.Content,
                dataRegion.Scope,
                EvaluationContext,
                this,
                contentInfo: null,
                scopeKey: null);
        }
        /// <inheritdoc/>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            if (ReferenceEquals(obj, this))
            {
                return true;
            }

            // Any two DataScopeBase instances over equal Scope objects compare equal, even if they
            // are different subclasses. GetHashCode hashes Scope so that it agrees with this.
            var otherStore = obj as DataScopeBase;
            return otherStore != null && Equals(Scope, otherStore.Scope);
        }

        /// <inheritdoc/>
        public override int GetHashCode()
        {
            return Scope.GetHashCode();
        }
    }
}
