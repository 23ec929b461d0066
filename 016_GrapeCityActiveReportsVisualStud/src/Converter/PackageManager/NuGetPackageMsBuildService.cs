/*
 * Edits MSBuild project files and packages.config directly, to add or remove PackageReference
 * items and to set a package version. Each public method switches to the Visual Studio main thread
 * and loads the project into a fresh ProjectCollection. It then hands the loaded Project to
 * private helpers, which look up an existing item by type and name before changing anything. The
 * add and remove helpers save the project after each change, so one call with several packages
 * writes the file once for every package that actually changed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.VisualStudio.Core.Abstractions.PackageManager;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio.Shell;

namespace GrapeCity.ActiveReports.VisualStudio.Converter.PackageManager
{
	internal class NuGetPackageMsBuildService : Core.Abstractions.PackageManager.INuGetPackageMsBuildService
	{
		public async Task AddPackageReferencesAsync(
			string projectPath,
			IDictionary<string, string> packages,
			Core.Abstractions.IReferencesLogger logger = null)
		{
			// Everything after this point runs on the main thread, including loading and saving
			// the project through MSBuild.
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var projectCollection = new ProjectCollection();
			var project = projectCollection.LoadProject(projectPath);
			var projectName = Path.GetFileNameWithoutExtension(projectPath);

			foreach (var package in packages)
			{
				AddPackageReference(project, package.Key, package.Value);
				// The logger is notified for every entry, including packages that already had a
				// reference and were therefore left untouched.
				logger?.ReferenceAdded(projectName, package.Key);
			}
		}

		public async Task RemovePackageReferencesAsync(
			string projectPath,
			IDictionary<string, string> packages,
			Core.Abstractions.IReferencesLogger logger = null)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var projectCollection = new ProjectCollection();
			var project = projectCollection.LoadProject(projectPath);
			var projectName = Path.GetFileNameWithoutExtension(projectPath);

			foreach (var package in packages)
			{
				RemovePackageReference(project, package.Key);
				// The removal is reported even when no matching reference existed.
				logger?.ReferenceRemoved(projectName, package.Key);
			}
		}

		public async Task UpdatePackagesConfigAsync(string projectPath, string packageName, string packageVersion)
		{
			await ThreadHelper.JoinableTaskFactory.SwitchToMainThreadAsync();
			var projectCollection = new ProjectCollection();
			var project = projectCollection.LoadProject(projectPath);
			// GetPackagesConfigPath returns null when no evaluated item ends with packages.config,
			// and that null produces the exception below.
			var packagesConfigPath = GetPackagesConfigPath(project);

			if (string.IsNullOrEmpty(packagesConfigPath))
			{
				throw new FileNotFoundException("Could not find packages.config in the project.");
			}

			UpdatePackagesConfigFile(packagesConfigPath, packageName, packageVersion);
		}

		private string GetPackagesConfigPath(Project project)
		{
			// The first evaluated item of any type whose include ends with packages.config,
			// compared case-insensitively, wins. Its include is relative to the project folder: a
			// project directory D and the include packages.config give D\packages.config.
			foreach (ProjectItem item in project.AllEvaluatedItems)
			{
				if (item.EvaluatedInclude.EndsWith("packages.config", StringComparison.OrdinalIgnoreCase))
				{
					return Path.Combine(project.DirectoryPath, item.EvaluatedInclude);
				}
			}

			return null;
		}

		private void UpdatePackagesConfigFile(string packagesConfigPath, string packageName, string packageVersion)
		{
			var doc = new System.Xml.XmlDocument();

			// Disable DTD processing to prevent XXE attacks
			var settings = new System.Xml.XmlReaderSettings
			{
				DtdProcessing = System.Xml.DtdProcessing.Prohibit,
				XmlResolver = null
			};

			using (var reader = System.Xml.XmlReader.Create(packagesConfigPath, settings))
			{
				doc.Load(reader);
			}

			var packagesNode = doc.SelectSingleNode("//packages");

			if (packagesNode == null)
			{
				throw new InvalidOperationException("Invalid packages.config format.");
			}

			var existingPackage = packagesNode.SelectSingleNode($"package[@id='{packageName}']");

			// An existing entry keeps its other attributes and only its version changes. An entry
			// without a version attribute is left as it was.
			if (existingPackage != null)
			{
				var versionAttribute = existingPackage.Attributes["version"];
				if (versionAttribute != null)
				{
					versionAttribute.Value = packageVersion;
				}
			}
			else
			{
				var newPackageElement = doc.CreateElement("package");
				newPackageElement.SetAttribute("id", packageName);
				newPackageElement.SetAttribute("version", packageVersion);

				packagesNode.AppendChild(newPackageElement);
			}

			doc.Save(packagesConfigPath);
		}

		private void AddPackageReference(Project project, string packageName, string packageVersion)
		{
			// An existing reference keeps its current version, so adding can never change a
			// version. The package manager's update path removes references first for that reason.
			var existingReference = GetPackageReference(project, packageName);

			if (existingReference == null)
			{
				project.AddItem("PackageReference", packageName, new[]
				{
					new KeyValuePair<string, string>("Version", packageVersion)
				});

				project.Save();
			}
		}

		private void RemovePackageReference(Project project, string packageName)
		{
			var existingReference = GetPackageReference(project, packageName);

			if (existingReference != null)
			{
				project.RemoveItem(existingReference);
				project.Save();
			}
		}

		private ProjectItem GetPackageReference(Project project, string packageName)
		{
			// Matches only items of type PackageReference whose evaluated include equals the name
			// exactly, using the case-sensitive ordinal comparison of string equality.
			return project.Items.Where(item => item.ItemType == "PackageReference" && item.EvaluatedInclude == packageName).FirstOrDefault();
		}
	}
}
