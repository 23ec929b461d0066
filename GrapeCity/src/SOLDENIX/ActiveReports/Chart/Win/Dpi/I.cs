/*
 * Helpers for the chart designer UI. They fill combo boxes with an optional "(none)" entry while
 * keeping the earlier selection, list a type's static fields as name/integer pairs, and swap a
 * panel's docked child. They also copy a chart graph by round-tripping it through XML, and build
 * localized display names and unique numbered names. TypedItem wraps a value for list display and
 * compares equal to bare values of its type, so list Contains and SelectedItem can match either
 * form. NamedValue is the pair type that GetEnumValues returns.
 */
using System;
using System.Collections;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Drawing.Design;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using System.Xml;

using GrapeCity.ActiveReports.Chart;
using GrapeCity.ActiveReports.Chart.Win;
using GrapeCity.ActiveReports.Chart.Win.Globalization;
using GrapeCity.ActiveReports.Chart.Win.Designer;

namespace GrapeCity.ActiveReports.Chart.Win.Dpi
{
    internal sealed class UiHelpers
    {
        public const string CNONE_LISTITEM = "(none)";
        private UiHelpers()
        {
        }

        public static void FillComboBox(System.Collections.IList items, System.Windows.Forms.ComboBox comboBox, bool addNone)
        {
            // Read the selection before Clear, because clearing the items drops it.
            object selected = comboBox.SelectedItem;
            
            comboBox.Items.Clear();
            
            if (addNone)
                comboBox.Items.Add(CNONE_LISTITEM);

            // With null items this returns before any selection is made, so a requested "(none)"
            // entry is added but left unselected.
            if (items == null)
                return;

            foreach (object item in items)
            {
                comboBox.Items.Add(item);
            }
            
            // The old selection comes back only if the new list contains it by that list's
            // equality; otherwise "(none)" is selected when present, and without it nothing is.
            if (selected != null && items.Contains(selected))
            {
                comboBox.SelectedItem = selected;
                return;
            }
            
            if (addNone)
            {
                comboBox.SelectedIndex = 0;
            }
        }
        /// <summary>
        /// For an enum, the instance field holding the value is skipped by IsStatic, so only the
        /// named constants are returned. The unboxing cast requires each static field to hold an
        /// int-based value; other field types throw InvalidCastException.
        /// </summary>
        public static object[] GetEnumValues(Type type)
        {
            MemberInfo[] members = type.GetMembers();
            ArrayList values = new ArrayList();
            
            for (int i = 0; i < members.Length; i++)
            {
                MemberInfo member = members[i];
                switch (member.MemberType)
                {
                    case MemberTypes.Field:
                        FieldInfo field = member as FieldInfo;
                        if (field.IsStatic)
                        {
                            values.Add(new NamedValue(field.Name, (int)field.GetValue(null)));
                        }
                        break;
                    default:
                        break;
                }
            }
            return values.ToArray();
        }
        public static void ReplaceChildControl(System.Windows.Forms.Control parent, System.Windows.Forms.Control child)
        {
            parent.SuspendLayout();

            // Remove from a snapshot, since removing while enumerating the live collection would
            // break the enumeration.
            foreach (Control control in new ArrayList(parent.Controls))
            {
                parent.Controls.Remove(control);
            }

            // A null child simply leaves the parent empty.
            if (child != null)
            {
                parent.Controls.Add(child);
                child.Dock = DockStyle.Fill;
            }

            parent.ResumeLayout(true);
        }
        public static SharpGraph CloneGraph(SharpGraph source)
        {
            SharpGraph clone = new SharpGraph(null);
            CopyGraph(source, clone);
            return clone;
        }
        public static void CopyGraph(SharpGraph source, SharpGraph target)
        {
            // The graph is copied by writing it into a detached XML element and reading it back
            // into the target.
            XmlDocument document = new XmlDocument();
            XmlElement element = document.CreateElement(ResourceLoader.LookupData(44303));
            Persistence.ToXml(source, element, true);

            try
            {
                // The target's own design-mode flag is saved and reassigned after loading. The
                // data source and canvas factory are passed across by direct assignment rather
                // than through XML.
                bool designMode = target.IsDesignMode;
                SharpGraph graph = target;

                // EndInit sits in finally so it is paired with BeginInit even when loading fails.
                graph.BeginInit();
                Persistence.FromXml(target, element);
                target.DataSource = source.DataSource;
                target.IsDesignMode = designMode;
                
                target.SetCanvasFactory(source.CanvasFactory);
            }
            catch (Exception ex)
            {
                // Errors are shown to the user and swallowed, so the target may be left partly
                // loaded.
                string message = string.Format(
                    strings.bmvp,
                    ex.Message, ex.StackTrace, ex.ToString()
                    );
                string caption = string.Format(strings.bmvq);
                MessageBox.Show(message, caption, MessageBoxButtons.OK, MessageBoxIcon.Hand);
            }
            finally
            {
                target.EndInit();
            }
        }
        /// <summary>
        /// Index 0 is an empty format; the rest come from resource lookups.
        /// </summary>
        static string[] stdLabelsFormats =
            {
                string.Empty,
                ResourceLoader.LookupData(44420), ResourceLoader.LookupData(44496), ResourceLoader.LookupData(43578), ResourceLoader.LookupData(43520)
            };
        public static string[] GetLabelFormats()
        {
            // Returns the shared array itself, so changes by a caller are seen by every later
            // caller.
            return stdLabelsFormats;
        }

        #region nested classes
        /// <summary>
        /// The display name is computed on first ToString and cached. An empty string marks it as
        /// not yet computed, so a name that formats to empty is recomputed each time.
        /// </summary>
        public class TypedItem
        {
            private object value;
            private string displayName;
            private Type valueType;
            
            public TypedItem(object value, Type valueType)
            {
                this.value = value;
                this.valueType = valueType;
                displayName = string.Empty;
            }
            
            public object Value
            {
                get
                {
                    return value;
                }
            }
            public override string ToString()
            {
                if (displayName.Length == 0)
                    displayName = FormatItemName(value, valueType);
                return displayName;
            }
            
            /// <summary>
            /// Another TypedItem is compared by wrapped value, and an object of exactly valueType
            /// is compared to the wrapped value. Anything else falls back to reference equality; a
            /// null obj throws on GetType.
            /// </summary>
            public override bool Equals(object obj)
            {
                if (obj is TypedItem)
                {
                    TypedItem other = obj as TypedItem;
                    return Value.Equals(other.Value);
                }
                else
                {
                    if (obj.GetType() == valueType)
                        return Value.Equals(obj);
                    return base.Equals(obj);
                }
            }
            
            /// <summary>
            /// Hashes the wrapped value so TypedItems equal by value hash alike.
            /// </summary>
            public override int GetHashCode()
            {
                return value.GetHashCode();
            }
            
            /// <summary>
            /// Looks up a resource keyed by the type name and the item's text, falling back to the
            /// item's ToString when the resource is missing or empty.
            /// </summary>
            public static string FormatItemName(object item, Type type)
            {
                string result = item.ToString();
                
                string key = string.Format(strings.bmxq, type.Name, result);
                string localized = strings.ResourceManager.GetString(key);
                
                if (localized != null && localized.Length > 0)
                    result = localized;
                return result;
            }
        }
        #endregion
        /// <summary>
        /// Without a localized resource, a space goes before each uppercase letter except at the
        /// start: "LineWidth" gives "Line Width" and "XYPlot" gives "X Y Plot". The output is at
        /// most twice the input length, within the builder's maximum.
        /// </summary>
        public static string SplitCamelCase(string text)
        {
            string key = string.Format(strings.bmxr, text);
            string localized = strings.ResourceManager.GetString(key);
            
            if (localized != null && localized.Length > 0)
            {
                return localized;
            }
            else
            {
                System.Text.StringBuilder builder = new System.Text.StringBuilder(text.Length, text.Length * 2);
                foreach (char ch in text)
                {
                    if (char.IsUpper(ch) && builder.Length > 0)
                        builder.Append(' ');
                    builder.Append(ch);
                }
                return builder.ToString();
            }
        }
        /// <summary>
        /// Returns baseName unchanged when there is no editor or item list.
        /// </summary>
        public static string MakeUniqueNameFromEditor(string baseName, CollectionEditor editor)
        {
            if (editor != null)
            {
                if (editor.ItemList != null)
                {
                    return MakeUniqueName(baseName, editor.ItemList);
                }
            }
            return baseName;
        }
        /// <summary>
        /// Counting starts just past the item count. With two items and base "Series" it tries
        /// "Series3", then "Series4" if an item's ToString already equals "Series3", and so on.
        /// </summary>
        public static string MakeUniqueName(string baseName, IList items)
        {
            ArrayList names = new ArrayList(items.Count);
            
            for (int i = 0; i < items.Count; i++)
            {
                names.Add(items[i].ToString());
            }

            int index = items.Count;
            string name;
            
            do
            {
                index++;
                name = baseName + index.ToString();
            }
            while (names.Contains(name));
            return name;
        }

        public static void ForceMarkerRefresh(Marker marker)
        {
            // Assigns Size twice and ends at the original value, so whatever the setter triggers
            // runs without changing the marker's size.
            marker.Size++;
            marker.Size--;
        }
    }
    
    internal sealed class NamedValue
    {
        public string Name;
        public int Value;

        public NamedValue(string name, int value)
        {
            Name = name;
            Value = value;
        }
        
        public override string ToString()
        {
            return Name;
        }
        
        public override bool Equals(object obj)
        {
            // Equal only when both value and name match; the hash below combines both to stay
            // consistent.
            if (obj is NamedValue)
            {
                NamedValue other = obj as NamedValue;
                if (other.Value == Value)
                    return (other.Name == Name);
            }
            return false;
        }
        
        public override int GetHashCode()
        {
            return Value.GetHashCode() ^ Name.GetHashCode();
        }
    }
}
