/*
 * Adapts a tablix-shaped data scope into the CustomData object model that a custom report item
 * reads. AsCustomData wraps a TablixScope in CustomDataImpl and passes any other scope through
 * unchanged. At construction, CustomDataImpl flattens the row and column member trees into leaf
 * lists. It builds row and column grouping trees by pairing each definition grouping with its data
 * member, and it creates a Grid that looks up cells by leaf position. Member custom properties are
 * evaluated once, when each Member is built, but Grid builds a new Cell, and evaluates its values
 * again, on every indexer access.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions.Tools;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Rendering
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    public static class CustomDataAdapter
    {
        /// <summary>
        /// Presents one TablixScope both as CustomData and as an IDataScope whose Id, Name and
        /// Parents are taken from that scope.
        /// </summary>
        private class CustomDataImpl : CustomData, IDataScope
        {
            /// <summary>
            /// Row members with no child members, in the order CollectLeafNodes yields them; a
            /// leaf's position in this list is the row index that Grid accepts.
            /// </summary>
            public readonly IList<TablixMemberScope> RowLeafs;
            /// <summary>
            /// Column counterpart of RowLeafs; a leaf's position in this list is the column index
            /// that Grid accepts.
            /// </summary>
            public readonly IList<TablixMemberScope> ColumnLeafs;

            private readonly DataCellCollection _dataCells;
            private readonly DataGroupingCollection _columnGroupings;
            private readonly DataGroupingCollection _rowGroupings;

            public int Id => Data.Id;
            public TablixScope Data { get; private set; }

            public PageReportModel.CustomData Definition { get; private set; }

            public CustomDataImpl(TablixScope data, PageReportModel.CustomReportItem item)
            {
                Name = data.Name;
                Parents = data.Parents;
                Data = data;
                Definition = item.CustomData;
                // The leaf lists are materialized with ToArray, so Grid's counts and indexes stay
                // fixed across calls; Grid reads them through this instance.
                RowLeafs = data.RowMembers.CollectLeafNodes(
                    pr => pr.Members.Count == 0,
                    pr => pr.Members,
                    false)
                        .ToArray();

                ColumnLeafs = data.ColumnMembers.CollectLeafNodes(
                    pr => pr.Members.Count == 0,
                    pr => pr.Members,
                    false)
                        .ToArray();

                _dataCells = new Grid(this);
                // A missing CustomData definition is treated as having no groupings, so Members is
                // given an empty definition list instead of null.
                _columnGroupings = Members(item, item.CustomData?.DataColumnGroupings ?? new PageReportModel.DataGroupingCollection(), data.ColumnMembers);
                _rowGroupings = Members(item, item.CustomData?.DataRowGroupings ?? new PageReportModel.DataGroupingCollection(), data.RowMembers);
            }

            public override DataCellCollection DataCells => _dataCells;

            public override DataGroupingCollection DataColumnGroupings => _columnGroupings;

            public override DataGroupingCollection DataRowGroupings => _rowGroupings;

            /// <summary>
            /// True exactly when there are no top-level row groupings; the cells themselves are not
            /// looked at.
            /// </summary>
            public override bool NoRows => DataRowGroupings.Count == 0;

            /// <summary>
            /// Pairs each grouping definition with the data member at the same position through
            /// ZipEx and wraps each resulting member collection in a Groups list; parent is handed
            /// to every member so that nested levels link back to it.
            /// </summary>
            private static DataGroupingCollection Members(PageReportModel.CustomReportItem item,
                                                          IEnumerable<PageReportModel.DataGrouping> definitions,
                                                          IEnumerable<TablixMemberScope> datas,
                                                          DataMember parent = null)
            {
                return new Groups(
                            definitions
                                .ZipEx(datas, (by, cb) => MakeMember(item, by, cb, parent)));
            }

            private static DataMemberCollection MakeMember(PageReportModel.CustomReportItem item,
                                                           PageReportModel.DataGrouping def,
                                                           TablixMemberScope data,
                                                           DataMember parent = null)
            {
                // A collection data member yields one Member per child, all sharing the same
                // definition; a non-collection member yields a single Member.
                if (data.IsCollection)
                {
                    return new Group(
                        data.Members
                           .Select(m => new Member(item, def, m, parent, md => Members(item, def.DataGroupings, m.Members, md))));
                }

                return new Group(new[] { new Member(item, def, data, parent, md => Members(item, def.DataGroupings, data.Members, md)) });
            }

            #region IDataScope Members

            public string Name { get; private set; }

            public IDataScope[] Parents { get; private set; }


            #endregion
        }

        #region IDataScope builder

        /// <summary>
        /// A null data or item throws ArgumentNullException before the type check; any scope that
        /// is not a TablixScope is returned as it is.
        /// </summary>
        public static IDataScope AsCustomData(this IDataScope data, PageReportModel.CustomReportItem item)
        {
            if (data == null)
                throw new ArgumentNullException("data");
            if (item == null)
                throw new ArgumentNullException("item");

            if (!(data is TablixScope custom))
                return data;

            var context = new CustomDataImpl(custom, item);

            return context;
        }
        #endregion

        /// <summary>
        /// Read-only list of member collections, copied once into an array; a null source gives an
        /// empty list.
        /// </summary>
        private class Groups : DataGroupingCollection
        {
            private readonly IList<DataMemberCollection> _list;

            public Groups(IEnumerable<DataMemberCollection> list)
            {
                _list = (list ?? Enumerable.Empty<DataMemberCollection>()).ToArray();
            }

            #region DataGroupingCollection Members

            public override int Count => _list.Count;

            public override DataMemberCollection this[int index] => _list[index];

            #endregion
        }

        /// <summary>
        /// Read-only list of members, copied once into an array; a null source gives an empty list.
        /// </summary>
        private class Group : DataMemberCollection
        {
            private readonly IList<DataMember> _list;

            public Group(IEnumerable<DataMember> list)
            {
                _list = (list ?? Enumerable.Empty<DataMember>()).ToArray();
            }

            #region DataMemberCollection Members

            public override int Count => _list.Count;

            public override DataMember this[int index] => _list[index];

            public override IEnumerator<DataMember> GetEnumerator()
            {
                return _list.GetEnumerator();
            }

            #endregion
        }

        /// <summary>
        /// One member of a grouping level, bound to its definition and to the tablix member scope
        /// it was built from.
        /// </summary>
        private class Member : DataMember
        {
            public PageReportModel.DataGrouping Definition { get; private set; }
            public TablixMemberScope Data { get; private set; }

            private readonly DataMember _parent;

            private readonly DataGroupingCollection _children;
            private readonly CustomPropertyCollection _customProperties;
            private readonly DataElementOutput _dataElementOutput;

            public Member(PageReportModel.CustomReportItem item,
                          PageReportModel.DataGrouping def,
                          TablixMemberScope data,
                          DataMember parent,
                          Func<DataMember, DataGroupingCollection> children)
            {
                Definition = def;
                Data = data;
                _parent = parent;
                // The child factory receives this, so nested Members record it as their parent;
                // the children are built eagerly here, so the whole subtree exists once the top
                // Member is constructed.
                _children = children(this);
                // Each custom property's value expression is evaluated once, against this member's
                // data scope, and later reads return the stored results.
                _customProperties = new CustomPropertyCollection(def.CustomProperties
                                                                    .Select(p => new CustomProperty(p.Name, data.Evaluate(p.Value))));

                // Without a Grouping definition, the output falls back to the enum's default
                // value.
                _dataElementOutput = def?.Grouping != null ? (DataElementOutput)global::GrapeCity.ActiveReports.Rendering.Components.RenderTools.ConvertRdlDataElementOutput(def.Grouping.DataElementOutput, item) : default(DataElementOutput);
            }

            #region DataMember Members

            public override DataGroupingCollection Children => _children;

            public override DataMember Parent => _parent;

            public override int MemberCellIndex => Data.Data.Id;

            /// <summary>
            /// A member without children spans one heading cell; otherwise it spans the number of
            /// leaf nodes that CollectLeafNodes finds under its children.
            /// </summary>
            public override int MemberHeadingSpan => Data.Members.Count == 0
                ? 1
                : Data.Members.CollectLeafNodes(
                                    by => by.Members.Count == 0,
                                    by => by.Members,
                                    false)
                                .Count();


            public override CustomPropertyCollection CustomProperties => _customProperties;


            public override bool IsStatic => Definition.Static;

            /// <summary>
            /// The total and hidden flags are fixed to false for every member.
            /// </summary>
            public override bool IsTotal => false; 

            public override bool Hidden => false;

            /// <summary>
            /// Prefers the grouping's DataElementName and falls back to the grouping Name when that
            /// is null or empty; a member with no Grouping gets an empty string.
            /// </summary>
            public override string DataElementName
            {
                get
                {
                    if (Definition.Grouping != null)
                    {
                        return !string.IsNullOrEmpty(Definition.Grouping.DataElementName)
                            ? Definition.Grouping.DataElementName
                            : Definition.Grouping.Name;
                    }

                    return string.Empty;
                }
            }

            public override DataElementOutput DataElementOutput => _dataElementOutput;
            #endregion
        }

        /// <summary>
        /// Cell grid indexed by leaf positions: rows by RowLeafs and columns by ColumnLeafs.
        /// </summary>
        private class Grid : DataCellCollection
        {
            private readonly CustomDataImpl _data;

            public Grid(CustomDataImpl data)
            {
                _data = data;
            }

            public override int RowCount => _data.RowLeafs.Count;

            public override int ColumnCount => _data.ColumnLeafs.Count;

            /// <summary>
            /// Total number of cells; for example, 3 row leaves and 4 column leaves give 12.
            /// </summary>
            public override int Count => RowCount * ColumnCount;

            public override DataCell this[int row, int column]
            {
                get
                {
                    // Ranges are not checked here, so an out-of-range row or column fails in the
                    // leaf list's indexer.
                    var rrow = _data.RowLeafs[row];
                    var ccolumn = _data.ColumnLeafs[column];

                    var data = _data.Data.GetCell(rrow, ccolumn);

                    // Each leaf's DefIndex picks the definition row and the cell within it, so the
                    // definition is matched by DefIndex and not by the cell's position in the
                    // grid.
                    var definition = _data.Definition.DataRows[rrow.DefIndex].DataCells[ccolumn.DefIndex];

                    // A new Cell is built on every access, so its data values are evaluated again
                    // each time.
                    return new Cell(data, definition);
                }
            }
        }

        private class Cell : DataCell
        {
            private readonly DataValueCollection _dataValues;

            /// <summary>
            /// Each data value expression is evaluated once here, against the cell's evaluator, and
            /// stored with its name.
            /// </summary>
            public Cell(Core.Rendering.IExpressionEvaluatorService cell, PageReportModel.DataCell def)
            {
                _dataValues = new Values(def.DataValues.Select(by => new DataValue((string)by.Name, cell.Evaluate(by.Value))));
            }

            public override DataValueCollection DataValues => _dataValues;
        }

        /// <summary>
        /// Read-only list of data values, copied once into an array; a null source gives an empty
        /// list.
        /// </summary>
        private class Values : DataValueCollection
        {
            private readonly IList<DataValue> _list;

            public Values(IEnumerable<DataValue> list)
            {
                _list = (list ?? Enumerable.Empty<DataValue>()).ToArray();
            }

            #region DataValueCollection Members

            public override int Count => _list.Count;

            public override DataValue this[int index] => _list[index];

            #endregion
        }
    }
}
