namespace GrapeCity.ActiveReports.Core.Export.Word.Page.Layout
{
	using System;
	using DocumentFormat.OpenXml.Packaging;

	internal static class PartEnsurer
	{
		/// <summary>
		/// The document's part of the kind, added when it has none yet.
		/// </summary>
		public static T EnsurePart<T>(MainDocumentPart main, Func<MainDocumentPart, T> get) where T : OpenXmlPart, IFixedContentTypePart
		{
			return get(main) ?? main.AddNewPart<T>();
		}
	}
}
