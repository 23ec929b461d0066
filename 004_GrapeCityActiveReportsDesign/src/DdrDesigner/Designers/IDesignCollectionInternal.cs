/*
 * Design-time collection contract that combines binding-list and list behavior with a site, and
 * adds moves by index, creation and destruction of instances of its item types, a removal check,
 * and its components, title and prefix.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Windows.Forms;

#pragma warning disable 1591 // Missing XML comment for publicly visible type or member

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IDesignCollectionInternal : IBindingList, ICollection, IEnumerable, IList, IComponentInternal
	{
		void MoveDown(int index);

		void MoveUp(int index);

		object CreateInstance(Type itemType);

		void DestroyInstance(object instance);

		Type[] ItemTypes { get; }

		bool CanRemove(object value);

		IEnumerable<object> Components { get; }

		string Title { get; }

		string Prefix { get; }
	}
}
