/*
 * Helpers for the chart designer's editing UI: filling combo boxes from collections, listing enum
 * constants through reflection, swapping an editor control into a host panel, copying a SharpGraph
 * through XML, and turning property names into display titles. Localized text comes from
 * Globalization.strings resource lookups, with a fallback to the raw name when no non-empty entry
 * exists. LocalizableListItem lets a list show an enum value's localized name while still matching
 * the raw value.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Win.Designer;
using GrapeCity.ActiveReports.Chart.Exchange;

namespace GrapeCity.ActiveReports.Chart.Win.GridSelection
{
	[SuppressMessage("Microsoft.Performance", "CA1812")]
	[SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    internal sealed class ChartCollectionHelper
    {
		/// <summary>
		/// Wraps a value of the given type for list display. The localized name is computed on the
		/// first ToString call and cached in _itemName.
		/// </summary>
		public class LocalizableListItem
		{
			readonly object _item;
			string _itemName;
			Type _enumType;

			public LocalizableListItem(object item, Type type)
			{
				this._item = item;
				this._enumType = type;
				this._itemName = string.Empty;
			}

			public object Item
			{
				get { return this._item; }
			}

			public override string ToString()
			{
				if (this._itemName.Length == 0)
					this._itemName = LocalizableListItem.GetLocalizedEnumName(this._item, this._enumType);
					
				return this._itemName;
			}

			/// <summary>
			/// Matches another wrapper by its wrapped value, or a bare object of exactly the stored
			/// type, so a raw enum value can be found among wrapped items.
			/// </summary>
			public override bool Equals(object obj)
			{
				if (obj is LocalizableListItem)
				{
					LocalizableListItem pair = obj as LocalizableListItem;
					return this.Item.Equals(pair.Item);
				}
				else
					return obj != null && obj.GetType() == this._enumType && this.Item.Equals(obj);
			}

			public override int GetHashCode()
			{
				return this._item.GetHashCode();
			}
			
			/// <summary>
			/// Builds a resource key from LocalizedEnumNameTemplate with the type name and the
			/// value's text. A missing or empty resource yields the value's own ToString text.
			/// </summary>
			public static string GetLocalizedEnumName(object item, Type type)
			{
				string itemName = item.ToString();
				string enumItemNameKey = string.Format(Globalization.strings.LocalizedEnumNameTemplate, type.Name, itemName);
				string localizedName = Globalization.strings.ResourceManager.GetString(enumItemNameKey);
			
				if (localizedName != null && localizedName.Length > 0)
					itemName = localizedName;
			
				return itemName;
			}
		
		}

        private ChartCollectionHelper()
        {
        }

        public const string CNONE_LISTITEM = "(none)";

        /// <summary>
        /// Rebuilds the combo's items and keeps the previous selection if the new collection still
        /// contains it. Otherwise, when addEmptyEntry is set, the "(none)" entry at index 0 is
        /// selected. A null collection leaves only the optional "(none)" entry, with no selection
        /// set.
        /// </summary>
        public static void LoadCollection(IList collection, ComboBox comboBox, bool addEmptyEntry)
        {
            object oldSelectedItem = comboBox.SelectedItem;
            comboBox.Items.Clear();

            if (addEmptyEntry)
            {
                comboBox.Items.Add(CNONE_LISTITEM);
            }

            if (collection != null)
            {
                foreach (object elem in collection)
                {
                    comboBox.Items.Add(elem);
                }

                if (oldSelectedItem != null && collection.Contains(oldSelectedItem))
                {
                    comboBox.SelectedItem = oldSelectedItem;
                }
                else
                {
                    if (addEmptyEntry)
                    {
                        comboBox.SelectedIndex = 0;
                    }
                }
            }
        }

		[SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
		[SuppressMessage("Microsoft.Performance", "CA1813:AvoidUnsealedAttributes")]
        public static object[] GetEnumConstants(Type enumType)
        {
            // Collects every public static field, which for an enum are its constants, as
            // name/value pairs in the order GetMembers returns them.
            MemberInfo[] members = enumType.GetMembers();

            ArrayList	res = new ArrayList();

            for (int i = 0; i < members.Length; i++)
            {
                MemberInfo	m = members[i];
                if (m.MemberType == MemberTypes.Field)
                {
                    FieldInfo	f = m as FieldInfo;
                    if (f.IsStatic)
                    {
                        res.Add(new EnumValueInfo(f.Name, (int)f.GetValue(null)));
                    }
                }
            }

            return res.ToArray();
        }

		/// <summary>
		/// Removes every child back to front so the indices stay valid, then docks the editor to
		/// fill the host. Layout is suspended so the panel lays out once at the end. A null editor
		/// simply empties the host.
		/// </summary>
		public static void AttachControl(Control hostPanel, Control editorCtl)
		{
			hostPanel.SuspendLayout();
			for ( int i = hostPanel.Controls.Count - 1; i >= 0; i-- )
				hostPanel.Controls.RemoveAt(i);

			if ( editorCtl != null )
			{
				hostPanel.Controls.Add( editorCtl );
				editorCtl.Dock = DockStyle.Fill;
			}
			hostPanel.ResumeLayout( true );
		}

        public static SharpGraph CloneControl(SharpGraph source)
        {
            SharpGraph dest = new SharpGraph(null);
            ChartCollectionHelper.CopyControl(source, dest);

            return dest;
        }

		/// <summary>
		/// Serializes source into a detached XML element and loads it into target between BeginInit
		/// and EndInit. The target's design-mode flag is captured first and restored afterwards.
		/// DataSource and the canvas factory are assigned straight from source. Load failures are
		/// shown in a message box rather than thrown, and EndInit always runs.
		/// </summary>
		public static void CopyControl(SharpGraph source, SharpGraph target)
		{
			XmlDocument doc = new XmlDocument();
			XmlElement xe = doc.CreateElement("SharpGraph");
			Persistence.ToXml(source, xe, true);
			try
			{
				bool isDesignMode = target.IsDesignMode;

				target.BeginInit();
				Persistence.FromXml(target, xe);
				target.DataSource = source.DataSource;
				target.IsDesignMode = isDesignMode;
				target.SetCanvasFactory(source.CanvasFactory);
			}
			catch (Exception ex)
			{
				MessageBox.Show(String.Format(Globalization.strings.ErrorCopyControlFailed, ex.Message, ex.StackTrace, ex.ToString()), String.Format(Globalization.strings.ErrorCopyControlMsgTitle), MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			finally
			{
				target.EndInit();
			}
		}

        /// <summary>
        /// Returns the localized title when a non-empty resource exists. Otherwise it inserts a
        /// space before each capital letter after the first, so "BackColor" becomes "Back Color".
        /// </summary>
        public static string GetTitleFromName(string propName)
        {
            string key = String.Format(Globalization.strings.LocalizedPropertyNameTemplate, propName);
            string title = Globalization.strings.ResourceManager.GetString(key);
            if ( title != null )
				if ( title.Length > 0 )
					return title;

			StringBuilder sb = new StringBuilder( propName.Length, propName.Length * 2 );
			foreach ( char c in propName )
			{
				if ( char.IsUpper(c) && sb.Length > 0 )
					sb.Append( ' ' );
				sb.Append( c );
			}
			return sb.ToString();
        }

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
        public static string GenerateUniqCollectionItemName(string namePrefix, CollectionEditor collectionEditor)
        {
            // Without an editor or an item list there is nothing to clash with, so the bare prefix
            // is returned.
            if (collectionEditor != null)
            {
                if (collectionEditor.ItemList != null)
                {
                    return ChartCollectionHelper.GenerateUniqCollectionItemName(namePrefix, collectionEditor.ItemList);
                }
            }

            return namePrefix;
        }

        /// <param name="collection"> IList of objects that have ToString() implementation,
        /// and return some identifier</param>
        public static string GenerateUniqCollectionItemName(string namePrefix, IList collection)
        {
            ArrayList	items = new ArrayList(collection.Count);

            for (int i = 0; i < collection.Count; i++)
            {
                items.Add(collection[i].ToString());
            }

            // Counting starts just past the item count and steps up until the name is unused. For
            // example, with items "Series1" and "Series3" and the prefix "Series", 3 is taken, so
            // "Series4" is returned.
            int	start = collection.Count;
            string	newName;
            do
            {
                ++start;
                newName = namePrefix + start.ToString();
            }
            while(items.Contains(newName));
            return newName;
        }


        /**
		 * Standard Columns/Bars values formats
		 */
        static string[] stdLabelsFormats = new string[] { String.Empty, "{Value:#}", "{Value:#.00}", "{Pct:#}%", "{PPct:#}%"};

        public static string[] GetStdLabelFormats() { return stdLabelsFormats; }


        /// <summary>
        /// Bumps Size up and back down so the setter runs twice, leaving the size unchanged.
        /// </summary>
        public static void ForceUpdateMarker(Marker marker)
        {
            marker.Size++;
            marker.Size--;
        }
    }

	internal sealed class EnumValueInfo
	{
		public readonly string Name;
		public readonly int Value;

		public EnumValueInfo( string s, int i )
		{
			this.Name = s;
			this.Value = i;
		}

		public override string ToString()
		{
			return this.Name;
		}

		/// <summary>
		/// Two instances are equal only when both name and value match, and GetHashCode combines
		/// the same two fields.
		/// </summary>
		public override bool Equals( object o )
		{
			EnumValueInfo ot = o as EnumValueInfo;
			if ( ot == null )
				return false;
			return ot.Value == this.Value && ot.Name == this.Name;
		}

		public override int GetHashCode()
		{
			return this.Value.GetHashCode() ^ this.Name.GetHashCode();
		}
	}
}
