using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl.Themes;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Resource locator implementation. Uses the runtime processing unit instance service provider
	/// and a set of stream locators to locate a resource and retrieve its stream.
	/// </summary>
	public sealed class DefaultResourceLocator : ResourceLocator
	{
		/// <summary>
		/// Supported URI schemas by the DefaultResourceLocator.
		/// </summary>
		public static readonly string UriSchemeData = "data";
		/// <summary>
		/// The URI scheme assembly resource
		/// </summary>
		public static readonly string UriSchemeAssemblyResource = "res";
		/// <summary>
		/// The URI scheme theme item
		/// </summary>
		public static readonly string UriSchemeThemeItem = "theme";
		/// <summary>
		/// The URI scheme embedded image
		/// </summary>
		public static readonly string UriSchemeEmbeddedImage = "embeddedimage";
		private ConcurrentDictionary<string, ResourceLocator> subreportResourceLocators;

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultResourceLocator"/> class.
		/// </summary>
		public DefaultResourceLocator()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultResourceLocator"/> class.
		/// </summary>
		public DefaultResourceLocator(Uri baseUri)
		{
			this.BaseUri = baseUri;
		}

		internal Uri MasterReportUri { get; set; }

		#region ResourceLocator overrides

		/// <overloads>
		/// <summary>
		/// Gets the resource and retrieves its URI.
		/// </summary>
		/// <returns></returns>
		/// </overloads>
		/// <summary>
		/// Gets the resource and retrieves its URI.
		/// </summary>
		/// <param name="resourceInfo">The resource info.</param>
		/// <param name="serviceProvider">The service provider.</param>
		/// <returns>
		/// <see cref="Resource"/> which is constructed using retrieved resource's URI and stream.
		/// </returns>
		/// <remarks>
		/// The specified name can contain only a path information. In that case mentioned above
		/// absolute URI is generated using this path and a current processing unit culture.
		/// Otherwise the name is considered to be an actual absolute URI.
		/// Retrieved resource's URI is constructed based on the locator base Uri and the resource's name anyway.
		/// </remarks>
		public override Resource GetResource(ResourceInfo resourceInfo, IServiceProvider serviceProvider)
		{
			if (resourceInfo.Name != null && resourceInfo.Name.StartsWith("data:"))
			{
				var stm = StreamManager.GetDataUri(resourceInfo.Name);
				return new Resource(stm, null);
			}

			Uri uri = this.GetFullUri(resourceInfo.Name);
			if (uri == null)
			{
				return new Resource();
			}
			else
			{
				Uri parentUri = GetParentUri(uri);
				return new Resource(StreamManager.GetStream(uri.Scheme, uri, serviceProvider ?? this.ServiceProvider), parentUri);
			}
		}

		/// <summary>
		/// Gets the resource and retrieves its URI.
		/// </summary>
		/// <param name="resourceInfo">The resource info.</param>
		/// <returns>
		/// <see cref="Resource"/> which is constructed using retrieved resource's URI and stream.
		/// </returns>
		/// <remarks>
		/// The specified name can contain only a path information. In that case mentioned above
		/// absolute URI is generated using this path and a current processing unit culture.
		/// Otherwise the name is considered to be an actual absolute URI.
		/// Retrieved resource's URI is constructed based on the locator base Uri and the resource's name anyway.
		/// </remarks>
		public override Resource GetResource(ResourceInfo resourceInfo)
		{
			return GetResource(resourceInfo, ServiceProvider);
		}

		/// <inheritdoc/>
		public override ResourceLocator Fork(string subreportName)
		{
			if (subreportResourceLocators == null)
			{
				subreportResourceLocators = new ConcurrentDictionary<string, ResourceLocator>();
			}
			var newlocator = new DefaultResourceLocator
			{
				MasterReportUri = MasterReportUri,
			};
			if (BaseUri != null)
				newlocator.BaseUri = BaseUri;
			return subreportResourceLocators.GetOrAdd(subreportName, newlocator);
		}

		/// <inheritdoc/>
		public override ResourceLocator Fork(Uri uri)
		{
			if (subreportResourceLocators == null)
			{
#pragma warning disable S6781
				subreportResourceLocators = new ConcurrentDictionary<string, ResourceLocator>();
#pragma warning restore S6781
			}
			var newlocator = new DefaultResourceLocator
			{
				MasterReportUri = MasterReportUri,
			};
			if (uri != null)
			{
				if (uri.IsAbsoluteUri)
				{
					newlocator.BaseUri = uri;
				}
				else if (this.BaseUri != null)
				{
					// ReSharper disable once AssignNullToNotNullAttribute
					newlocator.BaseUri = new Uri(Path.GetDirectoryName(new Uri(this.BaseUri.LocalPath + uri, UriKind.Absolute).LocalPath) + "/");
				}
			}

			return subreportResourceLocators.GetOrAdd(uri != null ? uri.ToString() : string.Empty, newlocator);
		}

		#endregion

		#region Private methods

		private Uri GetFullUri(string resourceName)
		{
			if (string.IsNullOrEmpty(resourceName))
				throw new ArgumentNullException(Rdl.AssemblyResources.Resources.bput, "resourceName");
			try
			{
				if (BaseUri == null)
					return new Uri(resourceName);
				Uri uri = new Uri(BaseUri, resourceName);
				if (!File.Exists(uri.LocalPath) && MasterReportUri != null)
					uri = new Uri(MasterReportUri, resourceName);
				return uri;
			}
			catch (UriFormatException)
			{
				return null;
			}
		}

		private static Uri GetParentUri(Uri uri)
		{
			if (uri == null)
			{
				return null;
			}

			string fileName;
			try
			{
				fileName = Path.GetFileName(uri.LocalPath);
			}
			catch (ArgumentException)
			{
				return null;
			}

			if (fileName.Length == 0)
			{
				return null;
			}

			var parentString = uri.ToString().Replace(fileName, string.Empty);
			if (parentString == uri.Scheme + ":")
			{
				return null;
			}

			return new Uri(parentString);
		}

		private static class StreamManager
		{
			private static readonly object LockObject = new object();
			private static readonly Dictionary<string, Func<StreamLocator>> StreamLocatorCtrs = new Dictionary<string, Func<StreamLocator>>
			{
				{Uri.UriSchemeFile, () => new FileStreamLocator()},
				{Uri.UriSchemeHttp, () => new HttpStreamLocator()},
				{Uri.UriSchemeHttps, () => new HttpStreamLocator()},
				{UriSchemeData, () => new DataStreamLocator()},
				{UriSchemeAssemblyResource, () => new AssemblyResourceStreamLocator()},
				{UriSchemeThemeItem, () => new ThemeItemStreamLocator()},
				{UriSchemeEmbeddedImage, () => new EmbeddedImageStreamLocator()},
			};
			private static readonly Dictionary<string, StreamLocator> StreamLocators = new Dictionary<string, StreamLocator>();

			public static Stream GetStream(string uriScheme, Uri uri, IServiceProvider serviceProvider)
			{
				StreamLocator streamLocator = GetStreamLocatorByScheme(uriScheme);
				try
				{
					if (streamLocator == null)
						throw new InvalidOperationException(Rdl.AssemblyResources.Resources.bpvv);
					return streamLocator.GetStream(uri, serviceProvider);
				}
				catch (InvalidOperationException)
				{
					return null;
				}
		}

			private static StreamLocator GetStreamLocatorByScheme(string uriScheme)
			{
				if (StreamLocators.ContainsKey(uriScheme))
				{
					return StreamLocators[uriScheme];
				}

				if (!StreamLocatorCtrs.ContainsKey(uriScheme))
				{
					return null;
				}

				lock (LockObject)
				{
					if (StreamLocators.ContainsKey(uriScheme))
					{
						return StreamLocators[uriScheme];
					}

					var sl = StreamLocatorCtrs[uriScheme]();
					StreamLocators.Add(uriScheme, sl);
					return sl;
				}
			}

			public static Stream GetDataUri(string uriValue)
			{
				var idxbase64 = uriValue.IndexOf(',');
				if (idxbase64 < 0 || !uriValue.Substring(0, idxbase64).EndsWith("base64"))
					return null;
				string base64Data = uriValue.Substring(idxbase64 + 1);
				return new MemoryStream(Convert.FromBase64String(base64Data));
			}

			private abstract class StreamLocator
			{
				protected abstract bool CheckUriValue(string uriValue);
				protected abstract Stream GetStream(string uriValue, IServiceProvider serviceProvider);

				protected virtual string GetUriValue(Uri uri)
				{
					int pos = (uri.Scheme.Length + 1);
					string urifull = uri.ToString();
					if (urifull.Length <= pos)
						return string.Empty;

					return urifull.Substring(pos);
				}

				public Stream GetStream(Uri uri, IServiceProvider serviceProvider)
				{
					string uriValue = GetUriValue(uri);
					if (!CheckUriValue(uriValue))
						return null;

					return this.GetStream(uriValue, serviceProvider);
				}

				protected static T GetService<T>(IServiceProvider serviceProvider) where T : class
				{
					Type descriptorType = typeof(T);
					if (serviceProvider == null)
					{
						return null;
					}

					object data = serviceProvider.GetService(descriptorType);
					return data as T;
				}
			}

			private sealed class FileStreamLocator : StreamLocator
			{
				protected override string GetUriValue(Uri uri)
				{
					return uri.LocalPath;
				}

				protected override bool CheckUriValue(string uriValue)
				{
					if (!File.Exists(uriValue))
						return false;

					if (!HasFileAccess(uriValue))
						return false;

					return true;
				}

				protected override Stream GetStream(string fileName, IServiceProvider serviceProvider)
				{
					FileStream inputStream = null;
					try
					{
						inputStream = GetFileStream(fileName);
						if (inputStream == null)
							return null;

						MemoryStream outputStream = new MemoryStream();

						inputStream.CopyTo(outputStream);
						outputStream.Position = 0;

						return outputStream;
					}
					finally
					{
						if (inputStream != null)
							inputStream.Close();
					}
				}

				private static bool HasFileAccess(string path)
				{
					try
					{
						var perm = new FileIOPermission(FileIOPermissionAccess.Read, path);
						perm.Demand();
						return true;
					}
					catch (SecurityException)
					{
						return false;
					}
				}

				private static FileStream GetFileStream(string fileName)
				{
					try
					{
						FileStream inputStream = new FileStream(fileName, FileMode.Open,
							FileAccess.Read, FileShare.ReadWrite);
						return inputStream;
					}
					catch (IOException)
					{
						return null;
					}
					catch (UnauthorizedAccessException)
					{
						return null;
					}
				}
			}

			private sealed class HttpStreamLocator : StreamLocator
			{
				protected override string GetUriValue(Uri uri)
				{
					return uri.AbsoluteUri;
				}

				protected override bool CheckUriValue(string uriValue)
				{
					return HasWebAccess(uriValue);
				}

				protected override Stream GetStream(string url, IServiceProvider serviceProvider)
				{
					Stream outputStream = new MemoryStream();
					try
					{
						WebClient wc = new WebClient();

						byte[] data = wc.DownloadData(url);
						outputStream.Write(data, 0, data.Length);
						outputStream.Position = 0;
					}
					catch (WebException)
					{
						outputStream = null;
					}

					return outputStream;
				}

				private static bool HasWebAccess(string url)
				{
					try
					{
						var perm = new WebPermission(NetworkAccess.Connect, url);
						perm.Demand();
						return true;
					}
					catch (SecurityException)
					{
						return false;
					}
				}
			}

			private sealed class AssemblyResourceStreamLocator : StreamLocator
			{
				protected override bool CheckUriValue(string uriValue)
				{
					if (uriValue.IndexOf('/') == -1)
						return false;

					return true;
				}

				protected override Stream GetStream(string path, IServiceProvider serviceProvider)
				{
					Stream outputStream = null;

					int pos = path.IndexOf('/');
					string assemblyName = path.Substring(0, pos);
					string resourceName = path.Substring(pos + 1);

					try
					{
						Assembly assemblyObj = Assembly.Load(assemblyName);
						outputStream =
							assemblyObj.GetManifestResourceStream(resourceName);
					}
					catch (ArgumentException)
					{
					}
					catch (FileNotFoundException)
					{
					}
					catch (FileLoadException)
					{
					}
					catch (BadImageFormatException)
					{
					}

					return outputStream;
				}
			}

			private sealed class ThemeItemStreamLocator : StreamLocator
			{
				protected override bool CheckUriValue(string uriValue)
				{
					return !string.IsNullOrEmpty(uriValue);
				}

				protected override Stream GetStream(string imageName, IServiceProvider serviceProvider)
				{
					var theme = GetService<ITheme>(serviceProvider);
					if (theme == null)
						return null;

					var image = theme.Theme.Images[imageName];
					if (image == null || image.ImageData == null)
						return null;

					return new MemoryStream(image.ImageData);
				}
			}

			private sealed class EmbeddedImageStreamLocator : StreamLocator
			{
				protected override bool CheckUriValue(string uriValue)
				{
					return !string.IsNullOrEmpty(uriValue);
				}

				protected override Stream GetStream(string imageName, IServiceProvider serviceProvider)
				{
					var rep = GetService<Report>(serviceProvider);
					if (rep == null)
					{
						throw new Exception("Could not get embedded resource.");
					}

					var eis = rep.EmbeddedImages;
					if (eis == null)
						return null;
					for (int i = 0; i < eis.Count; i++)
					{
						var emb = eis[i];
						if (emb != null && string.Compare(emb.Name, imageName, true, System.Globalization.CultureInfo.InvariantCulture) == 0)
							return new MemoryStream(Convert.FromBase64String(emb.ImageData));
					}

					return null;
				}
			}

			private sealed class DataStreamLocator : StreamLocator
			{
				protected override bool CheckUriValue(string uriValue)
				{
					if (string.IsNullOrEmpty(uriValue))
						return false;
					var idxbase64 = uriValue.IndexOf(',');
					if (idxbase64 < 0)
						return false;
					string mime = uriValue.Substring(0, idxbase64);
					if (!mime.EndsWith("base64"))
						return false;
					return true;
				}
				protected override Stream GetStream(string uriValue, IServiceProvider serviceProvider)
				{
					return StreamManager.GetDataUri(uriValue);
				}
			}
		}

		#endregion
	}
}
