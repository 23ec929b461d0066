namespace System.Diagnostics.CodeAnalysis
{
	/// <summary>The nullable-analysis attribute of newer frameworks (net48 has none).</summary>
	[AttributeUsage(AttributeTargets.Parameter, Inherited = false)]
	internal sealed class NotNullWhenAttribute : Attribute
	{
		public NotNullWhenAttribute(bool returnValue)
		{
			ReturnValue = returnValue;
		}

		public bool ReturnValue { get; }
	}
}
