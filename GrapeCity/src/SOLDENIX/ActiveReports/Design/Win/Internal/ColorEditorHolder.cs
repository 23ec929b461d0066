/*
 * Creates a single ColorEditor when the holder is built and returns that same instance from Editor
 * on every read.
 */
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal sealed class ColorEditorHolder : IColorEditorProvider
	{
		private readonly ColorEditor _editor;

		public ColorEditorHolder()
		{
			_editor = new ColorEditor();
		}

		public ColorEditor Editor
		{
			get { return _editor; }
		}
	}
}
