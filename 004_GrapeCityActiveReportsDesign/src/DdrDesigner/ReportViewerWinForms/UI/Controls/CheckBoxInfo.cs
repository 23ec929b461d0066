/*
 * Supplies check box layout metrics in pixels: text padding and box size are converted from inch
 * constants, spacing and indent come from check box specific objects created once in the
 * constructor, and height is measured from a CheckBoxEx and cached.
 */
using System;
using System.Drawing;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.ReportViewerWinForms.UI.Controls
{
	sealed class CheckBoxInfo : ServicedControlInfo
	{
		public CheckBoxInfo(IServiceProvider serviceProvider, IControlRendering controlRendering)
			: base(serviceProvider, controlRendering)
		{
			_checkBoxControlSpacingInfo = new CheckBoxControlSpacingInfo(serviceProvider, controlRendering);
			_checkBoxAssociatedControlInfo = new CheckBoxAssociatedControlsInfo(serviceProvider, controlRendering);
		}

		private const float _textPaddingLeft = .052083333333333333333333333333333f;
		public override int TextPadingLeft => ControlRendering.InchesToPixelsX(_textPaddingLeft);

		private const float _boxSizeWidthHeight = .135416666666666666666666666666666f;
		private readonly CheckBoxControlSpacingInfo _checkBoxControlSpacingInfo;
		private readonly CheckBoxAssociatedControlsInfo _checkBoxAssociatedControlInfo;

		public override ControlSpacingInfo ControlSpacingInfo => _checkBoxControlSpacingInfo;

		public override AssociatedControlsInfo AssociatedControlsInfo => _checkBoxAssociatedControlInfo;

		/// <summary>
		/// Both sides use the vertical conversion, so the box stays square even when horizontal and
		/// vertical resolutions differ.
		/// </summary>
		public Size BoxSize
		{
			get
			{
				int wh = ControlRendering.InchesToPixelsY(_boxSizeWidthHeight);
				return new(wh, wh);
			}
		}

		/// <summary>
		/// -1 means not yet measured; the first Height read creates a CheckBoxEx and keeps its
		/// height for later reads.
		/// </summary>
		int _checkBoxHeight = -1;
		public override int Height
		{
			get
			{
				if (_checkBoxHeight == -1)
				{
					CheckBoxEx checkBoxEx = new(ServiceProvider);
					_checkBoxHeight = checkBoxEx.Height;
				}
				return _checkBoxHeight;
			}
		}
	}
}
