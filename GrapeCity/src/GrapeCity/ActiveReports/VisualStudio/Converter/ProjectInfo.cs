/*
 * Holds converter processing modes and a plain struct of viewer, package and framework facts about
 * a project.
 */
using System;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	public enum ProcessingMode
	{
		MinAr6Update,
		FullUpdate
	}

	public struct ProjectInfo
	{
		public bool HaveWinFormsViewer;
		public bool HaveWebFormsViewer;
		public bool HaveVS2022Packages;
		public Version RequiredFrameworkVersion;
	}
}
