/*
 * PropertyChangeUndoUnit is an undo unit for one property or collection change. It stores the
 * component by a dotted path name together with the old and new values. Each Swap reselects the
 * tab that was active when the unit was created, re-resolves the target from the path, and writes
 * the old value on odd calls and the new value on even calls. A target that is a collection has
 * its contents replaced; any other target is written through a PropertyDescriptor. Rollback is a
 * single Swap.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.Win.Internal;

internal sealed class PropertyChangeUndoUnit : IChangeTransaction, IDisposable
{
	private readonly IDesignerHost _host;

	private readonly string _componentName;

	private readonly Type _componentType;

	private readonly string _propertyName;

	private readonly object _oldValue;

	private readonly object _newValue;

	private bool _swapped;

	/// <summary>
	/// Resolved from the host on first use and cached once found. A null result is retried on later
	/// accesses.
	/// </summary>
	private ITabPagesService? _tabPageService;

	private ITabPagesService? TabPageService
	{
		get
		{
			ITabPagesService? service = _tabPageService;
			if (service == null)
			{
				object hostService = _host.GetService(typeof(ITabPagesService));
				service = (_tabPageService = hostService as ITabPagesService);
			}
			return service;
		}
	}

	/// <summary>
	/// Holds -1 when no tab service existed at construction, and then Swap does not change the
	/// selected tab.
	/// </summary>
	private readonly int _fixedPageNumber = -1;

	public PropertyChangeUndoUnit(IDesignerHost host, string componentName, Type componentType, string propertyName, object? oldValue, object? newValue)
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

	public void Swap()
	{
		if (_fixedPageNumber >= 0 && TabPageService != null)
		{
			TabPageService.SelectTab(_fixedPageNumber);
		}
		// The first Swap applies the old value because _swapped starts false, and the next one
		// applies the new value.
		object newValue = (_swapped ? _newValue : _oldValue);
		object target = ResolveComponent();
		// The flag is toggled even when the target cannot be resolved, so the old/new alternation
		// stays in step with the number of Swap calls.
		_swapped = !_swapped;
		if (target == null)
		{
			return;
		}
		if (target is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.INotifyingCollection notifyingCollection)
		{
			notifyingCollection.ReplaceAllWithNotify((IEnumerable)newValue);
			return;
		}
		if (target is IList list)
		{
			list.Clear();
			// A null value clears the list and adds nothing.
			foreach (object item in (IEnumerable)(newValue ?? new object[0]))
			{
				list.Add(item);
			}
			return;
		}
		PropertyDescriptor? property = ResolveProperty(target);
		if (property != null)
		{
			// The value is written on the object that owns the descriptor, which can differ from
			// the resolved target for a custom type descriptor.
			if (target is ICustomTypeDescriptor customTypeDescriptor)
			{
				target = customTypeDescriptor.GetPropertyOwner(property);
			}
			property.SetValue(target, newValue);
		}
	}

	public void OnChangeComplete()
	{
	}

	public void OnChangeRollback()
	{
		Swap();
	}

	/// <summary>
	/// The first path segment is matched against component site names. Each later segment is an
	/// invariant-culture integer index when the current value is an IList, and a property name
	/// otherwise. For example, "a.b.1" takes component "a", reads its property "b", and then
	/// element 1 of that list. An unknown name, a non-numeric segment or an out-of-range index
	/// gives null.
	/// </summary>
	private object? ResolveComponent()
	{
		string[] path = _componentName.Split('.');
		object value = _host.Container.Components.Cast<IComponent>().FirstOrDefault((IComponent a) => a.Site != null && a.Site.Name == path[0]);
		for (int i = 1; i < path.Length; i++)
		{
			if (value == null)
			{
				return null;
			}
			string segment = path[i];
			if (value is IList list)
			{
				if (!int.TryParse(segment, NumberStyles.Integer, CultureInfo.InvariantCulture, out var index))
				{
					return null;
				}
				if (index < 0 || index > list.Count - 1)
				{
					return null;
				}
				value = list[index];
				continue;
			}
			PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(value)[segment];
			if (propertyDescriptor == null)
			{
				return null;
			}
			value = propertyDescriptor.GetValue(value);
		}
		return value;
	}

	private PropertyDescriptor? ResolveProperty(object value)
	{
		PropertyDescriptor propertyDescriptor = TypeDescriptor.GetProperties(value)[_propertyName];
		// The style designer fallback applies only when the property is not found directly and the
		// recorded type is StyleDesigner.
		if (propertyDescriptor != null || _componentType != typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Designers.StyleDesigner))
		{
			return propertyDescriptor;
		}
		if (!(value is IComponent component))
		{
			return null;
		}
		object designer = _host.GetDesigner(component);
		if (designer is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner reportComponentDesigner)
		{
			return reportComponentDesigner.StyleDesigner.GetProperties()[_propertyName];
		}
		// A TOC level designer exposes its style properties through its Style member instead.
		if (!(value is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC.TocDesigner.LevelDesigner levelDesigner))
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
