/*
 * Holds the rendering service that the UI measurement classes use for DPI conversions; the
 * constructor rejects null, so derived getters call it without checks.
 */
using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class UIInfoBase
	{
		private readonly IControlRendering _controlRendering;

		protected UIInfoBase(IControlRendering controlRendering)
		{
			if (controlRendering == null)
			{
				throw new System.ArgumentNullException("controlRendering");
			}
			_controlRendering = controlRendering;
		}

		protected IControlRendering ControlRendering
		{
			get { return _controlRendering; }
		}
	}
}
