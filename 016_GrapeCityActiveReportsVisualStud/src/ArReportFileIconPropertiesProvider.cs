/*
 * Picks the Solution Explorer icon for report files in CPS projects. The project system calls
 * CalculatePropertyValues for each tree node, and only nodes carrying the flag bit ReportItemFlag
 * are considered. For those nodes, the file extension selects one of two image monikers from the
 * package's icon set, and the chosen moniker is written back into the passed property values.
 */
using System;
using System.ComponentModel.Composition;
using Microsoft.VisualStudio.Imaging.Interop;
using Microsoft.VisualStudio.ProjectSystem;

namespace GrapeCity.ActiveReports.VisualStudio
{
	[Export(typeof(IProjectTreePropertiesProvider))]
	[AppliesTo("CPS")]
	[Order(21)]
	public class ArReportFileIconPropertiesProvider : IProjectTreePropertiesProvider
	{
		private const ProjectTreeFlags.Common ReportItemFlag = (ProjectTreeFlags.Common)128;

		/// <summary>
		/// A new moniker is built on each read; Guid names the image set and Id selects the image
		/// within it.
		/// </summary>
		private ImageMoniker RdlxMoniker => new ImageMoniker
		{
			Guid = GuidList.guidIconMoniker,
			Id = 32
		};

		private ImageMoniker RpxMoniker => new ImageMoniker
		{
			Guid = GuidList.guidIconMoniker,
			Id = 33
		};

		public void CalculatePropertyValues(IProjectTreeCustomizablePropertyContext context, IProjectTreeCustomizablePropertyValues properties)
		{
			if (properties.Flags.Contains(ReportItemFlag))
			{
				// Suffix matching ignores case, so "A.RDLX" and "b.rdlx-styles" both get the first
				// icon; a flagged item with any other extension keeps its existing icon.
				if (context.ItemName.EndsWith(".rdlx", StringComparison.OrdinalIgnoreCase) || context.ItemName.EndsWith(".rdlx-master", StringComparison.OrdinalIgnoreCase) || context.ItemName.EndsWith(".rdlx-styles", StringComparison.OrdinalIgnoreCase))
				{
					properties.Icon = RdlxMoniker.ToProjectSystemType();
				}
				if (context.ItemName.EndsWith(".rpx", StringComparison.OrdinalIgnoreCase))
				{
					properties.Icon = RpxMoniker.ToProjectSystemType();
				}
			}
		}
	}
}
