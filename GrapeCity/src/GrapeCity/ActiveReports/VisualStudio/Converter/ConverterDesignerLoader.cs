/*
 * Loads a section report into a designer host. BeginLoad registers serialization, event binding,
 * type resolution, a C# code provider and resource services on the host, creates a SectionReport
 * component and fills the host's root report from the layout file read through ARReportConverter's
 * stream reader. Errors from creating the root or reading the layout are collected and passed to
 * EndLoad, which is told the load succeeded only when none were recorded. Component change, add
 * and remove events set the dirty flag until Dispose unhooks them. GenerateInitializeComponent and
 * GenerateResources read results back through services BeginLoad put on the host, so BeginLoad
 * must run first.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Reflection;
using System.Xml;
using Microsoft.CSharp;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
    /// <summary>
    /// A simple design loader that roots the visual designer with a new section report.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public class ConverterDesignerLoader : DesignerLoader
    {
        private bool _dirty = false;
        private readonly string _fileName;
        /// <summary>
        /// Replaced with a new list on each BeginLoad, so Errors returns the messages of the latest
        /// load only when read after that load starts.
        /// </summary>
        private List<string> _errors = new List<string>();
        /// <summary>
        /// Null until BeginLoad; Dispose, GetService, GenerateInitializeComponent and
        /// GenerateResources all dereference it.
        /// </summary>
        private IDesignerLoaderHost _host = null;

        public IList<string> Errors => _errors;

        public ConverterDesignerLoader(string fileName)
        {
            if (fileName == null)
                throw new ArgumentNullException(nameof(fileName));

            _fileName = fileName;
        }

        /// <summary>
        /// This is called to set the loader up and start loading the design.  No design actions should take place
        /// until this method is called.
        /// </summary>
        public override void BeginLoad(IDesignerLoaderHost host)
        {
            if (host == null)
            {
                throw new ArgumentNullException("SampleDesignerLoader.BeginLoad: Invalid designerLoaderHost.");
            }

            this._host = host;

            _errors = new List<string>();
            // The services are registered before any component is created, so later steps here and
            // the generate methods can get them from the host.
            host.AddService(typeof(IDesignerSerializationManager),
                new DesignerSerializationManager(this));
            // A custom event binding service is required if we need to construct our own event handler methods.
            host.AddService(typeof(IEventBindingService), new EventBindingService(host));

            host.AddService(typeof(ITypeResolutionService), new TypeResolutionService());

            //The code resource service requires a CodeDomProvider
            host.AddService(typeof(CodeDomProvider), new CSharpCodeProvider());

            host.AddService(typeof(IResourceService), new ResourceService(host));

            IComponent rootComponent = null;
            try
            {
                // If creating the root throws, loading ends at once: EndLoad gets no root name, a
                // failed status and the error message.
                rootComponent = host.CreateComponent(typeof(SectionReport));
            }
            catch (Exception ce)
            {
                _errors.Add(ce.Message);
                host.EndLoad(null, false, _errors);
                return;
            }

            // The root's site name is what EndLoad receives as the base component name.
            string root = rootComponent.Site.Name;
            var cRoot = host.RootComponent as SectionReport;
            if (_fileName == null)
            {
                if (cRoot != null)
                {
                    GrapeCity.ActiveReports.SectionReportModel.Section band =
                        host.CreateComponent(typeof(GrapeCity.ActiveReports.SectionReportModel.ReportHeader)) as
                            GrapeCity.ActiveReports.SectionReportModel.Section;
                    cRoot.Sections.Add(band);
                    band = host.CreateComponent(typeof(GrapeCity.ActiveReports.SectionReportModel.Detail)) as
                        GrapeCity.ActiveReports.SectionReportModel.Section;
                    cRoot.Sections.Add(band);
                    band = host.CreateComponent(typeof(GrapeCity.ActiveReports.SectionReportModel.ReportFooter)) as
                        GrapeCity.ActiveReports.SectionReportModel.Section;
                    cRoot.Sections.Add(band);
                }
            }
            else
            {
                try
                {
                    // Opened read-only with FileShare.Read; the stream, text reader and XML reader
                    // are disposed in reverse order when the block ends.
                    using (var fs = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                    using (var sr = ARReportConverter.CreateStreamReader(fs, null))
                    using (XmlReader xr = XmlReader.Create(sr))
                    {
                        cRoot.LoadLayout(xr);
                    }
                }
                catch (Exception ce)
                {
                    // A layout error does not stop the load: the event handlers are still
                    // attached, and EndLoad gets the root name with a false success flag.
                    _errors.Add(ce.Message);
                }
            }

            // Listen for changes that may make us dirty
            //
            if (host.GetService(typeof(IComponentChangeService)) is IComponentChangeService cs)
            {
                cs.ComponentChanged += OnComponentChanged;
                cs.ComponentAdded += OnComponentAddedRemoved;
                cs.ComponentRemoved += OnComponentAddedRemoved;
            }

            // Tell the loader host that we're done loading.
            host.EndLoad(root, _errors.Count == 0, _errors);
            // Set last, so the report counts as changed from the moment loading finishes.
            _dirty = true;
        }

        /// <summary>
        /// Detaches the same handlers from whatever change service the host returns now; a
        /// different service instance would leave the originals attached.
        /// </summary>
        public override void Dispose()
        {
            // Toss our event handlers
            //
            if (_host.GetService(typeof(IComponentChangeService)) is IComponentChangeService cs)
            {
                cs.ComponentChanged -= OnComponentChanged;
                cs.ComponentAdded -= OnComponentAddedRemoved;
                cs.ComponentRemoved -= OnComponentAddedRemoved;
            }
        }

        /// <summary>
        /// This is called by the designer when it needs us to save our changes.
        /// </summary>
        public override void Flush()
        {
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
        /// Forwards every request to the host given to BeginLoad.
        /// </summary>
        public object GetService(Type serviceType)
        {
            return _host.GetService(serviceType);
        }

        public IDesignerLoaderHost LoaderHost => _host;

        /// <summary>
        /// Reads the root's RootDesignerSerializerAttribute, resolves the type name before its
        /// first comma through the host and creates that serializer. A Serialize overload taking a
        /// file name is preferred by reflection, with converterFileName passed through; otherwise
        /// the base two-argument Serialize is used. Any missing piece yields null.
        /// </summary>
        public CodeTypeDeclaration GenerateInitializeComponent(string converterFileName)
        {
            IComponent root = _host.RootComponent;
            if (root == null)
            {
                return null;
            }

            var serializeAbsoluteAttribute =
                TypeDescriptor.GetAttributes(root)[typeof(RootDesignerSerializerAttribute)] as
                    RootDesignerSerializerAttribute;
            if (serializeAbsoluteAttribute == null)
            {
                return null;
            }

            Type serializerType =
                _host.GetType(serializeAbsoluteAttribute.SerializerTypeName.Split(',')[0]);
            if (serializerType == null)
            {
                return null;
            }

            if (!(Activator.CreateInstance(serializerType) is CodeDomSerializer serializer))
            {
                return null;
            }

            if (!(_host.GetService(typeof(IDesignerSerializationManager)) is IDesignerSerializationManager
                manager))
            {
                return null;
            }

            MethodInfo method = serializerType.GetMethod("Serialize",
                new Type[] { typeof(IDesignerSerializationManager), typeof(object), typeof(string) });
            if (method != null)
            {
                return method.Invoke(serializer, new object[] { manager, root, converterFileName }) as
                    CodeTypeDeclaration;
            }

            return serializer.Serialize(manager, root) as CodeTypeDeclaration;
        }

        /// <summary>
        /// Only the concrete ResourceService type is accepted, so another IResourceService on the
        /// host gives null.
        /// </summary>
        internal byte[] GenerateResources()
        {
            if (_host.GetService(typeof(IResourceService)) is ResourceService resourceManager)
            {
                return resourceManager.GetResourcesData();
            }

            return null;
        }
    }
}
