/*
 * Deserializes and serializes a designer's root SectionReport through a root serializer that is
 * created from the RootDesignerSerializerAttribute registered on Component. Deserialize first
 * registers a fresh ICodeDomPackageService and may build the project, then branches on project
 * kind. For web projects it finds the report's resx under App_GlobalResources and swaps a
 * ResxResourceService in for the designer's IResourceService only while the base serializer runs.
 * For other projects it points the report's ResourceLocator at the source file's folder and calls
 * EndInit on each ISupportInitialize component in the designer container. The remaining helpers
 * locate or create resx project items, patch the 'resources' declaration in InitializeComponent,
 * reorder initialization statements and strip duplicate resx entries.
 */
using System;
using System.CodeDom;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using EnvDTE;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Serializer.Internal;

namespace GrapeCity.ActiveReports.Serializer
{
	/// <summary>
	/// Provides a custom code dom serializer for the SectionReport root object
	/// </summary>
	/// <remarks>
	/// Note that:
	/// When using the .NET CodeDomSerializer.Deserialize method,
	/// the code manager must have a SectionReport assigned
	/// to the RootComponent property! Otherwise, you'll get a
	/// add InvalidCastExceptions... 
	/// </remarks>
	public partial class ReportRootCodeDomSerializer : CodeDomSerializer
	{
		private const string AppGlobalResources = "App_GlobalResources";
		private const string AppCode = "App_Code";

		/// <summary>
		/// A null item, or an item with no open document, is left alone.
		/// </summary>
		private void CloseDocument(ProjectItem projectItem, vsSaveChanges saveChanges)
		{
			if (projectItem != null)
			{
				// close the projectItem if already opened...
				if (projectItem.Document != null)
				{
					projectItem.Document.Close(saveChanges);
				}
			}
		}

		/// <summary>
		/// Depth-first search that returns the full path of the first file named fileName, checking
		/// path itself before recursing into each subdirectory in GetDirectories order. An empty
		/// string means not found, including when path does not exist; for example, it checks
		/// App_GlobalResources\R.resx before App_GlobalResources\Sub\R.resx.
		/// </summary>
		private static string FindFile(string path, string fileName)
		{
			// search in current dir...
			string fullPathFileName = System.IO.Path.Combine(path, fileName);
			if (System.IO.File.Exists(fullPathFileName))
			{
				return fullPathFileName;
			}
			// search into sub-directory ...
			if (System.IO.Directory.Exists(path))
			{
				foreach (string subDir in System.IO.Directory.GetDirectories(path))
				{
					string subPath = FindFile(subDir, fileName);
					if (subPath != string.Empty)
						return subPath;
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// Replaces any registered ICodeDomPackageService with one bound to dte, removing the old
		/// one first so the add does not meet an existing registration. It then saves all documents
		/// and inspects the first active solution project, stopping after registration if none is
		/// active. A null dte throws, and Deserialize discards that exception.
		/// </summary>
		private static void InitService(_DTE dte, IServiceContainer container)
		{
			ICodeDomPackageService pkg = new CodeDomPackageService(dte);
			container.RemoveService(typeof(ICodeDomPackageService));
			container.AddService(typeof(ICodeDomPackageService), pkg);

			dte.Documents.SaveAll();
			var projects = (Array)(dte.ActiveSolutionProjects);
			if (projects.Length == 0)
			{
				return;
			}
			var p = (Project)projects.GetValue(0);

			// Output folder is OutputPath joined under the project's FullPath, e.g. C:\proj\ and
			// bin\Debug\ give C:\proj\bin\Debug\. The project is built only when the expected
			// assembly file is absent there.
			var outputPath = p.ConfigurationManager.ActiveConfiguration.Properties.Item("OutputPath").Value.ToString();
			var full = p.Properties.Item("FullPath").Value.ToString();
			var fileName = System.IO.Path.Combine(System.IO.Path.Combine(full, outputPath), "SOLDENIX.ActiveReports, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff.dll");
			if (!System.IO.File.Exists(fileName))
			{
				pkg.BuildProject();
			}
		}

		/// <summary>
		/// Deserializes the statements within a code dom compile unit 
		/// into an instance of the SectionReport type
		/// </summary>
		/// <param name="manager">The serialization manager</param>
		/// <param name="codeObject">The code dom object that is being deserialized</param>
		public override object Deserialize(IDesignerSerializationManager manager, object codeObject)
		{
			// A null serializer ends deserialization with a null result before any service or
			// project work happens.
			var baseSerializer = GetSerializer(manager);
			if (baseSerializer == null)
			{
				return null;
			}

			var dte = manager.GetService(typeof(_DTE)) as _DTE ?? manager.GetService(typeof(DTE)) as _DTE;
			var serviceContainer = (IServiceContainer)manager.GetService(typeof(IServiceContainer));

			var projectItem = GetProjectItem(manager);

			try
			{
				// Registration and the optional build are best effort; any exception is dropped so
				// deserialization still runs.
				InitService(dte, serviceContainer);
			}
			catch
			{ }

			object result = null;
			string fileName;
			if (WebProjectDetector.IsWebProject(manager))
			{
				var typeDeclaration = codeObject as CodeTypeDeclaration;
				// The name comes from a string 'resourceFileName' local in InitializeComponent
				// when present, otherwise from the item's file name with a .resx extension, e.g.
				// Report1.cs gives Report1.resx.
				fileName = GetResxFileName(typeDeclaration);
				if (string.IsNullOrEmpty(fileName))
				{
					fileName = GetResxFileName(projectItem);
				}
				// search for the file...
				var embededFileName = fileName;
				// First tries <project folder>\App_GlobalResources\<name>; embededFileName keeps
				// the bare name for the recursive search below.
				fileName = System.IO.Path.Combine(AppGlobalResources, fileName);
				fileName = System.IO.Path.Combine(DteProjectHelpers.GetFullPath(projectItem.ContainingProject), fileName);
				if (!System.IO.File.Exists(fileName))
				{
					string fn = FindFile(System.IO.Path.Combine(DteProjectHelpers.GetFullPath(projectItem.ContainingProject), AppGlobalResources), embededFileName);
					// When the search below App_GlobalResources also fails, the report is
					// deserialized with the designer's own resource service and returned at once.
					if (fn == string.Empty)
					{
						// resource file not found, try regular...
						result = baseSerializer.Deserialize(manager, codeObject);
						return result;
					}
					fileName = fn;
				}
				// The designer's service is kept so it can be restored once the base serializer
				// has read resources from the located resx file.
				var designerResourceService = manager.GetService(typeof(IResourceService)) as IResourceService;
				serviceContainer.RemoveService(typeof(IResourceService));
				var resourceService = new ResxResourceService(fileName, manager);
				serviceContainer.AddService(typeof(IResourceService), resourceService);

				try
				{
					// codeObject cast to CodeTypeDeclaration is passed here, so this is null when
					// codeObject is another kind of object.
					result = baseSerializer.Deserialize(manager, typeDeclaration);
				}
				catch
				{
					result = null;
				}
				finally
				{
					// Runs on success and failure alike: the temporary service is unregistered and
					// disposed, which releases any resx writer it opened, and the saved service is
					// put back only if there was one.
					serviceContainer.RemoveService(typeof(IResourceService));
					resourceService.Dispose();
					if (designerResourceService != null)
						serviceContainer.AddService(typeof(IResourceService), designerResourceService);
				}
			}
			else
			{
				result = baseSerializer.Deserialize(manager, codeObject);
                try
                {
					if (result is SectionReport report)
					{
						// The base URI is the source file's folder with a trailing separator, e.g.
						// C:\proj\Reports\Report1.cs gives C:\proj\Reports\, so relative URIs
						// resolve inside that folder rather than replacing its last segment. Any
						// failure leaves the base URI unchanged.
						var fullPath = DteProjectHelpers.GetFullPath(projectItem);
						var directory = System.IO.Path.GetDirectoryName(fullPath);
						if (Uri.TryCreate(directory + System.IO.Path.DirectorySeparatorChar, UriKind.RelativeOrAbsolute, out Uri directoryUri))
							report.ResourceLocator.BaseUri = directoryUri;
					}
				}
                catch
				{ }
				// Every component in the designer container that implements ISupportInitialize
				// receives EndInit, in the container's order.
				var designer = ((IComponent)result).Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
				if (designer != null)
				{
					var components = designer.Container.Components;
					foreach (var component in components)
					{
						var init = component as ISupportInitialize;
						if (init != null)
						{
							init.EndInit();
						}
					}
				}
			}
			return result;
		}

		private CodeMemberMethod FindInitializeMethod(CodeTypeDeclaration codeTypeDeclaration)
		{
			return CodeDomExtensions.FindMethod(codeTypeDeclaration, "InitializeComponent");
		}

		/// <summary>
		/// Searches the children of each top-level project item recursively, so a resx nested under
		/// the report file is found. When none is found, it creates an empty file next to the
		/// report, e.g. C:\p\Report1.cs gives C:\p\Report1.resx, and adds it to the report's own
		/// item collection. Returns null when there is no ProjectItem service.
		/// </summary>
		private ProjectItem ForceResourceProjectItem(IServiceProvider serviceProvider)
		{
			ProjectItem projectItem = GetProjectItem(serviceProvider);
			if (projectItem == null) return null;
			string fileName = GetResxFileName(projectItem);

			//search for resouce...
			ProjectItem resourceProjectItem = projectItem.ContainingProject.ProjectItems.OfType<ProjectItem>()
				.Select(x => DteProjectHelpers.FindProjectItem(x, fileName))
				.FirstOrDefault(x => x != null);
			if (resourceProjectItem == null)
			{
				// resource not found, we need create it...
				fileName = System.IO.Path.ChangeExtension(DteProjectHelpers.GetFullPath(projectItem), "resx");
				// The create handle is closed at once so AddFromFile and later writers can open
				// the file.
				System.IO.File.Create(fileName).Close();
				resourceProjectItem = projectItem.Collection.AddFromFile(fileName);
			}
			// close the resource if already opened...
			CloseDocument(resourceProjectItem, vsSaveChanges.vsSaveChangesYes);
			return resourceProjectItem;
		}

		/// <summary>
		/// Finds or adds the App_GlobalResources folder item, looks for the resx by bare name
		/// anywhere below it, and mirrors the report's subfolder under App_Code. Example:
		/// C:\site\App_Code\Reports\Report1.cs gives 'Reports\'. App_GlobalResources\Reports\ is
		/// then created if missing, and when no item was found, an empty
		/// App_GlobalResources\Reports\Report1.resx is created and added to the folder item.
		/// </summary>
		private ProjectItem ForceWebResourceProjectItem(IServiceProvider serviceProvider)
		{
			ProjectItem projectItem = GetProjectItem(serviceProvider);
			string fileName = GetResxFileName(projectItem);

			// search for 'App_GlobalResources' folder...
			Project projProject = projectItem.ContainingProject;
			ProjectItem folderProjectItem = DteProjectHelpers.GetProjectItem(projProject.ProjectItems, AppGlobalResources) ?? projProject.ProjectItems.AddFolder(AppGlobalResources, string.Empty);
			// search for resource file into folder 'App_GlobalResources'...
			ProjectItem resourceProjectItem = DteProjectHelpers.FindProjectItem(folderProjectItem, fileName);
			string reportFullName = DteProjectHelpers.GetFullPath(projectItem);

			// App_GlobalResources should be in App_Code directory
			reportFullName = GetSourceFileDirectory(reportFullName, DteProjectHelpers.GetFileName(projectItem));
			// if not exist, create a new resource file into folder 'App_GlobalResources'...
			string appCodeDir = DteProjectHelpers.GetFullPath(folderProjectItem);
			if (!string.IsNullOrEmpty(reportFullName))
			{
				string appCodeFullPath = System.IO.Path.Combine(appCodeDir, reportFullName);
				// appcodeFullPath may not exist... create the directory
				if (!System.IO.Directory.Exists(appCodeFullPath))
				{
					System.IO.Directory.CreateDirectory(appCodeFullPath);
				}
				fileName = reportFullName + fileName;
			}
			if (resourceProjectItem == null)
			{
				fileName = System.IO.Path.Combine(appCodeDir, fileName);
				System.IO.File.Create(fileName).Close();
				resourceProjectItem = folderProjectItem.ProjectItems.AddFromFile(fileName);
			}
			// close the resource if already opened...
			CloseDocument(resourceProjectItem, vsSaveChanges.vsSaveChangesYes);
			return resourceProjectItem;
		}

		private ProjectItem GetProjectItem(IServiceProvider serviceProvider)
		{
			return serviceProvider.GetService(typeof(ProjectItem)) as ProjectItem;
		}

		private string GetResxFileName(ProjectItem projectItem)
		{
			return System.IO.Path.ChangeExtension(DteProjectHelpers.GetFileName(projectItem), "resx");
		}

		/// <summary>
		/// Returns the literal assigned to a local named resourceFileName in InitializeComponent,
		/// e.g. 'Report1.resx'. Returns an empty string when the method, the variable, a primitive
		/// initializer or a string value is missing.
		/// </summary>
		private string GetResxFileName(CodeTypeDeclaration typeDeclaration)
		{
			var method = FindInitializeMethod(typeDeclaration);
			if (method == null) return string.Empty;
			var var = CodeDomExtensions.FindVariableDeclaration(method.Statements, "resourceFileName");
			if (var == null) return string.Empty;
			var prim = var.InitExpression as CodePrimitiveExpression;
			if (prim == null) return string.Empty;
			if (!(prim.Value is string)) return string.Empty;
			return prim.Value as string;
		}

		/// <summary>
		/// Resolves the serializer type name through the designer host and creates a fresh instance
		/// with its parameterless constructor. A missing attribute, host or type yields null.
		/// </summary>
		private CodeDomSerializer GetSerializer(IDesignerSerializationManager manager)
		{
			var rootSerAttr = TypeDescriptor.GetAttributes(typeof(Component))[typeof(RootDesignerSerializerAttribute)] as RootDesignerSerializerAttribute;
			if (rootSerAttr == null) return null;
			var designerHost = manager.GetService(typeof(IDesignerHost)) as IDesignerHost;
			if (designerHost == null) return null;
			var type = designerHost.GetType(rootSerAttr.SerializerTypeName);
			if (type == null) return null;
			return Activator.CreateInstance(type) as CodeDomSerializer;
		}

		/// <summary>
		/// Web projects replace any existing 'resources' local with a ComponentResourceManager one.
		/// Non-web projects leave an existing one alone and return false, or add a ResourceManager
		/// one when none exists. Example: web with resourceType 'Report1' inserts
		/// 'ComponentResourceManager resources = new ComponentResourceManager(typeof(Report1))' at
		/// index 0, ahead of every statement that uses it.
		/// </summary>
		private bool PatchResourceStatements(CodeTypeDeclaration typeDeclaration, string resourceType, bool webProject)
		{
			if (typeDeclaration == null) return false;
			var method = FindInitializeMethod(typeDeclaration);
			if (method == null) return false;
			var var = CodeDomExtensions.FindVariableDeclaration(method.Statements, "resources");
			if (var != null)
			{
				// remove old resouce code...
				if (webProject)
				{
					// Remove the "System.Resources.ResourceManager" variable 
					// declaration if PackageTypeId is a Web Project
					method.Statements.Remove(var);
				}
				else
				{
					return false; // for non-web project, do nothing and return...
				}
			}
			string managerType = (webProject) ?
				"System.ComponentModel.ComponentResourceManager" :
				"System.Resources.ResourceManager";
			CodeVariableDeclarationStatement st
				= new CodeVariableDeclarationStatement(managerType,
						"resources",
						new CodeObjectCreateExpression(
							managerType, new CodeTypeOfExpression(resourceType)
							)
						);
			method.Statements.Insert(0, st);
			return true;
		}

		/// <summary>
		/// Serializes the SectionReport into code dom code.
		/// </summary>
		/// <param name="manager">The serialization manager</param>
		/// <param name="value">The object to serialize</param>
		public override object Serialize(IDesignerSerializationManager manager, object value)
		{
			return Serialize(manager, value, null);
		}

		/// <summary>
		/// Removes duplicate data entries from the resx files below the saved item.
		/// </summary>
		private void OnDocumentSavedImpl(ProjectItem projectItem)
		{
			// Only the saved item's direct children are visited; a child whose first file name
			// ends in .resx and exists on disk is loaded, cleaned and possibly rewritten.
			foreach (var item in projectItem.ProjectItems)
			{
				var childItem = (ProjectItem)item;
				string fileName = childItem.get_FileNames(0);
				if (string.IsNullOrEmpty(fileName))
					continue;

				if (fileName.EndsWith(".resx", StringComparison.InvariantCultureIgnoreCase)
					&& File.Exists(fileName))
				{
					Encoding encoding = Encoding.UTF8;
					var doc = new XmlDocument();
					using (var fs = new FileStream(fileName, FileMode.Open))
					{
					using (var sr = new StreamReader(fs, true))
					{
						// Peek forces a first read so CurrentEncoding reflects any byte order
						// mark. Without one it stays UTF-8, and the file is written back in that
						// same encoding.
						sr.Peek();
						encoding = sr.CurrentEncoding;
						using (var reader = XmlReader.Create(sr))
						{
						doc.Load(reader);
						}
					}
					}

					// Remove duplicate data node in resx.
					if (!RemoveDuplicateNodes(doc, "data"))
					{
						// Files without duplicates are not rewritten, so their contents stay byte
						// for byte as they were.
						continue;
					}

					// NewLineHandling.None leaves line breaks inside values as they are, while
					// elements get two-space indentation.
					using (var writer = XmlWriter.Create(fileName, new XmlWriterSettings() { OmitXmlDeclaration = false, Indent = true, IndentChars = "  ", NewLineHandling = NewLineHandling.None, Encoding = encoding }))
					{
						doc.Save(writer);
					}
				}
			}
		}

		private static bool IsSectionReport(object value)
		{
			return value is SectionReport;
		}

		/// <summary>
		/// Keeps the first tagName element for each non-empty name attribute and removes later
		/// repeats; elements with no or an empty name are never removed. Removal waits until after
		/// the loop because GetElementsByTagName returns a live list that would shift during
		/// removal. Example: data a, data b, data a removes the third element and returns true.
		/// </summary>
		private static bool RemoveDuplicateNodes(XmlDocument doc, string tagName)
		{
			var names = new System.Collections.Generic.HashSet<string>();
			var removes = new System.Collections.Generic.List<XmlNode>();
			var items = doc.GetElementsByTagName(tagName);
			foreach (XmlNode node in items)
			{
				if (node.Attributes == null)
				{
					continue;
				}

				var attr = node.Attributes["name"];
				if (attr != null && !string.IsNullOrEmpty(attr.Value))
				{
					if (!names.Add(attr.Value))
					{
						removes.Add(node);
					}
				}
			}

			foreach (var remove in removes)
			{
				remove.ParentNode?.RemoveChild(remove);
			}

			return removes.Count > 0;
		}

		/// <summary>
		/// Sorts statements
		/// </summary>
		/// <remarks>
		/// Whenever we apply the C# language, we have to guarantee that the schema will generate the type before drawing the data
		/// </remarks>
		/// <param name="col"></param>
		/// <returns></returns>
		private CodeStatementCollection OrderInitializeStatements(CodeStatementCollection col)
		{
			var statements = new CodeStatementCollection();
			// first, we gotta have all object creations (statements that involve 'new')
			foreach (var declaration in col)
			{
				var statement = declaration as CodeVariableDeclarationStatement;
				if (statement != null)
				{
					statements.Add(statement);
					// now we gotta set the properties of that particular declaration
					foreach (var assign in col)
					{
						var assignStatement = assign as CodeAssignStatement;

						if (assignStatement != null)
						{
							var referenceExpression = assignStatement.Left as CodeVariableReferenceExpression;
							if (referenceExpression != null
								&& assignStatement.Right is CodeObjectCreateExpression
								&& referenceExpression.VariableName == statement.Name)
							{
								statements.Add(assignStatement);
							}
						}
					}
				}
			}
			// the other declarations, we just add them at the end.
			foreach (CodeStatement statement in col)
			{
				if (!statements.Contains(statement))
				{
					statements.Add(statement);
				}
			}
			return statements;
		}

		/// <summary>
		/// Returns what follows the first 'App_Code' plus one separator character, with
		/// codeFileName removed, matching case-sensitively. For example,
		/// C:\site\App_Code\Reports\Report1.cs with Report1.cs gives 'Reports\', and a file
		/// directly under App_Code gives an empty string. A null path, or one without App_Code,
		/// gives null.
		/// </summary>
		private string GetSourceFileDirectory(string sourceFullPath, string codeFileName)
		{
			if (sourceFullPath == null)
				return null;

			int appCodePos = sourceFullPath.IndexOf(ReportRootCodeDomSerializer.AppCode);
			if (appCodePos == -1)
				return null;

			int dirPos = appCodePos + ReportRootCodeDomSerializer.AppCode.Length;
			if (dirPos >= sourceFullPath.Length + 1)
				return null;

			return sourceFullPath.Substring(dirPos + 1).Replace(codeFileName, string.Empty);
		}
	}
}
