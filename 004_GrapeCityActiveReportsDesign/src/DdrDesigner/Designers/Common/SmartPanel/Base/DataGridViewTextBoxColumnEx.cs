/*
 * Supplies a text column whose cells read and write values through the bound row's property
 * descriptor when that descriptor is an ObservableShadowProperty; other cases use normal
 * DataGridView binding. Each cell finds its row object by index in the grid's IBindingList data
 * source, and its property by the column's DataPropertyName.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Common.SmartPanel.Base
{
    internal class DataGridViewTextBoxColumnEx : DataGridViewColumn
    {
        public DataGridViewTextBoxColumnEx()
            : base(new Cell())
        {
        }

        /// <summary>
        /// Accepts null or a template whose type passes the IsAssignableFrom check against the
        /// private Cell type; any other template throws InvalidCastException.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override DataGridViewCell CellTemplate
        {
            get => base.CellTemplate;
            set
            {
                if (value != null &&
                    !value.GetType().IsAssignableFrom(typeof(Cell)))
                {
                    throw new InvalidCastException("Must be a ComboboxCell");
                }
                base.CellTemplate = value;
            }
        }

        private class Cell : DataGridViewTextBoxCell
        {
            protected override bool SetValue(int rowIndex, object value)
            {
                var bindingList = DataGridView?.DataSource as IBindingList;
                if (bindingList != null)
                {
                    // Indexes outside the bound list, such as the new-row placeholder at index
                    // Count, go to base binding: with three rows, index 3 falls through.
                    if (rowIndex < bindingList.Count && rowIndex >= 0)
                    {
                        var row = bindingList[rowIndex];
                        // First throws if the row has no property with the DataPropertyName, so
                        // the column must be bound to an existing property.
                        var cell = TypeDescriptor.GetProperties(row)
                            .OfType<PropertyDescriptor>().First(x => x.Name == OwningColumn.DataPropertyName);

                        //! ObservableShadowProperty inplements custom SetValue supporting PropertyChanged
                        if (cell is ObservableShadowProperty)
                        {
                            cell.SetValue(row, value);
                        }

                        return true;
                    }
                }

                return base.SetValue(rowIndex, value);
            }

            protected override object GetValue(int rowIndex)
            {
                var bindingList = DataGridView?.DataSource as IBindingList;
                if (bindingList != null)
                {
                    if (rowIndex < bindingList.Count && rowIndex >= 0)
                    {
                        var row = bindingList[rowIndex];
                        var cell = TypeDescriptor.GetProperties(row)
                            .OfType<PropertyDescriptor>().First(x => x.Name == OwningColumn.DataPropertyName);

                        if (cell is ObservableShadowProperty)
                        {
                            // Values become display strings: the converter's string form when it
                            // offers one, else ToString, with null staying null.
                            if (cell.Converter != null && cell.Converter.CanConvertTo(typeof(string)))
                            {
                                return cell.Converter.ConvertTo(cell.GetValue(row), typeof(string));
                            }
                            else
                            {
                                return cell.GetValue(row)?.ToString();
                            }
                        }
                    }
                }

                return base.GetValue(rowIndex);
            }
        }
    }
}
