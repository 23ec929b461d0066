using System;
using System.Windows.Forms;

using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Win.Dpi;

namespace GrapeCity.ActiveReports.Chart.Win.Styling
{
	/// <summary>
	/// List box that lets the user pick, create and edit named styles.
	/// </summary>
	internal sealed class StyleEditorControl : ListBox
	{
		#region Fields (6) 

		private readonly string NEW_STYLE = strings.EditorControl_NewStyleEntry;
		private readonly string EDIT_STYLES = strings.EditorControl_EditStyleEntry;
		private string curValue;
		private EventHandler onValueChanged;
		private Type type;
		private object theObject;
		private bool shouldAddNullToAvailableValues;
		private IWin32Window dialogOwner;

		#endregion Fields 

		#region Constructors (1) 

		public StyleEditorControl()
		{
			this.BorderStyle = BorderStyle.None;
			SelectedIndexChanged += new EventHandler(selectedIndexChanged);
		}

		#endregion Constructors 

		#region Properties (5) 

		/// <summary>
		/// Gets or sets a value indicating whether [should add null to available values].
		/// </summary>
		/// <value><c>true</c> if [should add null to available values]; otherwise, <c>false</c>.</value>
		public bool ShouldAddNullToAvailableValues
		{
			get { return shouldAddNullToAvailableValues; }
			set { shouldAddNullToAvailableValues = value; }
		}

		/// <summary>
		/// Gets or sets the dialog owner.
		/// </summary>
		/// <value>The dialog owner.</value>
		public IWin32Window DialogsOwner
		{
			// Falls back to this control when no owner was set, so dialogs always have a parent
			// window.
			get { return dialogOwner ?? this; }
			set { dialogOwner = value; }
		}

		/// <summary>
		/// Gets or sets the object.
		/// </summary>
		/// <value>The object.</value>
		public object ObjectValue
		{
			get { return theObject; }
			set { theObject = value; }
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>The value.</value>
		public string Value
		{
			get { return curValue; }
			set 
			{ 
				curValue = value;			
				SelectedItem = value;
				// Selecting the custom item rebuilds the list, so the items reflect the current
				// state of the style store.
				if( string.Equals( curValue, StyleManager.ItemCustom ) == true ) 
				{
					UpdateItems();                    
				}
			}
		}

		/// <summary>
		/// Gets or sets the type.
		/// </summary>
		/// <value>The type.</value>
		public Type Type
		{
			get { return type; }
			set 
			{ 
				type = value;
				UpdateItems();				
			}
		}

		#endregion Properties 

		#region Methods (4) 

		// Private Methods (3) 

		/// <summary>
		/// Updates the items.
		/// </summary>
		private void UpdateItems()
		{
			Items.Clear();

			// The create entry is always first and the edit entry second, ahead of every stored
			// name, so the two command rows keep fixed positions.
			Items.Insert(0, NEW_STYLE);
			Items.Add(EDIT_STYLES);
			foreach (object s in StyleManager.GetNames(Type.Name))
			{
				Items.Add(s);
			}
		    // The null item goes last, after all stored names, and only when the owner asked for
		    // it.
		    if (ShouldAddNullToAvailableValues)
		    {
		        Items.Add( StyleManager.ItemNull );
		    }
		}

		/// <summary>
		/// Selecteds the index changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
		private void selectedIndexChanged( object sender, EventArgs e )
		{
			string item = SelectedItem as string;

			// The two command entries are compared by their localized text, so a stored style with
			// the same name would be treated as the command.
			if (string.Equals(item, NEW_STYLE))
			{
				HandleNewStyle();
				UpdateItems();
			}
			else if( string.Equals( item, EDIT_STYLES ) )
			{
				StyleEditForm form = new StyleEditForm( type);
				form.ShowDialog( DialogsOwner );
				if (theObject != null)
				{
					// After editing, the current value is re-read from the object, since its style
					// may have been renamed or removed in the dialog.
					curValue = StyleManager.GetName(theObject, null);
				    UpdateItems();
				}
			}
			else
			{
				curValue = (string) SelectedItem;
			}

			// Raised for every selection, including the command entries, so listeners see the
			// value after any dialog has run.
			if( onValueChanged != null )
			{
				onValueChanged( this, e );
			}
		}
		#endregion Methods 

		#region Events (1) 

		/// <summary>
		/// Occurs when [value changed].
		/// </summary>
		public event EventHandler ValueChanged
		{
			add { onValueChanged += value; }
			remove { onValueChanged -= value; }
		}

		#endregion Events 

		private void HandleNewStyle()
		{
			StyleNameForm form = new StyleNameForm();
			form.ShowDialog( DialogsOwner );

			var newName = form.NameFormResult;
			// An empty result means the user cancelled or entered nothing; nothing is saved, but
			// the change event still fires below.
			if( newName.Length > 0 )
			{
				var result = DialogResult.Yes;

				// The name is already taken: the user may drop the object's old named style and
				// then must confirm replacing the existing one.
				if( StyleManager.ContainsValue(Type, newName) )
				{
					string name;
					if( StyleManager.ContainsValue( type.Name, theObject, out name ) )
					{
						result = MessageBox.Show( DialogsOwner, string.Format( strings.StyleEdit_DuplicateName, name ), strings.StyleEdit_CaptionName, MessageBoxButtons.YesNo );
						if ( result == DialogResult.Yes )
						{
							StyleManager.RemoveValue( Type.Name, theObject );
						}
					}
					else
					{
						result = MessageBox.Show( DialogsOwner, string.Format( strings.StyleEdit_DuplicateValues, newName ), strings.StyleEdit_CaptionName, MessageBoxButtons.YesNo );
					}
					
					// Reached with Yes either from the duplicate-values prompt or after the old
					// style was removed, so confirming once covers both removals.
					if ( result == DialogResult.Yes )
					{
						//remove the value it would conflict with the new style
						StyleManager.RemoveValue( Type, newName );
					}
				}
				else
				{
					// New name is free, but the object's values may already be stored under
					// another name; Yes moves them to the new name.
					string name;
					if( StyleManager.ContainsValue( type.Name, theObject, out name ) )
					{
						result = MessageBox.Show( DialogsOwner, string.Format( strings.StyleEdit_NamedStyleExists, name ), strings.StyleEdit_CaptionName, MessageBoxButtons.YesNo );
						if ( result == DialogResult.Yes )
						{
							StyleManager.RemoveValue( Type.Name, theObject );
						}
					}
				}

				// Any No answer above leaves the store and the current value unchanged.
				if ( result == DialogResult.Yes )
				{
					//save a value for the new style name
					StyleManager.SaveValue( theObject, newName );

					//The new name become a candidate
					curValue = newName;
				}
			}

			if( onValueChanged != null )
			{
				onValueChanged( this, EventArgs.Empty );
			}

		}
	}
}
