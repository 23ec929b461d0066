namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// Which instance an <see cref="InstanceReferenceNode"/> names: Me, MyBase or MyClass.
	/// </summary>
	public enum InstanceReferenceType
	{
		Instance,
		MyBase,
		MyClass
	}
}
