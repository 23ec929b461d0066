/*
 * Loads a SectionReport into a designer host and tracks whether it has changed since the last
 * flush. BeginLoad registers serialization, type resolution, resource and data source services. It
 * then builds the root from one of three sources: a new report with default sections, an existing
 * report whose sections, controls, parameters and calculated fields are sited in the host
 * container, or a layout file. Afterwards it swaps in the report's resource locator, subscribes to
 * component events that set the dirty flag, and ends the load. Dispose removes those
 * subscriptions, so it expects BeginLoad to have run first.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Linq;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
	internal sealed class EndUserDesignerLoader : DesignerLoader
	{
		/// <summary>
		/// Set by component change, add and remove events and at the end of BeginLoad; cleared only
		/// by Flush.
		/// </summary>
		bool _dirty;
		readonly string _fileName;
		IDesignerLoaderHost _host;
		readonly SectionReport _report;

		public EndUserDesignerLoader()
		{
		}

		public EndUserDesignerLoader(SectionReport rpt)
		{
			_report = rpt;
		}

		/// <summary>
		/// A null name is rejected here because BeginLoad treats a null file name as the signal to
		/// use the report-object path instead of loading a file.
		/// </summary>
		public EndUserDesignerLoader(string fileName)
		{
			if (fileName == null)
			{
				throw new ArgumentNullException("fileName");
			}
			_fileName = fileName;
		}

		public override void BeginLoad(IDesignerLoaderHost host)
		{
			if(host == null) 
			{
				throw new ArgumentNullException("host", "SampleDesignerLoader.BeginLoad: Invalid designerLoaderHost.");
			}

			_host = host;

			var errorCollection = new System.Collections.ArrayList();
			var dispose = true;

			_host.AddService(typeof(IDesignerSerializationManager),
				new LoaderSerializationManager(this));

			_host.AddService(typeof(ITypeResolutionService),
                new TypeResolutionService());

            _host.AddService(typeof(IResourceService),
                new ResourceService(host));

			// The data source service is registered in the host's service container, so loading
			// cannot continue without one.
			var container = host.GetService(typeof(IServiceContainer)) as IServiceContainer;

			if (container == null)
			{
				throw new InvalidOperationException("Failed to obtain host service container");
			}

			InitializeCoreServices(container);

			string rootComponentName;
			if (_fileName == null)
			{
				SectionReport root;
				if (_report == null)
				{
					root = (SectionReport) _host.CreateComponent(typeof(SectionReport));
					if (_host.RootComponent is SectionReport rpt)
					{
						// Each default section is created through the host, so it is sited and
						// named before it is added to the new root report.
						foreach (var sect in new[] { typeof(PageHeader), typeof(Detail), typeof(PageFooter) }.Select(b => _host.CreateComponent(b) as Section))
						{
							rpt.Sections.Add(sect);
						}
					}
				}
				else
				{
					// The report goes into the container before its sections and controls, and
					// each component keeps its existing Name as its site name.
					_host.Container.Add(_report, _report.Name);
					root = _report;
					foreach (Section section in _report.Sections)
					{
						_host.Container.Add(section, section.Name);

						foreach (ARControl control in section.Controls)
						{
							_host.Container.Add(control, control.Name);
						}
					}

					// Parameters created by a query stay out of the container; only the others
					// become designer components, sited under their Key.
					foreach (var param in _report.Parameters.Cast<Parameter>().Where(m => !m.QueryCreated))
					{
						_host.Container.Add(param, param.Key);
					}
					foreach (ActiveReports.Data.Field field in _report.CalculatedFields)
					{
						_host.Container.Add(field, field.Name);
					}
				}
				
				rootComponentName = ((IComponent) root).Site.Name;
				var url = System.IO.Directory.GetCurrentDirectory();
				// The trailing separator makes the base URI a directory: with a current directory
				// of C:\work, a relative "img.png" resolves to C:\work\img.png rather than
				// C:\img.png.
				root.ResourceLocator.BaseUri = new Uri(url + System.IO.Path.DirectorySeparatorChar);
			}
			else
			{
				// The report created here is the host's root, and the layout file is then loaded
				// into that root.
				var rootComponent  = (SectionReport) _host.CreateComponent(typeof(SectionReport));
				rootComponentName = rootComponent.Site.Name;
				((SectionReport) _host.RootComponent).LoadLayout(_fileName);
			}

            var rpt1 = (SectionReport) _host.RootComponent;

            // replace the registered ResourceLocator service with the report's own locator.
            if (_host != null && rpt1.ResourceLocator != null)
            {
                // The old registration is removed first because a service container does not
                // accept a second registration for the same type.
                _host.RemoveService(typeof(ResourceLocator));
                _host.AddService(typeof(ResourceLocator), rpt1.ResourceLocator);
            }

            if (_host.GetService(typeof(IComponentChangeService)) is IComponentChangeService service)
			{
				service.ComponentChanged += OnComponentChanged;
				service.ComponentAdded += OnComponentAddedRemoved;
				service.ComponentRemoved += OnComponentAddedRemoved;
			}
			
			// The load is reported as successful, with an empty error list.
			_host.EndLoad(rootComponentName, dispose, errorCollection);
			// A fresh load counts as a change, so the first Flush passes its check.
			_dirty = true;
		}

		public override void Dispose()
		{
			if (_host.GetService(typeof(IComponentChangeService)) is IComponentChangeService service)
			{
				service.ComponentChanged -= OnComponentChanged;
				service.ComponentAdded -= OnComponentAddedRemoved;
				service.ComponentRemoved -= OnComponentAddedRemoved;
			}
		}

		internal static void InitializeCoreServices(IServiceContainer container)
		{
			// A data source service already present in the container is left in place, so repeated
			// calls add at most one.
			if (!(container.GetService(typeof(IDataSourceService)) is IDataSourceService))
				container.AddService(typeof(IDataSourceService), new DataSourceSchemaRouter(container));
		}

		public override void Flush()
		{
			
			// Nothing is done when no change, add or remove event has fired since the last flush.
			if (!_dirty)
			{
				return;
			}
			var rootComponent = _host.RootComponent;
			_dirty = false;
		}

		void OnComponentChanged( object sender, ComponentChangedEventArgs e )
		{
			_dirty = true;
		}

		void OnComponentAddedRemoved( object sender, ComponentEventArgs e )
		{
			_dirty = true;
		}

		public object GetService(Type serviceType)
		{
			// Forwards to the host, so it works only after BeginLoad has stored one.
			return _host.GetService(serviceType);
		}

		public IDesignerLoaderHost LoaderHost => _host;
	}
}
