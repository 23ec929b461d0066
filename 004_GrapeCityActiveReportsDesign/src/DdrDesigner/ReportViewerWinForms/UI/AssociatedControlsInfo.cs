using System;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI
{
	/// <summary>
	/// Represents the information to initialize the AssociatedControls component.
	/// </summary>
	[System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
	public abstract class AssociatedControlsInfo : UIInfoBase
	{
		/// <summary>
		/// Indicates the default spacing as a value between the control and its associated
		/// controls.
		/// </summary>
		private const float _defaultControlSpacing = (float).010417;

		/// <summary>
		/// Indicates the default indent from the left side of the control.
		/// </summary>
		private const float _defaultControlIndent = 0;

		/// <summary>
		/// Initializes a new instance of the AssociatedControlsInfo class.
		/// </summary>
		/// <param name="serviceProvider">A service provider.</param>
		/// <param name="controlRendering">A control rendering object.</param>
		protected AssociatedControlsInfo(System.IServiceProvider    serviceProvider,
										 IControlRendering         controlRendering)
			: base(controlRendering)
		{
		}

		/// <summary>
		/// Indicates the default spacing as a value between the control and its associated
		/// controls.
		/// </summary>
		public virtual int ControlSpacing
		{
			// The spacing is kept in inches and converted on every read, so the pixel count
			// follows the current vertical resolution of ControlRendering.
			get
			{
				// About one hundredth of an inch, which is one pixel at 96 DPI and two at 192 DPI,
				// given rounding in InchesToPixelsY.
				return ControlRendering.InchesToPixelsY(_defaultControlSpacing);
			}
		}

		/// <summary>
		/// Indicates the default indent from the left side of the control.
		/// </summary>
		public virtual int ControlIndent
		{
			get
			{
				// The indent constant is zero, so this always returns whatever InchesToPixelsX
				// gives for zero inches unless a subclass overrides it.
				return ControlRendering.InchesToPixelsX(_defaultControlIndent);
			}
		}
	}

	/// <summary>
	/// Concrete type that keeps the base spacing and indent unchanged; it exists so the abstract
	/// class can be instantiated.
	/// </summary>
	internal sealed class DefaultAssociatedControlsInfo : AssociatedControlsInfo
	{
		public DefaultAssociatedControlsInfo(System.IServiceProvider    serviceProvider,
										     IControlRendering         controlRendering)
			: base(serviceProvider, controlRendering)
		{
		}
	}
}
