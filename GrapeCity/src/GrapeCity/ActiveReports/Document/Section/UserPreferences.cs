using System;
using System.ComponentModel;
using System.Drawing;

namespace GrapeCity.ActiveReports.Document.Section
{
	/// <summary>
	/// Contains user preferences
	/// </summary>
	/// <remarks>
	/// UserPreferences used by some UI components for spcifying ui settings<br/>
	/// Some properties are obsolete because search highlighting now is viewer responsibility, not document.
	/// </remarks>
	public class UserPreferences
	{
		/// <summary>
		/// Raised then any public fields changed
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged;

		#region UI preferences
		/// <summary>
		/// These defaults are what a new preferences object reports until a setter changes them.
		/// </summary>
		private Color searchResultsForeColor = Color.White;
		private Color searchResultsBackColor = Color.Blue;
		private Color hyperLinkForeColor = Color.Blue;
		private Color hyperLinkBackColor = Color.Transparent;
		private bool hyperLinkUnderline = true;

		private bool _useHyperLinkSettings = true;


		#endregion
		/// <summary>
		/// Initializes a new instance of the UserPreferences class.
		/// </summary>
		public UserPreferences()
		{
		}

		/// <summary>
		/// Gets or sets the ForeColor value for search results
		/// </summary>
		/// <remarks>Search highlighting now is viewer responsibility, not document.</remarks>
		[Obsolete("Search highlighting now is viewer responsibility, not document.")]
		public Color SearchResultsForeColor
		{
			get { return searchResultsForeColor; }
			set
			{
				// The event fires only on a real change, so setting the same color again raises
				// nothing.
				if (searchResultsForeColor != value)
				{
					searchResultsForeColor = value;
					// The handler is read twice, so a subscriber removed between the check and the
					// call could leave it null.
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("SearchResultsForeColor"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the BackColor value for search results
		/// </summary>
		/// <remarks>Search highlighting now is viewer responsibility, not document.</remarks>
		[Obsolete("Search highlighting now is viewer responsibility, not document.")]
		public Color SearchResultsBackColor
		{
			get { return searchResultsBackColor; }
			set
			{
				if (searchResultsBackColor != value)
				{
					searchResultsBackColor = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("SearchResultsBackColor"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the ForeColor value for hyperlinks
		/// </summary>
		public Color HyperLinkForeColor
		{
			get { return hyperLinkForeColor; }
			set
			{
				if (hyperLinkForeColor != value)
				{
					hyperLinkForeColor = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("HyperLinkForeColor"));
				}
			}
		}

		/// <summary>
		/// Gets or sets the BackColor value for hyperlinks
		/// </summary>
		public Color HyperLinkBackColor
		{
			get { return hyperLinkBackColor; }
			set
			{
				if (hyperLinkBackColor != value)
				{
					hyperLinkBackColor = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("HyperLinkBackColor"));
				}
			}
		}

		/// <summary>
		/// Gets or sets an indicator whether a hyperlink should be underlined in preview
		/// </summary>
		public bool HyperLinkUnderline
		{
			get { return hyperLinkUnderline; }
			set
			{
				if (hyperLinkUnderline != value)
				{
					hyperLinkUnderline = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("HyperLinkUnderline"));
				}
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether hyperlink settings should be used internally or not;
		/// for internal use only.
		/// </summary>
		public bool UseHyperLinkSettings
		{
			get { return _useHyperLinkSettings; }
			set
			{
				// Like the other setters, this raises PropertyChanged with the property's own name
				// only when the value differs.
				if (_useHyperLinkSettings != value)
				{
					_useHyperLinkSettings = value;
					if (PropertyChanged != null)
						PropertyChanged(this, new PropertyChangedEventArgs("UseHyperLinkSettings"));
				}
			}
		}
	}
}
