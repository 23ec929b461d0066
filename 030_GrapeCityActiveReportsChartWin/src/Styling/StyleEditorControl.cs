/*
 * A borderless ListBox used as a picker of style names for one Type. Its items are a "new style"
 * command, an "edit styles" command, the stored names and, optionally, a null entry. Picking a
 * stored name sets Value. Picking "new style" asks for a name and saves ObjectValue under it.
 * Picking "edit styles" opens StyleEditForm. Each selection raises ValueChanged. Type must be set
 * before the list is built, because UpdateItems reads Type.Name.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Win.Globalization;

namespace GrapeCity.ActiveReports.Chart.Win.Styling
{
	internal sealed class StyleEditorControl : ListBox
	{
        /// <summary>
        /// These command texts are told apart from style names by string equality with
        /// SelectedItem, so a stored name with the same text would act as the command.
        /// </summary>
        private readonly string NEW_STYLE = ResourceStrings.DialogStyleEditorControlNewStyle;
        private readonly string EDIT_STYLES = ResourceStrings.DialogStyleEditorControlEditStyles;

		public StyleEditorControl()
		{
			BorderStyle = BorderStyle.None;

			SelectedIndexChanged += new EventHandler(selectedIndexChanged);
		}

		private string curValue;
		/// <summary>
		/// Read only in UpdateItems, so a change shows up at the next rebuild.
		/// </summary>
		private bool shouldAddNullToAvailableValues;

		public bool ShouldAddNullToAvailableValues
		{
			get
			{
				return shouldAddNullToAvailableValues;
			}
			set
			{
				shouldAddNullToAvailableValues = value;
			}
		}

        private IWin32Window dialogOwner;

        /// <summary>
        /// When no owner is set, dialogs and message boxes are owned by this control.
        /// </summary>
        public IWin32Window DialogsOwner
        {
            get
            {
                return dialogOwner ?? this;
            }
            set
            {
                dialogOwner = value;
            }
        }

        private EventHandler onValueChanged;
		private System.Type type;
		/// <summary>
		/// The style object saved under a new name. HandleNewStyle may create it and replace this
		/// reference.
		/// </summary>
		private object theObject;

		public object ObjectValue
		{
			get
			{
				return theObject;
			}

			set
			{
				theObject = value;
			}
		}

		public string Value
		{
			get
			{
				return this.curValue;
			}

			// The Custom value may not be listed yet, so the items are rebuilt before it is selected.
			set
			{
				if (string.Equals(value, StyleManager.ItemCustom))
				{
					UpdateItems();
				}
				this.curValue = value;
                // Selecting the item can raise SelectedIndexChanged, which reassigns curValue from
                // the selection and raises ValueChanged.
                SelectedItem = value;
			}
		}

		public System.Type Type
		{
			get
			{
				return type;
			}

			set
			{
				this.type = value;
				UpdateItems();
			}
		}

		/// <summary>
		/// Inserting at index 0 into the empty list and then appending gives a fixed order, for
		/// example [New, Edit, A, B, Null] for names A and B with the null flag on. A null Type
		/// throws here.
		/// </summary>
		void UpdateItems()
		{
			this.Items.Clear();
			Items.Insert(0, NEW_STYLE);
			Items.Add(EDIT_STYLES);

            System.Collections.IEnumerator enumerator = StyleManager.GetNames(Type.Name).GetEnumerator();
			while (enumerator.MoveNext())
			{
				Items.Add(enumerator.Current);
			}

			if (this.ShouldAddNullToAvailableValues)
			{
				Items.Add(StyleManager.ItemNull);
			}
		}

		public event EventHandler ValueChanged
		{
			add
			{
				this.onValueChanged += value;
			}
			remove
			{
				this.onValueChanged -= value;
			}
		}

		/// <summary>
		/// After a command item the list is rebuilt, which clears the selection. ValueChanged is
		/// still raised at the end, so "new style" notifies twice, once inside HandleNewStyle and
		/// once here.
		/// </summary>
		private void selectedIndexChanged(object sender, EventArgs e)
		{
            string str = SelectedItem as string;

			if (string.Equals(str, NEW_STYLE))
			{
				HandleNewStyle();
				UpdateItems();
			}
			else if (string.Equals(str, EDIT_STYLES))
			{
				StyleEditForm form = new StyleEditForm(type);
				form.ShowDialog(this.DialogsOwner);
				// Re-reads the name StyleManager gives the current object, since the dialog may
				// have removed it; this is skipped when no object is set.
				if (this.theObject != null)
				{
					this.curValue = StyleManager.GetName(this.theObject, null);
					UpdateItems();
				}
			}
			else
			{
				this.curValue = (string)SelectedItem;
			}

			if (this.onValueChanged != null)
			{
				this.onValueChanged(this, e);
			}
		}

		void HandleNewStyle()
		{
			StyleNameForm inputForm = new StyleNameForm();

			inputForm.ShowDialog(this.DialogsOwner);

			System.String name = inputForm.NameFormResult;
			// An empty name skips saving entirely. res starts as Yes, so a fresh name with no
			// stored object saves without asking.
			if (name.Length != 0)
			{
				System.Windows.Forms.DialogResult res = System.Windows.Forms.DialogResult.Yes;

				// The name is taken. If the object is already stored under prevName, the user is
				// asked whether to rename and Yes drops the old entry. Otherwise the user is asked
				// whether to overwrite. Either way, Yes then removes the existing entry for the
				// name.
				if (StyleManager.ContainsValue(this.Type, name))
				{
					string prevName;
					if (this.theObject != null && StyleManager.ContainsValue(Type.Name, this.theObject, out prevName))
					{
						res = System.Windows.Forms.MessageBox.Show(this.DialogsOwner, string.Format(ResourceStrings.DialogStyleEditorControlRenameStyleMessage, prevName),
							ResourceStrings.Rename, MessageBoxButtons.YesNo);
						if (res == System.Windows.Forms.DialogResult.Yes)
						{
							StyleManager.RemoveValue(Type.Name, this.theObject);
						}
					}
					else
					{
						res = System.Windows.Forms.MessageBox.Show(this.DialogsOwner, string.Format(ResourceStrings.DialogStyleEditorControlOverwriteStyleMessage, name),
							ResourceStrings.Rename, MessageBoxButtons.YesNo);
					}
					if (res == System.Windows.Forms.DialogResult.Yes)
					{
						StyleManager.RemoveValue(Type, name);
					}
				}
				else
				{
					// The name is free. If the object is already stored, answering No leaves res
					// as No, so nothing is saved.
					string prevName;
					if (this.theObject != null && StyleManager.ContainsValue(Type.Name, this.theObject, out prevName))
					{
						res = System.Windows.Forms.MessageBox.Show(this.DialogsOwner, string.Format(ResourceStrings.DialogStyleEditorControlCopyStyleMessage, prevName),
							ResourceStrings.Rename, MessageBoxButtons.YesNo);
						if (res == System.Windows.Forms.DialogResult.Yes)
						{
							StyleManager.RemoveValue(Type.Name, this.theObject);
						}
					}
				}

				if (res == System.Windows.Forms.DialogResult.Yes)
				{
					if (this.theObject == null)
					{
						// Requires Type to have a public parameterless constructor.
						this.theObject = Activator.CreateInstance(type);
					}

					StyleManager.SaveValue(this.theObject, name);
					this.curValue = name;
				}
			}

			// Raised even when the name was empty or the user declined.
			if (onValueChanged != null)
			{
				onValueChanged(this, EventArgs.Empty);
			}
		}
	}
}
