/*
 * Target that reports whether it accepts drops and adds a data set at a design location.
 */
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers
{
	internal interface IDataSetItemDropHost
	{
		void Add(IDataSet dataSet, DesignPoint location);
		bool CanAccept();
	}
}
