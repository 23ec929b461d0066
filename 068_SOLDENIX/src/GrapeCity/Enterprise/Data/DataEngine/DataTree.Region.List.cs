/*
 * Defines a data region that holds a list of group scopes. The groups come either as a ready array
 * or from a factory that runs the first time Groups is read. The region's own scope is kept by the
 * DataRegion base. The shared Empty instance has the null scope and no groups.
 */
using System;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using ComponentModel = System.ComponentModel;
using GrapeCity.Enterprise.Data.DataEngine.Collections;
using Serialization = System.Runtime.Serialization;
using GrapeCity.Data.DataEngine.Functions;

namespace GrapeCity.Enterprise.Data.DataEngine
{
    public static partial class DataTree<T>
    {
        public class List : DataRegion
        {
            public List(Scope scope, Scope[] groups, string name = null)
              : base(scope, name)
            {
                // A null array is treated as no groups, so a list built this way never has null
                // Groups.
                _groups = ReadOnlyListExtensions.ToReadOnlyList(groups ?? Array.Empty<Scope>());
            }

            public List(Scope scope, Func<IReadOnlyList<Scope>> makeGroups, string name = null)
              : base(scope, name)
            {
                // The factory is checked up front because the Groups getter calls it without a
                // null check.
                if (makeGroups == null) throw new ArgumentNullException(nameof(makeGroups));
                _makeGroups = makeGroups;
            }

            private IReadOnlyList<Scope> _groups;
            private Func<IReadOnlyList<Scope>> _makeGroups;

            [Serialization.DataMember]
            public IReadOnlyList<Scope> Groups
            {
                get
                {
                    if (_groups == null)
                    {
                        // Runs the factory once and then drops it, so later reads return the
                        // cached list.
                        _groups = _makeGroups();
                        _makeGroups = null;
                    }
                    return _groups;
                }
            }

            [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
            public bool ShouldSerializeGroups() => Groups.Count > 0;

            /// <summary>
            /// Shared instance with the null scope and a zero-length group array.
            /// </summary>
            public static readonly List Empty = new List(Scope.Null, Array.Empty<Scope>());
        }
    }
}
