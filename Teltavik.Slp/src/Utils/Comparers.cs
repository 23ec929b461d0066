/*
 * Supplies IComparer implementations for sorting non-generic collections. Scale and group
 * definitions, label formats, logos, field titles, report fields and preset key colors sort by a
 * name or number member; DataRows sort by one or more key columns; ArrayList or byte-array rows
 * sort by a chosen column read as a percent, date, number or string. Each Compare casts both
 * arguments to its expected type, so mixing element types makes the cast throw
 * InvalidCastException. The column-based comparers fix their column index, and where offered their
 * direction, at construction.
 */
using System;
using System.Collections;
using System.Data;    // Used by DataRowComparer

using Teltavik.Slp.ScaleDb;
using Teltavik.Slp.Setup;

namespace Teltavik.Slp.Utils
{
	//----------
	//  Compare scale definitions objects by name.
	//----------
	public class ScaleComparer : IComparer
	{
		//----------
		//  Constructor.
		//----------
		public ScaleComparer()
		{
		}

		#region IComparer Members

		//----------
		//  Required method for Comparer class.
		//----------
		public int Compare(object x, object y)
		{
			SlpScaleDef ScaleD_x = (SlpScaleDef)x;
			SlpScaleDef ScaleD_y = (SlpScaleDef)y;

			// string.CompareTo is culture-sensitive, so names sort in the current culture's order
			// rather than by character code.
			return ScaleD_x.m_sName.CompareTo(ScaleD_y.m_sName);
		}

		#endregion IComparer Members

	}  //ScaleComparer

	/// <summary>
	/// ScaleNameComparer Class
	/// </summary>
	public class ScaleNameComparer : IComparer
	{
		/// <summary>
		/// False reverses the name order for a descending sort.
		/// </summary>
		bool _ascending;

		/// <summary>
		/// Constructor.
		/// </summary>
		public ScaleNameComparer(bool ascending)
		{ 
			_ascending = ascending; 
		}

		#region IComparer Members

    public int Compare(object x, object y)
		{
      SlpScaleDef ScaleD_x = (SlpScaleDef)x;
      SlpScaleDef ScaleD_y = (SlpScaleDef)y;

      int val = ScaleD_x.m_sName.CompareTo(ScaleD_y.m_sName);
			// Negating the result, e.g. 1 to -1, flips the order while equal names stay equal.
			if (!_ascending)
				return (-val);

			return (val);
		}

		#endregion
	}

	//----------
	//  Compare scale definitions objects by group id.
	//----------
	public class ScaleGroupComparer : IComparer
	{
		//----------
		//  Constructor.
		//----------
		public ScaleGroupComparer()
		{
		}

		#region IComparer Members

		//----------
		//  Required method for Comparer class.
		//----------
		public int Compare(object x, object y)
		{
			SlpScaleGroupDef ScaleGroupD_x = (SlpScaleGroupDef)x;
			SlpScaleGroupDef ScaleGroupD_y = (SlpScaleGroupDef)y;

			// Orders by the numeric group id, not by group name.
			return ScaleGroupD_x.m_nId.CompareTo(ScaleGroupD_y.m_nId);
		}

		#endregion IComparer Members

	}  // ScaleGroupComparer

	/// <summary>
	/// DataRowComparer Class
	/// </summary>
	public class DataRowComparer : IComparer
	{
		/// <summary>
		/// Constructor
		/// </summary>
		public DataRowComparer()
		{
		}

		#region IComparer Members

		public int Compare(object x, object y)
		{
			DataRow row_x = (DataRow)x;
			DataRow row_y = (DataRow)y;

			// Column 0 is converted to int without the DBNull check that DataRowComparerEx
			// applies.
			int x_val = Convert.ToInt32(row_x[0]);
			int y_val = Convert.ToInt32(row_y[0]);

			return x_val.CompareTo(y_val);
		}
		#endregion
	}  // DataRowComparer

  /// <summary>
  /// DataRowComparerEx Class
  /// </summary>
  ///  <remarks>
  /// Compare key indexes for DataRows - create a sort on multiple columns
  /// </remarks>
  public class DataRowComparerEx : IComparer
  {
    /// <summary>
    /// Defaults to sorting on column 0 only. The second constructor replaces the list, whose
    /// elements must be ints for the foreach cast.
    /// </summary>
    ArrayList aColIdxs = new ArrayList(new int[] { 0 });


    /// <summary>
    /// Constructor
    /// </summary>
    public DataRowComparerEx()
    {
    }


    /// <summary>
    ///  Constructor
    /// </summary>
    /// <param name="_aColIdxs">Columns to sort on
    /// </param>
    public DataRowComparerEx(ArrayList _aColIdxs)
    {
      aColIdxs = _aColIdxs;
    }


    #region IComparer Members

    public int Compare(object x, object y)
    {
      DataRow row_x = (DataRow)x;
      DataRow row_y = (DataRow)y;

      ArrayList alComparers = new ArrayList();
      foreach (int col_idx in aColIdxs)
      {
        // DBNull becomes -1, so a null key sorts before any key of 0 or more.
        int x_val = -1;
        if (!row_x[col_idx].Equals(DBNull.Value))
          x_val = Convert.ToInt32(row_x[col_idx]);

        int y_val = -1;
        if (!row_y[col_idx].Equals(DBNull.Value))
          y_val = Convert.ToInt32(row_y[col_idx]);

        // Every listed column is compared before any result is used, and the first nonzero entry
        // decides. E.g. columns {0, 2} with rows (1, _, 5) and (1, _, 3) give 0 then 1, so x sorts
        // after y.
        alComparers.Add(x_val.CompareTo(y_val));
      }

      // Equal values in all columns, or an empty column list, returns 0.
      int val = 0;
      foreach (int comp_val in alComparers)
      {
        if (comp_val != 0)
        {
          val = comp_val;
          break;
        }
      }

      return val; 
    }

    #endregion
  }  // DataRowComparerEx

  /// <summary>
  /// DataRowComparerEx2 Class
  /// </summary>
  /// <remarks>
  /// Compare key indexes for DataRows - create a sort on multiple columns
  /// </remarks>
  public class DataRowComparerEx2 : IComparer
  {
    /// <summary>
    /// Works like DataRowComparerEx but chooses how to compare each column from its runtime type.
    /// </summary>
    ArrayList aColIdxs = new ArrayList(new int[]{0});

    /// <summary>
    /// Constructor.
    /// </summary>
    public DataRowComparerEx2()
    {
    }

    /// <summary>
    /// Constructor.
    /// </summary>
    public DataRowComparerEx2(ArrayList _aColIdxs)
    {
      aColIdxs = _aColIdxs;
    }

    #region IComparer Members

    public int Compare(object x, object y)
    {
      DataRow row_x = (DataRow)x;
      DataRow row_y = (DataRow)y;

      ArrayList alComparers = new ArrayList();
      foreach (int col_idx in aColIdxs)
      {
        // The column type is taken from x, or from y when x is DBNull; a column of any other type
        // adds nothing, and a column that is DBNull in both rows is skipped.
        object key = row_x[col_idx].Equals(DBNull.Value) ? row_y[col_idx] : row_x[col_idx];
        if (key is int || key is long)
        {
          // int and long columns are both narrowed to int, with DBNull as -1 as in
          // DataRowComparerEx.
          int x_val = -1;
          if (!row_x[col_idx].Equals(DBNull.Value))
            x_val = Convert.ToInt32(row_x[col_idx]);

          int y_val = -1;
          if (!row_y[col_idx].Equals(DBNull.Value))
            y_val = Convert.ToInt32(row_y[col_idx]);

          alComparers.Add(x_val.CompareTo(y_val));
        }
        else if (key is string)
        {
          // For strings, DBNull becomes the empty string, which sorts before any non-empty text.
          string x_val = string.Empty;
          if (!row_x[col_idx].Equals(DBNull.Value))
            x_val = row_x[col_idx].ToString();

          string y_val = string.Empty;
          if (!row_y[col_idx].Equals(DBNull.Value))
            y_val = row_y[col_idx].ToString();

          alComparers.Add(x_val.CompareTo(y_val));
        }
        else if (key is DateTime)
        {
          // For dates, DBNull becomes DateTime.MinValue, the earliest possible date.
          DateTime x_val = DateTime.MinValue;
          if (!row_x[col_idx].Equals(DBNull.Value))
            x_val = Convert.ToDateTime(row_x[col_idx]);

          DateTime y_val = DateTime.MinValue;
          if (!row_y[col_idx].Equals(DBNull.Value))
            y_val = Convert.ToDateTime(row_y[col_idx]);

          alComparers.Add(x_val.CompareTo(y_val));
        }
      } //foreach

      int val = 0;
      foreach (int comp_val in alComparers)
      {
        if (comp_val != 0)
        {
          val = comp_val;
          break;
        }
      }

      return val; 
    }

    #endregion
  }  // DataRowComparerEx2 : IComparer

	//----------
	//  Compare preset key colors by their color number.
	//----------
	public class KeyColorComparer : IComparer
	{
		//----------
		//  Constructor.
		//----------
		public KeyColorComparer()
		{
		}

		#region IComparer Members

		//----------
		//  Required method for Comparer class.
		//----------
		public int Compare(object x, object y)
		{
			SlpPresetKeyColor KeyColor_x = (SlpPresetKeyColor)x;
			SlpPresetKeyColor KeyColor_y = (SlpPresetKeyColor)y;

			// Orders by the color number, not by the color itself.
			return KeyColor_x.m_nColorNo.CompareTo(KeyColor_y.m_nColorNo);
		}

		#endregion IComparer Members

	}  // KeyColorComparer

	/// <summary>
	/// ArrayComparerByPercent Class
	/// </summary>
	public class ArrayComparerByPercent : IComparer  
	{ 
		private int colIndex;

		public ArrayComparerByPercent(int col_index) 
		{ 
			colIndex = col_index; 
		}
 
    #region IComparer Members
 
    public int Compare(object x, object y) 
		{ 
			ArrayList alist_1 = (ArrayList)x; 
			ArrayList alist_2 = (ArrayList)y; 

			string c_1 = alist_1[colIndex].ToString();
			string c_2 = alist_2[colIndex].ToString(); 

			// Drops the last character before parsing, e.g. "12.5%" becomes "12.5". float.Parse
			// uses the current culture, so the decimal separator must match it.
			c_1 = c_1.Substring(0,c_1.Length-1); 
			c_2 = c_2.Substring(0,c_2.Length-1);

			return float.Parse(c_1).CompareTo(float.Parse(c_2)); 
		}

    #endregion
  }

	/// <summary>
	/// ArrayComparerByDate Class
	/// </summary>
	public class ArrayComparerByDate : IComparer  
	{ 
		private int colIndex;
		/// <summary>
		/// True reverses the date order; the single-argument constructor sorts ascending.
		/// </summary>
		private bool descFlag;

		public ArrayComparerByDate(int col_index, bool desc_flag) 
		{ 
			colIndex = col_index;
			descFlag = desc_flag;
		}

		public ArrayComparerByDate(int col_index) 
		{ 
			colIndex = col_index; 
			descFlag = false;
		}

    #region IComparer Members

    public int Compare(object x, object y)
		{ 
			ArrayList alist_1 = (ArrayList)x; 
			ArrayList alist_2 = (ArrayList)y; 

			// The column must hold boxed DateTime values; this unboxing cast does not convert
			// strings.
			DateTime d_1 = (DateTime)alist_1[colIndex];
			DateTime d_2 = (DateTime)alist_2[colIndex]; 

			if (!descFlag)
				return DateTime.Compare(d_1, d_2); 
			else
				return 0 - DateTime.Compare(d_1, d_2);
		} 

    #endregion
  }

	/// <summary>
	/// ArrayComparerByNumeric Class
	/// </summary>
	public class ArrayComparerByNumeric : IComparer
	{
		private int colIndex;

		public ArrayComparerByNumeric(int col_index)
		{
			colIndex = col_index;
		}

		#region IComparer Members

		public int Compare(object x, object y) 
		{ 
			ArrayList alist_1 = (ArrayList)x; 
			ArrayList alist_2 = (ArrayList)y; 

			string c_1 = alist_1[colIndex].ToString();
			string c_2 = alist_2[colIndex].ToString(); 

			// Values are compared as numbers after passing through their text form, so "9" sorts
			// before "10".
			return double.Parse(c_1).CompareTo(double.Parse(c_2)); 
		}

		#endregion
	}

  //******************************
  // Compare based on a byte
  //******************************
  public class ArrayComparerByByte : System.Collections.IComparer
  {
    /// <summary>
    /// Index into the byte array, not into an ArrayList.
    /// </summary>
    int colIndex;

    //********************
    // Compare Constructor
    //********************
    public ArrayComparerByByte(int byte_Index)
    {
      colIndex = byte_Index;
    }

    #region IComparer Members

    public int Compare(object x, object y)
    {
      byte[] alist_1 = (byte[])x;
      byte[] alist_2 = (byte[])y;


      string c_1 = alist_1[colIndex].ToString();
      string c_2 = alist_2[colIndex].ToString();

      // Turning each byte into text and parsing it as a float gives plain numeric order from 0 to
      // 255.
      return float.Parse(c_1).CompareTo(float.Parse(c_2));
    }

    #endregion
  }


  /// <summary>
  /// Fields2Comparer Class
  /// </summary>
  public class Fields2Comparer : IComparer  
  { 
    int col1;
    int col2;

    public Fields2Comparer(int col_1, int col_2) 
    { 
      col1 = col_1;
      col2 = col_2;
    }

    #region IComparer Members

    public int Compare(object x, object y)
    { 
      ArrayList alist_1 = (ArrayList)x; 
      ArrayList alist_2 = (ArrayList)y; 

      // The tie test unboxes col1 as int, while the ordering parses the text form. col2 decides
      // only when the col1 values are equal, e.g. (2, 7) sorts before (2, 9) and after (1, 99).
      if ((int)alist_1[col1] == (int)alist_2[col1])
        return int.Parse(alist_1[col2].ToString()).CompareTo(int.Parse(alist_2[col2].ToString()));

      return int.Parse(alist_1[col1].ToString()).CompareTo(int.Parse(alist_2[col1].ToString()));
    }

    #endregion
  }


  public class LabelFormatComparer : IComparer
  {
    public LabelFormatComparer()
    {
    }

    #region IComparer Members

    public int Compare(object x, object y)
    {
      SlpLabelFormat Format_x = (SlpLabelFormat)x;
      SlpLabelFormat Format_y = (SlpLabelFormat)y;

      // Orders by the format number held in each format's header.
      int FmtNo_x = Format_x.m_Header.m_nFormatNo;
      int FmtNo_y = Format_y.m_Header.m_nFormatNo;

      return FmtNo_x.CompareTo(FmtNo_y);
    }

    #endregion IComparer Members
  }  // LabelFormatComparer


  public class LogoComparer : IComparer
  {
    public LogoComparer()
    {
    }

    #region IComparer Members

    public int Compare(object x, object y)
    {
      SlpLogo Logo_x = (SlpLogo)x;
      SlpLogo Logo_y = (SlpLogo)y;

      int LogoNo_x = Logo_x.m_nLogoNo;
      int LogoNo_y = Logo_y.m_nLogoNo;

      return LogoNo_x.CompareTo(LogoNo_y);
    }

    #endregion IComparer Members
  }  // LogoComparer


  public class FieldTitleComparer : IComparer
  {
    public FieldTitleComparer()
    {
    }

    #region IComparer Members

    public int Compare(object x, object y)
    {
      SlpFieldTitle FieldTitle_x = (SlpFieldTitle)x;
      SlpFieldTitle FieldTitle_y = (SlpFieldTitle)y;

      // Orders by title number.
      int SeqNo_x = FieldTitle_x.m_nTitleNo;
      int SeqNo_y = FieldTitle_y.m_nTitleNo;

      return SeqNo_x.CompareTo(SeqNo_y);
    }

    #endregion IComparer Members
  }  // FieldTitleComparer


  public class ProdReportFieldComparer : IComparer
  {
    public ProdReportFieldComparer()
    {
    }

    #region IComparer Members

    public int Compare(object x, object y)
    {
      SlpField Field_x = (SlpField)x;
      SlpField Field_y = (SlpField)y;

      // Orders by print sequence number, so fields sort in the order they are printed.
      int SeqNo_x = Field_x.m_nPrintSeqNo;
      int SeqNo_y = Field_y.m_nPrintSeqNo;

      return SeqNo_x.CompareTo(SeqNo_y);
    }

    #endregion IComparer Members
  }  // ProdReportFieldComparer

  //******************************
  // Compare based on a String representation of a number
  //******************************
  public class ArrayComparerByNumString : System.Collections.IComparer
  {
    int colIndex;

    //********************
    // Compare Constructor
    //********************
    public ArrayComparerByNumString(int col_index)
    {
      colIndex = col_index;
    }

    #region IComparer Members

    public int Compare(object x, object y)
    {
      ArrayList alist_1 = (ArrayList)x;
      ArrayList alist_2 = (ArrayList)y;

      string num_1 = alist_1[colIndex].ToString();
      string num_2 = alist_2[colIndex].ToString();

      // Compares the text, not the number, so "10" sorts before "9" because '1' comes before '9'.
      return num_1.CompareTo(num_2);
    }
    #endregion
  }
} //namespace Teltavik.Slp.Utils
