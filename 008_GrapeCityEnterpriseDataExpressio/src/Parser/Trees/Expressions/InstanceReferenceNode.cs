namespace GrapeCity.Enterprise.Data.Expressions.Parser.Trees.Expressions
{
	/// <summary>
	/// Me, MyBase or MyClass.
	/// </summary>
	public sealed class InstanceReferenceNode : ExpressionNode
	{
		public InstanceReferenceNode(InstanceReferenceType instanceType, Span span) : base(ExpressionNodeType.InstanceReference, span)
		{
			InstanceType = instanceType;
		}

		public InstanceReferenceType InstanceType { get; }
	}
}
