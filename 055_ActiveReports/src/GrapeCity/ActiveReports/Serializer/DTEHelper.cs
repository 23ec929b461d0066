/*
 * Visual Studio automation helpers that build the selected projects, find project items, read
 * project and item properties, compute the output folder and test whether a resx file is blank.
 * Every helper except IsResxFileEmpty must run on the UI thread. Lookups return null on failure,
 * and property reads return an empty string.
 */
using EnvDTE;
using System;
using EnvDTE80;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.Serializer
{
	internal static class DTEHelper
	{
		/// <summary>
		///     Build Project.
		/// </summary>
		/// <returns>
		///     <c>true</c>, if project is build, <c>false</c> otherwise.
		/// </returns>
		public static bool BuildProject(this _DTE dte)
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			// Saves open documents first so that the build compiles unsaved edits.
			dte?.Documents.SaveAll();
			SolutionBuild solutionBuild = dte?.Solution.SolutionBuild;

			bool isBuilded = false;
			// If there is no solution build, or a build is already running, nothing is built and
			// false is returned.
			if (solutionBuild != null && solutionBuild.BuildState != vsBuildState.vsBuildStateInProgress)
			{
				// Builds each project selected in Solution Explorer in turn and waits for each one
				// to finish. LastBuildInfo counts failed projects, so the first failure returns
				// false at once. An empty selection still returns true.
				Array startupProjects = (Array)((DTE)dte).ActiveSolutionProjects;
				foreach (object startupProject in startupProjects)
				{
					Project project = (Project)startupProject;
					solutionBuild.ActiveConfiguration.Activate();
					solutionBuild.BuildProject(solutionBuild.ActiveConfiguration.Name, project.UniqueName, true);
					if (solutionBuild.LastBuildInfo > 0) // Number of projects that failed to build.
						return false;
				}
				isBuilded = true;
			}
			return isBuilded;
		}

		public static string GetBinPath( ProjectItem projectItem )
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			if( projectItem.ContainingProject == null )
				return null;
			else
			{
				string projectDirectory = GetFullPath( projectItem.ContainingProject );
				// OutputPath is normally relative to the project folder. For example, a project
				// folder of Proj and an OutputPath of bin\Debug combine to Proj\bin\Debug. A
				// missing folder or path gives null.
				string outputPath =
					projectItem.ContainingProject.ConfigurationManager.ActiveConfiguration.Properties.Item( "OutputPath" )?.Value
						?.ToString();
				return !string.IsNullOrEmpty( projectDirectory ) && !string.IsNullOrEmpty( outputPath )
					? System.IO.Path.Combine( projectDirectory, outputPath )
					: null;
			}
		}

		public static string GetFileName( ProjectItem projectItem )
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			return GetPropertyValue( projectItem, "FileName" );
		}

		public static string GetFullPath( Project project )
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			return GetPropertyValue( project, "FullPath" );
		}

		public static string GetFullPath( ProjectItem projectItem )
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			return GetPropertyValue( projectItem, "FullPath" );
		}

		public static ProjectItem GetProjectItem( ProjectItems items, string name )
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				// Item throws when no child has this name; that case becomes null.
				return items.Item( name );
			}
			catch
			{
			}

			return null;
		}

		/// <summary>
		/// Searches depth-first. The direct children are checked by name before the search recurses
		/// into each child in order, and the first match wins.
		/// </summary>
		public static ProjectItem FindProjectItem( ProjectItem rootItem, string name )
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			if( rootItem == null )
				return null;

			if( rootItem.ProjectItems == null )
				return null;

			ProjectItem projectItem = GetProjectItem( rootItem.ProjectItems, name );
			if( projectItem != null )
				return projectItem;

			foreach( ProjectItem child in rootItem.ProjectItems )
			{
				projectItem = FindProjectItem( child, name );
				if( projectItem != null )
					return projectItem;
			}

			return null;
		}

		public static string GetPropertyValue( Project project, string name )
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			// A null project gives an empty string, the same as a missing property.
			if( project == null )
				return string.Empty;
			return GetPropertyValue( project.Properties, name );
		}

		public static string GetPropertyValue( ProjectItem projectItem, string name )
		{
			ThreadHelper.ThrowIfNotOnUIThread();

			if( projectItem == null )
				return string.Empty;
			return GetPropertyValue( projectItem.Properties, name );
		}

		private static string GetPropertyValue( Properties properties, string name )
		{
			ThreadHelper.ThrowIfNotOnUIThread();
			try
			{
				// A missing property, or a value that is not a string, returns an empty string; a
				// null value returns null.
				return (string)properties.Item( name ).Value;
			}
			catch
			{
			}

			return string.Empty;
		}

		public static bool IsResxFileEmpty( string resxFilePath )
		{
			if( string.IsNullOrEmpty(resxFilePath) )
				throw new ArgumentNullException( nameof(resxFilePath) );

			try
			{
				var fileInfo = new System.IO.FileInfo( resxFilePath );
				// A zero-length file, or one holding only blank lines, counts as empty. The first
				// line with any other character makes it non-empty.
				if( fileInfo.Length == 0 )
				{
					return true;
				}

				using( var reader = new System.IO.StreamReader( resxFilePath ) )
				{
					string line;
					while( ( line = reader.ReadLine() ) != null )
					{
						if( !string.IsNullOrWhiteSpace( line ) )
						{
							return false;
						}
					}
				}

				return true;
			}
			catch( Exception ex )
			{
				// Any failure, such as a missing file, is reported on the console and treated as
				// not empty.
				Console.WriteLine( "Error checking .resx file: " + ex.Message );
				return false;
			}
		}
	}
}
