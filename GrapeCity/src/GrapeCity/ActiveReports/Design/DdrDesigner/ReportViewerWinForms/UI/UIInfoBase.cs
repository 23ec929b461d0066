/*
 * Base for UI info classes, holding the required IControlRendering that subclasses use for drawing
 * and unit conversion; passing null throws ArgumentNullException.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	public abstract class UIInfoBase
	{
		private readonly IControlRendering _controlRendering;

		protected UIInfoBase(IControlRendering controlRendering)
		{
			if (controlRendering == null)
			{
				throw new ArgumentNullException("controlRendering");
			}

			_controlRendering = controlRendering;
		}

		protected IControlRendering ControlRendering => _controlRendering;
	}
}
