/*
 * Presents a tablix data scope as custom data for a custom report item, and returns any other
 * scope unchanged. The wrapper flattens the row and column member trees into leaf lists, and the
 * cell grid indexes these lists by row and column. The item's grouping definitions are paired with
 * the tablix members to build trees of groups and members. Each member links to its parent and
 * evaluates its custom properties when it is created. Cells are created on each grid access, and
 * each cell evaluates its definition's values against the matching tablix cell.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Extensibility.Rendering;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.Enterprise.Data.DataEngine.DataProcessing;
using GrapeCity.Enterprise.Data.Expressions.Tools;

namespace GrapeCity.ActiveReports.Rendering
{
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	static public class CustomDataAdapter
	{
		/// <summary>
		/// Throws on a null scope or item. Only a TablixData scope is wrapped; any other scope
		/// passes through as is.
		/// </summary>
		static public IDataScope AsCustomData(this IDataScope data, PageReportModel.CustomReportItem item)
		{
			if (data == null)
				throw new ArgumentNullException(nameof(data));

			if (item == null)
				throw new ArgumentNullException(nameof(item));

			if (!(data is TablixData))
				return data;

			return new CustomDataImpl((TablixData)data, item);
		}

		class CustomDataImpl : CustomData, IDataScope
		{
			public readonly System.Collections.Generic.IList<TablixDataMember> RowLeafs;
			public readonly System.Collections.Generic.IList<TablixDataMember> ColumnLeafs;

			readonly DataCellCollection _dataCells;
			readonly DataGroupingCollection _columnGroupings;
			readonly DataGroupingCollection _rowGroupings;

			public CustomDataImpl(TablixData data, PageReportModel.CustomReportItem item)
			{
				Name = data.Name;
				Parents = data.Parents;
				Data = data;
				Definition = item.CustomData;
				// Leaves are members with no child members, and a leaf's position in this list is
				// its row index in the grid. Column leaves below work the same way.
				RowLeafs = data.RowMembers.CollectLeafNodes(m => m.Members.Count == 0, m => m.Members, false).ToArray();
				ColumnLeafs = data.ColumnMembers.CollectLeafNodes(m => m.Members.Count == 0, m => m.Members, false).ToArray();
				// The grid keeps this wrapper and reads RowLeafs, ColumnLeafs and Definition on
				// each access, so it sees the values set here.
				_dataCells = new Grid(this);
				// If the item has no CustomData definition, an empty grouping collection stands
				// in, so null is never passed down.
				_columnGroupings = Members(item, item.CustomData?.DataColumnGroupings ?? new PageReportModel.DataGroupingCollection(), data.ColumnMembers);
				_rowGroupings = Members(item, item.CustomData?.DataRowGroupings ?? new PageReportModel.DataGroupingCollection(), data.RowMembers);
			}

			public int Id => Data.Id;

			public TablixData Data { get; private set; }

			public PageReportModel.CustomData Definition { get; private set; }

			public override DataCellCollection DataCells => _dataCells;

			public override DataGroupingCollection DataColumnGroupings => _columnGroupings;

			public override DataGroupingCollection DataRowGroupings => _rowGroupings;

			/// <summary>
			/// True exactly when no row groupings were built.
			/// </summary>
			public override Boolean NoRows => DataRowGroupings.Count == 0;

			static DataGroupingCollection Members(PageReportModel.CustomReportItem item, System.Collections.Generic.IEnumerable<PageReportModel.DataGrouping> groupings, System.Collections.Generic.IEnumerable<TablixDataMember> members)
			{
				return Members(item, groupings, members, null);
			}

			static DataGroupingCollection Members(PageReportModel.CustomReportItem item, System.Collections.Generic.IEnumerable<PageReportModel.DataGrouping> groupings, System.Collections.Generic.IEnumerable<TablixDataMember> members, DataMember parent)
			{
				// ZipEx pairs each grouping definition with a tablix member, and each pair becomes
				// one member collection under the given parent (null at the top level).
				return new Groups(groupings.ZipEx(members, (g, d) => MakeMember(item, g, d, parent)));
			}

			static DataMemberCollection MakeMember(PageReportModel.CustomReportItem item, PageReportModel.DataGrouping def, TablixDataMember data, DataMember parent)
			{
				// A collection member becomes one Member per child instance, all sharing the same
				// definition. Each instance builds its children from the definition's nested
				// groupings and its own members.
				if (data.IsCollection)
					return new Group(data.Members.Select(m => new Member(item, def, m, parent, member => Members(item, def.DataGroupings, m.Members, member))));

				// A single member is wrapped directly, and its children come from its own members.
				return new Group(new[] { new Member(item, def, data, parent, member => Members(item, def.DataGroupings, data.Members, member)) });
			}

			public string Name { get; private set; }

			public IDataScope[] Parents { get; private set; }
		}

		class Groups : DataGroupingCollection
		{
			readonly System.Collections.Generic.IList<DataMemberCollection> _list;

			public Groups(System.Collections.Generic.IEnumerable<DataMemberCollection> groups)
			{
				// A null sequence counts as empty. ToArray runs the input once, so Count and the
				// indexer stay stable.
				_list = (groups ?? Enumerable.Empty<DataMemberCollection>()).ToArray();
			}

			public override Int32 Count => _list.Count;

			public override DataMemberCollection this[Int32 index] => _list[index];
		}

		class Group : DataMemberCollection
		{
			readonly System.Collections.Generic.IList<DataMember> _list;

			public Group(System.Collections.Generic.IEnumerable<DataMember> members)
			{
				_list = (members ?? Enumerable.Empty<DataMember>()).ToArray();
			}

			public override Int32 Count => _list.Count;

			public override DataMember this[Int32 index] => _list[index];

			public override System.Collections.Generic.IEnumerator<DataMember> GetEnumerator()
			{
				return _list.GetEnumerator();
			}
		}

		class Member : DataMember
		{
			readonly DataMember _parent;
			readonly DataGroupingCollection _children;
			readonly CustomPropertyCollection _customProperties;
			readonly GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput _dataElementOutput;

			public Member(PageReportModel.CustomReportItem item, PageReportModel.DataGrouping def, TablixDataMember data, DataMember parent, Func<DataMember, DataGroupingCollection> makeChildren)
			{
				Definition = def;
				Data = data;
				_parent = parent;
				// The callback gets this member as the parent of the next level, so the whole
				// subtree is built eagerly, here in the constructor.
				_children = makeChildren(this);
				// Each property value is evaluated once against this member's data and then kept.
				_customProperties = new CustomPropertyCollection(def.CustomProperties.Select(p => new CustomProperty(p.Name, data.Evaluate(p.Value))));
				// With no grouping, the value falls back to 0 cast to the output enum.
				_dataElementOutput = (GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput)(def.Grouping?.DataElementOutput.ConvertRdlDataElementOutput(item) ?? 0);
			}

			public PageReportModel.DataGrouping Definition { get; private set; }

			public TablixDataMember Data { get; private set; }

			public override DataGroupingCollection Children => _children;

			public override DataMember Parent => _parent;

			public override Int32 MemberCellIndex => Data.Data.Id;

			/// <summary>
			/// A member with no children spans 1; otherwise it spans its leaf descendants. For
			/// example, children A (three leaf children) and B (a leaf) give 3 + 1 = 4.
			/// </summary>
			public override Int32 MemberHeadingSpan => Data.Members.Count == 0 ? 1 : Data.Members.CollectLeafNodes(m => m.Members.Count == 0, m => m.Members, false).Count();

			public override CustomPropertyCollection CustomProperties => _customProperties;

			public override Boolean IsStatic => Definition.Static;

			public override Boolean IsTotal => false;

			public override Boolean Hidden => false;

			public override string DataElementName
			{
				get
				{
					var grouping = Definition.Grouping;
					// An empty or null DataElementName falls back to the grouping name. With no
					// grouping, the result is empty.
					if (grouping != null) return string.IsNullOrEmpty(grouping.DataElementName) ? grouping.Name : grouping.DataElementName;
					return string.Empty;
				}
			}

			public override GrapeCity.ActiveReports.Extensibility.Rendering.Components.DataElementOutput DataElementOutput => _dataElementOutput;
		}

		class Grid : DataCellCollection
		{
			readonly CustomDataImpl _data;

			public Grid(CustomDataImpl data)
			{
				_data = data;
			}

			public override Int32 RowCount => _data.RowLeafs.Count;

			public override Int32 ColumnCount => _data.ColumnLeafs.Count;

			/// <summary>
			/// Every row leaf meets every column leaf: 3 row leaves and 4 column leaves give 12
			/// cells.
			/// </summary>
			public override Int32 Count => RowCount * ColumnCount;

			public override DataCell this[Int32 row, Int32 column]
			{
				get
				{
					// A new Cell is built on each access and nothing is cached, so its values are
					// evaluated again every time.
					var rowMember = _data.RowLeafs[row];
					var columnMember = _data.ColumnLeafs[column];
					var dataCell = _data.Data.GetCell(rowMember, columnMember);
					// The leaves' DefIndex values select the definition row and the definition
					// cell within that row.
					var defCell = _data.Definition.DataRows[rowMember.DefIndex].DataCells[columnMember.DefIndex];
					return new Cell(dataCell, defCell);
				}
			}
		}

		class Cell : DataCell
		{
			readonly DataValueCollection _dataValues;

			public Cell(GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService cell, PageReportModel.DataCell definition)
			{
				// Each definition value's expression is evaluated against the tablix cell once,
				// when the cell is constructed.
				_dataValues = new Values(definition.DataValues.Select(it => new DataValue((string)it.Name, cell.Evaluate(it.Value))));
			}

			public override DataValueCollection DataValues => _dataValues;
		}

		class Values : DataValueCollection
		{
			readonly System.Collections.Generic.IList<DataValue> _list;

			public Values(System.Collections.Generic.IEnumerable<DataValue> values)
			{
				_list = (values ?? Enumerable.Empty<DataValue>()).ToArray();
			}

			public override int Count => _list.Count;

			public override DataValue this[int index] => _list[index];
		}
	}
}
