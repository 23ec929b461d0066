/*
 * Records one thing a library item needs in the target report: the kind of dependency, its
 * original name and its definition serialized as a string. Only the constructor sets these values.
 */
using System;
using System.Diagnostics;
using GrapeCity.ActiveReports.Design.ReportsLibrary;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	[DebuggerDisplay("Report item dependency {" + nameof(Name) + "} of {" + nameof(Type) + "} type.")]
	internal class ReportItemDependency
	{
		public ReportItemDependency(ReportsLibraryItemDependencyType type, string name, string data)
		{
			Type = type;
			Name = name;
			Data = data;
		}

		public ReportsLibraryItemDependencyType Type { get; private set; }

		public string Name { get; private set; }

		public string Data { get; private set; }
	}
}
