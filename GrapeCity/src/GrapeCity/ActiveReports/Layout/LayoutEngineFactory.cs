using GrapeCity.ActiveReports.Extensibility.Layout;
using GrapeCity.ActiveReports.Core.Rendering.Internal;

namespace GrapeCity.ActiveReports.Layout
{
	/// <summary>
	/// Layout engine factory.
	/// </summary>
	public sealed class LayoutEngineFactory : ILayoutEngineFactory
	{
		/// <summary>
		/// The interface and static callers both get a fresh engine on every call.
		/// </summary>
		ILayoutEngine ILayoutEngineFactory.GetLayoutEngine()
		{
			return GetLayoutEngine();
		}

		/// <summary>
		/// Gets layout engine.
		/// </summary>
		public static ILayoutEngine GetLayoutEngine()
		{
			return new ReportLayoutEngine();
		}
	}
}
