using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	/// <summary>
	///   Provides a localizable description argument for a component
	///   specifying the Resource file key for the description.
	/// </summary>
	[AttributeUsage(AttributeTargets.All)]
	internal class ExportDescriptionRes : DescriptionAttribute
	{
		/// <summary>
		/// Holds the resource key, not the text itself.
		/// </summary>
		private readonly string _resourceName;

		/// <summary>
		///   Initializes a new instance of the <see cref='ExportDescriptionRes'/> class.
		/// </summary>
		internal ExportDescriptionRes(string description)
		{
			_resourceName = description;
		}

		/// <summary>
		///   Gets the description stored in this attribute.
		/// </summary>
		public override string Description
		{
			get
			{
				// Looked up on every read, so the text follows ExportResources.Culture at the
				// moment the grid asks; an unknown key gives null.
				return ExportResources.ResourceManager.GetString(_resourceName, ExportResources.Culture);
			}
		}
	}}
