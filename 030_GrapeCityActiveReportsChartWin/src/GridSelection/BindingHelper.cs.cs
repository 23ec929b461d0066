/*
 * Fills, shows and applies the data-binding combo panels of the chart designer.
 * PopulateDataMembers loads each combo with the data source's members plus a "(none)" entry.
 * DisplayBindingData copies a series' X member and its comma-separated Y members into the panels.
 * ApplyBindingData writes the combo texts back to the series. Panel 0 is always the X-value or
 * category slot, and panels from 1 on hold Y values. Separately, CreateComponent adds a designer
 * component inside a transaction.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Text.RegularExpressions;



namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
	/// <summary>
	/// Helper methods for designer needs
	/// </summary>
	internal class BindingHelper
	{
		/// <summary>
		/// A private constructor blocks instances, so callers use only the static members.
		/// </summary>
		private BindingHelper()
		{
		}

		/// <summary>
		/// Returns null when the host is null or cannot resolve the type name; otherwise the new
		/// component is named inside a transaction and the host is then activated.
		/// </summary>
		public static IComponent CreateComponent(string typeName, IDesignerHost designerHost)
		{
			if( designerHost == null )
				return null;

			IComponent retVal = null;
			Type componentType = designerHost.GetType(typeName);
			if (componentType != null) 
			{
				using( DesignerTransaction t = designerHost.CreateTransaction(  "Creating new " + typeName ) )
				{
					retVal = designerHost.CreateComponent(componentType);
					PropertyDescriptor nameProp = TypeDescriptor.GetProperties(retVal)["Text"];
					// Only a string-typed Text property gets the site name, so a new component
					// starts with its designer name as its caption.
					if( nameProp != null && nameProp.PropertyType == typeof(string) )
					{
						nameProp.SetValue(retVal, retVal.Site.Name);
					}
					
					// Without this commit, disposing the transaction at the end of the using block
					// cancels it and rolls back the created component.
					t.Commit();
				}

				designerHost.Activate();
			}
			return retVal;
		}

		public static ArrayList GetDataMembers( object dataSource, bool forYValue )
		{
			return BindingUtil.GetDataMembers( dataSource, forYValue );
		}

		#region regexSplitMembers
		/// <summary>
		/// Matches one comma-separated item at a time; an item starts at the beginning of the
		/// string or just after a comma. The balancing group pnths counts open parentheses, and
		/// (?(pnths)(?!)) fails the match when they are unbalanced, so commas inside parentheses
		/// stay in the item. For example, "X, Sum(a,b)" gives "X" and " Sum(a,b)", and "a,,b" gives
		/// an empty item between the two commas.
		/// </summary>
		static Regex regexSplitMembers = new Regex( 
		@"	(?<=(,|^))
			(?>
				[^(),]+ |
				\(
					(?>
					  [^()]+   | 
					  \( (?<pnths>)  |  
					  \) (?<-pnths>)  
					)*
					(?(pnths)(?!)) 
				\)
			)*", RegexOptions.IgnoreCase | RegexOptions.ExplicitCapture | RegexOptions.Compiled | RegexOptions.IgnorePatternWhitespace ); 
		#endregion

		/// <summary>
		/// Null or empty input gives an empty array, never null; each item is trimmed of the spaces
		/// next to its commas.
		/// </summary>
		public static string[] SplitMembersString( string valueMembersList )
		{
			string[] retVal = null;
			if( valueMembersList != null && valueMembersList != string.Empty )
			{
				MatchCollection mc = regexSplitMembers.Matches( valueMembersList );
				retVal = new string[mc.Count];
				for( int i=0; i<mc.Count; i++ )
				{
					retVal[i] = mc[i].Value.Trim();
				}
			}
			else
				retVal = new string[0];
			return retVal;
		}

		/// <summary>
		/// Placeholder shown for an unbound slot; ApplyBindingData turns it back into an empty
		/// string.
		/// </summary>
		const string CDATAMEMBER_NONE = "(none)";
		const char CLIST_SEPARATOR = ',';

		/// <summary>
		/// Groups the panel, caption label and member combo of one binding slot.
		/// </summary>
		internal struct ControlPanel
		{
			public readonly Panel PanelCtl;
			public readonly Label LabelCtl;
			public readonly ComboBox ComboCtl;
			
			public ControlPanel( Panel panelCtl, Label labelCtl, ComboBox comboCtl )
			{
				PanelCtl = panelCtl;
				LabelCtl = labelCtl;
				ComboCtl = comboCtl;
			}
		}

		public static void DisplayBindingData( ChartTypeConfig config, Series series, ControlPanel[] panels )
		{
			string[] valueMembers = SplitMembersString( series.ValueMembersY );

			int valueMemberIndex = 0;
			// Non-XY charts need one extra panel for the category. For example,
			// RequiredSeriesCount 2 shows 3 panels when the chart is not XY and 2 when it is.
			int numPanelsToShow = config.RequiredSeriesCount + (config.IsXY? 0 : 1 );
			for( int i=0; i<panels.Length; i++ )
			{
				ControlPanel quintet = panels[i];
                quintet.PanelCtl.Visible = i < numPanelsToShow;

                string labelText = string.Empty;
				string comboText = string.Empty;
				if( i == 0 )
				{
					labelText = string.Format("{0}:",
						(config.IsXY? string.Format( Globalization.ResourceStrings.BindingPage_DisplayBindingData_XValue ) : 
							string.Format( Globalization.ResourceStrings.BindingPage_DisplayBindingData_CategoryName )));
					comboText = series.ValueMemberX;
				}
				else
				{
					// The first Y label has no number, and later ones get " 2", " 3" and so on.
					labelText = string.Format( Globalization.ResourceStrings.BindingPage_DisplayBindingData_YValues, ( valueMemberIndex > 0 ? " " + (valueMemberIndex+1).ToString() : string.Empty ) );
					labelText += ":";
					// A slot with no matching entry in ValueMembersY, or an empty entry, falls
					// through to "(none)".
					if( valueMembers.Length > valueMemberIndex )
						comboText = valueMembers[valueMemberIndex];
					valueMemberIndex++;
				}

				if( comboText == null || comboText == string.Empty )
					comboText = CDATAMEMBER_NONE;
				
				quintet.LabelCtl.Text = labelText;
				quintet.ComboCtl.Text = comboText;
			}

		}

		public static void ApplyBindingData( 
			Series series, ChartTypeConfig config, ControlPanel[] panels )
		{
			int numPanelsToShow = config.RequiredSeriesCount + (config.IsXY? 0 : 1 );
			// The X member is always taken from panel 0, even when that panel is hidden.
			series.ValueMemberX = panels[0].ComboCtl.Text  == CDATAMEMBER_NONE? 
				string.Empty : 
				panels[0].ComboCtl.Text;
			string valueMember = string.Empty;
			bool clearMember = true;
			// Only visible Y panels are read. The first empty or "(none)" one stops the loop with
			// clearMember set, which discards every Y member, including the ones already
			// collected. If fewer than two panels are shown, the loop never runs and Y is cleared.
			for( int i=1; i<numPanelsToShow && i < panels.Length; i++ )
			{
				// A separator goes before each name, and Substring(1) drops the leading one. For
				// example, "A" and "B" build ",A,B" and store "A,B".
				valueMember += CLIST_SEPARATOR;
				if( CDATAMEMBER_NONE != panels[i].ComboCtl.Text &&
					!string.IsNullOrEmpty(panels[i].ComboCtl.Text) )
				{
					clearMember = false;
					valueMember += panels[i].ComboCtl.Text; 
				}
				else
				{
					clearMember = true;
					break;
				}
			}
			series.ValueMembersY = clearMember? string.Empty: valueMember.Substring(1);
		}

		public static void PopulateDataMembers(
			SharpGraph control,
			ChartTypeConfig config,
			ControlPanel[] panels )
		{
			object dataSource = control.DataSource;
			
			int firstDataMemberIndex = 0;
			
			// Only non-XY charts fill panel 0 with category members; for XY charts the Y loop
			// below fills it too.
			if( !config.IsXY )
			{
				ArrayList catDataMembers = null;
				// If the data source cannot be read, the combo gets just "(none)" instead of
				// throwing.
				try
				{
					catDataMembers = GetDataMembers( dataSource, false );
				}
				catch
				{
					catDataMembers = new ArrayList();
				}
				catDataMembers.Add( CDATAMEMBER_NONE );
				string[] catDataMemberStrings = new string[catDataMembers.Count];
				for( int i=0; i<catDataMembers.Count; i++ )
				{
					string catt = (string)catDataMembers[i];
					// Names that contain a space are wrapped in braces, so "Unit Price" is listed
					// as "{Unit Price}".
					if( catt.IndexOf(' ') >= 0 )
						catt = "{"+catt+"}";
                    catDataMemberStrings[i] = catt;
				}

				ControlPanel quintet = panels[0];
				{				
					string prevMemberName = quintet.ComboCtl.SelectedItem as string;
					
					quintet.ComboCtl.Items.Clear();
					quintet.ComboCtl.Items.AddRange( catDataMemberStrings );
					
					if( !string.IsNullOrEmpty(prevMemberName) )
					{
						int memberIndex = quintet.ComboCtl.Items.IndexOf( prevMemberName );
						// The old selection is found again by text. If it is gone, the last item,
						// which is always "(none)", is selected. With no earlier selection,
						// nothing is selected.
						quintet.ComboCtl.SelectedIndex = memberIndex< 0 ? 
							quintet.ComboCtl.Items.Count - 1: 
							memberIndex;
					}				
					firstDataMemberIndex = 1;
				}
			}
			
			ArrayList yDataMembers = null;
			try
			{
				yDataMembers = GetDataMembers( dataSource, true );
			}
			catch
			{
				yDataMembers = new ArrayList();
			}
			yDataMembers.Add( CDATAMEMBER_NONE );
			string[] yDataMemberStrings = new string[yDataMembers.Count];
			for( int i=0; i<yDataMembers.Count; i++ )
			{
				string ytt = (string)yDataMembers[i];
				if( ytt.IndexOf(' ') >= 0 )
					ytt = "{"+ytt+"}";
                yDataMemberStrings[i] = ytt;
			}

			for( int i=firstDataMemberIndex; i<panels.Length; i++ )
			{
				string prevMemberName = panels[i].ComboCtl.SelectedItem as string;
				
				panels[i].ComboCtl.Items.Clear();
				panels[i].ComboCtl.Items.AddRange( yDataMemberStrings );
				
				if( !string.IsNullOrEmpty(prevMemberName) )
				{
					int memberIndex = panels[i].ComboCtl.Items.IndexOf( prevMemberName );
					panels[i].ComboCtl.SelectedIndex = memberIndex< 0 ? 
						panels[i].ComboCtl.Items.Count - 1 : 
						memberIndex;
				}
			}
		}
	}


}
