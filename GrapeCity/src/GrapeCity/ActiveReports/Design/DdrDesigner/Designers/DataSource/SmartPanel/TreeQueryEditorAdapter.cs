/*
 * Wraps a TreeQueryEditorControl as a boolean ControlAdapter whose value is the control's
 * MultiDatasetsEnabled flag. Setting the value writes through only when it differs, and disposing
 * the adapter also disposes the wrapped control.
 */
using GrapeCity.ActiveReports.Viewer.Common.Internal;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal class TreeQueryEditorAdapter: ControlAdapter<bool>
	{
		internal TreeQueryEditorAdapter(TreeQueryEditorControl treeQueryEditorControl)
		{
			_treeQueryEditorControl = treeQueryEditorControl;
		}



		public override void Dispose()
		{
			_treeQueryEditorControl.Dispose();
		}

		protected override void SetValueImpl(bool value)
		{
			if (_treeQueryEditorControl.MultiDatasetsEnabled.Equals(value))
			{
				return;
			}

			_treeQueryEditorControl.MultiDatasetsEnabled = value;
		}

		private readonly TreeQueryEditorControl _treeQueryEditorControl;
	}
}
