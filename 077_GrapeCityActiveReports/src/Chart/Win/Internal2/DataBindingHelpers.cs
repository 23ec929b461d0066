/*
 * Moves data-member bindings between a chart Series and rows of wizard controls, where each row is
 * a panel, a label and a combo box. PopulateDataMembers fills the combo lists from the chart's
 * data source. DisplayBindingData writes the series' X member and its comma-separated Y members
 * into the rows, and ApplyBindingData reads the rows back into the series. Row 0 always stands for
 * X, and the rows after it stand for Y members in order. The text "(none)" marks an unbound row
 * throughout.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text.RegularExpressions;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Internal2
{
	//===========================================================================================
	/// <summary>
	/// Provides supporting methods for the SharpChart and it's designers.
	/// <newpara>
	/// <b>This class is for internal usage, and it can be changed without prior notice!</b>
	/// </newpara>
	/// </summary>
	//===========================================================================================
	internal class DataBindingHelpers
	{
		//-------------------------------------------------------------------------------------
		private const string CDATAMEMBER_NONE = "(none)";
		private const char CLIST_SEPARATOR = ',';
		//-------------------------------------------------------------------------------------
		static Regex regexSplitMembers = new Regex(@"(?<=(,|^))(?>
				[^(),]+ |
					\(
					(?> [^()]+ | \( (?<pnths>) | \) (?<-pnths>) )* (?(pnths)(?!))
					\)
				)*", RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace | RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture);
		//-------------------------------------------------------------------------------------
		private DataBindingHelpers()
		{
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// This method creates a component of specified type and adds it to source designer instance.
		/// </summary>
		//-------------------------------------------------------------------------------------
		public static IComponent CreateComponent(string typeName, IDesignerHost designerHost)
		{
			// With no designer host there is nothing to create in, so the caller gets null.
			if (designerHost == null) { return null; }
			IComponent result = null;
			// The type is resolved by name through the host; if it cannot be resolved, nothing is
			// created and null is returned.
			Type type = designerHost.GetType(typeName);
			if (type != null)
			{
				// Creation and the Text assignment form one designer transaction, so they undo as
				// a single step; disposing it without reaching Commit cancels it.
				using (DesignerTransaction transaction = designerHost.CreateTransaction("Creating new " + typeName))
				{
					result = designerHost.CreateComponent(type);
					// The new component's Text is set to its site name only when it has a
					// string-typed Text property.
					PropertyDescriptor descriptor = TypeDescriptor.GetProperties(result)["Text"];
					if (descriptor != null && descriptor.PropertyType == typeof(string)) { descriptor.SetValue(result, result.Site.Name); }
					transaction.Commit();
				}
				designerHost.Activate();
			}
			return result;
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Retrieves valid data members from spicified data source.
		/// </summary>
		//-------------------------------------------------------------------------------------
		public static ArrayList GetDataMembers(object dataSource, bool forYValue)
		{
			return BindingUtil.GetDataMembers(dataSource, forYValue);
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Splits the comma-separated list of value members into separate members.
		/// </summary>
		//-------------------------------------------------------------------------------------
		public static string[] SplitMembersString(string valueMembersList)
		{
			string[] result = null;
			// Null or empty input gives an empty array, never null.
			if (valueMembersList != null && valueMembersList != string.Empty)
			{
				// Each match starts at the beginning of the string or right after a comma. It
				// takes plain runs and balanced parenthesised groups, so commas inside parentheses
				// do not split: "A, Sum(B,C)" gives "A" and "Sum(B,C)". Adjacent commas give an
				// empty entry.
				var list = regexSplitMembers.Matches(valueMembersList);
				result = new string[list.Count];
				for (int i = 0; i < list.Count; i++) { result[i] = list[i].Value.Trim(); }
			}
			else { result = new string[0]; }
			return result;
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Inserts or updates related controls, which are on DataBinding step.
		/// </summary>
		//-------------------------------------------------------------------------------------
		public static void DisplayBindingData(ChartTypeConfig config, Series series, PanelControls[] panels)
		{
			string[] valueMembersY = SplitMembersString(series.ValueMembersY);
			int count = 0;
			// Categorical charts need one extra row, because row 0 holds the X name rather than a
			// Y value. For example, RequiredSeriesCount 2 shows three rows for a categorical chart
			// and two rows for an XY chart.
			int required = config.RequiredSeriesCount + (config.IsXY ? 0 : 1);
			for (int i = 0; i < panels.Length; i++)
			{
				PanelControls panel = panels[i];
				// Rows past the required count are hidden, but their label and text are still
				// refreshed.
				panel.PanelCtl.Visible = (i < required);
				string lbl = string.Empty;
				string val = string.Empty;
				if (i == 0)
				{
					lbl = string.Format("{0}:", config.IsXY ? string.Format(strings.StringValueX) : string.Format(strings.StringValueXName));
					val = series.ValueMemberX;
				}
				else
				{
					// Only the second and later Y labels get a number, so the rows read Y, Y 2, Y
					// 3.
					lbl = string.Format(strings.StringValueY, count > 0 ? " " + (count + 1).ToString() : string.Empty);
					lbl += ":";
					// When the series has fewer Y members than rows, the remaining rows fall
					// through to "(none)".
					if (valueMembersY.Length > count) { val = valueMembersY[count]; }
					count++;
				}
				if (val == null || val == string.Empty) { val = CDATAMEMBER_NONE; }
				panel.LabelCtl.Text = lbl;
				panel.ComboCtl.Text = val;
			}
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Inserts or updates related data bindings from internal controls to source series.
		/// </summary>
		//-------------------------------------------------------------------------------------
		public static void ApplyBindingData(Series series, ChartTypeConfig config, PanelControls[] panels)
		{
			int requiredSeriesCount = config.RequiredSeriesCount + (config.IsXY ? 0 : 1);
			// Requires at least one panel; an X row left at "(none)" stores an empty member.
			series.ValueMemberX = (panels[0].ComboCtl.Text == CDATAMEMBER_NONE) ? string.Empty : panels[0].ComboCtl.Text;
			string lst = string.Empty;
			bool empty = true;
			// The Y list is built as ",A,B" and the leading comma is removed afterwards. The first
			// row that is empty or "(none)" stops the loop and clears the whole Y list, so a
			// partial binding is never stored.
			for (int i = 1; i < requiredSeriesCount && i < panels.Length; i++)
			{
				lst += ",";
				if (CDATAMEMBER_NONE != panels[i].ComboCtl.Text && !string.IsNullOrEmpty(panels[i].ComboCtl.Text))
				{
					empty = false;
					lst += panels[i].ComboCtl.Text;
				}
				else
				{
					empty = true;
					break;
				}
			}
			// If the loop never ran (one required row or a single panel), empty is still true and
			// ValueMembersY is cleared.
			series.ValueMembersY = empty ? string.Empty : lst.Substring(1);
		}

		//-------------------------------------------------------------------------------------
		/// <summary>
		/// Populates internal controls with items from specified data source.
		/// </summary>
		//-------------------------------------------------------------------------------------
		public static void PopulateDataMembers(SharpGraph control, ChartTypeConfig config, PanelControls[] panels)
		{
			object source = control.DataSource;
			int start = 0;
			// Only categorical charts give row 0 the non-Y member list; XY charts fill row 0 with
			// the Y-value list like the other rows.
			if (!config.IsXY)
			{
				ArrayList properties = null;
				// A data source whose members cannot be read yields an empty list, so the combo
				// offers only "(none)".
				try { properties = BindingUtil.GetDataMembers(source, false); }
				catch { properties = new ArrayList(); }
				properties.Add(CDATAMEMBER_NONE);
				string[] memberValues = new string[properties.Count];
				for (int j = 0; j < properties.Count; j++)
				{
					var value = (string)properties[j];
					// Member names containing a space are wrapped in braces, so "Unit Price" is
					// listed as "{Unit Price}".
					if (value.IndexOf(' ') >= 0) { value = "{" + value + "}"; }
					memberValues[j] = value;
				}
				string prevVal = panels[0].ComboCtl.SelectedItem as String;
				panels[0].ComboCtl.Items.Clear();
				panels[0].ComboCtl.Items.AddRange(memberValues);
				if (!string.IsNullOrEmpty(prevVal))
				{
					int indx = panels[0].ComboCtl.Items.IndexOf(prevVal);
					// The previous selection is kept if it is still listed; otherwise the last
					// item, "(none)", is selected.
					panels[0].ComboCtl.SelectedIndex = indx < 0 ? panels[0].ComboCtl.Items.Count - 1 : indx;
				}
				start = 1;
			}
			ArrayList propertiesYValue = null;
			try { propertiesYValue = BindingUtil.GetDataMembers(source, true); }
			catch { propertiesYValue = new ArrayList(); }
			propertiesYValue.Add(CDATAMEMBER_NONE);
			string[] memberValuesY = new string[propertiesYValue.Count];
			for (int j = 0; j < propertiesYValue.Count; j++)
			{
				var value = (string)propertiesYValue[j];
				if (value.IndexOf(' ') >= 0) { value = "{" + value + "}"; }
				memberValuesY[j] = value;
			}
			for (int j = start; j < panels.Length; j++)
			{
				string prevVal = panels[j].ComboCtl.SelectedItem as String;
				panels[j].ComboCtl.Items.Clear();
				panels[j].ComboCtl.Items.AddRange(memberValuesY);
				if (!string.IsNullOrEmpty(prevVal))
				{
					int indx = panels[j].ComboCtl.Items.IndexOf(prevVal);
					panels[j].ComboCtl.SelectedIndex = indx < 0 ? panels[j].ComboCtl.Items.Count - 1 : indx;
				}
			}
		}
		//-------------------------------------------------------------------------------------
		#region helper classes & structs
		//-------------------------------------------------------------------------------------
		internal struct PanelControls
		{
			/// <summary>
			/// One binding row: its container panel, caption label and member combo box.
			/// </summary>
			public readonly Panel PanelCtl;
			public readonly Label LabelCtl;
			public readonly ComboBox ComboCtl;

			public PanelControls(Panel panelCtl, Label labelCtl, ComboBox comboCtl)
			{
				PanelCtl = panelCtl;
				LabelCtl = labelCtl;
				ComboCtl = comboCtl;
			}
		}
		#endregion
	}
}
