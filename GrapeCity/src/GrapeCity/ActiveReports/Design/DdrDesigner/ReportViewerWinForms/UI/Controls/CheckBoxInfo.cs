/*
 * Supplies pixel metrics for check boxes: the text indent and box size are fixed inch values
 * converted through the control rendering, and the height is measured once from a real CheckBoxEx
 * and cached. The spacing and associated-control info objects are built in the constructor and
 * returned by the overrides.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	using System;
	using System.Drawing;
	using GrapeCity.ActiveReports.Viewer.Win.Theming;
	using System.ComponentModel;

	internal sealed class CheckBoxInfo : ServicedControlInfo
	{
		private const float _textPaddingLeft = 0.052083f;
		private const float _boxSizeWidthHeight = 0.135417f;
		/// <summary>
		/// -1 marks the height as not yet measured; Height replaces it on first read.
		/// </summary>
		private int _checkBoxHeight = -1;
		private readonly CheckBoxControlSpacingInfo _checkBoxControlSpacingInfo;
		private readonly CheckBoxAssociatedControlsInfo _checkBoxAssociatedControlInfo;

		public CheckBoxInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			: base(serviceProvider, controlRendering)
		{
			_checkBoxControlSpacingInfo = new CheckBoxControlSpacingInfo(serviceProvider, controlRendering);
			_checkBoxAssociatedControlInfo = new CheckBoxAssociatedControlsInfo(serviceProvider, controlRendering);
		}

		[Browsable(false)]
		public override int TextPadingLeft
		{
			get { return ControlRendering.InchesToPixelsX(_textPaddingLeft); }
		}

		public override ControlSpacingInfo ControlSpacingInfo
		{
			get { return _checkBoxControlSpacingInfo; }
		}

		public override AssociatedControlsInfo AssociatedControlsInfo
		{
			get { return _checkBoxAssociatedControlInfo; }
		}

		[Browsable(false)]
		public Size BoxSize
		{
			get
			{
				// Both sides use the vertical conversion, so the box stays square even when
				// horizontal and vertical resolution differ.
				var val = ControlRendering.InchesToPixelsY(_boxSizeWidthHeight);
				return new Size(val, val);
			}
		}

		[Browsable(false)]
		public override int Height
		{
			get
			{
				if (_checkBoxHeight == -1)
				{
					// The first read creates a throwaway CheckBoxEx only to read its default
					// height; later reads return the cached value.
					var checkBox = new CheckBoxEx(ServiceProvider);
					_checkBoxHeight = checkBox.Height;
				}
				return _checkBoxHeight;
			}
		}
	}
}
