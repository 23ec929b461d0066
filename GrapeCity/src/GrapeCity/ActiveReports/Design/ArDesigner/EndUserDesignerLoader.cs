/*
 * Loads an ActiveReports section report into a Windows Forms designer host in one of three ways:
 * it builds a fresh report, sites the components of a report passed in, or loads a layout file.
 * BeginLoad first registers serialization, type resolution and resource services, along with the
 * credential and schema services. It then creates or adopts the root SectionReport, subscribes to
 * the host's component change events and calls EndLoad. Those event handlers and Flush share the
 * _dirty flag: any change, addition or removal sets it, and Flush clears it. Dispose looks the
 * change service up through the host stored by BeginLoad and unsubscribes the same handlers.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using GrapeCity.ActiveReports.Design.Win.Internal;
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Linq;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
    // All designer loaders must derive from DesignerLoader
    internal sealed class EndUserDesignerLoader : DesignerLoader
    {
        /// <summary>
        /// Set by any component change, addition or removal, and by a completed load; cleared only
        /// by Flush.
        /// </summary>
        private bool _dirty = false;
        /// <summary>
        /// When non-null, BeginLoad loads the layout from this path and ignores _report; the string
        /// constructor rejects null.
        /// </summary>
        private readonly string _fileName;
        private IDesignerLoaderHost _host;
        /// <summary>
        /// An existing report that BeginLoad sites in the host container along with its sections,
        /// controls, parameters and calculated fields; used only when no file name was given.
        /// </summary>
        private readonly SectionReport _report;

        /// <summary>
        /// Leaves both sources null, so BeginLoad creates a new report.
        /// </summary>
        public EndUserDesignerLoader()
        {
        }

        public EndUserDesignerLoader(SectionReport report)
        {
            _report = report;
        }

        public EndUserDesignerLoader(string fileName)
        {
            if (fileName == null) throw new ArgumentNullException(nameof(fileName));
            _fileName = fileName;
        }

        #region DesignerLoader implementation. 

        /// <summary>
        /// Called by the containing document when it is time for us to kick off our own load sequence
        /// </summary>
        public override void BeginLoad(IDesignerLoaderHost host)
        {
            if (host == null)
                throw new ArgumentNullException(nameof(host), "SampleDesignerLoader.BeginLoad: Invalid designerLoaderHost.");
            _host = host;
            ArrayList errorList = new ArrayList();
            bool success = true;

            host.AddService(typeof(IDesignerSerializationManager), new DesignerSerializationManager(host));
            host.AddService(typeof(ITypeResolutionService), new TypeResolutionService());
            host.AddService(typeof(IResourceService), new GrapeCity.ActiveReports.VisualStudio.Converter.ResourceService());

            // InitializeCoreServices needs an IServiceContainer, so without one the load stops
            // here before any root component is created.
            if (!(host.GetService(typeof(IServiceContainer)) is IServiceContainer container))
            {
                throw new InvalidOperationException("Failed to obtain host service container");
            }

            InitializeCoreServices(container);
            string rootComponentName;
            // With no file name, the root is either a new report or the report passed to the
            // constructor; otherwise the root is filled from the file.
            if (_fileName == null)
            {
                SectionReport rootComponent;
                if (_report == null)
                {
                    // If the host made the new report its root component, it receives three
                    // default sections in order: page header, detail, page footer.
                    rootComponent = (SectionReport)host.CreateComponent(typeof(SectionReport));
                    if (host.RootComponent is SectionReport sectionReport)
                    {
                        // Add the default sections
                        sectionReport.Sections.Add((SectionReportModel.Section)host.CreateComponent(typeof(SectionReportModel.PageHeader)));
                        sectionReport.Sections.Add((SectionReportModel.Section)host.CreateComponent(typeof(SectionReportModel.Detail)));
                        sectionReport.Sections.Add((SectionReportModel.Section)host.CreateComponent(typeof(SectionReportModel.PageFooter)));
                    }
                }
                else
                {
                    // Adding an object to the container sites it under the given name, which turns
                    // the report, then every section and every control, into designer components;
                    // rootComponentName is read from the resulting site.
                    _host.Container.Add(_report, _report.Name);
                    rootComponent = _report;
                    foreach (SectionReportModel.Section s in _report.Sections)
                    {
                        _host.Container.Add(s, s.Name);
                        foreach (SectionReportModel.ARControl control in s.Controls)
                        {
                            _host.Container.Add(control, control.Name);
                        }
                    }

                    //add the report parameter to the container
                    foreach (var p in from SectionReportModel.Parameter p in _report.Parameters where !p.QueryCreated select p)
                    {
                        _host.Container.Add(p, p.Key);
                    }

                    foreach (GrapeCity.ActiveReports.Data.Field f in _report.CalculatedFields)
                    {
                        _host.Container.Add(f, f.Name);
                    }
                }
                rootComponentName = rootComponent.Site.Name;
                // Set current directory as BaseUri to set relative paths for subreports
                string path = Directory.GetCurrentDirectory();
                // The trailing separator makes the Uri denote a directory, so a relative subreport
                // path such as sub.rpx under C:\Reports resolves to C:\Reports\sub.rpx rather than
                // C:\sub.rpx.
                path += Path.DirectorySeparatorChar;
                rootComponent.ResourceLocator.BaseUri = new Uri(path);
            }
            else
            {
                // The new report becomes the host's root and LoadLayout fills it from the file;
                // only its site name is kept for EndLoad.
                var results = host.CreateComponent(typeof(SectionReport));
                rootComponentName = results.Site.Name;
                ((SectionReport)host.RootComponent).LoadLayout(_fileName);
            }
            // Wire up change events to set the dirty flag
            if (host.GetService(typeof(IComponentChangeService)) is IComponentChangeService cs)
            {
                cs.ComponentChanged += OnComponentChanged;
                cs.ComponentAdded += OnComponentAddedRemoved;
                cs.ComponentRemoved += OnComponentAddedRemoved;
            }
            // EndLoad receives the root's site name, a true success flag and an empty error list.
            host.EndLoad(rootComponentName, success, errorList);
            // Set after EndLoad, so the first Flush after loading passes its dirty check.
            _dirty = true;
        }

        public override void Dispose()
        {
            if (_host.GetService(typeof(IComponentChangeService)) is IComponentChangeService cs)
            {
                cs.ComponentChanged -= OnComponentChanged;
                cs.ComponentAdded -= OnComponentAddedRemoved;
                cs.ComponentRemoved -= OnComponentAddedRemoved;
            }
        }

        /// <summary>
        /// Adds each core service only when the container does not already supply one of that type,
        /// so a repeated call, or a container with its own provider, keeps the existing instance.
        /// </summary>
        internal static void InitializeCoreServices(IServiceContainer container)
        {
            if (!(container.GetService(typeof(CredentialsCacheService)) is CredentialsCacheService))
            {
                container.AddService(typeof(CredentialsCacheService), new CredentialStore());
            }

            if (!(container.GetService(typeof(SchemaProvider)) is SchemaProvider))
            {
                container.AddService(typeof(SchemaProvider), new DataSourceSchemaRouter(container));
            }
        }

        /// <summary>
        /// Returns at once when nothing has changed since the last Flush; otherwise it only reads
        /// the root component from the host and clears the flag, writing nothing out.
        /// </summary>
        public override void Flush()
        {
            if (!_dirty)
                return;

            _ = LoaderHost.RootComponent;

            _dirty = false;
        }

        /// <summary>
        /// Marks the loader dirty when a component has changed.
        /// </summary>
        private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
        {
            _dirty = true;
        }

        /// <summary>
        /// Marks the loader dirty when a component has been added or removed.
        /// </summary>
        private void OnComponentAddedRemoved(object sender, ComponentEventArgs e)
        {
            _dirty = true;
        }

        #endregion

        #region Host services

        /// <summary>
        /// Forwards to the host stored by BeginLoad.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return _host.GetService(serviceType);
        }

        /// <summary>
        /// The host for this designer loader
        /// </summary>
        public IDesignerLoaderHost LoaderHost => _host;
        #endregion
    }
}
