/*
 * Declares both sides of project-item conversion. A disposable item exposes its project, main file
 * and child files, and changes itself in Modify. The context passed to Modify tracks processed
 * projects, supplies the write encoding, messages and services, and raises ConversionCompleting.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using EnvDTE;

namespace GrapeCity.ActiveReports.VisualStudio.Converter
{
	public interface IConvertableProjectItem : IDisposable
	{
		string GetDisplayName();

		bool CanBeSkipped { get; }

		Project ContainingProject { get; }

		string MainFile { get; }

		IList<string> ChildFiles { get; }

		bool Modify(IConvertationContext context);
	}

	public interface IConvertationContext
	{
		void RegisterProcessedProject(Project project, HashSet<Assembly> assemblies);

		CodeProcessor FindCodeProcessor(Project project);

		bool IsReportProcessed(Project project);

		Encoding EncodingToWrite { get; }

		void ShowError ( string message );
		void ShowMessage ( string message, string caption );

		event EventHandler ConversionCompleting;

		T GetComponentService<T> ( ) where T : class;
	}
}
