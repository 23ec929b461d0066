// Stand-in for Visual Studio's template wizard interface (see the project file): the members the report
// library's template wizards implement, which Visual Studio calls while it adds a project or an item.
using System;
using System.Collections.Generic;
using EnvDTE;

namespace Microsoft.VisualStudio.TemplateWizard
{
	/// <summary>The kind of template run Visual Studio starts a wizard for.</summary>
	public enum WizardRunKind
	{
		AsNewItem,
		AsNewProject,
		AsMultiProject
	}

	/// <summary>A template wizard: Visual Studio calls RunStarted first, then the per-file and per-project
	/// notifications, and RunFinished last.</summary>
	public interface IWizard
	{
		void RunStarted(object automationObject, Dictionary<string, string> replacementsDictionary, WizardRunKind runKind, object[] customParams);

		void ProjectFinishedGenerating(Project project);

		void ProjectItemFinishedGenerating(ProjectItem projectItem);

		bool ShouldAddProjectItem(string filePath);

		void BeforeOpeningFile(ProjectItem projectItem);

		void RunFinished();
	}

	/// <summary>Thrown by a wizard's RunStarted to cancel the template run; Visual Studio then adds nothing.</summary>
	public class WizardCancelledException : Exception
	{
		public WizardCancelledException()
		{
		}
	}
}
