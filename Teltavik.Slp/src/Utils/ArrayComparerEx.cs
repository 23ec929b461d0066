// Written for the build: compares two records (ArrayLists) on several columns in turn, the multi-key
// sort that SlpScales (index cache of a table with additional index fields) and the text import of
// part 001 (records of three keys) use.
using System;
using System.Collections;

namespace Teltavik.Slp.Utils
{
	public class ArrayComparerEx : IComparer
	{
		private ArrayList m_aColIndexes;

		/// <param name="aColIndexes">The column indexes (ints), most significant first.</param>
		public ArrayComparerEx(ArrayList aColIndexes)
		{
			m_aColIndexes = aColIndexes;
		}

		#region IComparer Members

		/// <summary>
		/// The first column that differs decides. Two numbers compare by value, anything else by its
		/// text (ordinal); a null sorts first.
		/// </summary>
		public int Compare(object x, object y)
		{
			ArrayList alist_1 = (ArrayList)x;
			ArrayList alist_2 = (ArrayList)y;

			foreach (object oCol in m_aColIndexes)
			{
				int nCol = Convert.ToInt32(oCol);
				int nResult = CompareValues(alist_1[nCol], alist_2[nCol]);
				if (nResult != 0)
					return nResult;
			}
			return 0;
		}

		#endregion

		private static int CompareValues(object v1, object v2)
		{
			if (v1 == null || v1 is DBNull)
				return (v2 == null || v2 is DBNull) ? 0 : -1;
			if (v2 == null || v2 is DBNull)
				return 1;
			if (IsNumber(v1) && IsNumber(v2))
				return Convert.ToDecimal(v1).CompareTo(Convert.ToDecimal(v2));
			return string.CompareOrdinal(v1.ToString(), v2.ToString());
		}

		private static bool IsNumber(object v)
		{
			switch (Type.GetTypeCode(v.GetType()))
			{
				case TypeCode.Byte: case TypeCode.SByte:
				case TypeCode.Int16: case TypeCode.UInt16:
				case TypeCode.Int32: case TypeCode.UInt32:
				case TypeCode.Int64: case TypeCode.UInt64:
				case TypeCode.Single: case TypeCode.Double: case TypeCode.Decimal:
					return true;
			}
			return false;
		}
	}
}
