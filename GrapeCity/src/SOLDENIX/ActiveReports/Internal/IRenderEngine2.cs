using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.Layout;
using GrapeCity.ActiveReports.Internal;


/// <summary>
/// Engine Interface Definition for the new layout engine
/// </summary>

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// The main Engine inteface. The GenericEngine for the RTF like SectionsLayoutEngine
	/// and non rtf sections engine have been devised.
	/// </summary>
	internal interface IRenderEngine2
	{
		/// <summary>
		/// Called by AR's report to initialize the layout engine in SHARE.DLL with crfiticial parameter settings
		/// </summary>
		bool SE_Initialize(object pr, string textFormulaEvaltr, string summaryFormulaEvaltr, float unitsPerCm, float pageWidth, float pageHeight, float leftMargin);
		/// <summary>
		/// Called when AR needs to render a layout page
		/// <param name="aRptPage">A-R page that must be rendered</param>
		/// <param name="executionMode">execution mode</param>
		/// <exception cref="Exception">Any exceptions are passed off to AR to be proccessed later in precesses</exception>
		void RenderPage(Page aRptPage, float xLeftMargin, float yTopMargin, float fPageWidth, float fPageHeight, ExecMode executionMode, ref ExecStatus execStatus);
		/// <summary>
		/// Used to query the layout time
		/// </summary>
		float SE_QueryPos();
		/// <summary>
		/// Shutdown the layout engine, clears out all used memory, performs cleanup, sends caches
		/// </summary>
		void SE_Shutdown();
		/// <summary>
		/// Sets the execution ID
		/// </summary>
		/// <param name="RootID">The master response</param>
		/// <param name="ChildID">Any declarative responses</param>
		void SE_SetExecID(uint RootID, uint ChildID);
		/// <summary>
		/// Clears the memory for the current event
		/// </summary>
		/// <param name="iExecId">The event id</param>
		void SE_Cleanup(uint iExecId);
		/// <summary>
		/// Sets the record source
		/// </summary>
		/// <param name="pReportSource">Sets the recordsoure for the sub section report</param>
		void SE_SetRecordSource(object pReportSource);
		/// <summary>
		/// Returns all parameter settings
		/// </summary>
		object SE_GetParams();
	}
}
