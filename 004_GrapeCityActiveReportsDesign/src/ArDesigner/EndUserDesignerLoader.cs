/*
 * Loads a SectionReport into a designer host and tracks whether the design surface has changed
 * since the last flush. The report comes from one of three sources: a new empty report, an
 * existing report instance, or a layout read from an XML file. BeginLoad registers the
 * serialization, type-resolution and resource services and sites the root report and its parts in
 * the host container. It then publishes the report's resource locator, subscribes to component
 * change events and calls EndLoad. The change handlers set a dirty flag that Flush clears, and
 * Dispose detaches those handlers through the same host.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Linq;
using System.Xml;
using GrapeCity.ActiveReports.Data;
using GrapeCity.ActiveReports.Design.Services;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner
{
    internal sealed class EndUserDesignerLoader : DesignerLoader
    {
        /// <summary>
        /// Set at the end of BeginLoad and by every component change, add or remove; only Flush
        /// clears it.
        /// </summary>
        private bool _dirty;
        private readonly string _fileName;
        private IDesignerLoaderHost _host;
        private readonly SectionReport _report;

        public EndUserDesignerLoader()
        {
        }

        /// <summary>
        /// With an existing report, BeginLoad sites this instance and its sections, controls,
        /// parameters and calculated fields in the host container instead of creating new ones.
        /// </summary>
        public EndUserDesignerLoader(SectionReport report)
        {
            _report = report;
        }

        /// <summary>
        /// With a file name, BeginLoad creates a fresh root report and fills it from this XML
        /// layout.
        /// </summary>
        public EndUserDesignerLoader(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException("fileName");
            _fileName = fileName;
        }

        public override void BeginLoad(IDesignerLoaderHost host)
        {
            if (host == null)
            {
                throw new ArgumentNullException("host", "SampleDesignerLoader.BeginLoad: Invalid designerLoaderHost.");
            }

            _host = host;

            ArrayList errors = new ArrayList();
            // Hook up services we may need
            bool success = true;


            ((IServiceContainer)host).AddService(typeof(IDesignerSerializationManager),
                new LoaderSerializationManager(this));
            ((IServiceContainer)host).AddService(typeof(ITypeResolutionService), new HostTypeResolutionService());
            ((IServiceContainer)host).AddService(typeof(IResourceService), new HostResourceService(host));

            // we surely do need that service
            var container = host.GetService(typeof(IServiceContainer)) as IServiceContainer;
            if (null == container)
            {
                throw new InvalidOperationException("Failed to obtain host service container");
            }

            // Data services are ensured on the container before any report component is created or
            // added.
            DesignerServices.EnsureDataServices(container);

            string rootComponentName;

            SectionReport report;
            if (_fileName == null)
            {
                if (_report == null)
                {
                    // The report's sections are added only when the host's root component is a
                    // SectionReport, in the order PageHeader, Detail, PageFooter.
                    report = (SectionReport)host.CreateComponent(typeof(SectionReport));
                    if (host.RootComponent is SectionReport tempReport)
                    {
                        foreach (Section section in new[] { typeof(PageHeader), typeof(Detail), typeof(PageFooter) }
                                     .Select(sectionType => host.CreateComponent(sectionType) as Section))
                        {
                            tempReport.Sections.Add(section);
                        }
                    }
                }
                else
                {
                    _host.Container.Add(_report, _report.Name);
                    report = _report;
                    foreach (Section section in _report.Sections)
                    {
                        _host.Container.Add(section, section.Name);
                        foreach (ARControl control in section.Controls)
                        {
                            _host.Container.Add(control, control.Name);
                        }
                    }

                    // Parameters created by queries are left out, and the remaining ones are sited
                    // under their Key rather than a Name.
                    foreach (Parameter item in _report.Parameters.Cast<Parameter>().Where((p) => !p.QueryCreated))
                    {
                        _host.Container.Add(item, item.Key);
                    }

                    foreach (Field field in _report.CalculatedFields)
                    {
                        _host.Container.Add(field, field.Name);
                    }
                }
                rootComponentName = report.Site.Name;
                // The trailing separator makes the directory act as a base for relative paths. For
                // example, with a current directory of C:\Reports, "logo.png" resolves to
                // C:\Reports\logo.png; without the separator it would resolve to C:\logo.png.
                string currentDirectory = Directory.GetCurrentDirectory();
                currentDirectory += Path.DirectorySeparatorChar;
                report.ResourceLocator.BaseUri = new Uri(currentDirectory);
            }
            else
            {
                rootComponentName = host.CreateComponent(typeof(SectionReport)).Site.Name;
                SectionReport report2 = (SectionReport)host.RootComponent;

                // DTD processing is prohibited and no resolver is set, so the layout XML cannot
                // pull in DTDs or external entities.
                var settings = new XmlReaderSettings
                {
                    DtdProcessing = DtdProcessing.Prohibit,
                    XmlResolver = null
                };

                using (var reader = XmlReader.Create(_fileName, settings))
                {
                    report2.LoadLayout(reader);
                }
            }

            SectionReport report1 = (SectionReport)host.RootComponent;

            // Any previously registered ResourceLocator is removed first, so the host service
            // returns this report's locator.
            if (_host != null && report1.ResourceLocator != null)
            {
                _host.RemoveService(typeof(ResourceLocator));
                _host.AddService(typeof(ResourceLocator), report1.ResourceLocator);
            }

            if (host.GetService(typeof(IComponentChangeService)) is IComponentChangeService componentChangeService)
            {
                componentChangeService.ComponentChanged += OnComponentChanged;
                componentChangeService.ComponentAdded += OnComponentAddedRemoved;
                componentChangeService.ComponentRemoved += OnComponentAddedRemoved;
            }

            // The error list is always empty and success is always true here, so a failed layout
            // read surfaces as an exception from BeginLoad rather than through EndLoad.
            host.EndLoad(rootComponentName, success, errors);
            // The loader counts as dirty right after loading, so the first Flush runs even without
            // edits.
            _dirty = true;
        }

        public override void Dispose()
        {
            if (_host.GetService(typeof(IComponentChangeService)) is IComponentChangeService componentChangeService)
            {
                componentChangeService.ComponentChanged -= OnComponentChanged;
                componentChangeService.ComponentAdded -= OnComponentAddedRemoved;
                componentChangeService.ComponentRemoved -= OnComponentAddedRemoved;
            }
        }

        /// <summary>
        /// The root component is read and discarded, so the only lasting effect of a Flush is
        /// clearing the dirty flag.
        /// </summary>
        public override void Flush()
        {
            if (!_dirty)
                return;

            _ = _host.RootComponent;
            _dirty = false;
        }

        private void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
        {
            _dirty = true;
        }

        private void OnComponentAddedRemoved(object sender, ComponentEventArgs ce)
        {
            _dirty = true;
        }

        /// <summary>
        /// Forwards to the host captured in BeginLoad, so it is usable only after loading has
        /// started.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return _host.GetService(serviceType);
        }

        public IDesignerLoaderHost LoaderHost => _host;
    }
}
