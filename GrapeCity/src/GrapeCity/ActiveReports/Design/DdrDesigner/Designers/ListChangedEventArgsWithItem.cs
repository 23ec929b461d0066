/*
 * Extends the standard list-change event arguments with the affected item, so handlers need not
 * look it up by index. Each constructor passes its index or property arguments unchanged to the
 * matching base constructor.
 */
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal class ListChangedEventArgsWithItem<T> : ListChangedEventArgs
	{
		public ListChangedEventArgsWithItem(ListChangedType listChangedType, int newIndex, T item) : base(listChangedType, newIndex)
		{
			Item = item;
		}

		public ListChangedEventArgsWithItem(ListChangedType listChangedType, int newIndex,
			PropertyDescriptor propDesc, T item)
			: base(listChangedType, newIndex, propDesc)
		{
			Item = item;
		}

		public ListChangedEventArgsWithItem(ListChangedType listChangedType, PropertyDescriptor propDesc, T item) : base(listChangedType, propDesc)
		{
			Item = item;
		}

		/// <summary>
		/// The move form takes the new index before the old one, matching the base class order.
		/// </summary>
		public ListChangedEventArgsWithItem(ListChangedType listChangedType, int newIndex, int oldIndex, T item) : base(listChangedType, newIndex, oldIndex)
		{
			Item = item;
		}

		public T Item { get; private set; }
	}
}
