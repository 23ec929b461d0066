/*
 * Wraps a section report that is held only as an IComponent and reaches its members through
 * ReflectionHelper, naming them by SectionReport members. The constructor subscribes to the
 * report's data source and section events, to each section's control events, and to the Modified
 * and Cleared events of the calculated field and parameter collections. Dispose removes the same
 * subscriptions and then disposes the report. Incoming events are raised again as the proxy's own
 * events, with section and control positions passed as IndexEventArgs. The _updating flag silences
 * the calculated field and parameter notifications while the proxy reads or changes those
 * collections itself. Sections, CalculatedFields and Parameters build fresh adapter lists on every
 * read.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Reflection;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	/// <summary>
	/// Implements IComponent by forwarding Site to the wrapped report and raising its own Disposed,
	/// so the proxy can be passed where a component is expected.
	/// </summary>
	internal class SectionReportProxy : IComponent
	{
		/// <summary>
		/// The wrapped report. Every property below reads from it on each access; only the resource
		/// locator is kept.
		/// </summary>
		public readonly IComponent Component;
		/// <summary>
		/// True while the proxy reads or changes the calculated field or parameter collections
		/// itself. OnCalculatedFieldsChanged and OnParametersChanged drop events while it is set.
		/// </summary>
		private bool _updating = false;
		/// <summary>
		/// Resolved once in the constructor. It is not null afterwards, because the catch falls
		/// back to a default locator.
		/// </summary>
		ResourceLocator _resourceLocator;

		public SectionReportProxy(IComponent component)
		{
			Component = component;

			ReflectionHelper.SubscribeEvent(Component, this, nameof(SectionReport.DataSourceChanged), OnDataSourceChanged);
			ReflectionHelper.SubscribeEvent(Component, this, nameof(SectionReport.SectionAdded), OnSectionAdded);
			ReflectionHelper.SubscribeEvent(Component, this, nameof(SectionReport.SectionRemoving), OnSectionRemoving);
			// Sections that exist at construction get control subscriptions here; sections added
			// later are subscribed in OnSectionAdded.
			foreach (var section in Sections)
			{
				ReflectionHelper.SubscribeEvent(section.Component, this, "ControlAdded", OnControlAdded);
				ReflectionHelper.SubscribeEvent(section.Component, this, "ControlRemoved", OnControlRemoved);
			}
			_updating = true;			
			// The null local only gives the lambdas a typed SectionReport to name members with;
			// the values are read from Component.
			SectionReport report = null;
			var calculatedFields = ReflectionHelper.GetPropertyValue<SectionReport, IList>(Component, _ => report.CalculatedFields);
			// If the report has no such collection, it simply raises no field or parameter
			// notifications.
			if (calculatedFields != null)
			{
				ReflectionHelper.SubscribeEvent(calculatedFields, this, "Modified", OnCalculatedFieldsChanged);
				ReflectionHelper.SubscribeEvent(calculatedFields, this, "Cleared", OnCalculatedFieldsChanged);
			}
			var parameters = ReflectionHelper.GetPropertyValue<SectionReport, IList>(Component, _ => report.Parameters);
			if (parameters != null)
			{
				ReflectionHelper.SubscribeEvent(parameters, this, "Modified", OnParametersChanged);
				ReflectionHelper.SubscribeEvent(parameters, this, "Cleared", OnParametersChanged);
			}
			// If the report's locator is not of the expected type, a default locator is built from
			// the report locator's absolute base URI. If that fails, a default locator with no base
			// URI is used.
			_resourceLocator = ReflectionHelper.GetPropertyValue<SectionReport, object>(Component, _ => report.ResourceLocator) as ResourceLocator;
			// Any failure in the reflection chain below, such as a missing property or a null
			// locator or base URI, lands in the catch.
			try
			{
				if (_resourceLocator == null)
				{
					var locator = Component.GetType().GetProperty("ResourceLocator").GetValue(Component);
					var baseUri = locator.GetType().GetProperty("BaseUri").GetValue(locator);
					var uri = new Uri(baseUri.GetType().GetProperty("AbsoluteUri").GetValue(baseUri).ToString());
					_resourceLocator = new DefaultResourceLocator();
					_resourceLocator.BaseUri = uri;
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
		
		private void OnCalculatedFieldsChanged(object sender, EventArgs args)
		{
			if (_updating) {
				return;
			}
			CalculatedFieldsChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnParametersChanged(object sender, EventArgs args)
		{
			if (_updating)
			{
				return;
			}
			ParametersChanged?.Invoke(this, EventArgs.Empty);
		}

		/// <summary>
		/// This handler does not check _updating, so every data source change is forwarded.
		/// </summary>
		private void OnDataSourceChanged(object sender, EventArgs args)
		{
			DataSourceChanged?.Invoke(this, EventArgs.Empty);
		}

		private void OnSectionAdded(object sender, EventArgs args)
		{
			// The index is read from args by its SectionIndex name and checked against the current
			// Sections list, so the new section must already be in it. An out-of-range index drops
			// the event without subscribing.
			SectionEventArgs sArgs = null;
			var index = ReflectionHelper.GetPropertyValue<SectionEventArgs, int>(args, _ => sArgs.SectionIndex);
			if (index < 0 || index >= Sections.Count)
			{
				return;
			}
			var section = Sections[index].Component;
			// Subscribing here keeps control events flowing for sections added after construction;
			// Dispose unsubscribes them again.
			ReflectionHelper.SubscribeEvent(section, this, "ControlAdded", OnControlAdded);
			ReflectionHelper.SubscribeEvent(section, this, "ControlRemoved", OnControlRemoved);
			SectionAdded?.Invoke(this, new IndexEventArgs(index));
		}

		/// <summary>
		/// Handles the event the report raises before removal, while the index still points at the
		/// section, so its control handlers can be detached. Listeners receive it as
		/// SectionRemoved.
		/// </summary>
		private void OnSectionRemoving(object sender, EventArgs args)
		{
			SectionEventArgs sArgs = null;
			var index = ReflectionHelper.GetPropertyValue<SectionEventArgs, int>(args, _ => sArgs.SectionIndex);
			if (index < 0 || index >= Sections.Count)
			{
				return;
			}
			var section = Sections[index].Component;
			ReflectionHelper.UnSubscribeEvent(section, this, "ControlAdded", OnControlAdded);
			ReflectionHelper.UnSubscribeEvent(section, this, "ControlRemoved", OnControlRemoved);
			SectionRemoved?.Invoke(this, new IndexEventArgs(index));
		}

		public event EventHandler<IndexEventArgs> SectionAdded;
		public event EventHandler<IndexEventArgs> SectionRemoved;
		public event EventHandler<IndexEventArgs> ControlAdded;
		public event EventHandler<IndexEventArgs> ControlRemoved;
		public event EventHandler DataSourceChanged;
		public event EventHandler CalculatedFieldsChanged;
		public event EventHandler ParametersChanged;

		public DataSourceAdapter DataSource
		{
			get { SectionReport report = null; return new DataSourceAdapter(ReflectionHelper.GetPropertyValue<SectionReport, object>(Component, _ => report.DataSource)); }
		}

		public ResourceLocator ResourceLocator{get => _resourceLocator;}
		
		private void OnControlAdded(object sender, EventArgs args)
		{
			// With no listener there is nothing to do, so the Sections list is not built.
			if (ControlAdded == null)
			{
				return;
			}

			// The sender is matched by reference against each section's component. For example,
			// with three sections and the sender equal to the second, only that one passes, and
			// the event goes out with that SectionAdapter as its sender.
			foreach (var section in Sections)
			{
				if (section.Component != sender)
				{
					continue;
				}
				ARControlEventArgs sArgs = null;
				var index = ReflectionHelper.GetPropertyValue<ARControlEventArgs, int>(args, _ => sArgs.Index);
				// An out-of-range control index ends the handler without raising anything.
				if (index < 0 || index >= section.Controls.Count)
				{
					return;
				}
				ControlAdded(section, new IndexEventArgs(index));
			}
		}

		/// <summary>
		/// Mirrors OnControlAdded. The index from the removal args is checked against the section's
		/// control count as it stands when the event arrives.
		/// </summary>
		private void OnControlRemoved(object sender, EventArgs args)
		{
			if (ControlRemoved == null)
			{
				return;
			}

			foreach (var section in Sections)
			{
				if (section.Component != sender)
				{
					continue;
				}
				ARControlEventArgs sArgs = null;
				var index = ReflectionHelper.GetPropertyValue<ARControlEventArgs, int>(args, _ => sArgs.Index);
				if (index < 0 || index >= section.Controls.Count)
				{
					return;
				}
				ControlRemoved(section, new IndexEventArgs(index));
			}
		}

#pragma warning disable CA1063 // Implement IDisposable Correctly
		/// <summary>
		/// Undoes the constructor's subscriptions, plus those OnSectionAdded made for sections
		/// still present, then disposes the wrapped report and raises Disposed.
		/// </summary>
		public void Dispose()
#pragma warning restore CA1063 // Implement IDisposable Correctly
		{
			ReflectionHelper.UnSubscribeEvent(Component, this, nameof(SectionReport.DataSourceChanged), OnDataSourceChanged);
			ReflectionHelper.UnSubscribeEvent(Component, this, nameof(SectionReport.SectionAdded), OnSectionAdded);
			ReflectionHelper.UnSubscribeEvent(Component, this, nameof(SectionReport.SectionRemoving), OnSectionRemoving);
			foreach (var section in Sections)
			{
				ReflectionHelper.UnSubscribeEvent(section.Component, this, "ControlAdded", OnControlAdded);
				ReflectionHelper.UnSubscribeEvent(section.Component, this, "ControlRemoved", OnControlRemoved);
			}
			_updating = true;
			SectionReport report = null;
			var calculatedFields = ReflectionHelper.GetPropertyValue<SectionReport, IList>(Component, _ => report.CalculatedFields);
			if (calculatedFields != null)
			{
				ReflectionHelper.UnSubscribeEvent(calculatedFields, this, "Modified", OnCalculatedFieldsChanged);
				ReflectionHelper.UnSubscribeEvent(calculatedFields, this, "Cleared", OnCalculatedFieldsChanged);
			}
			var parameters = ReflectionHelper.GetPropertyValue<SectionReport, IList>(Component, _ => report.Parameters);
			if (parameters != null)
			{
				ReflectionHelper.UnSubscribeEvent(parameters, this, "Modified", OnParametersChanged);
				ReflectionHelper.UnSubscribeEvent(parameters, this, "Cleared", OnParametersChanged);
			}
			_updating = false;
			Component?.Dispose();
			Disposed?.Invoke(this,EventArgs.Empty);
		}

		public event EventHandler Disposed;

		/// <summary>
		/// Reads and writes go straight to the wrapped report's Site. With no report, get returns
		/// null and set does nothing.
		/// </summary>
		public ISite Site { get => Component?.Site; set { if (Component != null) Component.Site = value; } }

		public string Name { get { SectionReport report = null; return ReflectionHelper.GetPropertyValue<SectionReport, string>(Component, _ => report.Name); } }

		public bool IsDisposed { get { SectionReport report = null; return ReflectionHelper.GetPropertyValue<SectionReport, bool>(Component, _ => report.IsDisposed); } }

		public bool MasterReport { get { SectionReport report = null; return ReflectionHelper.GetPropertyValue<SectionReport, bool>(Component, _ => report.MasterReport); } }

		/// <summary>
		/// Writes go back to the wrapped report through reflection, so the report's own flag
		/// changes.
		/// </summary>
		public bool IsDirty { get { SectionReport report = null; return ReflectionHelper.GetPropertyValue<SectionReport, bool>(Component, _ => report.IsDirty); } set { SectionReport report = null; ReflectionHelper.SetPropertyValue<SectionReport, bool>(Component, _ => report.IsDirty, value); } }

		public float PrintWidth { get { SectionReport report = null; return ReflectionHelper.GetPropertyValue<SectionReport, float>(Component, _ => report.PrintWidth); } }

		/// <summary>
		/// Builds a new list of new SectionAdapter objects on every get, so adapters from two reads
		/// are distinct objects; compare their Component instead. A missing Sections collection
		/// gives an empty array.
		/// </summary>
		public IList<SectionAdapter> Sections
		{
			get
			{
				SectionReport report = null;
				var sections = ReflectionHelper.GetPropertyValue<SectionReport, IList>(Component, _ => report.Sections);
				IList<SectionAdapter> sections_wrapped = sections?.Cast<IComponent>().Select(s => new SectionAdapter(s)).ToList();
				return sections_wrapped ?? new SectionAdapter[0];
			}
		}

		/// <summary>
		/// Wraps the calculated fields in new FieldAdapter objects. The read is silenced through
		/// _updating, and a missing collection gives an empty array.
		/// </summary>
		public IList<FieldAdapter> CalculatedFields
		{
			get
			{
				_updating = true;
				SectionReport report = null;
				var calculatedFields = ReflectionHelper.GetPropertyValue<SectionReport, IList>(Component, _ => report.CalculatedFields);
				_updating = false;
				IList<FieldAdapter> calculatedFields_wrapped = calculatedFields?.Cast<IComponent>().Select(f => new FieldAdapter(f)).ToList();
				return calculatedFields_wrapped ?? new FieldAdapter[0];
			}
		}

		public IList<ParameterAdapter> Parameters
		{
			get
			{
				_updating = true;
				SectionReport report = null;
				var parameters = ReflectionHelper.GetPropertyValue<SectionReport, IList>(Component, _ => report.Parameters);
				// Called on every read while notifications are silenced, so any change it makes to
				// the collection does not raise ParametersChanged.
				ReflectionHelper.CallMethod<ParameterCollection>(parameters, p => p.SetParameterQueryAsCustom(), new object[0]);
				_updating = false;
				IList<ParameterAdapter> parameters_wrapped = parameters?.Cast<IComponent>().Select(p => new ParameterAdapter(p)).ToList();
				return parameters_wrapped ?? new ParameterAdapter[0];
			}
		}

		public CultureInfo Culture { get { SectionReport report = null; return ReflectionHelper.GetPropertyValue<SectionReport, CultureInfo>(Component, _ => report.Culture); } }

		public string DataMember { get => ReflectionHelper.GetPropertyValue<SectionReport, string>(Component, x => x.DataMember); }

		/// <summary>
		/// Scans every control of every section and returns the first section holding the same
		/// component instance, or null if none does.
		/// </summary>
		public SectionAdapter FindSection(IComponent control)
		{
			foreach (var section in Sections)
			{
				foreach (var c in section.Controls)
				{
					if (c.Component == control)
					{
						return section;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Creates a Field component through the designer host and appends it to the report's
		/// calculated fields.
		/// </summary>
		public void CreateCalculatedField(IDesignerHost host)
		{
			SectionReport report = null;
			_updating = true;
			var calculatedFields = ReflectionHelper.GetPropertyValue<SectionReport, IList>(Component, _ => report.CalculatedFields);
			_updating = false;
			if (calculatedFields == null || Component == null)
			{
				return;
			}
			// The Field type is looked up by its full name in the assembly that declares the
			// report's SectionReport base type, so the new field comes from the report's own
			// assembly.
			var baseType = ReflectionHelper.GetBaseType(Component.GetType(), typeof(SectionReport));
			var type = baseType?.Assembly.GetType(typeof(Field).Namespace + "." + typeof(Field).Name);
			var newItem = host.CreateComponent(type);
			// The add happens after _updating is reset, so any Modified event it causes reaches
			// CalculatedFieldsChanged.
			calculatedFields.Add(newItem);
		}

		/// <summary>
		/// Removes the field from the collection, then lets the host destroy the component. The
		/// removal is not silenced, so listeners hear about it.
		/// </summary>
		public void RemoveCalculatedField(IComponent field, IDesignerHost host)
		{
			SectionReport report = null;
			_updating = true;
			var calculatedFields = ReflectionHelper.GetPropertyValue<SectionReport, IList>(Component, _ => report.CalculatedFields);
			_updating = false;
			if (calculatedFields == null)
			{
				return;
			}
			calculatedFields.Remove(field);
			host.DestroyComponent(field);
		}

		/// <summary>
		/// Works like CreateCalculatedField, but the new Parameter also gets a unique name from
		/// CreateParameterName, checked against both the designer container and the existing
		/// parameter keys.
		/// </summary>
		public void CreateParameter(IDesignerHost host)
		{
			SectionReport report = null;
			_updating = true;
			var parameters = ReflectionHelper.GetPropertyValue<SectionReport, IList>(Component, _ => report.Parameters);
			_updating = false;
			if (parameters == null || Component == null)
			{
				return;
			}
			var baseType = ReflectionHelper.GetBaseType(Component.GetType(), typeof(SectionReport));
			var type = baseType?.Assembly.GetType(
				typeof(Parameter).Namespace + "." +
				typeof(Parameter).Name);
			var name = CreateParameterName(parameters, host.Container?.Components);
			var newItem = host.CreateComponent(type, name);
			parameters.Add(newItem);
		}

		/// <summary>
		/// Returns the first "Parameter" + n, starting at n = 1, such that no site name in the
		/// container and no parameter key starts with it, ignoring case. A match raises n, and the
		/// loop runs another full pass, since the new n may clash with the other list. Example: a
		/// component named Parameter1 and a key Parameter2 move n to 2 in the name check and to 3
		/// in the key check; the next pass finds nothing, so the result is Parameter3. Because this
		/// is a prefix test, Parameter12 also blocks n = 1.
		/// </summary>
		internal static string CreateParameterName(IList parameters, ComponentCollection collection)
		{
			int index = 1;
			bool nameExist = false;
			bool keyExist = false;
			// The loop ends only after one pass in which neither list had a match.
			while (!nameExist || !keyExist)
			{
				nameExist = true;
				keyExist = true;
				if (collection != null)
				{
					for (int i = 0; i < collection.Count; i++)
					{
						if (collection[i].Site != null && collection[i].Site.Name.StartsWith("Parameter" + index.ToString(), StringComparison.InvariantCultureIgnoreCase))
						{
							nameExist = false;
							index++;
							break;
						}
					}
				}
				for (int i = 0; i < parameters.Count; i++)
				{
					Parameter parameter = null;
					var key = ReflectionHelper.GetPropertyValue<Parameter, string>(parameters[i], _ => parameter.Key);
					if (key != null && key.StartsWith("Parameter" + index.ToString(), StringComparison.InvariantCultureIgnoreCase))
					{
						keyExist = false;
						index++;
						break;
					}
				}
			}
			return "Parameter" + index.ToString();
		}

		/// <summary>
		/// Applies the same steps as RemoveCalculatedField to the parameters collection.
		/// </summary>
		public void RemoveParameter(IComponent parameter, IDesignerHost host)
		{
			SectionReport report = null;
			_updating = true;
			var parameters = ReflectionHelper.GetPropertyValue<SectionReport, IList>(Component, _ => report.Parameters);
			_updating = false;
			if (parameters == null)
			{
				return;
			}
			parameters.Remove(parameter);
			host.DestroyComponent(parameter);
		}
	}
}
