/*
 * Wraps a section report component, reached only through reflection, in a designer-facing
 * IComponent that relays its changes as plain events. The constructor subscribes to report,
 * section, calculated-field and parameter notifications, and Dispose removes the same
 * subscriptions before disposing the wrapped report. The collection properties read the report's
 * lists on every access and wrap each item in a new adapter or wrapper. The shared _updating flag
 * is set around internal list reads so that the list-change handlers stay silent while this class
 * itself reads the lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Linq;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SectionReportComponent : IComponent
	{
		/// <summary>
		/// The wrapped report; every property, handler and operation below reaches it through
		/// ReflectionUtils.
		/// </summary>
		public readonly IComponent Component;
		/// <summary>
		/// While true, OnCalculatedFieldsChanged and OnParametersChanged return without raising
		/// their events.
		/// </summary>
		private bool _updating;
		/// <summary>
		/// Set once in the constructor; stays null when no locator could be obtained or built.
		/// </summary>
		private ResourceLocator _resourceLocator;

		public SectionReportComponent(IComponent a)
		{
			Component = a;
			ReflectionUtils.SubscribeEvent(Component, this, "DataSourceChanged", OnDataSourceChanged);
			ReflectionUtils.SubscribeEvent(Component, this, "SectionAdded", OnSectionAdded);
			ReflectionUtils.SubscribeEvent(Component, this, "SectionRemoving", OnSectionRemoving);
			// Hooks the sections that exist now; sections added later are hooked in
			// OnSectionAdded.
			foreach (var section in Sections)
			{
				ReflectionUtils.SubscribeEvent(section.Component, this, "ControlAdded", OnControlAdded);
				ReflectionUtils.SubscribeEvent(section.Component, this, "ControlRemoved", OnControlRemoved);
			}

			_updating = true;
			// Keeps any change notification raised while the lists are read and hooked from
			// reaching this wrapper's listeners.
			var calculatedFields = ReflectionUtils.GetPropertyValue<SectionReport, IList>(Component, _ => _.CalculatedFields);
			if (calculatedFields != null)
			{
				ReflectionUtils.SubscribeEvent(calculatedFields, this, "Modified", OnCalculatedFieldsChanged);
				ReflectionUtils.SubscribeEvent(calculatedFields, this, "Cleared", OnCalculatedFieldsChanged);
			}

			var parameters = ReflectionUtils.GetPropertyValue<SectionReport, IList>(Component, _ => _.Parameters);
			if (parameters != null)
			{
				ReflectionUtils.SubscribeEvent(parameters, this, "Modified", OnParametersChanged);
				ReflectionUtils.SubscribeEvent(parameters, this, "Cleared", OnParametersChanged);
			}

			// The as cast yields null when the report has no locator or its locator does not
			// derive from this ResourceLocator type.
			_resourceLocator = ReflectionUtils.GetPropertyValue<SectionReport, object>(Component, _ => _.ResourceLocator) as
				ResourceLocator;
			try
			{
				// When the report's locator is not of the expected type, a default one is built
				// from the absolute base URI; an empty or invalid URI makes the Uri constructor
				// throw, and the catch then leaves the locator null.
				if (_resourceLocator == null)
				{
					var locator = Component.GetType().GetProperty("ResourceLocator")?.GetValue(Component);
					var baseUri = locator?.GetType().GetProperty("BaseUri")?.GetValue(locator);

					var uri = new Uri(
						baseUri?.GetType().GetProperty("AbsoluteUri")?.GetValue(baseUri)?.ToString() ?? string.Empty);
					_resourceLocator = new DefaultResourceLocator();
					_resourceLocator.BaseUri = uri;
				}
			}
			catch
			{
			}

			_updating = false;
		}

		/// <summary>
		/// Forwards a Modified or Cleared notification of the calculated-field list, with this
		/// wrapper as sender and no details.
		/// </summary>
		private void OnCalculatedFieldsChanged(object a, EventArgs b)
		{
			if (_updating)
			{
				return;
			}

			CalculatedFieldsChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnParametersChanged(object a, EventArgs b)
		{
			if (_updating)
			{
				return;
			}

			ParametersChanged?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler<IndexEventArgs> SectionAdded;
		public event EventHandler<IndexEventArgs> SectionRemoved;
		public event EventHandler<IndexEventArgs> ControlAdded;
		public event EventHandler<IndexEventArgs> ControlRemoved;
		public event EventHandler DataSourceChanged;
		public event EventHandler CalculatedFieldsChanged;
		public event EventHandler ParametersChanged;

		public object DataSource =>
			ReflectionUtils.GetPropertyValue<SectionReport, object>(Component, _ => (_ as SectionReport).DataSource);

		public ResourceLocator ResourceLocator => _resourceLocator;

		private void OnDataSourceChanged(object a, EventArgs b)
		{
			DataSourceChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnSectionAdded(object a, EventArgs b)
		{
			// The index comes from the report's event args, read by reflection; with three
			// sections, an index of 3 or -1 is ignored and nothing is raised.
			var index = ReflectionUtils.GetPropertyValue<SectionEventArgs, int>(b, _ => _.SectionIndex);
			if (index < 0 || index >= Sections.Count)
			{
				return;
			}

			// Hooking the new section keeps its control events flowing into OnControlAdded and
			// OnControlRemoved.
			var sect = Sections[index].Component;
			ReflectionUtils.SubscribeEvent(sect, this, "ControlAdded", OnControlAdded);
			ReflectionUtils.SubscribeEvent(sect, this, "ControlRemoved", OnControlRemoved);

			SectionAdded?.Invoke(this, new IndexEventArgs(index));
		}

		/// <summary>
		/// Handles the report's SectionRemoving notification: it looks the section up at the given
		/// index in the current list, unhooks its control events and re-raises the notification as
		/// SectionRemoved.
		/// </summary>
		private void OnSectionRemoving(object a, EventArgs b)
		{
			var index = ReflectionUtils.GetPropertyValue<SectionEventArgs, int>(b, _ => _.SectionIndex);
			if (index < 0 || index >= Sections.Count)
			{
				return;
			}

			var sect = Sections[index].Component;
			ReflectionUtils.UnSubscribeEvent(sect, this, "ControlAdded", OnControlAdded);
			ReflectionUtils.UnSubscribeEvent(sect, this, "ControlRemoved", OnControlRemoved);

			SectionRemoved?.Invoke(this, new IndexEventArgs(index));
		}

		/// <summary>
		/// Skips all the reflection work when nobody listens.
		/// </summary>
		private void OnControlAdded(object a, EventArgs b)
		{
			if (ControlAdded == null)
			{
				return;
			}

			// Sections builds new adapters on each read, so the sender is matched by the wrapped
			// Component, not by adapter identity.
			foreach (var section in Sections)
			{
				if (section.Component != a)
				{
					continue;
				}

				var index = ReflectionUtils.GetPropertyValue<ARControlEventArgs, int>(b, _ => _.Index);
				// An out-of-range index ends the whole method, not just this section.
				if (index < 0 || index >= section.Controls.Count)
				{
					return;
				}

				// The sender is the SectionAdapter that owns the control, not this wrapper.
				ControlAdded.Invoke(section, new IndexEventArgs(index));
			}
		}

		/// <summary>
		/// Mirrors OnControlAdded for removals, with the same sender matching and index check.
		/// </summary>
		private void OnControlRemoved(object a, EventArgs b)
		{
			if (ControlRemoved == null)
			{
				return;
			}

			foreach (var section in Sections)
			{
				if (section.Component != a)
				{
					continue;
				}

				var index = ReflectionUtils.GetPropertyValue<ARControlEventArgs, int>(b, _ => _.Index);
				if (index < 0 || index >= section.Controls.Count)
				{
					return;
				}

				ControlRemoved.Invoke(section, new IndexEventArgs(index));
			}
		}

		public event EventHandler Disposed;

		/// <summary>
		/// Delegates to the wrapped component; with no component the getter returns null and the
		/// setter does nothing.
		/// </summary>
		public ISite Site
		{
			get { return Component?.Site; }
			set
			{
				if (Component != null)
				{
					Component.Site = value;
				}
			}
		}


		public string Name => ReflectionUtils.GetPropertyValue<SectionReport, string>(Component, _ => _.Name);

		public bool IsDisposed => ReflectionUtils.GetPropertyValue<SectionReport, bool>(Component, _ => _.IsDisposed);
		public bool MasterReport => ReflectionUtils.GetPropertyValue<SectionReport, bool>(Component, _ => _.MasterReport);
		public bool IsDirty
		{
			get => ReflectionUtils.GetPropertyValue<SectionReport, bool>(Component, _ => _.IsDirty);
			set => ReflectionUtils.SetPropertyValue<SectionReport, bool>(Component, _ => _.IsDirty, value);
		}
		/// <summary>
		/// Returns a copy, so changes to it never reach the report; a null set from the report
		/// becomes an empty one.
		/// </summary>
		public HashSet<string> DuplicateFieldNames => new HashSet<string>(
			ReflectionUtils.GetPropertyValue<SectionReport, HashSet<string>>(Component, _ => _.DuplicateFieldNames) ??
			new HashSet<string>());

		public float PrintWidth => ReflectionUtils.GetPropertyValue<SectionReport, float>(Component, _ => _.PrintWidth);

		public IList<FieldWrapper> GetFields(string firstPage = null, string lastPage = null)
		{
			_updating = true;
			// The lambda only identifies GetFields; the real arguments come from the array.
			// _updating stays set while the report builds its fields.
			var list = ReflectionUtils.CallMethod<SectionReport>(Component, _ => _.GetFields(null, null),
				new object[] { firstPage, lastPage }) as IList;
			_updating = false;

			// When the report returns null, the result is a zero-length array, which cannot be
			// added to.
			return list?.Cast<IComponent>().Select(_ => new FieldWrapper(_)).ToList() ?? (IList<FieldWrapper>)new FieldWrapper[]{};
		}

		/// <summary>
		/// Rebuilt on every read: each access lists the report's sections by reflection and wraps
		/// each one in a new SectionAdapter, so loops that read it repeatedly pay that cost each
		/// time.
		/// </summary>
		public IList<SectionAdapter> Sections
		{
			get
			{
				var list = ReflectionUtils.GetPropertyValue<SectionReport, IList>(Component, _ => _.Sections);
				return list?.Cast<IComponent>().Select(_ => new SectionAdapter(_)).ToList() ?? (IList<SectionAdapter>)new SectionAdapter[] {};
			}
		}

		public IList<FieldWrapper> CalculatedFields
		{
			get
			{
				_updating = true;
				var list = ReflectionUtils.GetPropertyValue<SectionReport, IList>(Component, _ => _.CalculatedFields);
				_updating = false;
				return list?.Cast<IComponent>().Select(_ => new FieldWrapper(_)).ToList() ?? (IList<FieldWrapper>)new FieldWrapper[] {};
			}
		}

		public IList<ParameterWrapper2> Parameters
		{
			get
			{
				_updating = true;
				var list = ReflectionUtils.GetPropertyValue<SectionReport, IList>(Component, _ => _.Parameters);
				_updating = false;
				return list?.Cast<IComponent>().Select(_ => new ParameterWrapper2(_)).ToList() ?? (IList<ParameterWrapper2>)new ParameterWrapper2[] {};
			}
		}

		/// <summary>
		/// Returns the first section whose controls include the given component by reference, or
		/// null when none does; a section's own component is not matched.
		/// </summary>
		public SectionAdapter FindSection(IComponent a)
		{
			foreach (var sect in Sections)
			{
				foreach (var item in sect.Controls)
				{
					if (item.Component == a)
					{
						return sect;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Undoes the constructor's subscriptions before disposing the report, so events raised
		/// during its disposal no longer reach this wrapper, then raises Disposed.
		/// </summary>
		public void Dispose()
		{
			ReflectionUtils.UnSubscribeEvent(Component, this, "DataSourceChanged", OnDataSourceChanged);
			ReflectionUtils.UnSubscribeEvent(Component, this, "SectionAdded", OnSectionAdded);
			ReflectionUtils.UnSubscribeEvent(Component, this, "SectionRemoving", OnSectionRemoving);
			foreach (var section in Sections)
			{
				ReflectionUtils.UnSubscribeEvent(section.Component, this, "ControlAdded", OnControlAdded);
				ReflectionUtils.UnSubscribeEvent(section.Component, this, "ControlRemoved", OnControlRemoved);
			}

			_updating = true;
			var calculatedFields = ReflectionUtils.GetPropertyValue<SectionReport, IList>(Component, _ => _.CalculatedFields);
			if (calculatedFields != null)
			{
				ReflectionUtils.UnSubscribeEvent(calculatedFields, this, "Modified", OnCalculatedFieldsChanged);
				ReflectionUtils.UnSubscribeEvent(calculatedFields, this, "Cleared", OnCalculatedFieldsChanged);
			}

			var parameters = ReflectionUtils.GetPropertyValue<SectionReport, IList>(Component, _ => _.Parameters);
			if (parameters != null)
			{
				ReflectionUtils.UnSubscribeEvent(parameters, this, "Modified", OnParametersChanged);
				ReflectionUtils.UnSubscribeEvent(parameters, this, "Cleared", OnParametersChanged);
			}

			_updating = false;

			Component?.Dispose();
			Disposed?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Creates a calculated field through the designer host and appends it to the report's
		/// list.
		/// </summary>
		public void CreateCalculatedField(IDesignerHost a)
		{
			_updating = true;
			var list = ReflectionUtils.GetPropertyValue<SectionReport, IList>(Component, _ => _.CalculatedFields);
			// The flag is cleared before Add, so a Modified notification from the list reaches
			// CalculatedFieldsChanged.
			_updating = false;
			if (list == null || Component == null)
			{
				return;
			}

			// Resolves the Field type from the assembly that defines the report's SectionReport
			// base type, so the new component comes from the report's own assembly rather than
			// from the one referenced here.
			var type = ReflectionUtils.GetBaseType(Component.GetType(), typeof(SectionReport))?.Assembly.GetType(
				typeof(Field).Namespace + "." + typeof(Field).Name);
			var comp = a.CreateComponent(type);
			list.Add(comp);
		}

		public void RemoveCalculatedField(IComponent a, IDesignerHost b)
		{
			_updating = true;
			var list = ReflectionUtils.GetPropertyValue<SectionReport, IList>(Component, _ => _.CalculatedFields);
			_updating = false;
			if (list == null)
			{
				return;
			}

			// The item leaves the list before the host destroys it.
			list.Remove(a);
			b.DestroyComponent(a);
		}

		/// <summary>
		/// Same steps as CreateCalculatedField, resolving the Parameter type from the report's
		/// assembly and appending the new component to Parameters.
		/// </summary>
		public void CreateParameter(IDesignerHost a)
		{
			_updating = true;
			var list = ReflectionUtils.GetPropertyValue<SectionReport, IList>(Component, _ => _.Parameters);
			_updating = false;
			if (list == null || Component == null)
			{
				return;
			}

			var type = ReflectionUtils.GetBaseType(Component.GetType(), typeof(SectionReport))?.Assembly.GetType(
				typeof(Parameter).Namespace + "." + typeof(Parameter).Name);
			var comp = a.CreateComponent(type);
			list.Add(comp);
		}

		/// <summary>
		/// Same order as RemoveCalculatedField: the parameter is taken out of the list first, then
		/// destroyed through the host.
		/// </summary>
		public void RemoveParameter(IComponent a, IDesignerHost b)
		{
			_updating = true;
			var list = ReflectionUtils.GetPropertyValue<SectionReport, IList>(Component, _ => _.Parameters);
			_updating = false;
			if (list == null)
			{
				return;
			}

			list.Remove(a);
			b.DestroyComponent(a);
		}
	}
}
