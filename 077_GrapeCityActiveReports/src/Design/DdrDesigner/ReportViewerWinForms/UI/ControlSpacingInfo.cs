using System;
using System.ComponentModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	/// <summary>
	/// Each spacing value is a fixed size in inches, converted to pixels when read, so the result
	/// follows the current DPI. Subclasses can override any of them.
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public abstract class ControlSpacingInfo : UIInfoBase
	{
		/// <summary>
		/// Vertical gaps use the Y DPI, and horizontal margins use the X DPI. For example, 0.10417
		/// inch at 96 DPI is about 10 pixels, and 0.125 inch is 12 pixels.
		/// </summary>
		private const float _defaultBetweenHeaderLabel = 0.10417f;
		private const float _defaultBetweenStandardControls = 0.10417f;
		private const float _defaultBetweenAssociatedControlGroups = 0f;
		private const float _defaultGutter = 0.125f;
		private const float _defaultIndention = 0.16667f;

		/// <summary>
		/// serviceProvider is accepted but not stored. Only controlRendering is passed to the base
		/// class.
		/// </summary>
		protected ControlSpacingInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			: base(controlRendering)
		{
		}

		/// <summary>
		/// Spacing between a label over a group of controls and the controls.
		/// Value is 0.10417" by default, in pixels.
		/// </summary>
		public virtual int BetweenHeaderLabel { get { return ControlRendering.InchesToPixelsY(_defaultBetweenHeaderLabel); } }

		/// <summary>
		/// Spacing between two standard controls.
		/// Value is 0.10417" by default, in pixels.
		/// </summary>
		public virtual int BetweenStandardControls { get { return ControlRendering.InchesToPixelsY(_defaultBetweenStandardControls); } }

		/// <summary>
		/// Spacing between two controls appended with text.
		/// Value is 0.0 by default (zero), in pixels.
		/// </summary>
		public virtual int BetweenAssociatedControlGroups { get { return ControlRendering.InchesToPixelsY(_defaultBetweenAssociatedControlGroups); } }

		/// <summary>
		/// Spacing between grouped controls, which is used as a left and right margin.
		/// Value is 0.125" by default, in pixels.
		/// </summary>
		public virtual int Gutter { get { return ControlRendering.InchesToPixelsX(_defaultGutter); } }

		/// <summary>
		/// Indent for controls within a group.
		/// Value is 0.16667" by default, in pixels.
		/// </summary>
		public virtual int Indention { get { return ControlRendering.InchesToPixelsX(_defaultIndention); } }
	}

	internal sealed class DefaultControlSpacingInfo : ControlSpacingInfo
	{
		public DefaultControlSpacingInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			: base(serviceProvider, controlRendering)
		{
		}
	}
}
