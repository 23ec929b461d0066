/*
 * Wraps a report component reached only by reflection and exposes its sections, calculated fields,
 * parameters and a few properties as typed members, plus its own events. The constructor hooks the
 * component's data-source and section events, each section's control events, and the Modified and
 * Cleared events of the calculated-field and parameter lists; Dispose detaches the same set and
 * then disposes the component. The component's events are re-raised with this wrapper or a section
 * wrapper as sender. The _updating flag drops list-change relays raised while the wrapper itself
 * is fetching or subscribing to those lists.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Collections.Generic;
using ARModel = GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class SectionReportWrapper2 : System.ComponentModel.IComponent, IDisposable
	{
		public readonly System.ComponentModel.IComponent Component;

		/// <summary>
		/// True only while this wrapper fetches or subscribes to the calculated-field or parameter
		/// list; OnCalculatedFieldsChanged and OnParametersChanged ignore events raised in that
		/// window.
		/// </summary>
		private bool _updating;
		/// <summary>
		/// Set once by the constructor and non-null after it, since every failure path falls back
		/// to a DefaultResourceLocator.
		/// </summary>
		private ResourceLocator _resourceLocator;

		public SectionReportWrapper2(System.ComponentModel.IComponent component)
		{
			Component = component;
			ReflectionHelper.SubscribeEvent(Component, this, "DataSourceChanged", OnDataSourceChanged);
			ReflectionHelper.SubscribeEvent(Component, this, "SectionAdded", OnSectionAdded);
			// OnSectionRemoving reads Sections[index] to detach control handlers, which works only
			// while the section is still in the list.
			ReflectionHelper.SubscribeEvent(Component, this, "SectionRemoving", OnSectionRemoving);

			// Sections present now are hooked here; sections added later are hooked in
			// OnSectionAdded.
			foreach (var obj in Sections)
			{
				ReflectionHelper.SubscribeEvent(obj.Component, this, "ControlAdded", OnControlAdded);
				ReflectionHelper.SubscribeEvent(obj.Component, this, "ControlRemoved", OnControlRemoved);
			}
			_updating = true;
			// Holds the calculated-fields list, not the report.
			var report = ReflectionHelper.GetPropertyValue<SectionReport, System.Collections.IList>(Component, _ => _.CalculatedFields);
			if (report != null)
			{
				ReflectionHelper.SubscribeEvent(report, this, "Modified", OnCalculatedFieldsChanged);
				ReflectionHelper.SubscribeEvent(report, this, "Cleared", OnCalculatedFieldsChanged);
			}
			var list =
			ReflectionHelper.GetPropertyValue<SectionReport, System.Collections.IList>(Component, _ => _.Parameters);
			if (list != null)
			{
				ReflectionHelper.SubscribeEvent(list, this, "Modified", OnParametersChanged);
				ReflectionHelper.SubscribeEvent(list, this, "Cleared", OnParametersChanged);
			}
			// The as cast yields null when the component's locator is not this assembly's
			// ResourceLocator type; the block below then copies its base URI into a new locator.
			_resourceLocator = ReflectionHelper.GetPropertyValue<SectionReport, object>(Component, _ => _.ResourceLocator) as ResourceLocator;


			// Any reflection failure below, such as a missing property or a null locator or base
			// URI, lands in the catch and leaves a DefaultResourceLocator without a copied base
			// URI.
			try
			{
				if (_resourceLocator == null)
				{
					var resourceLocator =
						Component.GetType().GetProperty("ResourceLocator").GetValue(Component);
					var baseUri = resourceLocator.GetType().GetProperty("BaseUri").GetValue(resourceLocator);
					// The absolute form of the base URI is carried over into the new locator.
					var absoluteUri = new Uri(baseUri.GetType().GetProperty("AbsoluteUri").GetValue(baseUri).ToString());
					_resourceLocator = new DefaultResourceLocator();
					_resourceLocator.BaseUri = absoluteUri;
				}
			}
			catch
			{
				if (_resourceLocator == null)
				{
					_resourceLocator = new DefaultResourceLocator();
				}
			}

			_updating = false;
		}

		/// <summary>
		/// Re-raises with this wrapper as sender and empty arguments, so subscribers never see the
		/// underlying list.
		/// </summary>
		private void OnCalculatedFieldsChanged(object sender, EventArgs e)
		{
			if (_updating)
				return;
			CalculatedFieldsChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnParametersChanged(object sender, EventArgs e)
		{
			if (_updating)
				return;
			ParametersChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// Not filtered by _updating, unlike the two list handlers.
		/// </summary>
		private void OnDataSourceChanged(object sender, EventArgs e)
		{
			DataSourceChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnSectionAdded(object sender, EventArgs e)
		{
			SectionEventArgs sArgs = null;
			// sArgs is only there to name SectionIndex; the lambda never runs and the value is
			// read by name from e's runtime type.
			var index = ReflectionHelper.GetPropertyValue<SectionEventArgs, int>(e, _ => sArgs.SectionIndex);
			// Out-of-range indices raise nothing; with three sections, index 3 is dropped.
			if (index < 0 || index >= Sections.Count)
				return;
			var component = Sections[index].Component;
			ReflectionHelper.SubscribeEvent(component, this, "ControlAdded", OnControlAdded);
			ReflectionHelper.SubscribeEvent(component, this, "ControlRemoved", OnControlRemoved);
			SectionAdded?.Invoke(this, new SectionIndexEventArgs(index));
		}

		private void OnSectionRemoving(object sender, EventArgs e)
		{
			SectionEventArgs sArgs = null;
			var index = ReflectionHelper.GetPropertyValue<SectionEventArgs, int>(e, _ => sArgs.SectionIndex);
			if (index < 0 || index >= Sections.Count)
				return;
			var component = Sections[index].Component;
			ReflectionHelper.UnSubscribeEvent(component, this, "ControlAdded", OnControlAdded);
			ReflectionHelper.UnSubscribeEvent(component, this, "ControlRemoved", OnControlRemoved);
			// Subscribers get SectionRemoved here even though the underlying event is
			// SectionRemoving.
			SectionRemoved?.Invoke(this, new SectionIndexEventArgs(index));
		}

		/// <summary>
		/// Finds the section wrapper whose component is the sender by reference and raises
		/// ControlAdded with that section wrapper as sender; the early exit skips building the
		/// Sections list when nobody listens.
		/// </summary>
		private void OnControlAdded(object sender, EventArgs e)
		{
			if (ControlAdded == null)
				return;
			foreach (var section in Sections)
			{
				if (section.Component != sender)
					continue;
				ARModel.ARControlEventArgs sArgs = null;
				var index = ReflectionHelper.GetPropertyValue<ARModel.ARControlEventArgs, int>(e, _ => sArgs.Index);
				// An out-of-range control index ends the search without raising anything.
				if (index < 0 || index >= section.Controls.Count)
					return;
				ControlAdded.Invoke(section, new SectionIndexEventArgs(index));
			}
		}

		/// <summary>
		/// Mirrors OnControlAdded for removals, again sending the section wrapper as sender.
		/// </summary>
		private void OnControlRemoved(object sender, EventArgs e)
		{
			if (ControlRemoved == null)
				return;
			foreach (var section in Sections)
			{
				if (section.Component != sender)
					continue;
				ARModel.ARControlEventArgs sArgs = null;
				var index = ReflectionHelper.GetPropertyValue<ARModel.ARControlEventArgs, int>(e, _ => sArgs.Index);
				if (index < 0 || index >= section.Controls.Count)
					return;
				ControlRemoved.Invoke(section, new SectionIndexEventArgs(index));
			}
		}

		public event EventHandler<SectionIndexEventArgs> SectionAdded;

		public event EventHandler<SectionIndexEventArgs> SectionRemoved;

		public event EventHandler<SectionIndexEventArgs> ControlAdded;

		public event EventHandler<SectionIndexEventArgs> ControlRemoved;

		public event EventHandler DataSourceChanged;

		public event EventHandler CalculatedFieldsChanged;

		public event EventHandler ParametersChanged;

		public DataSourceDefinition DataSource
		{
			get
			{
				SectionReport report = null;
				// A new DataSourceDefinition is built on every read around whatever the
				// component's DataSource currently returns.
				return new DataSourceDefinition(ReflectionHelper.GetPropertyValue<SectionReport, object>(Component, _ => report.DataSource));
			}
		}

		public ResourceLocator ResourceLocator
		{
			get
			{
				return _resourceLocator;
			}
		}

		/// <summary>
		/// Reads Sections at this moment, so sections removed earlier were already detached in
		/// OnSectionRemoving; the component is disposed before Disposed is raised.
		/// </summary>
		public void Dispose()
		{
			ReflectionHelper.UnSubscribeEvent(Component, this, "DataSourceChanged", OnDataSourceChanged);
			ReflectionHelper.UnSubscribeEvent(Component, this, "SectionAdded", OnSectionAdded);
			ReflectionHelper.UnSubscribeEvent(Component, this, "SectionRemoving", OnSectionRemoving);
			foreach (var obj in Sections)
			{
				ReflectionHelper.UnSubscribeEvent(obj.Component, this, "ControlAdded", OnControlAdded);
				ReflectionHelper.UnSubscribeEvent(obj.Component, this, "ControlRemoved", OnControlRemoved);
			}
			_updating = true;
			var report = ReflectionHelper.GetPropertyValue<SectionReport, System.Collections.IList>(Component, _ => _.CalculatedFields);
			if (report != null)
			{
				ReflectionHelper.UnSubscribeEvent(report, this, "Modified", OnCalculatedFieldsChanged);
				ReflectionHelper.UnSubscribeEvent(report, this, "Cleared", OnCalculatedFieldsChanged);
			}
			var list =
				ReflectionHelper.GetPropertyValue<SectionReport, System.Collections.IList>(Component, _ => _.Parameters);
			if (list != null)
			{
				ReflectionHelper.UnSubscribeEvent(list, this, "Modified", OnParametersChanged);
				ReflectionHelper.UnSubscribeEvent(list, this, "Cleared", OnParametersChanged);
			}
			_updating = false;

			Component?.Dispose();
			Disposed?.Invoke(this, EventArgs.Empty);
		}

		public event EventHandler Disposed;

		public System.ComponentModel.ISite Site
		{
			get
			{
				// Site is stored on the wrapped component; setting it while Component is null is
				// ignored.
				return Component?.Site;
			}
			set
			{
				if (Component != null)
				{
					Component.Site = value;
				}
			}
		}

		public string Name
		{
			get
			{
				SectionReport report = null;
				return ReflectionHelper.GetPropertyValue<SectionReport, string>(Component, _ => report.Name);
			}
		}

		public bool IsDisposed
		{
			get
			{
				SectionReport report = null;
				return ReflectionHelper.GetPropertyValue<SectionReport, bool>(Component, _ => report.IsDisposed);
			}
		}

		public bool MasterReport
		{
			get
			{
				SectionReport report = null;
				return ReflectionHelper.GetPropertyValue<SectionReport, bool>(Component, _ => report.MasterReport);
			}
		}

		public bool IsDirty
		{
			get
			{
				SectionReport report = null;
				return ReflectionHelper.GetPropertyValue<SectionReport, bool>(Component, _ => report.IsDirty);
			}
			set
			{
				SectionReport report = null;
				ReflectionHelper.SetPropertyValue<SectionReport, bool>(Component, _ => report.IsDirty, value);
			}
		}

		public float PrintWidth
		{
			get
			{
				SectionReport report = null;
				return ReflectionHelper.GetPropertyValue<SectionReport, float>(Component, _ => report.PrintWidth);
			}
		}

		/// <summary>
		/// Every read wraps each item in a fresh ReportSection2, so wrappers from two reads are
		/// distinct objects and must be compared through their Component; a null list gives an
		/// empty array.
		/// </summary>
		public IList<ReportSection2> Sections
		{
			get
			{
				SectionReport sr = null;
				var list = ReflectionHelper.GetPropertyValue<SectionReport, System.Collections.IList>(Component, _ => sr.Sections);
				return (IList<ReportSection2>)list?.Cast<System.ComponentModel.IComponent>().Select(a => new ReportSection2(a)).ToList() ?? new ReportSection2[0];
			}
		}

		public IList<CalculatedField2> CalculatedFields
		{
			get
			{
				// Suppresses the calculated-field relay while the list is fetched.
				_updating = true;
				SectionReport sr = null;
				var list = ReflectionHelper.GetPropertyValue<SectionReport, System.Collections.IList>(Component, _ => sr.CalculatedFields);
				_updating = false;
				return (IList<CalculatedField2>)list?.Cast<System.ComponentModel.IComponent>().Select(a => new CalculatedField2(a)).ToList() ?? new CalculatedField2[0];
			}
		}

		public IList<ReportParameter2> Parameters
		{
			get
			{
				_updating = true;
				SectionReport sr = null;
				var list = ReflectionHelper.GetPropertyValue<SectionReport, System.Collections.IList>(Component, _ => sr.Parameters);
				// SetParameterQueryAsCustom runs on the parameter list on every read, looked up by
				// name; CallMethod does nothing when the list is null.
				ReflectionHelper.CallMethod<GrapeCity.ActiveReports.SectionReportModel.ParameterCollection>(list,
					p => p.SetParameterQueryAsCustom());
				_updating = false;
				return (IList<ReportParameter2>)list?.Cast<System.ComponentModel.IComponent>().Select(_ => new ReportParameter2(_)).ToList() ?? new ReportParameter2[0];
			}
		}

		public string DataMember
		{
			get { return ReflectionHelper.GetPropertyValue<SectionReport, string>(Component, x => x.DataMember); }
		}

		/// <summary>
		/// Returns the section holding the given control, compared by reference, scanning every
		/// section's controls; null when none match.
		/// </summary>
		public ReportSection2 FindSection(System.ComponentModel.IComponent component)
		{
			foreach (var section in Sections)
			{
				foreach (var ctrl in section.Controls)
				{
					if (ctrl.Component == component)
						return section;
				}
			}
			return null;
		}

		/// <summary>
		/// Resolves the field type from the assembly that defines the component's base type named
		/// like SectionReport, using Data.Field's full name, so the new component matches the
		/// report's assembly; the designer host creates it before it is appended.
		/// </summary>
		public void CreateCalculatedField(System.ComponentModel.Design.IDesignerHost host)
		{
			SectionReport sr = null;
			_updating = true;
			var p = ReflectionHelper.GetPropertyValue<SectionReport, System.Collections.IList>(Component, _ => sr.CalculatedFields);
			_updating = false;
			if (p == null)
				return;
			if (Component == null)
				return;
			var type = ReflectionHelper.GetBaseType(Component.GetType(), typeof(SectionReport))?.Assembly
				.GetType(typeof(Data.Field).Namespace + "." + typeof(Data.Field).Name);
			var c = host.CreateComponent(type);
			p.Add(c);
		}

		/// <summary>
		/// Removes the field from the list before the designer host destroys it; nothing happens
		/// when the list is missing.
		/// </summary>
		public void RemoveCalculatedField(System.ComponentModel.IComponent component, System.ComponentModel.Design.IDesignerHost host)
		{
			SectionReport sr = null;
			_updating = true;
			var p = ReflectionHelper.GetPropertyValue<SectionReport, System.Collections.IList>(Component, _ => sr.CalculatedFields);
			_updating = false;
			if (p == null)
				return;
			p.Remove(component);
			host.DestroyComponent(component);
		}

		/// <summary>
		/// Same pattern as CreateCalculatedField, resolving the parameter type by
		/// ARModel.Parameter's full name in the report's assembly.
		/// </summary>
		public void CreateParameter(System.ComponentModel.Design.IDesignerHost host)
		{
			SectionReport sr = null;
			_updating = true;
			var p = ReflectionHelper.GetPropertyValue<SectionReport, System.Collections.IList>(Component, _ => sr.Parameters);
			_updating = false;
			if (p == null)
				return;
			if (Component == null)
				return;
			var type = ReflectionHelper.GetBaseType(Component.GetType(), typeof(SectionReport))?.Assembly
				.GetType(typeof(ARModel.Parameter).Namespace + "." + typeof(ARModel.Parameter).Name);
			var c = host.CreateComponent(type);
			p.Add(c);
		}

		/// <summary>
		/// Removes the parameter from the list first, then has the designer host destroy it.
		/// </summary>
		public void RemoveParameter(System.ComponentModel.IComponent component, System.ComponentModel.Design.IDesignerHost host)
		{
			SectionReport sr = null;
			_updating = true;
			var p = ReflectionHelper.GetPropertyValue<SectionReport, System.Collections.IList>(Component, _ => sr.Parameters);
			_updating = false;
			if (p == null)
				return;
			p.Remove(component);
			host.DestroyComponent(component);
		}
	}
}
