namespace GrapeCity.ActiveReports.Core.Rdl.Serialization
{
	/// <summary>
	/// Gives the element name of one item of a collection member from the member's plural name
	/// (written from its caller, AvSchemaTemplate: Items gives Item).
	/// </summary>
	internal static class InflectionHelper
	{
		public static string ToSingular(string plural)
		{
			if (string.IsNullOrEmpty(plural))
				return plural;
			if (plural.EndsWith("ies") && plural.Length > 3)
				return plural.Substring(0, plural.Length - 3) + "y";
			if (plural.EndsWith("sses") || plural.EndsWith("xes") || plural.EndsWith("ches") || plural.EndsWith("shes"))
				return plural.Substring(0, plural.Length - 2);
			if (plural.EndsWith("s") && !plural.EndsWith("ss"))
				return plural.Substring(0, plural.Length - 1);
			return plural;
		}
	}
}
