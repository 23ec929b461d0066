/*
 * Wraps a section report component and works with it only through reflection, for the report
 * explorer. It reads and sets report properties by name, and wraps sections, calculated fields and
 * parameters in fresh wrapper objects on each read. It re-raises the report's section, control,
 * data source, calculated field and parameter change events as its own. The constructor subscribes
 * to the report, each existing section and the two collections, and Dispose removes the same
 * subscriptions before disposing the report. Sections added later get their control subscriptions
 * in OnSectionAdded and lose them in OnSectionRemoving.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using GrapeCity.ActiveReports.SectionReportModel;
using SectionReportModelParameter = GrapeCity.ActiveReports.SectionReportModel.Parameter;

namespace GrapeCity.ActiveReports.Design.ReportExplorer.Wrapper
{
	internal class SectionReportWrapper : IComponent
	{
		/// <summary>
		/// The wrapped report object. Every property, method and event used here is reached through
		/// it by reflection.
		/// </summary>
		public readonly IComponent Component;

		/// <summary>
		/// While true, OnCalculatedFieldsChanged and OnParametersChanged return without raising
		/// anything. It is set around the wrapper's own reads of those collections, so any Modified
		/// or Cleared event they cause is not forwarded.
		/// </summary>
		private bool _updating;
		/// <summary>
		/// Runtime resource locator resolved once in the constructor and returned unchanged by
		/// ResourceLocator.
		/// </summary>
		private GrapeCity.ActiveReports.ResourceLocator _resourceLocator;

		public SectionReportWrapper(IComponent component)
		{
			Component = component;
			// Handlers are bound by event name through reflection. Dispose unsubscribes the same
			// names with the same handlers.
			component.SubscribeEvent(this, "DataSourceChanged", OnDataSourceChanged);
			component.SubscribeEvent(this, "SectionAdded", OnSectionAdded);
			component.SubscribeEvent(this, "SectionRemoving", OnSectionRemoving);
			// Only the sections present now are subscribed here. Sections added later are handled
			// in OnSectionAdded.
			foreach (var section in Sections)
			{
				section.Component.SubscribeEvent(this, "ControlAdded", OnControlAdded);
				section.Component.SubscribeEvent(this, "ControlRemoved", OnControlRemoved);
			}
			// Reading the two collections below can raise their change events. The flag keeps
			// those from being forwarded and is cleared in the finally block.
			_updating = true;
			var calculatedFields = component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, IList>(_ => _.CalculatedFields);
			if (calculatedFields != null)
			{
				calculatedFields.SubscribeEvent(this, "Modified", OnCalculatedFieldsChanged);
				calculatedFields.SubscribeEvent(this, "Cleared", OnCalculatedFieldsChanged);
			}
			var parameters = component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, IList>(_ => _.Parameters);
			if (parameters != null)
			{
				parameters.SubscribeEvent(this, "Modified", OnParametersChanged);
				parameters.SubscribeEvent(this, "Cleared", OnParametersChanged);
			}
			// The fallback applies when the report's locator is not the runtime ResourceLocator
			// type. It builds a DefaultResourceLocator whose BaseUri is the AbsoluteUri of the
			// report locator's BaseUri.
			_resourceLocator = component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, object>(_ => _.ResourceLocator) as GrapeCity.ActiveReports.ResourceLocator;
			try
			{
				if (_resourceLocator is null)
				{
					// Reads the locator, its BaseUri and that URI's AbsoluteUri by reflection. A
					// missing property or a null value throws and falls to the catch.
					var locator = Component.GetType().GetProperty("ResourceLocator").GetValue(Component);
					var baseUri = locator.GetType().GetProperty("BaseUri").GetValue(locator);

					var strContainingDir = new Uri(baseUri.GetType().GetProperty("AbsoluteUri").GetValue(baseUri).ToString());
					// we need to ensure that ActiveReports.ResourceLocator is used and not ActiveReports.Design.ResourceLocator
					_resourceLocator = new GrapeCity.ActiveReports.DefaultResourceLocator();
					_resourceLocator.BaseUri = strContainingDir;
				}
			}

			catch
			{
				// If the lookup failed before any locator was created, a DefaultResourceLocator
				// with no BaseUri set is used instead.
				if (_resourceLocator is null)
				{
					_resourceLocator = new GrapeCity.ActiveReports.DefaultResourceLocator();
				}
			}
			finally
			{
				_updating = false;
			}
		}

		public event EventHandler<IndexedEventArgs> SectionAdded;
		public event EventHandler<IndexedEventArgs> SectionRemoved;
		public event EventHandler<IndexedEventArgs> ControlAdded;
		public event EventHandler<IndexedEventArgs> ControlRemoved;
		public event EventHandler DataSourceChanged;
		public event EventHandler CalculatedFieldsChanged;
		public event EventHandler ParametersChanged;

		/// <summary>
		/// Forwards a calculated field collection change as CalculatedFieldsChanged, with the
		/// wrapper as sender, unless the wrapper itself is reading the collection.
		/// </summary>
		private void OnCalculatedFieldsChanged(object sender, EventArgs args)
		{
			if (_updating)
			{
				return;
			}

			if (CalculatedFieldsChanged != null)
			{
				CalculatedFieldsChanged(this, EventArgs.Empty);
			}
		}

		private void OnParametersChanged(object sender, EventArgs args)
		{
			if (_updating)
			{
				return;
			}

			if (ParametersChanged != null)
			{
				ParametersChanged(this, EventArgs.Empty);
			}
		}

		public DataSource DataSource
		{
			get
			{
				// A new DataSource wrapper is built on each read around the report's current data
				// source.
				return new DataSource(Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, object>(_ => _.DataSource));
			}
		}

		/// <summary>
		/// Always forwarded; unlike the collection handlers, it is not gated by _updating.
		/// </summary>
		private void OnDataSourceChanged(object sender, EventArgs args)
		{
			if (DataSourceChanged != null)
			{
				DataSourceChanged(this, EventArgs.Empty);
			}
		}

		public GrapeCity.ActiveReports.ResourceLocator ResourceLocator
		{
			get
			{
				return _resourceLocator;
			}
		}

		/// <summary>
		/// An index outside the current Sections list is ignored, so no subscription or event
		/// follows. The new section's control events are subscribed before SectionAdded is raised,
		/// so listeners get a section that is already wired.
		/// </summary>
		private void OnSectionAdded(object sender, EventArgs args)
		{
			var sectionIndex = args.GetPropertyValue<SectionEventArgs, int>(_ => _.SectionIndex);
			if (sectionIndex < 0 || sectionIndex >= Sections.Count)
			{
				return;
			}

			var addedSectionComponent = Sections[sectionIndex].Component;

			addedSectionComponent.SubscribeEvent(this, "ControlAdded", OnControlAdded);
			addedSectionComponent.SubscribeEvent(this, "ControlRemoved", OnControlRemoved);

			if (SectionAdded != null)
			{
				SectionAdded(this, new IndexedEventArgs(sectionIndex));
			}
		}

		/// <summary>
		/// Handled on the removing event so the section is still at sectionIndex while its control
		/// handlers are removed. It is re-raised as SectionRemoved with the same index.
		/// </summary>
		private void OnSectionRemoving(object sender, EventArgs args)
		{
			var sectionIndex = args.GetPropertyValue<SectionEventArgs, int>(_ => _.SectionIndex);
			if (sectionIndex < 0 || sectionIndex >= Sections.Count)
			{
				return;
			}

			var removedSectionComponent = Sections[sectionIndex].Component;

			removedSectionComponent.UnSubscribeEvent(this, "ControlAdded", OnControlAdded);
			removedSectionComponent.UnSubscribeEvent(this, "ControlRemoved", OnControlRemoved);

			if (SectionRemoved != null)
			{
				SectionRemoved(this, new IndexedEventArgs(sectionIndex));
			}
		}

		/// <summary>
		/// Finds the section whose component raised the event by comparing components, since
		/// Sections builds new wrappers on every read. Raises ControlAdded with that section
		/// wrapper as sender and the control index as args. An out-of-range index ends the whole
		/// handler, and nothing is done when no one listens.
		/// </summary>
		private void OnControlAdded(object sender, EventArgs args)
		{
			if (ControlAdded is null)
			{
				return;
			}

			foreach (var section in Sections)
			{
				if (section.Component == sender)
				{
					var controlIndex = args.GetPropertyValue<ARControlEventArgs, int>(_ => _.Index);
					if (controlIndex < 0 || controlIndex >= section.Controls.Count)
					{
						return;
					}

					ControlAdded(section, new IndexedEventArgs(controlIndex));
				}
			}
		}

		/// <summary>
		/// Mirrors OnControlAdded for the ControlRemoved event, with the same sender lookup and
		/// index check.
		/// </summary>
		private void OnControlRemoved(object sender, EventArgs args)
		{
			if (ControlRemoved is null)
			{
				return;
			}

			foreach (var section in Sections)
			{
				if (section.Component == sender)
				{
					var controlIndex = args.GetPropertyValue<ARControlEventArgs, int>(_ => _.Index);
					if (controlIndex < 0 || controlIndex >= section.Controls.Count)
					{
						return;
					}

					ControlRemoved(section, new IndexedEventArgs(controlIndex));
				}
			}
		}

		public bool IsDisposed
		{
			get { return Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, bool>(_ => _.IsDisposed); }
		}

		public bool MasterReport
		{
			get { return Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, bool>(_ => _.MasterReport); }
		}

		public bool IsDirty
		{
			get { return Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, bool>(_ => _.IsDirty); }
			// Writes straight to the report's IsDirty property through reflection.
			set { Component.SetPropertyValue<GrapeCity.ActiveReports.SectionReport, bool>(_ => _.IsDirty, value); }
		}

		public float PrintWidth
		{
			get { return Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, float>(_ => _.PrintWidth); }
		}

		/// <summary>
		/// Each read builds a new list of new SectionWrapper objects, or an empty array when the
		/// report gives no Sections value. Wrapper references therefore differ between reads, and
		/// matches go through Component.
		/// </summary>
		public IList<SectionWrapper> Sections
		{
			get
			{
				var sections = Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, IList>(_ => _.Sections);
				IList<SectionWrapper> sectionWrappers = sections?.Cast<IComponent>().Select(s => new SectionWrapper(s)).ToList();
				return sectionWrappers ?? new SectionWrapper[0];
			}
		}

		public IList<FieldWrapper> CalculatedFields
		{
			get
			{
				// Raising _updating around the read keeps any change event caused by the read from
				// reaching CalculatedFieldsChanged.
				_updating = true;
				var fields = Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, IList>(_ => _.CalculatedFields);
				_updating = false;
				IList<FieldWrapper> fieldWrappers = fields?.Cast<IComponent>().Select(f => new FieldWrapper(f)).ToList();
				return fieldWrappers ?? new FieldWrapper[0];
			}
		}

		public IList<ParameterWrapper> Parameters
		{
			get
			{
				_updating = true;
				var parameters = Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, IList>(_ => _.Parameters);

				// while flag _updating is true then ParameterQueryCollection.GetParameters will not be called -- this will lead to a problem:
				// as a result parameter.Value could be null but actualy be present in the report file
				// therefore as a temporary workaround we check if we are custom parameter query and enforce calling ParameterQueryCollection.GetParameters if we are custom
				if (parameters != null)
				{
					parameters.CallMethod<SectionReportModel.ParameterCollection>(p => p.SetParameterQueryAsCustom(), new object[0]);
				}

				_updating = false;
				IList<ParameterWrapper> parameterWrappers = parameters?.Cast<IComponent>().Select(p => new ParameterWrapper(p)).ToList();
				return parameterWrappers ?? new ParameterWrapper[0];
			}
		}

		public CultureInfo Culture => Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, CultureInfo>(_ => _.Culture);

		public string DataMember => Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, string>(_ => _.DataMember);

		/// <summary>
		/// Searches every section's controls for the given component by reference. Returns the
		/// first section that holds it, or null when none does.
		/// </summary>
		public SectionWrapper FindSection(IComponent control)
		{
			foreach (var section in Sections)
			{
				foreach (var constrol in section.Controls)
				{
					if (ReferenceEquals(constrol.Component, control))
					{
						return section;
					}
				}
			}

			return null;
		}

		#region CalculatedField

		public void CreateCalculatedField(IDesignerHost host)
		{
			_updating = true;
			var fields = Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, IList>(_ => _.CalculatedFields);
			_updating = false;
			if (fields is null || Component is null)
			{
				return;
			}

			// Walks the report's runtime type up to the type named like SectionReport, then takes
			// the Field type of the same full name from that type's assembly. The new component
			// therefore comes from the assembly the report was loaded from.
			var componentType = Utils.GetBaseType(Component.GetType(), typeof(GrapeCity.ActiveReports.SectionReport))?.Assembly.GetType(typeof(GrapeCity.ActiveReports.Data.Field).Namespace + "." + typeof(GrapeCity.ActiveReports.Data.Field).Name);

			// The designer host creates the component before it is added to the report's
			// collection.
			var field = (IComponent)host.CreateComponent(componentType);
			fields.Add(field);
		}

		public void RemoveCalculatedField(IComponent field, IDesignerHost host)
		{
			_updating = true;
			var fields = Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, IList>(_ => _.CalculatedFields);
			_updating = false;
			if (fields is null)
			{
				return;
			}

			// Removed from the report's collection first, then destroyed through the designer
			// host.
			fields.Remove(field);
			host.DestroyComponent(field);
		}

		#endregion

		#region Parameter

		// Get parameter name, ensuring that it has no conflicts
		public void CreateParameter(IDesignerHost host)
		{
			_updating = true;
			var parameters = Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, IList>(_ => _.Parameters);
			_updating = false;
			if (parameters is null || Component is null)
			{
				return;
			}

			// As in CreateCalculatedField, the Parameter type is taken by full name from the
			// report's own assembly. The name is checked against both the designer's components
			// and the existing parameter keys.
			var componentType = Utils.GetBaseType(Component.GetType(), typeof(GrapeCity.ActiveReports.SectionReport))?.Assembly.GetType(typeof(SectionReportModelParameter).Namespace + "." + typeof(SectionReportModelParameter).Name);
			var parameterName = CreateParameterName(parameters, host.Container?.Components);

			var parameter = (IComponent)host.CreateComponent(componentType, parameterName);
			parameters.Add(parameter);
		}

		/// <summary>
		/// Counts up from Parameter1 until neither any sited component name nor any parameter key
		/// starts with "Parameter" plus j, ignoring case. Each match bumps j and starts a new pass.
		/// Example: a component Parameter1 and a key Parameter2 take j from 1 to 2 in the first
		/// loop and to 3 in the second. The next pass is clean and returns Parameter3. Because this
		/// is a prefix test, an existing Parameter12 also blocks Parameter1.
		/// </summary>
		internal static string CreateParameterName(IList parameters, ComponentCollection collection)
		{
			var j = 1;
			var nameExists = true;
			var keyExists = true;
			// Both flags are reset at the top of each pass, so the loop ends only after one full
			// pass finds no match for the current j.
			while (nameExists || keyExists)
			{
				nameExists = false;
				keyExists = false;

				if (collection != null)
				{
					for (int i = 0; i < collection.Count; ++i)
					{
						if ((collection[i].Site != null) && collection[i].Site.Name.StartsWith("Parameter" + j.ToString(), StringComparison.InvariantCultureIgnoreCase))
						{
							nameExists = true;
							j++;
							break;
						}
					}
				}

				for (int i = 0; i < parameters.Count; ++i)
				{
					var key = parameters[i].GetPropertyValue<SectionReportModelParameter, string>(_ => _.Key);
					if (key != null && key.StartsWith("Parameter" + j.ToString(), StringComparison.InvariantCultureIgnoreCase))
					{
						keyExists = true;
						j++;
						break;
					}
				}
			}

			return "Parameter" + j.ToString();
		}

		public void RemoveParameter(IComponent parameter, IDesignerHost host)
		{
			_updating = true;
			var parameters = Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, IList>(_ => _.Parameters);
			_updating = false;
			if (parameters is null)
			{
				return;
			}

			// Removed from the parameter collection first, then destroyed through the designer
			// host.
			parameters.Remove(parameter);
			host.DestroyComponent(parameter);
		}

		#endregion

		/// <summary>
		/// Undoes the constructor's subscriptions with the same event names and handlers, then
		/// disposes the wrapped report and raises Disposed.
		/// </summary>
		public void Dispose()
		{
			Component.UnSubscribeEvent(this, "DataSourceChanged", OnDataSourceChanged);
			Component.UnSubscribeEvent(this, "SectionAdded", OnSectionAdded);
			Component.UnSubscribeEvent(this, "SectionRemoving", OnSectionRemoving);
			foreach (var section in Sections)
			{
				section.Component.UnSubscribeEvent(this, "ControlAdded", OnControlAdded);
				section.Component.UnSubscribeEvent(this, "ControlRemoved", OnControlRemoved);
			}

			// The collection reads are guarded again so their events are not forwarded during
			// teardown.
			_updating = true;
			var calculatedFields = Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, IList>(_ => _.CalculatedFields);
			if (calculatedFields != null)
			{
				calculatedFields.UnSubscribeEvent(this, "Modified", OnCalculatedFieldsChanged);
				calculatedFields.UnSubscribeEvent(this, "Cleared", OnCalculatedFieldsChanged);
			}
			var parameters = Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, IList>(_ => _.Parameters);
			if (parameters != null)
			{
				parameters.UnSubscribeEvent(this, "Modified", OnParametersChanged);
				parameters.UnSubscribeEvent(this, "Cleared", OnParametersChanged);
			}
			_updating = false;

			if (Component != null)
			{
				Component.Dispose();
			}

			if (Disposed != null)
			{
				Disposed(this, EventArgs.Empty);
			}
		}

		public event EventHandler Disposed;

		/// <summary>
		/// Passes the site through to the wrapped report. The getter gives null when there is no
		/// component.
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

		public string Name
		{
			get { return Component.GetPropertyValue<GrapeCity.ActiveReports.SectionReport, string>(_ => _.Name); }
		}
	}

	/// <summary>
	/// Event args carrying a section index for section events, or a control index within its
	/// section for control events.
	/// </summary>
	internal class IndexedEventArgs : EventArgs
	{
		public IndexedEventArgs(int index)
		{
			Index = index;
		}

		public int Index { get; private set; }
	}
}
