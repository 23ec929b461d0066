using System;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	///		This class provides a way to get the possible values of TextBox.HideDuplicates action.
	/// </summary>
	internal sealed class HideDuplicatesConverter : StringConverter
	{
		/// <summary>
		///		Indicates whether this object supports a standard set of values that can be picked
		///		from a list using the specified context.
		/// </summary>
		/// <param name="context">
		///		An <see cref="System.ComponentModel.ITypeDescriptorContext" /> that provides
		///		a format context. 
		/// </param>
		/// <returns>
		///		Returns true always.
		/// </returns>
		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		///		Returns a collection of standard values for the Matrix/Table group name.
		/// </summary>
		/// <param name="context">
		///		An <see cref="System.ComponentModel.ITypeDescriptorContext" /> that provides
		///		a format context. 
		/// </param>
		/// <returns>
		///		A <see cref="System.ComponentModel.TypeConverter.StandardValuesCollection" /> that 
		///		holds a standard set of valid values (list of group names of the 
		///		containing data regions and the data set name)
		/// </returns>
		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			var values = new StringCollection();
			if (context == null || context.Instance == null)
				return new StandardValuesCollection(values);

			if (!(context.Instance is TextBox))
				return new StandardValuesCollection(values);

			var strArray = new ArrayList();
			// Collects group names from the enclosing data regions and then the data set name.
			AddParents((TextBox)context.Instance, strArray);

			// Strings are sorted in the current UI culture.
			CultureInfo oldCulture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// Sorting follows the current culture, so the UI culture is set for the sort and the
			// old culture restored afterwards; an exception thrown during the sort would leave the
			// UI culture in place.
			System.Threading.Thread.CurrentThread.CurrentCulture = CultureInfo.CurrentUICulture;
			Array arr = strArray.ToArray(typeof(string));
			Array.Sort(arr);
			foreach (string str in arr)
				values.Add(str);
			System.Threading.Thread.CurrentThread.CurrentCulture = oldCulture;

			return new StandardValuesCollection(values);
		}

		static void AddParents(TextBox textBox, IList list)
		{
			var parent = textBox.Parent;
			// Finds the nearest enclosing grouping, Details or data region; names are collected
			// from there outward.
			for (; parent != null; parent = parent.Parent)
			{
				if ((((parent is TableGroup) ||
						(parent is RowGrouping)) ||
						(parent is ColumnGrouping)) ||
						((parent is Details) || (parent is DataRegion)))
				{
					break;
				}
			}

			string dataset = null;
			// Return values of type Group and Column.
			for (var delit = parent; (delit != null) && !(delit is Body); delit = delit.Parent)
			{
				if ((delit is TableGroup) || delit is RowGrouping || delit is ColumnGrouping || delit is Details)
				{
					var oldDelit = delit;
					// Moves to the owning matrix or table. The casts below assume groupings and
					// Details sit directly under one.
					delit = delit.Parent;

					if (oldDelit is RowGrouping)
					{
						// Lists groupings from the outermost inward, stopping at the one that
						// contains the text box, so only groupings in scope are offered.
						foreach (RowGrouping g in ((Matrix)delit).RowGroupings)
						{
							if (g.DynamicRows.Components.Count > 0)
								list.Add(g.DynamicRows.Grouping.Name);

							if (oldDelit == g)
								break;
						}
					}
					else if (oldDelit is ColumnGrouping)
					{
						foreach (ColumnGrouping columnGrouping in ((Matrix)delit).ColumnGroupings)
						{
							if (columnGrouping.DynamicColumns.Components.Count > 0)
								list.Add(columnGrouping.DynamicColumns.Grouping.Name);

							if (oldDelit == columnGrouping)
								break;
						}
					}
					
					else if (oldDelit is TableGroup || oldDelit is Details)
					{
						// For Details no table group equals it, so every table group is listed.
						foreach (TableGroup tablegroup in ((Table)delit).TableGroups)
						{
							list.Add(tablegroup.Grouping.Name);
							if (oldDelit == tablegroup)
								break;
						}
					}
				}

				if (delit is DataRegion)
				{
					var dataRegion = (DataRegion)delit;
					// The data set of the outermost data region wins, because outer regions
					// overwrite this value later in the walk.
					dataset = dataRegion.DataSetName;

					if (dataRegion is List && !string.IsNullOrEmpty(((List)dataRegion).Grouping.Name))
						list.Add(((List)dataRegion).Grouping.Name);
				}
			}

			if (!string.IsNullOrEmpty(dataset))
				list.Add(dataset);
		}
	}
}
