/*
 * Exception that names a dependency by kind and name. No message is passed to the base Exception,
 * so handlers must read DependencyType and Name.
 */
using System;
using GrapeCity.ActiveReports.Design.ReportsLibrary;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class ReportItemDependencyException : Exception
	{
		public ReportItemDependencyException(ReportsLibraryItemDependencyType dependencyType, string name)
		{
			DependencyType = dependencyType;
			Name = name;
		}

		public ReportsLibraryItemDependencyType DependencyType { get; private set; }

		public string Name { get; private set; }
	}
}
