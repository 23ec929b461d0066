/*
 * Reads the rows of a DataView forward only and serves field values through ordinals that are
 * handed out on demand. GetOrdinal resolves a name once, to a column of the view's table, to a
 * child relation, or to a dotted path through parent relations. It records the result in
 * ordinalMap under the next number, starting at 1, and caches the name against that ordinal.
 * GetValue, GetName, GetFieldType and GetDbDataReader look ordinals up in that map, so an ordinal
 * must come from GetOrdinal first. Read moves currentRow through the view, and values and child
 * readers come from that row.
 */
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.DataProviders;
using GrapeCity.BI.Data.DataProviders.DataSet;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;

namespace GrapeCity.ActiveReports.Core.DataProviders.Internal
{
	/// <summary>
	/// 名前と型の組を表します.
	/// </summary>
	internal struct NamedType
	{
		private readonly string myIdentifier;
		private readonly Type myfieldType;

		/// <summary>
		/// 初期化.
		/// </summary>
		/// <param name="Identifier">識別子</param>
		/// <param name="fieldType">フィールドの型</param>
		public NamedType(String Identifier, Type fieldType)
		{
			// Both parts must be non-null, because ToString and GetHashCode dereference them.
			if(Identifier == null)
				throw new ArgumentNullException("identifier");
			if(fieldType == null)
				throw new ArgumentNullException("fieldType");
			this.myIdentifier = Identifier;
			this.myfieldType = fieldType;
		}

		/// <summary>
		/// 名前
		/// </summary>
		public String Name
		{
			get
			{
				return this.myIdentifier;
			}
		}

		/// <summary>
		/// フィールドの型
		/// </summary>
		public Type Type
		{
			get
			{
				return this.myfieldType;
			}
		}

		/// <summary>
		/// 文字列の取得
		/// </summary>
		public override String ToString()
		{
			return this.Name + "(" + this.Type.ToString() + ")";
		}

		/// <summary>
		/// 等価.
		/// </summary>
		public override bool Equals(Object obj)
		{
			return obj is NamedType && this.Equals((NamedType)obj);
		}

		/// <summary>
		/// Equality compares Name only; Type plays no part.
		/// </summary>
		private bool Equals(NamedType other)
		{
			return other.Name == this.Name;
		}

		/// <summary>
		/// ハッシュを取得します.
		/// </summary>
		public override int GetHashCode()
		{
			return this.Name.GetHashCode() + this.Type.GetHashCode();
		}
	}

	/// <summary>
	/// DataView の行を前方へのみ読み取るデータリーダです。
	/// </summary>
	internal sealed class TextDataSetReader : TextDbDataReader
	{
		private DataTable table;
		private DataView view;
		private Int32 position;
		private DataRowView currentRow;
		/// <summary>
		/// Row count captured at construction; Read stops here, so rows the view gains later are
		/// not read.
		/// </summary>
		private Int32 rowCount;
		/// <summary>
		/// Ordinal-to-field map, keyed from 1 upward in the order names are first resolved.
		/// </summary>
		private IDictionary<Int32, OrdinalMapEntry2> ordinalMap;
		/// <summary>
		/// Name-to-ordinal cache, compared case-sensitively, so the same name resolved twice
		/// returns the same ordinal without a second map entry.
		/// </summary>
		private IDictionary<String, Int32> ordinalCache;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="view">データのビュー</param>
		/// <exception cref="ArgumentNullException">ビューが存在しない場合</exception>
		public TextDataSetReader(DataView view)
		{
			this.ordinalMap = new Dictionary<Int32, OrdinalMapEntry2>();
			this.ordinalCache = new Dictionary<String, Int32>();
			if(view == null)
				throw new ArgumentNullException("view");
			this.view = view;
			this.table = view.Table;
			this.rowCount = this.view.Count;
			this.position = 0;
		}

		/// <summary>
		/// 次の行へ進みます。
		/// </summary>
		public override Boolean Read()
		{
			// position counts the rows already read. With 3 rows, Read returns true three times,
			// moving currentRow to rows 0, 1 and 2, and then returns false.
			if(this.position == this.rowCount)
			{
				return false;
			}
			else
			{
				this.currentRow = this.view[this.position];
				this.position++;
				return true;
			}
		}
		/// <summary>
		/// 指定したフィールドの型を特定します。
		/// </summary>
		/// <param name="index"></param>
		/// <exception cref="ArgumentOutOfRangeException">指定したインデックスが不正な場合</exception>
		public override Type GetFieldType(Int32 index)
		{
			// GetOrdinal returns -1 for a table without columns; here -1 maps to Object, and in
			// GetName it maps to an empty name.
			if(index == -1)
				return typeof(Object);
			OrdinalMapEntry2 entry = default;

			if(!this.ordinalMap.TryGetValue(index, out entry))
			{
				throw new ArgumentOutOfRangeException("index", "指定されたインデックスが不正です。");
			}
			else
			{
				// Relation entries carry no column; their value is read as a nested reader through
				// GetDbDataReader, hence IDataReader.
				if(entry.Kind == OrdinalMapKind.RelationOnly)
				{
					return typeof(IDataReader);
				}
				else
				{
					return entry.Column.DataType;
				}
			}
		}
		/// <summary>
		/// 指定したフィールドの名前を取得します。
		/// </summary>
		/// <param name="index"></param>
		/// <exception cref="ArgumentOutOfRangeException">指定したインデックスが不正な場合</exception>
		public override String GetName(Int32 index)
		{
			if(index == -1)
				return "";
			OrdinalMapEntry2 entry = default;

			if(!this.ordinalMap.TryGetValue(index, out entry))
			{
				throw new ArgumentOutOfRangeException("index", "指定されたインデックスが不正です。");
			}
			else
			{
				return entry.FieldName;
			}
		}
		/// <summary>
		/// 指定したフィールドの順序値を解決します。
		/// </summary>
		/// <param name="name">フィールド名</param>
		/// <exception cref="ArgumentNullException">フィールド名が null の場合</exception>
		/// <exception cref="InvalidFieldNameException">指定した名前付きフィールドが存在しない場合</exception>
		public override Int32 GetOrdinal(String name)
		{
			if(name == null)
				throw new ArgumentNullException("name");

			// A table with no columns yields -1 for any name without touching the map or the
			// cache.
			if(this.view.Table.Columns.Count == 0)
				return -1;
			Int32 ordinal;
			if(this.ordinalCache.TryGetValue(name, out ordinal))
				return ordinal;
			// Save throws InvalidFieldNameException for an unknown name, and in that case nothing
			// is cached.
			Int32 newOrdinal = this.Save(name);
			this.ordinalCache[name] = newOrdinal;
			return newOrdinal;
		}

		/// <summary>
		/// Tries a column of this table first, then a child relation of this table, then a dotted
		/// path. A column or relation whose own name contains dots is therefore found before the
		/// text is split.
		/// </summary>
		private Int32 Save(String name)
		{
			if(this.table.Columns.Contains(name))
			{
				OrdinalMapEntry2 entry = new OrdinalMapEntry2(OrdinalMapKind.FieldOnly, this.table.Columns[name], null, null, name);
				// Count + 1 gives the next ordinal: with two entries stored, the new one gets 3,
				// which Count then also returns.
				this.ordinalMap[this.ordinalMap.Count + 1] = entry;
				return this.ordinalMap.Count;
			}
			else if(this.table.ChildRelations.Contains(name))
			{
				OrdinalMapEntry2 entry = new OrdinalMapEntry2(OrdinalMapKind.RelationOnly, null, null, this.table.ChildRelations[name], name);
				this.ordinalMap[this.ordinalMap.Count + 1] = entry;
				return this.ordinalMap.Count;
			}
			else if(name.IndexOf('.') == -1)
			{
				throw new InvalidFieldNameException("指定項目が DataReader 内に見つかりません");
			}
			else if(name.IndexOf('.') > -1)
			{
				// "Customer.Name" splits into two parts and one relation slot; there is one slot
				// fewer than parts because the last part names the column.
				String[] nameParts = name.Split(new Char[1] { '.' });
				return this.SaveColumnInfo(nameParts, 0, new DataRelation[nameParts.Length - 1], this.table, name);
			}

			throw new InvalidFieldNameException("指定項目が DataReader 内に見つかりません");
		}

		/// <summary>
		/// Walks nameParts from index i. Whenever a part names a parent relation of currentTable,
		/// it stores that relation in relations[i] and moves on to the parent table. The last part
		/// must then be a column of the table reached.
		/// </summary>
		private Int32 SaveColumnInfo(String[] nameParts, Int32 i, DataRelation[] relations, DataTable currentTable, String name)
		{
			OrdinalMapEntry2 entry;
			String nameStr = nameParts[i];
			if(i == nameParts.Length - 1)
			{
				if(currentTable.Columns.Contains(nameStr))
				{
					// Two parts means exactly one relation, as in "Customer.Name", which is stored
					// with relations[0]; longer paths keep the whole array.
					if(nameParts.Length == 2)
					{
						entry = new OrdinalMapEntry2(OrdinalMapKind.FieldWithSingleRelation, currentTable.Columns[nameStr], null, relations[0], name);
					}
					else
					{
						entry = new OrdinalMapEntry2(OrdinalMapKind.FieldWithNestedRelations, currentTable.Columns[nameStr], relations, null, name);
					}
					this.ordinalMap[this.ordinalMap.Count + 1] = entry;
					return this.ordinalMap.Count;
				}
				else
				{
					throw new InvalidFieldNameException("列が見つかりません。");
				}
			}

			DataRelation parentRelation;

			Int32 nextIndex;
			if(currentTable.ParentRelations.Contains(nameStr))
			{
				parentRelation = currentTable.ParentRelations[nameStr];
				relations.SetValue(parentRelation, i);
				nextIndex = i + 1;
				DataTable parentTable = parentRelation.ParentTable;
				return this.SaveColumnInfo(nameParts, nextIndex, relations, parentTable, name);
			}
			else
			{
				// When the part is not a parent relation, the remaining parts are rejoined with
				// dots and looked up as one column name. For parts R, A, B at i = 1 this gives
				// "A.B", and the unfilled relation slots stay null.
				String columnName = "";
				for(; i < nameParts.Length; i++)
				{
					if(i == nameParts.Length - 1)
					{
						columnName += nameParts[i];
					}
					else
					{
						columnName = columnName + nameParts[i] + ".";
					}
				}
				if(currentTable.Columns.Contains(columnName))
				{
					// Here the choice follows the slot count: parts R, A, B give two slots, so
					// only relations[0] is kept.
					if(relations.Length == 2)
					{
						entry = new OrdinalMapEntry2(OrdinalMapKind.FieldWithSingleRelation, currentTable.Columns[columnName], null, relations[0], name);
					}
					else
					{
						entry = new OrdinalMapEntry2(OrdinalMapKind.FieldWithNestedRelations, currentTable.Columns[columnName], relations, null, name);
					}
					this.ordinalMap[this.ordinalMap.Count + 1] = entry;
					return this.ordinalMap.Count;
				}
				else
				{
					throw new InvalidFieldNameException("テーブルで列が見つかりません。");
				}

			}
		}

		/// <summary>
		/// 列の数
		/// </summary>
		public override Int32 FieldCount
		{
			// Reports no fields; fields are reached only by name through GetOrdinal.
			get { return 0; }
		}

		/// <summary>
		/// 指定したリレーションの子ビューを読み取るデータリーダを返します。
		/// </summary>
		/// <param name="index"></param>
		/// <returns>DbDataReader</returns>
		/// <exception cref="InvalidOperationException">インデックスが不正な場合</exception>
		/// <exception cref="ArgumentOutOfRangeException">指定したインデックスが不正な場合</exception>
		/// <exception cref="InvalidFieldNameException">指定したインデックスに対応するフィールドが子ビューでない場合</exception>
		protected override DbDataReader GetDbDataReader(Int32 index)
		{
			// -1, the ordinal of a column-less table, has no child view to return.
			if(index == -1)
				throw new InvalidOperationException("The specified index did not return a valid DbDataReader");
			OrdinalMapEntry2 entry;

			if(!this.ordinalMap.TryGetValue(index, out entry))
			{
				throw new ArgumentOutOfRangeException("index", "指定されたインデックスが不正です。");
			}
			if(entry.Kind == OrdinalMapKind.RelationOnly)
			{
				// Builds a reader over the current row's child rows for that relation; Read must
				// already have returned true so that currentRow is set.
				return new TextDataSetReader(this.currentRow.CreateChildView(entry.Relation));
			}
			else
			{
				throw new InvalidFieldNameException("指定されたフィールドは子ビューではありません");
			}
		}

		/// <summary>
		/// 指定したフィールドの値を返します。
		/// </summary>
		/// <param name="index">返す値の序数位置</param>
		/// <returns>指定したフィールドの値</returns>
		public override Object GetValue(Int32 index)
		{
			if(index == -1)
				throw new InvalidOperationException("Invalid value returned");
			OrdinalMapEntry2 entry;

			if(!this.ordinalMap.TryGetValue(index, out entry))
			{
				throw new ArgumentOutOfRangeException("index", "指定されたインデックスが不正です。");
			}
			if(entry.Kind == OrdinalMapKind.RelationOnly)
			{
				throw new InvalidFieldNameException("指定されたフィールドはフィールドではありません");
			}
			else if(entry.Kind == OrdinalMapKind.FieldOnly)
			{
				return this.currentRow.Row[entry.Column];
			}
			else if(entry.Kind == OrdinalMapKind.FieldWithSingleRelation)
			{
				// If the row has no parent through this relation, GetParentRow returns null and
				// DBNull.Value is returned.
				DataRow parentRow = this.currentRow.Row.GetParentRow(entry.Relation);
				return parentRow == null ? DBNull.Value : parentRow[entry.Column];
			}
			else
			{
				// Nested paths climb parent rows step by step, and a missing parent at any step
				// gives DBNull.Value.
				DataRow parentRow = TextDataSetReader.GetParentRowFromDataRowViews(this.currentRow.Row, entry.RelationPath);
				return parentRow == null ? DBNull.Value : parentRow[entry.Column];
			}
		}

		/// <summary>
		/// Follows relations in order from row toward its ancestors. A null slot ends the walk and
		/// returns the row reached so far, and a missing parent returns null. For example, [R1, R2,
		/// null] climbs two levels and then stops.
		/// </summary>
		private static DataRow GetParentRowFromDataRowViews(DataRow row, DataRelation[] relations)
		{
			Int32 i = 0;
			DataRow resultRow = row;
			for(; i < relations.Length; i++)
			{
				DataRelation dataRelation = relations[i];
				if(dataRelation == null)
					return resultRow;
				resultRow = resultRow.GetParentRow(dataRelation);
				if(resultRow == null)
					return null;
			}
			return resultRow;
		}

		/// <summary>
		/// リソース（マネージドおよびアンマネージドの両方）を解放します。
		/// </summary>
		/// <param name="disposing">マネージおよびアンマネージ両方のリソースを解放するには true を、アンマネージ リソースだけを解放するには false を指定します。</param>
		protected override void Dispose(Boolean disposing)
		{
			// After the references are dropped, Read and the field accessors can no longer work on
			// this reader.
			if(disposing)
			{
				this.ordinalCache = null;
				this.ordinalMap = null;
				this.table = null;
				this.view = null;
				this.currentRow = null;
			}
		}

	}
}
