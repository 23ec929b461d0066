namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
	using System.Drawing;
	using GrapeCity.ActiveReports.FormattedText.SharpVectors.Dom.Css;

	/// <summary>
	/// Base of the CSS values that work out their number and unit after construction (written from its
	/// caller, CssLengthValue).
	/// </summary>
	internal abstract class CssPrimitiveBase : CssNumericValue
	{
		protected const double CmPerIn = 2.54;

		protected double _floatValue;
		private CssPrimitiveType _primitiveType;

		protected CssPrimitiveBase(string cssText)
			: base(cssText, CssPrimitiveType.Number, 0, null, Color.Empty)
		{
		}

		public override CssPrimitiveType PrimitiveType => _primitiveType;

		protected void SetNumericValue(double value)
		{
			_floatValue = value;
		}

		protected void SetPrimitiveType(CssPrimitiveType primitiveType)
		{
			_primitiveType = primitiveType;
		}
	}
}
