/*
 * Exposes a map data region's DataSetName as a designer property that carries a
 * DataSetNameConverter type converter.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	using System.ComponentModel;
	using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
	using GrapeCity.ActiveReports.PageReportModel;

	internal class DataRegionDesigner : ItemDesignerBase, IItemDesigner<MapDataRegion>
	{
		public DataRegionDesigner(MapDataRegion region)
		{
			// This assigns the typed Component declared below, which hides the base one, so the
			// base class's Component is not set here.
			Component = region;
			DataSetNameProperty = AddProperty(region, d => d.DataSetName, new TypeConverterAttribute(typeof(DataSetNameConverter)));
		}

		public PropertyDescriptor DataSetNameProperty { get; private set; }

		[Browsable(false)]
		public new MapDataRegion Component { get; private set; }
	}
}
