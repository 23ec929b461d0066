/*
 * A text column whose cells read and write a bound item's property directly through its descriptor
 * when that descriptor is an ObservableShadowProperty. SetValue and GetValue both look up the
 * row's item in the grid's IBindingList data source and the property named by the column's
 * DataPropertyName. Any other case, such as another kind of data source, a row outside the list or
 * another kind of descriptor, uses the default text cell behaviour. Values are shown as strings,
 * converted by the property's type converter where it can do so.
 */
using System;
using System.Linq;
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
    internal class DataGridViewTextBoxColumnEx : DataGridViewColumn
    {
        public DataGridViewTextBoxColumnEx()
            : base(new Cell())
        {
        }

        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                if (value != null && !value.GetType().IsAssignableFrom(typeof(Cell)))
                {
                    throw new InvalidCastException("Must be a ComboboxCell");
                }

                base.CellTemplate = value;
            }
        }
        private class Cell : DataGridViewTextBoxCell
        {
            /// <summary>
            /// Returning true tells the grid the value was stored. An item with no property named
            /// DataPropertyName makes First throw.
            /// </summary>
            protected override bool SetValue(int rowIndex, object value)
            {
                var source = DataGridView?.DataSource as System.ComponentModel.IBindingList;

                if (source != null)
                {
                    if (rowIndex < source.Count && rowIndex >= 0)
                    {
                        var item = source[rowIndex];
                        var pd = System.ComponentModel.TypeDescriptor.GetProperties(item).OfType<System.ComponentModel.PropertyDescriptor>().First(p => p.Name == OwningColumn.DataPropertyName);
                        // Observable shadow properties are written here; other properties
                        // fall back to the default cell behaviour.
                        if (pd is ObservableShadowProperty)
                        {
                            pd.SetValue(item, value);
                            return true;
                        }
                    }
                }

                return base.SetValue(rowIndex, value);
            }

            protected override object GetValue(int rowIndex)
            {
                var source = DataGridView?.DataSource as System.ComponentModel.IBindingList;

                if (source != null)
                {
                    if (rowIndex < source.Count && rowIndex >= 0)
                    {
                        var item = source[rowIndex];
                        var pd = System.ComponentModel.TypeDescriptor.GetProperties(item).OfType<System.ComponentModel.PropertyDescriptor>().First(p => p.Name == OwningColumn.DataPropertyName);
                        if (pd is ObservableShadowProperty)
                        {
                            // A converter that can produce a string is used; otherwise ToString is
                            // used, and a null value stays null.
                            if ((pd.Converter != null) && pd.Converter.CanConvertTo(typeof(string)))
                                return pd.Converter.ConvertTo(pd.GetValue(item), typeof(string));
                            return pd.GetValue(item)?.ToString();
                        }
                    }
                }

                return base.GetValue(rowIndex);
            }
        }
    }
}
