/*
 * Converts between the name of a component and the INamedComponent it names, so graph items can
 * refer to each other by name. Subclasses supply findAvailableComponents.
 * getListOfAvailableComponents calls it for the single edited item, or for each item in a
 * multi-selection, intersecting the results so that only components shared by all the selected
 * items remain. ConvertFrom looks a name up in that list, and GetStandardValues builds an
 * exclusive drop-down list from it that starts with null. When a subclass returns a non-null
 * ObjectType, the converter can also produce an InstanceDescriptor.
 */
using System;
using System.ComponentModel;
using System.Collections;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using System.Reflection;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	///<summary>
	///Implements type conversions from text value to (reference to) IGraphItem and vice versa since
	///standard type converter skips references in attributes and works with the references attached to elements. 
	///</summary>
	[Browsable(false)]
	public abstract class GraphReferenceConverter : TypeConverter
	{
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return true;
			}
			return base.CanConvertFrom(context, sourceType);
		}

		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			// InstanceDescriptor output is enabled only when a subclass overrides ObjectType; the
			// default null turns it off.
			if ((destinationType == typeof(InstanceDescriptor)) && ObjectType != null)
			{
				return true;
			}
			if (destinationType == typeof(string))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}
		protected abstract INamedComponent[] findAvailableComponents(IGraphItem startSearchItem);

		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				string name = (string)value;
				// Empty text, or text equal to the resource string with id 17620, clears the
				// reference instead of being looked up.
				if (name.Length == 0 || name == ResourceStringTable.GetResourceString(17620))
				{
					return null;
				}
				INamedComponent[] items = getListOfAvailableComponents(context);
				// Linear scan where the first exact, case-sensitive match wins, so a repeated name
				// resolves to its earliest entry. If no name matches, an InvalidOperationException
				// is thrown.
				for (int i = 0; i < items.Length; i++)
				{
					INamedComponent item = items[i];
					if (item.Name == name)
					{
						return item;
					}
				}
				throw new InvalidOperationException(string.Format(culture, Messages.ErrCantFindTheNamedItem, name));
			}
			return base.ConvertFrom(context, culture, value);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				if (value == null)
				{
					// A null reference is shown as the resource string with id 17550. Non-null
					// values fall through to the base conversion.
					return ResourceStringTable.GetResourceString(17550);
				}
			}
			if (destinationType == typeof(InstanceDescriptor) && ObjectType != null)
			{
				// Uses the parameterless constructor with no arguments. isComplete is false, so a
				// serializer also writes the object's properties.
				return new InstanceDescriptor(ObjectType.GetConstructor(new Type[0]), null, false);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}

		public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
			ArrayList items = new ArrayList();
			// The leading null entry lets the user clear the reference from the list.
			items.Add(null);
			INamedComponent[] availableItems = this.getListOfAvailableComponents(context);
			Hashtable alreadyCollected = new Hashtable();
			foreach (INamedComponent item in availableItems)
			{
				// Unnamed components and repeated names are skipped, and the first component with
				// a given name is kept.
				if (item.Name != null && item.Name.Length > 0 && !alreadyCollected.Contains(item.Name))
				{
					items.Add(item);
					alreadyCollected[item.Name] = item.Name;
				}
			}
			return new StandardValuesCollection(items);
		}

		private INamedComponent[] getListOfAvailableComponents(ITypeDescriptorContext context)
		{
			INamedComponent[] availableItems = null;
			// For a multi-selection, Instance is expected to be an array of IGraphItem.
			if (context.Instance is IGraphItem)
			{
				IGraphItem item = (IGraphItem)context.Instance;
				availableItems = findAvailableComponents(item);
			}
			else
			{
				Array items = (Array)context.Instance;
				foreach (IGraphItem item in items)
				{
					// On the first pass arrayMeet receives null and returns that item's list
					// unchanged, which seeds the intersection.
					availableItems = arrayMeet(availableItems, findAvailableComponents(item));
				}
			}

			return availableItems;
		}

		/// <summary>
		/// Intersection that keeps list1's order and compares items by Equals/GetHashCode. For
		/// example, list1 [A,B,C] and list2 [C,A] give [A,C].
		/// </summary>
		private static INamedComponent[] arrayMeet(INamedComponent[] list1, INamedComponent[] list2)
		{
			if (list1 == null)
			{
				return list2;
			}
			Hashtable table = new Hashtable();
			foreach (INamedComponent item in list2)
			{
				table[item] = item;
			}
			ArrayList list3 = new ArrayList();
			foreach (INamedComponent item in list1)
			{
				if (table.Contains(item))
				{
					list3.Add(item);
				}
			}
			return (INamedComponent[])list3.ToArray(typeof(INamedComponent));
		}

		public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
		{
			return true;
		}

		public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		protected virtual Type ObjectType
		{
			get
			{
				return null;
			}
		}
	}
}
