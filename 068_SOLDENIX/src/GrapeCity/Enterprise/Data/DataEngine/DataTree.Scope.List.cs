/*
 * Describes one node in a tablix row or column hierarchy: an optional header scope, child members,
 * a flag marking the node as a collection, and an integer id. Children come either from an array
 * or from a factory that runs on the first read of Members, after which the factory is dropped.
 * Members is null only when such a factory returns null. That is why its serialization check uses
 * a null-conditional.
 */
using System;
using GrapeCity.Enterprise.Data.DataEngine.Collections;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using ComponentModel = System.ComponentModel;
using DiagnosticsDebug = System.Diagnostics.DebuggerDisplayAttribute;
using Serialization = System.Runtime.Serialization;
using GrapeCity.Data.DataEngine.Functions;
using System.Diagnostics;

namespace GrapeCity.Enterprise.Data.DataEngine
{
    public static partial class DataTree<T>
    {
        /// <summary>
        /// In the debugger this shows the hash code, the id, the collection flag and the child
        /// count.
        /// </summary>
        [Serialization.DataContract]
        [DiagnosticsDebug("TablixMember({GetHashCode()}) - " +
          "Id: {Id}, " +
          "IsCollection: {IsCollection}, " +
          "Children: {Members?.Count ? 'null'}")]
        public sealed class TablixMember
        {
            public TablixMember(
              Scope header, TablixMember[] members, bool isCollection, int id)
            {
                Header = header ?? Scope.Null;
                // A null child array becomes the shared empty array, so this constructor never
                // leaves Members null.
                _members = ReadOnlyListExtensions.ToReadOnlyList(members ?? EmptyMembers);
                IsCollection = isCollection;
                Id = id;
            }

            public TablixMember(Scope header, bool isCollection, int id,
              Func<IReadOnlyList<TablixMember>> makeMembers)
            {
                // The factory is required, but a null header is still allowed and becomes
                // Scope.Null.
                if (makeMembers == null) throw new ArgumentNullException(nameof(makeMembers));
                Header = header ?? Scope.Null;
                _makeMembers = makeMembers;
                IsCollection = isCollection;
                Id = id;
            }

            private IReadOnlyList<TablixMember> _members;
            private Func<IReadOnlyList<TablixMember>> _makeMembers;

            [Serialization.DataMember(EmitDefaultValue = true)]
            public readonly bool IsCollection;

            [Serialization.DataMember]
            public readonly Scope Header;

            [Serialization.DataMember]
            public IReadOnlyList<TablixMember> Members
            {
                get
                {
                    // Both checks are needed. After a factory returns null, _makeMembers is
                    // cleared, and later reads return null instead of calling a cleared delegate.
                    if (_members == null && _makeMembers != null)
                    {
                        _members = _makeMembers();
                        _makeMembers = null;
                    }
                    return _members;
                }
            }

            /// <summary>
            /// Both constructors overwrite this initializer. DefaultValue(-1) tells
            /// ComponentModel-aware serializers which id counts as the default.
            /// </summary>
            [Serialization.DataMember(EmitDefaultValue = true)]
            [ComponentModel.DefaultValue(-1)]
            public readonly int Id = -1;

            internal static readonly TablixMember[] EmptyMembers = Array.Empty<TablixMember>();

            /// <summary>
            /// A header equal to Scope.Null is left out. IsNull compares by reference, so only the
            /// shared instance counts.
            /// </summary>
            [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
            public bool ShouldSerializeHeader() => !Header.IsNull;

            [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
            public bool ShouldSerializeMembers() => Members?.Count > 0;
        }
    }
}
