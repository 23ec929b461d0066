/*
 * Holds one page-report library entry: its short and full type names, whether it is a custom item,
 * and its serialized content.
 */
using System;
using System.Diagnostics;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Data;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[DebuggerDisplay("Report item {" + nameof(Name) + "} of {" + nameof(Type) + "} type.")]
	internal class PageReportItem : ResourceNode
	{
		public PageReportItem(string type, string fullType, bool isCustom, string name, SerializedReportItem data, string serverUri) : base(name, serverUri)
		{
			Type = type;
			TypeFullName = fullType;
			Data = data;
			IsCustomReportItem = isCustom;
		}

		/// <summary>
		/// PageReportPartInserter deserializes this with renaming before adding the result to the
		/// open report.
		/// </summary>
		public SerializedReportItem Data { get; private set; }

		public string Type { get; private set; }

		public string TypeFullName { get; }

		public bool IsCustomReportItem { get; }
	}
}
