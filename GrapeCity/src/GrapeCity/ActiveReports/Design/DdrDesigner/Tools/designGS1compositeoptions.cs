using System;
using System.Runtime.InteropServices;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Barcode;
using System.ComponentModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{
	/// <summary>
	/// Stores all optional properties that define GS1Composite.
	/// </summary>
	[StructLayout(LayoutKind.Auto)]
	public struct DesignGS1CompositeOptions
	{
		/// <summary>
		/// The value is an expression reference, so a default instance holds a null Value and
		/// callers must allow for it.
		/// </summary>
		private readonly CompositeType _type;
		private readonly ExpressionInfo _value;
		/// <summary>
		/// Initializes a new instance of the DesignGS1CompositeOptions class.
		/// </summary>
		/// <param name="type">The composit type.</param>
		/// <param name="value">The value of the composite block.</param>
		public DesignGS1CompositeOptions(CompositeType type, ExpressionInfo value)
		{
			// The expression is stored as passed, with no null check.
			this._type = type;
			this._value = value;
		}
		/// <summary>
		/// Gets the value representing Composite Type.
		/// </summary>
		[DescriptionAttribute("Desc_GS1Composite_Type")]
		public CompositeType Type
		{
			get
			{
				return this._type;
			}
		}
		/// <summary>
		/// Gets the value representing Composite Value.
		/// </summary>
		[DescriptionAttribute("Desc_GS1Composite_Value")]
		public ExpressionInfo Value
		{
			get
			{
				return this._value;
			}
		}
}
} 
