using System;
using System.Data;
using System.Collections;
using System.Diagnostics;
using System.Data.Common;
using System.Collections.Generic;
using GrapeCity.BI.Data.DataProviders;
using GrapeCity.BI.Data.DataProviders.DataProviders;
using GrapeCity.BI.Data.DataProviders.DataSet;

namespace GrapeCity.ActiveReports.Core.DataProviders.Adapters
{
	/// <summary>
	/// Ordinals are handed out on demand by GetOrdinal, starting at 1 in the order fields are first
	/// requested. The value -1 means the table has no columns, which is why FieldCount stays 0.
	/// </summary>
	internal sealed class DataSetDataReader : TextDbDataReader
	{
		// Fields
		private DataTable table;
		private DataView view;
		private int position;
		private DataRowView rowView;
		private int count;
		/// <summary>
		/// The original ordinal of the column.
		/// </summary>
		/// <remarks>
		/// It maps the original ordinal to a mapping info.
		/// </remarks>
		private IDictionary<int, FieldMapping> originalOrdinalToMapping = new Dictionary<int, FieldMapping>();
        /// <summary>
        /// The map of user-passed column name to original ordinal.
        /// </summary>
        private IDictionary<string, int> columnNameToOriginalOrdinal = new Dictionary<string, int>();

		// Methods
		public DataSetDataReader(DataView dataView)
		{
			if (dataView == null)
			{
				throw new ArgumentNullException("dataView");
			}
			this.view = dataView;
			this.table = dataView.Table;
			// The count is taken once, so rows added to the view later are never read.
			count = this.view.Count;
			position = 0;
		}

		public override bool HasRows => count > 0;

        /// <summary>
        /// Advances to the next row of the view.
        /// </summary>
        /// <returns>false when there are no more rows</returns>
		public override bool Read()
		{
			// Read walks the view by index. The first call moves to the row at index 0.
			if (position == count)
			{
				return false;
			}
			rowView = this.view[position];
			position++;
			return true;
		}

		public override Type GetFieldType(int fieldIndex)
		{
            // -1 comes from GetOrdinal on an empty table, so typeof(object) is reported in place
            // of throwing.
            if (fieldIndex == -1)
			{
				Trace.TraceInformation("The dataset, or dataview, for this reader is empty");
				return typeof(object);
			}

		    FieldMapping mapping;
		    if (!this.originalOrdinalToMapping.TryGetValue(fieldIndex, out mapping))
		    {
		        throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index");
		    }

            // A child relation is presented as a nested reader. Its values come from
            // GetDbDataReader.
            if (mapping.MapKind == OrdinalMapKind.RelationOnly)
            {
                return typeof(IDataReader);
            }

            return mapping.Column.DataType;
		}

        public override string GetName(int fieldIndex)
        {
            if (fieldIndex == -1)
            {
                Trace.TraceInformation("The dataset, or dataview, for this reader is empty");
                return "";
            }

            FieldMapping mapping;
            if (!this.originalOrdinalToMapping.TryGetValue(fieldIndex, out mapping))
            {
                throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index");
            }

            // Returns the name exactly as the caller passed it, including any dotted path.
            return mapping.FullFieldName;
        }

        public override int GetOrdinal(string fieldName)
		{
            if (fieldName == null)
            {
                throw new ArgumentNullException("fieldName");
            }

			// A table with no columns maps every name to -1 without caching it.
			if (this.view.Table.Columns.Count == 0)
			{
				Trace.TraceInformation("The dataset, or dataview, for this reader is empty");
				return -1;
			}

            int mappedOrdinal;
            // Return the ordinal cached by a previous call
            if (this.columnNameToOriginalOrdinal.TryGetValue(fieldName, out mappedOrdinal))
            {
                return mappedOrdinal;
            }

		    mappedOrdinal = this.MapOriginalOrdinal(fieldName);
            // Caching makes repeat lookups of one name return the same ordinal rather than add a
            // new mapping.
            this.columnNameToOriginalOrdinal[fieldName] = mappedOrdinal;

            return mappedOrdinal;
		}

        /// <summary>
        /// Perform the actual ordinal mapping. The results are cached by caller already.
        /// </summary>
        /// <param name="fieldName"></param>
        /// <returns></returns>
        private int MapOriginalOrdinal(string fieldName)
        {
            FieldMapping mapping;

            if (table.Columns.Contains(fieldName))
            {
                mapping = new FieldMapping(OrdinalMapKind.FieldOnly, table.Columns[fieldName], null, null, fieldName);
                // The new key is Count+1 and the returned value is the new Count, so both are the
                // same number. For example, the first mapped field gets ordinal 1 and the second
                // gets 2.
                this.originalOrdinalToMapping[this.originalOrdinalToMapping.Count + 1] = mapping;
                return this.originalOrdinalToMapping.Count;
            }

            // A direct column wins over a child relation that has the same name.
            if (table.ChildRelations.Contains(fieldName))
            {
                mapping = new FieldMapping(OrdinalMapKind.RelationOnly, null, null, table.ChildRelations[fieldName], fieldName);
                this.originalOrdinalToMapping[this.originalOrdinalToMapping.Count + 1] = mapping;
                return this.originalOrdinalToMapping.Count;
            }

            //Nested relations OR fields
            if (fieldName.IndexOf(".") == -1)
            {
                throw new InvalidFieldNameException("Field does not exist in the table");
            }

            // For example "Parent.Type" splits into 2 parts with a relations array of length 1,
            // one slot per relation hop.
            if (fieldName.IndexOf(".") > -1)
            {
                string[] fieldNameParts = fieldName.Split('.');
                // the relations array holds the data relations that lead to the target column,
                // one per part except the last one
                return MapOriginalOrdinal(fieldNameParts, 0, new System.Data.DataRelation[fieldNameParts.Length - 1], table, fieldName);
            }

            throw new InvalidFieldNameException("Field does not exist in the table");
        }

        private int MapOriginalOrdinal(string[] parts, int depth, System.Data.DataRelation[] relations, DataTable originalTable, string fieldName)
            {
                FieldMapping mapping;

            // i.e 'Instruments.Type'
                // when the last part is reached, it is the column we really want to operate on
                // => from example above -> 'Instruments.Type' for table 'Instruments' and a column named 'Type'
            string currentPart = parts[depth];
            // The last part must be a column of the table reached by the earlier parent hops.
            if (depth == parts.Length - 1)
            {
                if (originalTable.Columns.Contains(currentPart))
                {
                    // Two parts means exactly one hop, so the mapping stores the single relation
                    // and no array.
                    if (parts.Length == 2)
                    {
                        mapping = new FieldMapping(OrdinalMapKind.FieldWithSingleRelation, originalTable.Columns[currentPart], null, relations[0], fieldName);
                    }
                    else
                    {
                        mapping = new FieldMapping(OrdinalMapKind.FieldWithNestedRelations, originalTable.Columns[currentPart], relations, null, fieldName);
                    }
                    this.originalOrdinalToMapping[this.originalOrdinalToMapping.Count + 1] = mapping;
                    return this.originalOrdinalToMapping.Count;
                }

                throw new InvalidFieldNameException("Field does not exist in the table");
            }
            else
            {
                // following example, we are now looking for the first part 'Instruments'
                // as long as it is a parent relation of the current table, dig into the parent table
                if (originalTable.ParentRelations.Contains(currentPart))
                {
                    // Each part that names a parent relation is recorded at its depth, and the
                    // walk moves to the parent table.
                    DataRelation newParentRelation = originalTable.ParentRelations[currentPart];
                    relations.SetValue(newParentRelation, depth);
                    int nextDepth = depth + 1;

                    return MapOriginalOrdinal(parts, nextDepth, relations, newParentRelation.ParentTable, fieldName);
                }

                // otherwise see, if the remaining parts form a column name in the current table
                string possibleColumnInCurrentTable = "";

                int i;
                // The remaining parts are joined back together with dots, so a column whose own
                // name contains dots can still match. For example "A.B" starting at depth 0
                // becomes "A.B".
                for (i = depth; i <= parts.Length - 1; i++)
                {
                    if (i == parts.Length - 1)
                    {
                        possibleColumnInCurrentTable += parts[i];
                    }
                    else
                    {
                        possibleColumnInCurrentTable += parts[i] + ".";
                    }
                }
                if (originalTable.Columns.Contains(possibleColumnInCurrentTable))
                {
                    // This branch tests the array length, not the number of parts, so trailing
                    // array slots can stay null. GetFirstParentRow stops at the first null slot.
                    if (relations.Length == 2)
                    {
                        mapping = new FieldMapping(OrdinalMapKind.FieldWithSingleRelation, originalTable.Columns[possibleColumnInCurrentTable], null, relations[0], fieldName);
                    }
                    else
                    {
                        mapping = new FieldMapping(OrdinalMapKind.FieldWithNestedRelations, originalTable.Columns[possibleColumnInCurrentTable], relations, null, fieldName);
                    }

                    this.originalOrdinalToMapping[this.originalOrdinalToMapping.Count + 1] = mapping;
                    return this.originalOrdinalToMapping.Count;
                }

                // neither a parent relation nor a column - the field name is wrong
                throw new InvalidFieldNameException("Relationship not found in table. Nested relationship can only contain parent relationships.");
            }
        }

		public override int FieldCount => 0;

		protected override DbDataReader GetDbDataReader(int ordinal)
		{
			if (ordinal == -1)
			{
				throw new InvalidOperationException("There are no records available.");
			}

		    FieldMapping mapping;
		    if (!this.originalOrdinalToMapping.TryGetValue(ordinal, out mapping))
		    {
		        throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index");
		    }

			if (mapping.MapKind == OrdinalMapKind.RelationOnly)
			{
                // The child view is built from the current row, so Read must have been called
                // first.
                return new DataSetDataReader(this.rowView.CreateChildView(mapping.Relation));
			}

			throw new InvalidFieldNameException("Child relationship not found in table. Child Datasets only work with direct child relationships.");
		}

		public override object GetValue(int fieldIndex)
		{
			if (fieldIndex == -1)
			{
				throw new InvalidOperationException("There are no records available.");
			}

            FieldMapping mapping;
		    if (!this.originalOrdinalToMapping.TryGetValue(fieldIndex, out mapping))
		    {
		        throw new ArgumentOutOfRangeException("fieldIndex", "Invalid field index");
		    }

		    if (mapping.MapKind == OrdinalMapKind.RelationOnly)
			{
				throw new InvalidFieldNameException("Field does not exist in the table");
			}

			// A direct column is read from the current row without following any relation.
			if (mapping.MapKind == OrdinalMapKind.FieldOnly)
			{
				return this.rowView.Row[mapping.Column];
			}

            if (mapping.MapKind == OrdinalMapKind.FieldWithSingleRelation)
            {
                DataRow parentRow = this.rowView.Row.GetParentRow(mapping.Relation);
                return parentRow == null ? DBNull.Value : parentRow[mapping.Column];
            }

            // Nested relations - i.e. 'Instruments.Type'
            // get the parent row of the table, for the passed '.' query path 'Instruments.Name' and get value
            // the path is stored in the nested 'System.Data.DataRelation' info
            DataRow nestedParentRow = GetFirstParentRow(this.rowView.Row, mapping.ChildRelations);
            return nestedParentRow == null ? DBNull.Value : nestedParentRow[mapping.Column];
		}

		private static DataRow GetFirstParentRow(DataRow currentRow, System.Data.DataRelation[] passedRelations)
		{
			int i = 0;
			DataRow currentParentRow = currentRow;
			// Relations are followed in path order, one parent hop each. GetParentRow returns null
			// when no parent exists, and null is then returned to the caller.
			for (; i < passedRelations.Length; i++)
			{
				// could have been not set because of a wrong column / request path
				DataRelation currentRelation = passedRelations[i];
				if (currentRelation == null)
				{
					return currentParentRow;
				}

				currentParentRow = currentParentRow.GetParentRow(currentRelation);
				if (currentParentRow == null)
				{
					return null;
				}
            }

			return currentParentRow;
		}

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Setting the maps to null makes any later access on this reader throw.
                this.columnNameToOriginalOrdinal = null;
                this.originalOrdinalToMapping = null;
                this.table = null;
                this.view = null;
                this.rowView = null;
            }

            // NOT call base Dispose as no more unmanaged stuff.
        }
    }
}
