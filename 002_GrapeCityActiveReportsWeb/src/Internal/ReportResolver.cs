/*
 * Turns a located resource into a loaded report object. ResolveReport chooses a loader by the
 * lowercased extension of CleanPath: RDL-family text goes through PersistenceFilter, .rpx XML
 * becomes a SectionReport, .rdf becomes a SectionDocument and .rdlx-snap becomes a verified
 * ReportSnapshot. If there is no stream or the extension is not matched, FileName is tried as a
 * type name, and an instance is returned only if that type derives from SectionReport.
 * GetResourceLocator maps the kind of resource to a locator, so that a loaded report can find
 * related resources next to where it came from.
 */
using GrapeCity.ActiveReports.Rdl.Persistence;
using GrapeCity.ActiveReports.Web.Internal;
using System;
using System.Diagnostics.CodeAnalysis;
using GrapeCity.ActiveReports.Document;
using GrapeCity.ActiveReports.Core.Rendering.Data;
using System.Xml;

namespace GrapeCity.ActiveReports.Web.Internal
	{
	internal class ReportResolver
		{
		private readonly ResourceLocator2 _streamResolver;

		public ReportResolver(ResourceLocator2 streamResolver)
			{
			_streamResolver = streamResolver;
			}

		public object ResolveReport()
			{
			using (var stream = _streamResolver.GetStream())
				{
				var resourceName = _streamResolver.CleanPath;

				if (stream != null)
					{
					// Lowercasing lets "Sales.RDLX" match ".rdlx", and GetExtension keeps the
					// whole last suffix, so "a.rdlx-master" gives ".rdlx-master".
					var ext = System.IO.Path.GetExtension(resourceName)?.ToLowerInvariant();

					switch (ext)
						{
						case ".rdlx":
						case ".rdlx-master":
						case ".rdl":
							{
							using (var txtReader = new System.IO.StreamReader(stream))
								{
								var locator = GetResourceLocator(_streamResolver);
								return PersistenceFilter.Load(txtReader, locator, true);

								}
							}
						case ".rpx":
							var report = new SectionReport();
							// With DTD processing prohibited, layout XML that contains a DTD makes
							// the reader throw.
							var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit };
							using (var reader = XmlReader.Create(stream, settings))
								report.LoadLayout(reader);
							report.ResourceLocator = GetResourceLocator(_streamResolver);
							return report;
						case ".rdf":
							var rdfDocument = new SectionDocument();
							rdfDocument.Load(stream);
							return rdfDocument;
						case ".rdlx-snap":
							return LoadSnapshot(stream);
						default:
							break;
						}
					}

				// Reached when the stream is null or its extension matched no case.
				var type = GetAssemblyType(_streamResolver.FileName);
				if (type != null && typeof(SectionReport).IsAssignableFrom(type) && Activator.CreateInstance(type) is SectionReport reportInstance)
					return reportInstance;

				throw new ReportNotFoundException(resourceName);
				}
			}

		private ReportSnapshot LoadSnapshot(System.IO.Stream stream)
			{
			var snapshot = ReportSnapshot.Load(stream);
			// Snapshots newer than version 1 are rejected before their signature is checked.
			if (snapshot.Version > 1)
				throw SnapshotException.SnapshotHighVersion();
			// An exception from Verify and a false result both end in the invalid-signature
			// exception.
			try
				{
				if (snapshot.Verify())
					return snapshot;
				}
			catch
				{
				}
			throw SnapshotException.InvalidSnapshotDigitalSignature();
			}

		private static Type GetAssemblyType(string resourceName)
			{
			// The lookup is case-insensitive and does not throw. If it finds nothing, each loaded
			// assembly is searched, and the first match wins.
			Type result = System.Web.Compilation.BuildManager.GetType(resourceName, false, true);
			if (result != null)
				return result;
			//if BuildManager failed to find the type, search the loaded assemblies
			foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
				{
				result = assembly.GetType(resourceName, false, true);
				if (result != null)
					return result;
				}

			return null;
			}

		[SuppressMessage("Microsoft.Maintainability", "CA1502")]
		private static ResourceLocator GetResourceLocator(ResourceLocator2 res)
			{
			switch (res)
				{
				case FileResource sr:

					// The trailing "/" marks the folder as a base, so for "C:\r\a.rdlx" the base
					// is "C:\r/".
					return new DefaultResourceLocator(new Uri(System.IO.Path.GetDirectoryName(sr.FullPath) + "/"));
				case AssemblyResource rs:
					return new AssemblyResourceLocator(rs.AssemblyWithResource);
				case LinkResource rf:
					return new FolderResourceLocator(rf.FolderName);
				default:
					// Returns null for any other resource kind, so the report gets no locator.
					return null;
				}
			}

		private class AssemblyResourceLocator : ResourceLocator
			{
			private readonly System.Reflection.Assembly _assembly;

			public AssemblyResourceLocator(System.Reflection.Assembly assemblyWithResource)
				{
				_assembly = assemblyWithResource;
				}

			public override Resource GetResource(ResourceInfo resourceInfo)
				{
				// The embedded name is the assembly name plus "." plus the resource name, so "Lib"
				// and "logo.png" give "Lib.logo.png".
				var factory = new AssemblyResource(_assembly.GetName().Name + "." + resourceInfo.Name, _assembly);
				var stream = factory.GetStream();
				if (stream != null)
					{
					return new Resource(stream, new Uri(resourceInfo.Name, UriKind.RelativeOrAbsolute));
					}

				// If the resource is not embedded, a file-based default locator is used instead.
				return new DefaultResourceLocator(new Uri("file://", UriKind.RelativeOrAbsolute))
					.GetResource(resourceInfo);
				}
			}

		private class FolderResourceLocator : ResourceLocator
			{
			private readonly string _baseUri;

			public FolderResourceLocator(string baseUri)
				{
				_baseUri = baseUri;
				}

			public override Resource GetResource(ResourceInfo resourceInfo)
				{
				// The name is appended directly, so _baseUri must already end with a separator.
				using (var stream = new LinkResource(_baseUri + resourceInfo.Name).GetStream())
					{
					if (stream != null)
						{
						// The data is copied because the source stream is disposed when the using
						// block ends. Rewinding makes the returned Resource read from the start.
						var ms = new System.IO.MemoryStream();
						stream.CopyTo(ms);
						ms.Position = 0;
						return new Resource(ms, new Uri(resourceInfo.Name, UriKind.RelativeOrAbsolute));
						}

					return new DefaultResourceLocator(new Uri("file://", UriKind.RelativeOrAbsolute))
						.GetResource(resourceInfo);
					}
				}
			}
		}
	}
