/*
 * Description attribute that looks its text up in ExportResources each time Description is read,
 * using the resource name given to the constructor.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Viewer.Win.Internal.Export
{
	[AttributeUsage(AttributeTargets.All)]
	internal class ExportDescriptionRes : DescriptionAttribute
	{
		private readonly string _resourceName;

		internal ExportDescriptionRes(string resourceName)
		{
			_resourceName = resourceName;
		}

		public override string Description => ExportResources.GetResource(_resourceName);
	}
}
