using System;

namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	/// <summary>
	/// Marks a JSON design member or collection type that is written even when it is empty
	/// (ReflectiveJsonConverter).
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class, Inherited = true)]
	internal sealed class OptAttribute : Attribute
	{
	}
}
