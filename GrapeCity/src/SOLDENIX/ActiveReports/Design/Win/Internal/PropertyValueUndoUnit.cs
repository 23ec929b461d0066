/*
 * Records one property change on a designer component so it can be undone and redone by applying
 * the old and new values in turn. The component is not held; it is found again by its dotted path
 * on each apply. The designer tab that was selected when the unit was created is selected again
 * before each apply. Collections have their whole contents replaced, while other targets are set
 * through a property descriptor, with a fallback to style properties.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class PropertyValueUndoUnit : IUndoableChange, IDisposable
	{
		private readonly IDesignerHost _host;

		private readonly string _componentName;

		private readonly Type _componentType;

		private readonly string _propertyName;

		private readonly object _oldValue;

		private readonly object _newValue;

		private bool _swapped;

		private ITabPagesService _tabPageService;

		private ITabPagesService TabPageService => _tabPageService ?? (_tabPageService = _host.GetService(typeof(ITabPagesService)) as ITabPagesService);

		/// <summary>
		/// Index of the tab selected at construction. It stays -1 when there is no tab service, and
		/// that turns off tab restoring.
		/// </summary>
		private readonly int _fixedPageNumber = -1;

		public PropertyValueUndoUnit(IDesignerHost host, string componentName, Type componentType, string propertyName, object oldValue, object newValue)
		{
			if (host == null)
			{
				throw new ArgumentNullException("host");
			}
			if (string.IsNullOrEmpty(componentName))
			{
				throw new ArgumentNullException("componentName");
			}
			if (string.IsNullOrEmpty(propertyName))
			{
				throw new ArgumentNullException("propertyName");
			}
			_host = host;
			_componentName = componentName;
			_componentType = componentType;
			_propertyName = propertyName;
			_oldValue = oldValue;
			_newValue = newValue;
			if (TabPageService != null)
			{
				_fixedPageNumber = TabPageService.SelectedTabIndex;
			}
		}

		public void Dispose()
		{
		}

		/// <summary>
		/// The first call applies the old value (undo), the next applies the new value (redo), and
		/// calls keep alternating after that.
		/// </summary>
		public void Swap()
		{
			if (_fixedPageNumber >= 0 && TabPageService != null)
			{
				TabPageService.SelectTab(_fixedPageNumber);
			}
			object value = (_swapped ? _newValue : _oldValue);
			object obj = ResolveComponent();
			// The flag flips even when the component can no longer be found, so undo and redo stay
			// in step.
			_swapped = !_swapped;
			if (obj == null)
			{
				return;
			}
			// This is checked before IList, so a collection that is both gets its contents
			// replaced with change notification. The stored value must be enumerable here.
			if (obj is INotifyingCollection { } notifyingCollection)
			{
				notifyingCollection.ReplaceAllWithNotify((IEnumerable)value);
				return;
			}
			if (obj is IList { } list)
			{
				list.Clear();
				// A null value leaves the list empty.
				IEnumerable enumerable = (IEnumerable)value ?? new object[0];
				foreach (object item in enumerable)
				{
					list.Add(item);
				}
				return;
			}
			PropertyDescriptor propertyDescriptor = ResolveProperty(obj);
			if (propertyDescriptor == null)
			{
				return;
			}
			// A custom type descriptor can route the property to another owner object, and that
			// owner is the one that gets set.
			if (obj is ICustomTypeDescriptor customTypeDescriptor)
			{
				obj = customTypeDescriptor.GetPropertyOwner(propertyDescriptor);
			}
			propertyDescriptor.SetValue(obj, value);
		}

		public void OnChangeComplete()
		{
		}

		public void OnChangeRollback()
		{
			Swap();
		}

		/// <summary>
		/// Walks the dotted path. The first segment is a site name in the host container, and each
		/// later segment is either an integer index into a list or a property name. For example,
		/// "table1.Columns.2" gives the sited component table1, then its Columns value, then
		/// element 2. Any missing name, bad index or null step returns null.
		/// </summary>
		private object ResolveComponent()
		{
			string[] array = _componentName.Split(new char[1] { '.' });
			object component = _host.Container.Components.Cast<IComponent>().FirstOrDefault((IComponent candidate) => candidate.Site != null && candidate.Site.Name == array[0]);
			for (int i = 1; i < array.Length; i++)
			{
				if (component == null)
				{
					return null;
				}
				string text = array[i];
				if (component is IList list)
				{
					if (!int.TryParse(text, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) || result < 0 || result > list.Count - 1)
					{
						return null;
					}
					component = list[result];
					continue;
				}
				PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(component);
				PropertyDescriptor propertyDescriptor = properties[text];
				if (propertyDescriptor == null)
				{
					return null;
				}
				component = propertyDescriptor.GetValue(component);
			}
			return component;
		}

		/// <summary>
		/// When the target has no such property and the recorded type is StyleDesigner, the name is
		/// looked up on the style of the component's ReportComponentDesigner. Failing that, it is
		/// looked up on the style of a TOC LevelDesigner target.
		/// </summary>
		private PropertyDescriptor ResolveProperty(object target)
		{
			PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(target)[_propertyName];
			if (propertyDescriptor != null || _componentType != typeof(StyleDesigner))
			{
				return propertyDescriptor;
			}
			if (!(target is IComponent { } component))
			{
				return null;
			}
			if (_host.GetDesigner(component) is ReportComponentDesigner { } reportComponentDesigner)
			{
				return reportComponentDesigner.StyleDesigner.GetProperties()[_propertyName];
			}
			if (!(target is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC.TocDesigner.LevelDesigner { } levelDesigner))
			{
				return null;
			}
			return levelDesigner.Style.GetProperties()[_propertyName];
		}

		public override string ToString()
		{
			return _componentName;
		}
	}
}
