namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees
{
	/// <summary>
	/// The built-in types of the expression language, named by the type keywords (Integer, Date,
	/// ...) and by the conversion functions (CInt, CDate, ...).
	/// </summary>
	public enum IntrinsicType
	{
		Boolean,
		Byte,
		Short,
		Integer,
		Long,
		Decimal,
		Single,
		Double,
		Date,
		Char,
		String,
		Object
	}
}
