/*
 * Gives the spacing distances for laying out designer controls. They are stored in inches and
 * converted to pixels through the IControlRendering on each read: vertical gaps use Y conversion,
 * and the gutter and indent use X.
 */
using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	public abstract class ControlSpacingInfo : UIInfoBase
	{
		private const float _defaultBetweenHeaderLabel = 0.10417f;

		private const float _defaultBetweenStandardControls = 0.10417f;

		private const float _defaultBetweenAssociatedControlGroups = 0f;

		private const float _defaultGutter = 0.125f;

		private const float _defaultIndention = 0.16667f;

		protected ControlSpacingInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			: base(controlRendering)
		{
		}

		/// <summary>
		/// Virtual so subclasses can replace any distance. These use the same inch values as the
		/// constants above, and the gap between associated groups is zero inches.
		/// </summary>
		public virtual int BetweenHeaderLabel => ControlRendering.InchesToPixelsY(0.10417f);

		public virtual int BetweenStandardControls => ControlRendering.InchesToPixelsY(0.10417f);

		public virtual int BetweenAssociatedControlGroups => ControlRendering.InchesToPixelsY(0f);

		public virtual int Gutter => ControlRendering.InchesToPixelsX(0.125f);

		public virtual int Indention => ControlRendering.InchesToPixelsX(0.16667f);
	}
}
