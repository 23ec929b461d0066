/*
 * Keeps EmbeddedImage entries in an ordered, editable list and adds no members.
 */
namespace GrapeCity.ActiveReports.PageReportModel
{
	using System;
	using System.Collections.ObjectModel;

	using GrapeCity.ActiveReports.Rdl.Validation;

	[Serializable]
	public sealed class EmbeddedImageCollection : Collection<EmbeddedImage>
	{
		public EmbeddedImageCollection()
		{
		}
	}
}
