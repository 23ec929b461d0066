using System;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Located resource.
	/// </summary>
	public abstract class ResourceLocator
	{
		private Uri _baseUri;

		/// <summary>
		/// Locates the specified resource and retrieves its information (Name or Uri).
		/// </summary>
		/// <param name="resourceInfo">The information about requested resource.</param>
		/// <returns>The resource.</returns>
		public abstract Resource GetResource(ResourceInfo resourceInfo);

		/// <summary>
		/// Gets or sets the service provider.
		/// </summary>
		public IServiceProvider ServiceProvider { get; set; }

		/// <summary>
		/// Gets or sets the base URI.
		/// </summary>
		/// <value>The base URI.</value>
		public Uri BaseUri
		{
			get { return _baseUri; }
			set
			{
				if (value == null)
					throw new ArgumentException("Base Uri can not be null", "value");
				_baseUri = value;
			}
		}

		/// <summary>
		/// Forks the specified subreport name.
		/// </summary>
		/// <param name="subreportName">Name of the subreport.</param>
		/// <returns>The fork.</returns>
		public virtual ResourceLocator Fork(string subreportName)
		{
			return this;
		}

		/// <summary>
		/// Forks the specified uri.
		/// </summary>
		/// <param name="uri">The uri.</param>
		/// <returns>The fork.</returns>
		public virtual ResourceLocator Fork(Uri uri)
		{
			return this;
		}

		/// <summary>
		/// Gets the resource.
		/// </summary>
		/// <param name="resourceInfo">The resource info.</param>
		/// <param name="serviceProvider">The service provider.</param>
		/// <returns>The resource.</returns>
		public virtual Resource GetResource(ResourceInfo resourceInfo, IServiceProvider serviceProvider)
		{
			Resource resource;
			lock (this)
			{
				IServiceProvider oldProvider = this.ServiceProvider;

				this.ServiceProvider = serviceProvider;
				resource = GetResource(resourceInfo);

				this.ServiceProvider = oldProvider;
			}

			return resource;
		}
	}
}
