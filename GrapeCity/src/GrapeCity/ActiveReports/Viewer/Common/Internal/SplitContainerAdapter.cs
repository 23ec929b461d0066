/*
 * Keeps an int in step with a SplitContainer's splitter position: moving the splitter reports the
 * new SplitterDistance, and setting a value moves the splitter to it.
 */
using System.Windows.Forms;

namespace GrapeCity.ActiveReports.Viewer.Common.Internal
{
	/// <summary>
	/// Represents properties/events adapter for the <see cref="SplitContainer"/> control.
	/// </summary>
	public class SplitContainerAdapter : ControlAdapter<int>
	{
		private readonly SplitContainer _splitContainer;

		public SplitContainerAdapter(SplitContainer splitContainer)
		{
			_splitContainer = splitContainer;

			_splitContainer.SplitterMoved += SplitContainer_SplitterMoved;
		}

		private void SplitContainer_SplitterMoved(object sender, SplitterEventArgs e)
		{
			OnContentChanged(_splitContainer.SplitterDistance);
		}

		/// <summary>
		/// Assigns the distance directly, without first comparing it with the current one.
		/// </summary>
		protected override void SetValueImpl(int value)
		{
			_splitContainer.SplitterDistance = value;
		}

		public override void Dispose()
		{
			// Detaching the handler stops later splitter moves from reaching this adapter.
			_splitContainer.SplitterMoved -= SplitContainer_SplitterMoved;
		}
	}
}
