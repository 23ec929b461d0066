using GrapeCity.BI.Data.DataProviders.Csv;
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;

namespace GrapeCity.ActiveReports.Design.Controls.CsvDataSourceEditor.Core
{
	/// <summary>
	/// Fixed is zero, so an unset CsvDataType means fixed-width data.
	/// </summary>
	internal enum CsvDataType
	{
		/// <summary>
		/// File contain fixed data or not formats to CSV (strings [size of field])
		/// Example for File: "ColumnOne (Char 5) ColumnTwo (Char 10) ColumnThree (Char 12)
		/// */
		/// Example for Table: "NamForClmn1     NamForClmn2       erstsdbns,bheuberg"
		/// The data Saves in  File and display in Table without changes.
		/// </summary>
		Fixed,
		/// <summary>
		/// This file is easily formated.
		/// Example:"ColumnOne;ColumnTwo;ColumnThree
		/// 12,5;13,4;qwerty.
		/// /*
		/// </summary>
		Delimited
	}

	internal interface ICsvCore
	{
		/// <summary>
		/// Settable, so the source used for existence checks and reads can be replaced.
		/// </summary>
		ICsvResourceProvider ResourceProvider { get; set; }
		/// <summary>
		/// Convert .Net DataType to CsvDataType
		/// </summary>
		/// <param name="dataType">Type of column</param>
		/// <returns></returns>
		CsvConnectionString.ColumnType ConvertType(Type dataType);
		IEnumerable<string> GenerateColumnNames(string defaultColumnName, string[] headerColNames);
		string LocalizeDefaultColumnName(string columnName, CsvConnectionString connectionString, int countColumnsPreviewtable, int countColumnsBindingSource);
	}

	/// <summary>
	/// Two members: an existence check by path and opening a stream for reading.
	/// </summary>
	internal interface ICsvResourceProvider
	{
		bool IsExists(string path);
		Stream OpenRead(string path);
	}
}
