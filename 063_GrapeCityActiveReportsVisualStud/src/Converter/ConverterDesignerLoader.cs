/*
 * Loads a SectionReport layout from an XML file into a designer host, then turns the hosted report
 * into CodeDom and resource data. BeginLoad registers serialization, event binding, type
 * resolution, C# code and resource services on the host, creates the root report, reads the layout
 * and passes collected errors to EndLoad instead of throwing them. GenerateInitializeComponent,
 * GenerateResources, GetService and Dispose all read _host, so they need BeginLoad to have run
 * first. DesignerComponentCollection exposes a DesignerHost's sited components and looks them up
 * by name.
 */
using System;
using System.CodeDom;
using System.CodeDom.Compiler;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;
using GrapeCity.ActiveReports.SectionReportModel;
using Microsoft.CSharp;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	[ComVisible(false)]
	public class ConverterDesignerLoader : DesignerLoader, IServiceProvider
	{
		bool _dirty;
		readonly string _fileName;
		List<string> _errors = new List<string>();
		IDesignerLoaderHost _host;
		public IList<string> Errors
		{
			get { return _errors; }
		}
		// The root designer and serializers that SectionReport's attributes name (SOLDENIX.ActiveReports.Design.Win,
		// .Serializer) are built into this one library: their names resolve to it, as in the designer's static constructor.
		static ConverterDesignerLoader()
		{
			AppDomain.CurrentDomain.AssemblyResolve += (sender, e) => e.Name.StartsWith("SOLDENIX.ActiveReports.", StringComparison.Ordinal) ? typeof(ConverterDesignerLoader).Assembly : null;
		}

		public ConverterDesignerLoader(string fileName)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");
			_fileName = fileName;
		}

		public override void BeginLoad(IDesignerLoaderHost host)
		{
			if (host == null)
			{
				throw new ArgumentNullException("SampleDesignerLoader.BeginLoad: Invalid designerLoaderHost.");
			}
			_host = host;
			// A fresh list on each load means Errors holds only the messages from the latest
			// BeginLoad.
			_errors = new List<string>();
			host.AddService(typeof(IDesignerSerializationManager), new DesignerSerializationManager(this));
			host.AddService(typeof(IEventBindingService), new EventBindingService(host));
			host.AddService(typeof(ITypeResolutionService), new TypeResolutionService());
			host.AddService(typeof(CodeDomProvider), new CSharpCodeProvider());
			host.AddService(typeof(IResourceService), new ResourceService());
			
			IComponent rootComponent = null;
			try
			{
				// The created SectionReport becomes host.RootComponent, which is read back below
				// as the report to fill.
				rootComponent = host.CreateComponent(typeof(SectionReport));
			}
			catch (Exception exc)
			{
				_errors.Add(exc.Message);
			}

			if (rootComponent == null)
			{
				// Without a root there is nothing to load into, so the load ends with a null root
				// name and the collected errors.
				host.EndLoad(null, false, _errors);
				return;
			}

			string rootComponentName = rootComponent.Site.Name;

			SectionReport report = host.RootComponent as SectionReport;
			if (_fileName == null)
			{
				if (report != null)
				{
					Section section = host.CreateComponent(typeof(ReportHeader)) as Section;
					report.Sections.Add(section);
					section = host.CreateComponent(typeof(Detail)) as Section;
					report.Sections.Add(section);
					section = host.CreateComponent(typeof(ReportFooter)) as Section;
					report.Sections.Add(section);
				}
			}
			else
			{
				try
				{
					using (FileStream fs = new FileStream(_fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
					{
						// With a byte order mark, detection lets the mark pick the encoding;
						// without one, the text is read as UTF-8 with detection off.
						using (StreamReader reader = Tools.EncodingHelper.IsFileBOMExist(fs) ? new StreamReader(fs, Encoding.UTF8, true) : new StreamReader(fs, new UTF8Encoding(false), false))
						{
							using (XmlReader xr = XmlReader.Create(reader))
							{
								report.LoadLayout(xr);
							}
						}
					}
				}
				catch (Exception exc)
				{
					_errors.Add(exc.Message);
				}
			}

			// Listen for changes so we know if our document is dirty.
			IComponentChangeService cs = host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (cs != null)
			{
				cs.ComponentChanged += OnComponentChanged;
				cs.ComponentAdded += OnComponentAddedRemoved;
				cs.ComponentRemoved += OnComponentAddedRemoved;
			}

			// Success is reported only when no step added an error; for example, malformed XML
			// adds one message from LoadLayout, so EndLoad receives false.
			host.EndLoad(rootComponentName, _errors.Count == 0, _errors);
			// The document counts as changed right after loading, even before any change event
			// arrives.
			_dirty = true;
		}

		public override void Dispose()
		{
			// Detach Change notifications so we don't leak. 
			IComponentChangeService cs = _host.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (cs != null)
			{
				cs.ComponentChanged -= OnComponentChanged;
				cs.ComponentAdded -= OnComponentAddedRemoved;
				cs.ComponentRemoved -= OnComponentAddedRemoved;
			}

		}

		public override void Flush()
		{
			if (_dirty)
			{
			}
		}

		void OnComponentChanged(object sender, ComponentChangedEventArgs ce)
		{
			_dirty = true;
		}

		void OnComponentAddedRemoved(object sender, ComponentEventArgs ce)
		{
			_dirty = true;
		}

		public object GetService(Type serviceType)
		{
			return _host.GetService(serviceType);
		}

		public IDesignerLoaderHost LoaderHost
		{
			get { return _host; }
		}

		/// <summary>
		/// The resolver is attached only while the action runs, and the finally block detaches it
		/// even when the action throws.
		/// </summary>
		public static CodeTypeDeclaration SafeInvoke(Func<CodeTypeDeclaration> action)
		{
			AppDomain.CurrentDomain.AssemblyResolve += OnAssemblyResolve;
			try
			{
				return action();
			}
			finally
			{
				AppDomain.CurrentDomain.AssemblyResolve -= OnAssemblyResolve;
			}
		}

		/// <summary>
		/// Only assemblies already loaded in the domain can match, by full name ignoring case; null
		/// lets resolution fail as usual.
		/// </summary>
		static Assembly OnAssemblyResolve(object sender, ResolveEventArgs args)
		{
			AssemblyName requested = new AssemblyName(args.Name);
			return AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => string.Equals(a.FullName, requested.FullName, StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// Returns null at the first missing piece: root, serializer attribute, loadable serializer
		/// type or serialization manager. A three-argument Serialize overload receives
		/// converterFileName; otherwise the base two-argument Serialize is used.
		/// </summary>
		public CodeTypeDeclaration GenerateInitializeComponent(string converterFileName)
		{
			IComponent root = _host.RootComponent;
			if (root == null) return null;
			RootDesignerSerializerAttribute serializerAttribute =
								TypeDescriptor.GetAttributes(root)[typeof(RootDesignerSerializerAttribute)] as RootDesignerSerializerAttribute;
			if (serializerAttribute == null) return null;
			return SafeInvoke(() =>
			{
				Type serializerType = System.Type.GetType(serializerAttribute.SerializerTypeName, false);
				if (serializerType == null) return null;
				CodeDomSerializer serializer = Activator.CreateInstance(serializerType) as CodeDomSerializer;
				if (serializer == null) return null;
				IDesignerSerializationManager srzManager = _host.GetService(typeof(IDesignerSerializationManager)) as IDesignerSerializationManager;
				if (srzManager == null) return null;
				MethodInfo method = serializerType.GetMethod("Serialize", new[] { typeof(IDesignerSerializationManager), typeof(object), typeof(string) });
				if (method != null)
				{
					return method.Invoke(serializer, new object[] { srzManager, root, converterFileName }) as CodeTypeDeclaration;
				}
				return serializer.Serialize(srzManager, root) as CodeTypeDeclaration;
			});
		}

		/// <summary>
		/// Returns null when the host's IResourceService is not this ResourceService type.
		/// </summary>
		public byte[] GenerateResources()
		{
			ResourceService srvRESrv = _host.GetService(typeof(IResourceService)) as ResourceService;
			if (srvRESrv != null) return srvRESrv.GetResourcesData();
			else return null;
		}
	}

	internal class DesignerComponentCollection : ComponentCollection
	{
		readonly DesignerHost _host;
		/// <summary>
		/// The base starts empty; the constructor then copies the components of the host's sites as
		/// they are at this moment.
		/// </summary>
		internal DesignerComponentCollection(DesignerHost host) : base(new IComponent[0])
		{
			_host = host;
			if (_host.Sites != null)
			{
				foreach (ISite site in _host.Sites.Values)
				{
					this.InnerList.Add(site.Component);
				}
			}
		}

		/// <summary>
		/// An empty name yields the root component; a null name, or a name with no site, yields
		/// null.
		/// </summary>
		public override IComponent this[string name]
		{
			get
			{
				if (name == null)
					return null;
				if (name.Length == 0)
					return _host.RootComponent;
				if (_host.Sites.Count == 0)
					return null;
				_host.Sites.TryGetValue(name, out var site);
				if (site != null)
					return site.Component;
				return null;
			}
		}

		/// <summary>
		/// After construction, the list changes only through Add, Remove and Clear.
		/// </summary>
		internal void Add(ISite site)
		{
			this.InnerList.Add(site.Component);
		}

		internal void Clear()
		{
			this.InnerList.Clear();
		}

		internal void Remove(ISite site)
		{
			this.InnerList.Remove(site.Component);
		}
	}
}
