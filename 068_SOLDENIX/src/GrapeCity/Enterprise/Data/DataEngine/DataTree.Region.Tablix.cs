/*
 * Models a tablix region: a corner scope passed to the base as the region scope, trees of column
 * and row members, and a body of rows whose cells are scopes. The body is either given as an array
 * or produced by a factory. The factory's sequence is passed through Memoize and cached on the
 * first read of Body. Null member arrays and a null row array become empty. The ShouldSerialize
 * methods let a serializer skip empty parts, and the body check forces a pending factory to run.
 */
using System;
using System.Collections;
using GrapeCity.Enterprise.Data.DataEngine.Collections;
using GrapeCity.Enterprise.Data.DataEngine.Extensions;
using ComponentModel = System.ComponentModel;
using Serialization = System.Runtime.Serialization;
using GrapeCity.Data.DataEngine.Functions;

namespace GrapeCity.Enterprise.Data.DataEngine
{
    public static partial class DataTree<T>
    {
        /// <summary>
        /// One body row. Each cell is a scope, and a null array becomes a zero-length one, so
        /// Cells.Length can always be read.
        /// </summary>
        public sealed class TablixRow
        {
            public readonly Scope[] Cells;

            public TablixRow(Scope[] cells)
            {
                Cells = cells ?? new Scope[0];
            }

            [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
            public bool ShouldSerializeCells() => Cells.Length != 0;
        }

        public sealed class Tablix : DataRegion
        {
            [Serialization.DataMember]
            public readonly TablixMember[] ColumnMembers;

            [Serialization.DataMember]
            public readonly TablixMember[] RowMembers;

            /// <summary>
            /// Each constructor sets exactly one of these two fields. The Body getter replaces the
            /// factory with its result.
            /// </summary>
            private IReadOnlyList<TablixRow> _body;
            private Func<System.Collections.Generic.IEnumerable<TablixRow>> _makeBody;

            [Serialization.DataMember]
            public IReadOnlyList<TablixRow> Body
            {
                get
                {
                    if (_body == null)
                    {
                        // The factory's sequence is wrapped with Memoize and cached. The factory
                        // reference is then cleared, so it is called only this once.
                        _body = _makeBody().Memoize();
                        _makeBody = null;
                    }
                    return _body;
                }
            }

            public Tablix(Scope corner,
              TablixMember[] columnMembers, TablixMember[] rowMembers,
              TablixRow[] body,
              string name = null)
              : base(corner, name)
            {
                // EmptyMembers is a shared zero-length array, so a null argument allocates
                // nothing.
                ColumnMembers = columnMembers ?? TablixMember.EmptyMembers;
                RowMembers = rowMembers ?? TablixMember.EmptyMembers;
                _body = ReadOnlyListExtensions.ToReadOnlyList(body ?? new TablixRow[0]);
            }

            public Tablix(Scope corner,
              TablixMember[] columnMembers, TablixMember[] rowMembers,
              Func<System.Collections.Generic.IEnumerable<TablixRow>> makeBody,
              string name = null)
              : base(corner, name)
            {
                // Checked here because Body invokes the factory without a null check.
                if (makeBody == null) throw new ArgumentNullException(nameof(makeBody));
                ColumnMembers = columnMembers ?? TablixMember.EmptyMembers;
                RowMembers = rowMembers ?? TablixMember.EmptyMembers;
                _makeBody = makeBody;
            }

            [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
            public bool ShouldSerializeColumnMembers() => ColumnMembers.Length != 0;

            [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
            public bool ShouldSerializeRowMembers() => RowMembers.Length != 0;

            /// <summary>
            /// Unlike the two member checks, this reads Body and so runs a pending body factory.
            /// </summary>
            [ComponentModel.EditorBrowsable(ComponentModel.EditorBrowsableState.Never)]
            public bool ShouldSerializeBody() => Body.Count > 0;

            /// <summary>
            /// Shared instance with the null corner scope, no members and no rows.
            /// </summary>
            public static readonly Tablix Empty = new Tablix(
              Scope.Null, Array.Empty<TablixMember>(), Array.Empty<TablixMember>(), Array.Empty<TablixRow>());
        }
    }
}
