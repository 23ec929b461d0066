namespace GrapeCity.ActiveReports.Core.Scripting.I
{
	/// <summary>
	/// A code module's name with the assembly loaded for it, or null when it did not load (written
	/// from its caller, CustomCodeProxy, which keeps the loaded ones through t).
	/// </summary>
	internal sealed class NamedAssembly<TName, TAssembly>
	{
		public readonly TName name;
		public readonly TAssembly t;

		public NamedAssembly(TName name, TAssembly t)
		{
			this.name = name;
			this.t = t;
		}
	}
}
