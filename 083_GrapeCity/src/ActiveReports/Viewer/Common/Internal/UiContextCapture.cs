using System.Threading;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Captures the synchronization context of the thread that creates a binding (written from its caller,
	/// BindingExtensions), so that changes raised on other threads are posted back to it.
	/// </summary>
	internal static class UiContextCapture
	{
		/// <summary>
		/// The calling thread's context, or null where the thread has none.
		/// </summary>
		public static SynchronizationContext Capture()
		{
			return SynchronizationContext.Current;
		}
	}
}
