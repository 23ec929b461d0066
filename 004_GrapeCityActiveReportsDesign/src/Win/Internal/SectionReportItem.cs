/*
 * Library entry for a section-report control: the control's Type and the serialized Data string
 * that AddToReport deserializes into a new control.
 */
using System;
using System.Diagnostics;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[DebuggerDisplay("Report item {" + nameof(Name) + "} of {" + nameof(Type) + "} type.")]
	internal class SectionReportItem : ResourceNode
	{
		public SectionReportItem(Type type, string name, string data, string serverUri) : base(name, serverUri)
		{
			Type = type;
			Data = data;
		}

		public string Data { get; private set; }

		public Type Type { get; private set; }
	}
}
