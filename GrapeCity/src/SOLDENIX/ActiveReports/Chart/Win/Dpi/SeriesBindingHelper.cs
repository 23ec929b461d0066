/*
 * Supports a chart designer's series-binding rows, where each row is a panel, a label and a combo
 * box. PopulateFieldComboBoxes fills the combo lists from the chart's data source.
 * ApplySeriesLabels sets each row's visibility, label and text from a series. ComposeValueMembersY
 * writes the edited combo text back into the series. Row 0 always stands for the X member, and the
 * later rows stand for the Y members in order. The remaining helpers test whether a component can
 * act as a data source and create a component through a designer host.
 */
namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
	internal class SeriesBindingHelper
	{
		/// <summary>
		/// The private constructor leaves the class with static members only.
		/// </summary>
		private SeriesBindingHelper()
		{
		}

		/// <summary>
		/// Returns true for any IEnumerable and for the listed ADO.NET set, view, table, command
		/// and adapter types. A null component fails every test and yields false.
		/// </summary>
		public static bool IsDataSourceComponent(System.ComponentModel.IComponent component)
		{
			System.Collections.IEnumerable enumerable = component as System.Collections.IEnumerable;
			if (enumerable != null || component is System.Data.DataSet || component is System.Data.DataView || component is System.Data.DataTable || component is System.Data.OleDb.OleDbCommand || component is System.Data.Odbc.OdbcCommand || component is System.Data.SqlClient.SqlCommand || component is System.Data.OleDb.OleDbDataAdapter || component is System.Data.Odbc.OdbcDataAdapter || component is System.Data.SqlClient.SqlDataAdapter)
				return true;
			return false;
		}

		/// <summary>
		/// Returns null if the host is null or cannot resolve typeName. Otherwise it creates the
		/// component inside a designer transaction and then activates the host.
		/// </summary>
		public static System.ComponentModel.IComponent CreateNamedComponent(string typeName, System.ComponentModel.Design.IDesignerHost host)
		{
			if (host == null)
			{
				return null;
			}

			System.ComponentModel.IComponent component = null;
			System.Type componentType = host.GetType(typeName);
			if (componentType == (System.Type)null)
				return component;

			System.ComponentModel.Design.DesignerTransaction transaction = host.CreateTransaction(ResourceLoader.LookupData(49349) + typeName);
			try
			{
				component = host.CreateComponent(componentType);
				// The property name comes from a resource lookup, and the value is assigned only
				// when that property exists and is string-typed.
				System.ComponentModel.PropertyDescriptor property = System.ComponentModel.TypeDescriptor.GetProperties(component)[ResourceLoader.LookupData(49355)];
				if (property != null && property.PropertyType == typeof(string))
				{
					property.SetValue(component, component.Site.Name);
				}

				transaction.Commit();
			}
			finally
			{
				// If CreateComponent or SetValue throws, Commit is skipped, and disposing the
				// uncommitted transaction cancels it.
				if (transaction != null)
					transaction.Dispose();
			}

			host.Activate();
			return component;
		}

		/// <summary>
		/// Delegates directly to BindingUtil.GetDataMembers, passing numericOnly through unchanged.
		/// </summary>
		public static System.Collections.ArrayList GetBindingMembers(object dataSource, bool numericOnly)
		{
			return GrapeCity.ActiveReports.Chart.BindingUtil.GetDataMembers(dataSource, numericOnly);
		}

		/// <summary>
		/// Null and empty input both give an empty array, never null. Otherwise each match of the
		/// resource-loaded pattern, trimmed, becomes one element, so that pattern alone decides
		/// what counts as a member.
		/// </summary>
		public static string[] SplitMemberList(string members)
		{
			string[] result = null;
			if (members != null)
			{
				if (members != string.Empty)
				{
					System.Text.RegularExpressions.MatchCollection matches = regexSplitMembers.Matches(members);
					result = new string[matches.Count];
					for (int i = 0; i < matches.Count; i++)
					{
						result[i] = matches[i].Value.Trim();
					}
				}
				else
				{
					result = new string[0];
				}
			}
			else
			{
				result = new string[0];
			}

			return result;
		}

		public static void ApplySeriesLabels(GrapeCity.ActiveReports.Chart.ChartTypeConfig config, GrapeCity.ActiveReports.Chart.Series series, SeriesBindingHelper.SeriesRow[] rows)
		{
			string[] membersY = SplitMemberList(series.ValueMembersY);
			int yIndex = 0;
			// Non-XY charts show one extra row for X. For example, with RequiredSeriesCount 2 and
			// a non-XY chart, rows 0 to 2 are visible. Hidden rows still get labels and text.
			int visibleCount = config.RequiredSeriesCount + (!config.IsXY ? 1 : 0);
			for (int i = 0; i < rows.Length; i++)
			{
				// Copying the struct is harmless because its fields reference the same controls
				// that the form holds.
				SeriesBindingHelper.SeriesRow row = rows[i];
				row.RowPanel.Visible = i < visibleCount;
				string labelText = string.Empty;
				string member = string.Empty;
				if (i == 0)
				{
					labelText = string.Format(ResourceLoader.LookupData(49456), (object)(config.IsXY ? string.Format(GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bnaw) : string.Format(GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bnax)));
					member = series.ValueMemberX;
				}
				else
				{
					// The first Y row gets no number suffix, while the second gets the looked-up
					// prefix plus "2", and so on.
					labelText = string.Format(GrapeCity.ActiveReports.Chart.Win.Globalization.strings.bnay, (object)(yIndex > 0 ? ResourceLoader.LookupData(49469) + (yIndex + 1).ToString() : string.Empty));
					labelText += ResourceLoader.LookupData(49471);
					// When there are fewer Y members than rows, member stays empty and falls
					// through to the placeholder below.
					if (membersY.Length > yIndex)
					{
						member = membersY[yIndex];
					}

					yIndex++;
				}

				if (member == null || member == string.Empty)
				{
					member = ResourceLoader.LookupData(49465);
				}

				row.FieldLabel.Text = labelText;
				row.FieldComboBox.Text = member;
			}
		}

		/// <summary>
		/// Sets ValueMemberX from row 0 and builds ValueMembersY from rows 1 up to requiredCount -
		/// 1. The Y result is all or nothing: one blank or placeholder row makes the whole list
		/// empty.
		/// </summary>
		public static void ComposeValueMembersY(GrapeCity.ActiveReports.Chart.Series series, GrapeCity.ActiveReports.Chart.ChartTypeConfig config, SeriesBindingHelper.SeriesRow[] rows)
		{
			int requiredCount = config.RequiredSeriesCount + (!config.IsXY ? 1 : 0);
			GrapeCity.ActiveReports.Chart.Series target = series;
			string valueMemberX;
			// The row-0 text is matched against a resource placeholder, and a match stores an
			// empty X member.
			if (!(rows[0].FieldComboBox.Text == ResourceLoader.LookupData(49528)))
				valueMemberX = rows[0].FieldComboBox.Text;
			else
				valueMemberX = string.Empty;
			target.ValueMemberX = valueMemberX;
			string membersY = string.Empty;
			int count = requiredCount;
			bool isEmpty = true;
			// For example, with requiredCount 3 and rows 1 and 2 holding "A" and "B", membersY
			// becomes separator+"A"+separator+"B". If the loop never runs, isEmpty stays true and
			// the result is empty.
			for (int i = 1; i < count && i < rows.Length; i++)
			{
				membersY += ResourceLoader.LookupData(49517);
				if (ResourceLoader.LookupData(49528) != rows[i].FieldComboBox.Text && !string.IsNullOrEmpty(rows[i].FieldComboBox.Text))
				{
					isEmpty = false;
					membersY += rows[i].FieldComboBox.Text;
				}
				else
				{
					isEmpty = true;
					break;
				}
			}

			// Substring(1) drops the first character of the joined string, where the separator was
			// added before the first member.
			series.ValueMembersY = isEmpty ? string.Empty : membersY.Substring(1);
		}

		public static void PopulateFieldComboBoxes(GrapeCity.ActiveReports.Chart.Win.SharpGraph graph, GrapeCity.ActiveReports.Chart.ChartTypeConfig config, SeriesBindingHelper.SeriesRow[] rows)
		{
			object dataSource = graph.DataSource;
			int firstValueRow = 0;
			// Only non-XY charts give row 0 the full member list. In XY charts row 0 joins the
			// other rows and gets numeric members only.
			if (!config.IsXY)
			{
				System.Collections.ArrayList allMembers = null;
				try
				{
					allMembers = GrapeCity.ActiveReports.Chart.BindingUtil.GetDataMembers(dataSource, false);
				}
				catch
				{
					// If the data source cannot be read, the list falls back to just the extra
					// resource entry appended below.
					allMembers = new System.Collections.ArrayList();
				}

				allMembers.Add(ResourceLoader.LookupData(49500));
				string[] allItems = new string[allMembers.Count];
				string memberName;
				for (int i = 0; i < allMembers.Count; i++)
				{
					memberName = (string)allMembers[i];
					// Member names that contain a space are wrapped in a resource-loaded prefix
					// and suffix.
					if (memberName.IndexOf(' ') >= 0)
					{
						memberName = ResourceLoader.LookupData(49499) + memberName + ResourceLoader.LookupData(49477);
					}

					allItems[i] = memberName;
				}

				string selectedX;
				selectedX = rows[0].FieldComboBox.SelectedItem as string;
				rows[0].FieldComboBox.Items.Clear();
				rows[0].FieldComboBox.Items.AddRange(allItems);
				int selectedIndex;
				if (!string.IsNullOrEmpty(selectedX))
				{
					selectedIndex = rows[0].FieldComboBox.Items.IndexOf(selectedX);
					// A previous selection that no longer exists selects the last item, which is
					// the appended entry. With no previous selection, Clear leaves nothing
					// selected.
					rows[0].FieldComboBox.SelectedIndex = selectedIndex < 0 ? rows[0].FieldComboBox.Items.Count - 1 : selectedIndex;
				}

				firstValueRow = 1;
			}

			System.Collections.ArrayList numericMembers = null;
			try
			{
				numericMembers = GrapeCity.ActiveReports.Chart.BindingUtil.GetDataMembers(dataSource, true);
			}
			catch
			{
				numericMembers = new System.Collections.ArrayList();
			}

			numericMembers.Add(ResourceLoader.LookupData(49500));
			string[] numericItems = new string[numericMembers.Count];
			string numericName;
			for (int j = 0; j < numericMembers.Count; j++)
			{
				numericName = (string)numericMembers[j];
				if (numericName.IndexOf(' ') >= 0)
				{
					numericName = ResourceLoader.LookupData(49499) + numericName + ResourceLoader.LookupData(49477);
				}

				numericItems[j] = numericName;
			}

			// The numeric list is rebuilt into each value row, and each row's prior selection is
			// restored by its text, as with row 0.
			for (int row = firstValueRow; row < rows.Length; row++)
			{
				string selectedItem = null;
				selectedItem = rows[row].FieldComboBox.SelectedItem as string;
				rows[row].FieldComboBox.Items.Clear();
				rows[row].FieldComboBox.Items.AddRange(numericItems);
				if (!string.IsNullOrEmpty(selectedItem))
				{
					int index = rows[row].FieldComboBox.Items.IndexOf(selectedItem);
					rows[row].FieldComboBox.SelectedIndex = index < 0 ? rows[row].FieldComboBox.Items.Count - 1 : index;
				}
			}
		}

		/// <summary>
		/// Built once and shared by every SplitMemberList call. IgnorePatternWhitespace means
		/// literal spaces in the pattern are ignored unless they are escaped.
		/// </summary>
		private static System.Text.RegularExpressions.Regex regexSplitMembers = new System.Text.RegularExpressions.Regex(ResourceLoader.LookupData(49655), System.Text.RegularExpressions.RegexOptions.IgnoreCase | System.Text.RegularExpressions.RegexOptions.ExplicitCapture | System.Text.RegularExpressions.RegexOptions.Compiled | System.Text.RegularExpressions.RegexOptions.IgnorePatternWhitespace);
		private const string CDATAMEMBER_NONE = "(none)";
		private const char CLIST_SEPARATOR = ',';
		/// <summary>
		/// Groups one binding row's controls. The fields are readonly and are set only by the
		/// constructor.
		/// </summary>
		internal struct SeriesRow
		{
			public readonly System.Windows.Forms.Panel RowPanel;
			public readonly System.Windows.Forms.Label FieldLabel;
			public readonly System.Windows.Forms.ComboBox FieldComboBox;
			public SeriesRow(System.Windows.Forms.Panel rowPanel, System.Windows.Forms.Label fieldLabel, System.Windows.Forms.ComboBox fieldComboBox)
			{
				this.RowPanel = rowPanel;
				this.FieldLabel = fieldLabel;
				this.FieldComboBox = fieldComboBox;
			}
		}
	}
}
