/*
 * Tells the project system to open a compile source file in the code-based report designer by
 * default. GetSpecificEditorAsync returns editor info that names the code-based editor factory,
 * with the designer as the default view, but only when ShouldDesignItemAsync accepts the file.
 * Subclasses supply the display name, the subtype category to match and, optionally, a type name.
 * SetUseGlobalEditorAsync always returns false.
 */
using System;
using System.ComponentModel.Composition;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio;
using GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration.Common;
using GrapeCity.ActiveReports.VisualStudio.Tools;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.ProjectSystem;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.CodeBasedIntegration.Common
{
    public abstract class CodeBasedEditorProvider : IProjectSpecificEditorProvider
    {
        #region Fields

        /// <summary>
        /// Both fields are filled by MEF import; when no tree service is imported, every item is
        /// rejected.
        /// </summary>
        [Import("Microsoft.VisualStudio.ProjectSystem.PhysicalProjectTreeService", typeof(IProjectTreeService))]
        private IProjectTreeService _treeService;
        [Import(typeof(SVsServiceProvider))]
        private IServiceProvider _serviceProvider;

        #endregion

        #region Properties

        protected abstract string DesignerDisplayName { get; }
        protected abstract string DesignerCategory { get; }

        #endregion

        #region IProjectSpecificEditorProvider Members

        public async Task<IProjectSpecificEditorInfo> GetSpecificEditorAsync(string documentMoniker)
        {
			if (!await ShouldDesignItemAsync(documentMoniker))
			{
				return null;
			}

			Guid guidCodeBasedEditorFactory = GuidList.guidCodeBasedEditorFactory;
			return new EditorInfo(guidCodeBasedEditorFactory, DesignerDisplayName);
        }
        
		/// <summary>
		/// Accepts an item in one of two ways: its project subtype equals DesignerCategory ignoring
		/// case, or the DTE project item contains an implementation of TypeName. Items with no
		/// parent in the tree, items that are not compile source files and items with no subtype
		/// are rejected first. Example: subtype "arsectionreport" matches a category of
		/// "ArSectionReport" without touching DTE.
		/// </summary>
		private async Task<bool> ShouldDesignItemAsync(string documentMoniker)
		{
			if (_treeService == null)
			{
				return false;
			}

			IProjectItemTree projectItemTree = await _treeService.GetProjectTreeItemAsync(documentMoniker);

			if (projectItemTree?.Parent == null || !projectItemTree.IsCompileSourceFile())
			{
				return false;
			}
			
			var projectItemSubType = await projectItemTree.GetSubTypeAsync();

			if (projectItemSubType == null)
			{
				return false;
			}
			if (string.Equals(projectItemSubType, DesignerCategory, StringComparison.OrdinalIgnoreCase))
			{
				return true;
			}

			// DTE is a COM object of the shell used from the main thread, so the method switches
			// there before the fallback check.
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			if (!(_serviceProvider.GetService(typeof(EnvDTE.DTE)) is EnvDTE80.DTE2 dte))
			{
				return false;
			}
			
			var projectItem = dte.Solution.FindProjectItem(documentMoniker);

			// A null or empty TypeName, which is the default, leaves the subtype check as the only
			// way to accept an item.
			if (!string.IsNullOrEmpty(TypeName) && projectItem.ContainsClassImplementation(TypeName))
			{
				return true;
			}
			return false;
        }

        protected virtual string TypeName { get; }

        public Task<bool> SetUseGlobalEditorAsync(string documentMoniker, bool setUseGlobalEditor)
        {
	        return Task.FromResult(false);
        }

        #endregion

        #region subclass

        private class EditorInfo : IProjectSpecificEditorInfo
        {
            public EditorInfo(Guid editor, string displayName)
            {
                EditorFactory = editor;
                DisplayName = displayName;
            }

            public Guid EditorFactory { get; }

            /// <summary>
            /// Matched items use this editor by default and open in the designer view.
            /// </summary>
            public bool IsDefaultEditor => true;

            public string DisplayName { get; }


            public Guid DefaultView => VSConstants.LOGVIEWID.Designer_guid;
        }

        #endregion
    }
}
