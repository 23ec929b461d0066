/*
 * Models the processed data of a report for one value type T. A Snapshot pairs a report definition
 * with a root Scope, and each Scope holds its values and nested DataRegions. A region is either a
 * List of group Scopes or a Tablix, whose row and column TablixMember hierarchies and body rows of
 * cells all lead back to Scopes. Each child collection can be passed in ready-built or as a
 * factory; the factory runs on the first read of its property and is then released, so later reads
 * return the stored result. Null inputs are replaced by shared empty instances. The
 * ShouldSerialize methods let serializers that follow that naming convention skip empty parts, but
 * calling them also runs any pending factory.
 */
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using GrapeCity.Data.DataEngine.Functions2;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.Serialization;

namespace GrapeCity.Enterprise.Data.DataEngine
{
    using GrapeCity.Enterprise.Data.DataEngine.Collections;

    public static class DataTree<T>
    {
        public sealed class Snapshot
        {
            public readonly Definitions.Report Definition;
            /// <summary>
            /// Root of the data; the constructor stores both references as given, with no null
            /// replacement.
            /// </summary>
            public readonly Scope Data;

            public Snapshot(Definitions.Report definition, Scope data)
            {
                Definition = definition;
                Data = data;
            }
        }

        #region regions

        /// <summary>
        /// Base for every region kind; a null scope is swapped for Scope.Null, so Scope is never
        /// null and IsNull tells whether a real one was supplied.
        /// </summary>
        [DataContract]
        public abstract class DataRegion
        {
            [DataMember]
            public readonly Scope Scope;

            /// <summary>
            /// Under DataContract only DataMember members are serialized, so Name is left out
            /// either way.
            /// </summary>
            [NonSerialized]
            public readonly string Name;

            protected DataRegion(Scope scope, string name = null)
            {
                Scope = scope ?? Scope.Null;
                Name = name;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool ShouldSerializeScope()
            {
                return !Scope.IsNull;
            }
        }

        /// <summary>
        /// Region whose content is a sequence of group Scopes, either given as an array or produced
        /// by a factory.
        /// </summary>
        public class List : DataRegion
        {
            #region members

            [DataMember]
            public IReadOnlyList<Scope> Groups
            {
                get
                {

                    // The factory runs once, on the first read, and is then cleared so the
                    // delegate is no longer referenced.
                    if (_groups == null)
                    {
                        _groups = _makeGroups();
                        _makeGroups = null;
                    }
                    return _groups;
                }
            }

            #endregion

            #region ctors

            public List(
                Scope scope,
                Scope[] groups,
                string name = null
            ) : base(scope, name)
            {
                // A null array becomes an empty list, so Groups is never null on this path.
                _groups = ReadOnlyListExtensions.ToReadOnlyList(groups ?? Array.Empty<Scope>());
            }

            public List(
                Scope scope,
                Func<IReadOnlyList<Scope>> makeGroups,
                string name = null
            ) : base(scope, name)
            {
                // A null factory is refused at once rather than failing on the first read of
                // Groups.
                if (makeGroups == null)
                {
                    throw new ArgumentNullException(nameof(makeGroups));
                }
                _makeGroups = makeGroups;
            }
            #endregion

            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool ShouldSerializeGroups()
            {
                // Reading Groups here runs a pending factory, so checking whether to serialize
                // materializes the groups.
                return Groups.Count > 0;
            }

            public static readonly List Empty = new List(Scope.Null, new Scope[0]);

            #region fields

            private IReadOnlyList<Scope> _groups;
            private Func<IReadOnlyList<Scope>> _makeGroups;

            #endregion
        }

        /// <summary>
        /// One node of a row or column header hierarchy: Header is the Scope for this node, Members
        /// are its child nodes, and Id is the number the caller passes in.
        /// </summary>
        [DataContract]
        [DebuggerDisplay("TablixMember({GetHashCode()}) - Id: {Id}, IsCollection: {IsCollection}, Children: {Members?.Count ? 'null'}")]
        public sealed class TablixMember
        {
            #region members

            [DataMember(EmitDefaultValue = true)]
            public readonly bool IsCollection;

            [DataMember]
            public readonly Scope Header;

            [DataMember]
            public IReadOnlyList<TablixMember> Members
            {
                get
                {
                    // Unlike the other lazy properties, this one also checks the factory, so if
                    // the factory returns null, Members stays null on every later read instead of
                    // calling the cleared delegate.
                    if (_members == null && _makeMembers != null)
                    {
                        _members = _makeMembers();
                        _makeMembers = null;
                    }
                    return _members;
                }
            }

            [DataMember(EmitDefaultValue = true)]
            [DefaultValue(-1)]
            public readonly int Id = -1;

            #endregion

            public TablixMember(
                Scope header,
                TablixMember[] members,
                bool isCollection,
                int id
            )
            {
                Header = header ?? Scope.Null;
                // A null array becomes the shared empty array wrapped as a read-only list.
                _members = ReadOnlyListExtensions.ToReadOnlyList(members ?? EmptyMembers);
                IsCollection = isCollection;
                Id = id;
            }

            public TablixMember(
                Scope header,
                bool isCollection,
                int id,
                Func<IReadOnlyList<TablixMember>> makeMembers
            )
            {
                if (makeMembers == null)
                {
                    throw new ArgumentNullException(nameof(makeMembers));
                }
                Header = header ?? Scope.Null;
                _makeMembers = makeMembers;
                IsCollection = isCollection;
                Id = id;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool ShouldSerializeHeader()
            {
                return !Header.IsNull;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool ShouldSerializeMembers()
            {
                // The null-conditional covers a factory that returned null: null > 0 is false, so
                // such a node counts as having no members.
                return Members?.Count > 0;
            }

            /// <summary>
            /// Shared zero-length array, also used by Tablix when a member array is missing.
            /// </summary>
            internal static readonly TablixMember[] EmptyMembers = Array.Empty<TablixMember>();

            #region fields

            private IReadOnlyList<TablixMember> _members;
            private Func<IReadOnlyList<TablixMember>> _makeMembers;

            #endregion
        }

        /// <summary>
        /// One body row; Cells holds a Scope per cell and becomes an empty array when null is
        /// passed.
        /// </summary>
        public sealed class TablixRow
        {
            public readonly Scope[] Cells;

            public TablixRow(Scope[] cells)
            {
                Cells = cells ?? new Scope[0];
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool ShouldSerializeCells()
            {
                return Cells.Length != 0;
            }
        }

        /// <summary>
        /// Cross-tab region: the base Scope is the corner scope, ColumnMembers and RowMembers are
        /// the header hierarchies, and Body holds the rows of cell Scopes.
        /// </summary>
        public sealed class Tablix : DataRegion
        {
            #region members

            [DataMember]
            public readonly TablixMember[] ColumnMembers;

            [DataMember]
            public readonly TablixMember[] RowMembers;

            [DataMember]
            public IReadOnlyList<TablixRow> Body
            {
                get
                {
                    if (_body == null)
                    {
                        // Body is typed as a list, so the factory's sequence goes through Memoize
                        // to become one; the factory is then dropped so it runs only once.
                        _body = _makeBody().Memoize();
                        _makeBody = null;
                    }
                    return _body;
                }
            }

            #endregion

            #region ctors

            public Tablix(
                Scope corner,
                TablixMember[] columnMembers,
                TablixMember[] rowMembers,
                TablixRow[] body,
                string name = null
            ) : base(corner, name)
            {
                // Missing member arrays fall back to the shared empty array, so the
                // ShouldSerialize checks below can read Length without a null test.
                ColumnMembers = columnMembers ?? TablixMember.EmptyMembers;
                RowMembers = rowMembers ?? TablixMember.EmptyMembers;
                _body = ReadOnlyListExtensions.ToReadOnlyList(body ?? new TablixRow[0]);
            }

            public Tablix(
                Scope corner,
                TablixMember[] columnMembers,
                TablixMember[] rowMembers,
                Func<IEnumerable<TablixRow>> makeBody,
                string name = null
            ) : base(corner, name)
            {
                if (makeBody == null)
                {
                    throw new ArgumentNullException(nameof(makeBody));
                }
                ColumnMembers = columnMembers ?? TablixMember.EmptyMembers;
                RowMembers = rowMembers ?? TablixMember.EmptyMembers;
                _makeBody = makeBody;
            }

            #endregion

            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool ShouldSerializeColumnMembers()
            {
                return ColumnMembers.Length != 0;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool ShouldSerializeRowMembers()
            {
                return RowMembers.Length != 0;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool ShouldSerializeBody()
            {
                // As with Groups, reading Body here runs a pending factory.
                return Body.Count > 0;
            }

            /// <summary>
            /// Shared instance with the null corner scope and no members or rows.
            /// </summary>
            public static readonly Tablix Empty = new Tablix(
                Scope.Null,
                new TablixMember[0],
                new TablixMember[0],
                new TablixRow[0]
            );

            #region fields

            private IReadOnlyList<TablixRow> _body;
            private Func<IEnumerable<TablixRow>> _makeBody;

            #endregion
        }

        #endregion

        /// <summary>
        /// Tree node carrying the values of T for one scope and the regions nested under it; Id is
        /// stored as given, 0 by default.
        /// </summary>
        [DataContract]
        public class Scope
        {
            /// <summary>
            /// Reading Regions here runs a pending factory. A scope can be empty without being
            /// Null: new Scope(new T[0]) is empty but is a different object.
            /// </summary>
            public bool IsEmpty => Regions.Length == 0 && Values.Length == 0;

            /// <summary>
            /// Reference comparison, since Scope defines no == operator of its own; only the shared
            /// Null instance reports true.
            /// </summary>
            public bool IsNull => this == Null;

            [DataMember(EmitDefaultValue = true)]
            public int Id { get; private set; }

            [DataMember(Name = "@")] // shorten name for faster serialization
            public T[] Values { get; private set; }

            [DataMember]
            public DataRegion[] Regions
            {
                get
                {
                    if (_regions == null)
                    {
                        // A null result from the factory is stored as the empty array, so Regions
                        // never returns null.
                        _regions = _makeRegions() ?? EmptyRegions;
                        _makeRegions = null;
                    }
                    return _regions;
                }
            }
            public Scope(T[] values, int id = default)
                : this(values, EmptyRegions, id)
            {
            }
            public Scope(T[] values, DataRegion[] regions, int id = default)
            {
                Id = id;
                _regions = regions ?? EmptyRegions;
                // Null values become an empty array, so Values is never null.
                Values = values ?? new T[0];
            }

            public Scope(T[] values, Func<DataRegion[]> makeRegions, int id = default)
            {
                Id = id;
                _regions = null;
                // A null factory is refused here, because Regions would otherwise call it on its
                // first read.
                _makeRegions = makeRegions ?? throw new ArgumentNullException(nameof(makeRegions));
                Values = values ?? Array.Empty<T>();
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool ShouldSerializeValues()
            {
                return Values.Length != 0;
            }

            [EditorBrowsable(EditorBrowsableState.Never)]
            public bool ShouldSerializeRegions()
            {
                return Regions.Length != 0;
            }

            /// <summary>
            /// Must stay above Null: static initializers run in text order, and if Null were built
            /// first it would receive a null EmptyRegions, leaving it with neither regions nor a
            /// factory.
            /// </summary>
            private static readonly DataRegion[] EmptyRegions = Array.Empty<DataRegion>();

            /// <summary>
            /// Each closed DataTree&lt;T&gt; type gets its own Null instance, with no values and no
            /// regions.
            /// </summary>
            public static readonly Scope Null = new Scope(Array.Empty<T>(), EmptyRegions);

            #region fields

            private DataRegion[] _regions;
            private Func<DataRegion[]> _makeRegions;

            #endregion
        }
    }
}
