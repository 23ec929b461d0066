namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	using System;
	using GrapeCity.ActiveReports.Design;
	using GrapeCity.ActiveReports.Design.DdrDesigner;

	/// <summary>
	/// Each property builds a new Guid per call; comparisons are by value, so this does not affect
	/// equality checks.
	/// </summary>
	internal static class UIContexts2
	{
		// Identifier for Designer UIContext.
		public static Guid DesignerUIContext
		{
			get { return new Guid("fd4e3323-97eb-4110-b0d5-967e76a4ccf0"); }
		}

		// Identifier for Data UIContext.
		public static Guid DataUIContext
		{
			get { return new Guid("95323EC1-4921-4696-80A4-F38E26C7F9D7"); }
		}

		// Identifier for Code UIContext.
		public static Guid CodeUIContext
		{
			get { return new Guid("3074D6AC-FFA3-47de-8EBF-65C5C85706BD"); }
		}

		// Identifier for Preview UIContext.
		public static Guid PreviewUIContext
		{
			get { return new Guid("A0F5C384-2AFB-4669-8633-FD8F97F1B0D2"); }
		}

		// Identifier for DataExplorer UI context.
		public static Guid DataExplorerUIContext
		{
			get { return new Guid("1BD9A2DC-7FD6-4b1a-90F7-5E311CB2E944"); }
		}
	}
}
