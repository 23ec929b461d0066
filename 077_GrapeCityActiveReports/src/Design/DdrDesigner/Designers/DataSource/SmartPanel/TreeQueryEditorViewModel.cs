/*
 * Builds a tree of schema nodes for a query editor and tracks which node paths are selected. A
 * schema is fetched on a background task, turned into SchemaItemViewModel nodes whose Path strings
 * identify them, and published through Fields while State moves from Loading to Ready or Error.
 * ISchemaModel schemas give dotted paths rooted at "$" with "[*]" for arrays. DataSchema schemas
 * give slash-separated paths with one root per top-level table. In single mode one SelectedPath is
 * kept, and in multiple mode a set of checked SelectedPaths; switching modes clears both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using DataSchema = GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.DataSchema;
using Table = GrapeCity.ActiveReports.Extensibility.Data.SchemaModel.Table;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
	internal class TreeQueryEditorViewModel : NotifyPropertyChangedBase
	{
		private string _currentPath;
		private bool _multipleQueriesEnabled;

		/// <summary>
		/// The setter changes mode without raising its own change notification, but clearing both
		/// selections means a path from one mode never carries into the other.
		/// </summary>
		public bool MultipleQueriesEnabled
		{
			get => _multipleQueriesEnabled;
			set
			{
				if (value == _multipleQueriesEnabled)
					return;
				_multipleQueriesEnabled = value;
				SelectedPath = string.Empty;
				SelectedPaths.Clear();
			}
		}

		/// <summary>
		/// Holds checked node paths without duplicates; it is only filled while
		/// MultipleQueriesEnabled is true.
		/// </summary>
		public ObservableCollection<string> SelectedPaths { get; } = new ObservableCollection<string>();

		public ModelState State
		{
			get => _state;
			set
			{
				// States are compared by reference. Setting the shared Ready, Loading or Preparing
				// instance again raises nothing, while every Error is a new instance and always
				// notifies.
				if (value == _state)
					return;
				_state = value;
				OnPropertyChanged(nameof(State));
			}
		}

		public ObservableCollection<SchemaItemViewModel> Fields { get; } = new ObservableCollection<SchemaItemViewModel>();

		private ModelState _state = ModelState.Preparing;

		public async Task LoadSchemaAsync(Func<ISchemaModel> getSchema)
		{
			State = ModelState.Loading;
			// The getter is wrapped before Task.Run, so the assembly snapshot and the
			// System.Text.Json load happen on the calling thread.
			var act = MakeAction(getSchema);
			try
			{
				// Exceptions from the getter or from building the tree both end in an Error state
				// instead of escaping the awaited task.
				var schema = await Task.Run(act);
				LoadSchema(schema);
			}
			catch (Exception e)
			{
				State = ModelState.Error(e);
			}
		}

		/// <summary>
		/// Returns a delegate that, only for the length of the call, attaches an AppDomain-wide
		/// AssemblyResolve handler. The handler answers any request naming System.Text.Json with
		/// the already loaded copy, and any other request with a loaded assembly of exactly that
		/// full name. The finally block detaches it even when the call throws.
		/// </summary>
		private static Func<T> MakeAction<T>(Func<T> act)
		{
			// makes sure System.Text.Json is loaded and resolves requests for it to the loaded assembly
			System.Text.Json.JsonSerializer.Serialize(new { x = "x" });
			var asms = AppDomain.CurrentDomain.GetAssemblies();
			var json = asms.FirstOrDefault(a => a.FullName.Contains("System.Text.Json"));
			return () =>
			{
				ResolveEventHandler resolveHandler = (_, args) =>
				{
					if (args.Name.Contains("System.Text.Json"))
					{
						return json;
					}
					return asms.FirstOrDefault(a => a.FullName == args.Name);
				};
				AppDomain.CurrentDomain.AssemblyResolve += resolveHandler;
				try
				{
					return act();
				}
				finally
				{
					AppDomain.CurrentDomain.AssemblyResolve -= resolveHandler;
				}
			};
		}

		internal void LoadSchema(ISchemaModel schema)
		{
			// Old nodes are cleared first, so a null schema leaves an empty tree that is still
			// Ready.
			Fields.Clear();
			if (schema == null)
			{
				State = ModelState.Ready;
				return;
			}

			// Every node path extends its parent's, so a field "a" under this root becomes "$.a".
			var root = new SchemaItemViewModel { Name = "$", Path = "$", Type = JsonSchemaItemType.Root };
			Fields.Add(root);
			CreateTree(root, (IEnumerable<ISchemaField>)schema.Fields);
			State = ModelState.Ready;
			// With no prior selection the root is selected. Otherwise the old path is rechecked
			// against the new tree and falls back to the root if it no longer exists.
			if (string.IsNullOrEmpty(SelectedPath) && Fields.Count > 0)
			{
				SetSelectedNode(Fields[0]);
			}
			else
			{
				SetPath(SelectedPath);
			}
		}

		public string SelectedPath
		{
			get => _currentPath;
			private set
			{
				if (value == _currentPath)
					return;
				_currentPath = value;
				OnPropertyChanged(nameof(SelectedPath));
			}
		}

		private void CreateTree(SchemaItemViewModel parent, IEnumerable<ISchemaField> fields)
		{
			if (fields == null)
				return;

			foreach (var field in fields)
			{
				var name = field.Name;
				var path = DesignerHelpers.SmartSplit(name);
				// Fields with nested fields are placed at their name's path, which is then forced
				// to end in a "[*]" node. For example, "items" gives "$.items" then "$.items[*]",
				// and the nested fields hang under the latter.
				if (field is ISchemaFieldsSource array)
				{
					var result = CreateSubtree(parent, path, 0);
					if (result.Name != "[*]")
					{
						var newResult = new SchemaItemViewModel { Name = "[*]", Path = result.Path + "[*]", Type = JsonSchemaItemType.Array };
						result.AddChild(newResult);
						result = newResult;
					}

					CreateTree(result, (IEnumerable<ISchemaField>)array.Fields);
				}
				else if (!name.Contains(".") && !name.Contains("["))
				{
					var current = new SchemaItemViewModel { Name = name, Path = parent.Path + "." + name };
					parent.AddChild(current);
					if (field.DataType.IsArray)
					{
						current.AddChild(new SchemaItemViewModel { Name = "[*]", Path = current.Path + "[*]", Type = JsonSchemaItemType.Array });
					}
				}
				else
				{
					// Dotted or bracketed names go through CreateSubtree so shared prefixes reuse
					// nodes already in the tree.
					CreateSubtree(parent, path, 0);
				}
			}
		}

		/// <summary>
		/// Appends segment depth to the parent path, with no dot before segments starting with "[".
		/// With parent "$" and segments "a", "[*]", this builds "$.a" then "$.a[*]". It reuses any
		/// node with that path anywhere in Fields, recurses until the last segment, and returns
		/// that deepest node.
		/// </summary>
		private SchemaItemViewModel CreateSubtree(SchemaItemViewModel parent, TreeNodeInfo[] path, int depth)
		{
			var sb = new System.Text.StringBuilder(parent.Path);
			if (!path[depth].Name.StartsWith("["))
				sb = sb.Append(".");
			sb.Append(path[depth].Name);

			var child = Find(Fields, sb.ToString()).FirstOrDefault();
			if (child == null)
			{
				child = new SchemaItemViewModel
				{
					Path = sb.ToString(),
					Name = path[depth].Name
				};
				if (child.Path.EndsWith("[*]"))
				{
					child.Type = JsonSchemaItemType.Array;
				}
				parent.AddChild(child);
			}
			if (depth < path.Length - 1)
			{
				return CreateSubtree(child, path, depth + 1);
			}

			return child;
		}

		/// <summary>
		/// Lazy depth-first, pre-order search that yields every node with a matching path,
		/// including duplicates.
		/// </summary>
		private IEnumerable<SchemaItemViewModel> Find(IReadOnlyCollection<SchemaItemViewModel> jsonSchemaItemViewModels, string path)
		{
			foreach (var schemaItemViewModel in jsonSchemaItemViewModels)
			{
				if (schemaItemViewModel.Path == path)
				{
					yield return schemaItemViewModel;
				}

				if (schemaItemViewModel.Children == null)
				{
					continue;
				}

				foreach (var tree in Find(schemaItemViewModel.Children, path))
				{
					yield return tree;
				}
			}
		}

		public SchemaItemViewModel Find(string path)
		{
			return Find(Fields, path).FirstOrDefault();
		}

		/// <summary>
		/// Ignored in single mode. Checking adds the path only if absent, and unchecking removes
		/// it.
		/// </summary>
		public void SetNodeCheckedState(SchemaItemViewModel node, bool isChecked)
		{
			if (!MultipleQueriesEnabled)
				return;

			if (isChecked)
			{
				if (SelectedPaths.All(p => p != node.Path))
				{
					SelectedPaths.Add(node.Path);
				}
			}
			else
			{
				SelectedPaths.Remove(node.Path);
			}
		}

		public void SetSelectedNode(SchemaItemViewModel node)
		{
			if (MultipleQueriesEnabled)
				return;
			SelectedPath = node.Path;
		}

		/// <summary>
		/// Null clears the selection without validation.
		/// </summary>
		public void SetPath(string path)
		{
			if (path == null)
			{
				SelectedPath = null;
				return;
			}
			path = ValidatePath(path);
			SelectedPath = path;
		}

		/// <summary>
		/// Once Ready, an unknown path is replaced by the first top-level node's path, or by null
		/// when the tree is empty. Before then, the path is returned unchanged.
		/// </summary>
		private string ValidatePath(string path)
		{
			if (State == ModelState.Ready)
			{
				var node = Find(path);
				if (node == null)
				{
					if (Fields.Any())
						node = Fields.First();
					else
						node = null;
				}
				return node?.Path;
			}

			// LoadSchema may still be running, or model is broken, don't mess with the path param
			return path;
		}

		public async Task LoadSchemaAsync(Func<DataSchema> getSchema)
		{
			State = ModelState.Loading;
			var act = MakeAction(getSchema);
			try
			{
				var schema = await Task.Run(act);
				LoadSchema(schema);
			}
			catch (Exception e)
			{
				State = ModelState.Error(e);
			}
		}

		/// <summary>
		/// Unlike the ISchemaModel overload, this leaves SelectedPath untouched.
		/// </summary>
		internal void LoadSchema(DataSchema schema)
		{
			Fields.Clear();
			foreach (var tree in CreateTree(schema))
			{
				Fields.Add(tree);
			}
			State = ModelState.Ready;
		}

		/// <summary>
		/// Roots are tables whose names contain no "/". Foreign keys are indexed by their source
		/// table name and first source column name, so two keys with the same pair make
		/// ToDictionary throw, which LoadSchemaAsync reports as Error.
		/// </summary>
		private static IEnumerable<SchemaItemViewModel> CreateTree(DataSchema schema)
		{
			var roots = schema.Tables.Where(a => !a.Name.Name.Contains("/"));
			var collections = schema
				.ForeignKeys
				.ToDictionary(
					a => new KeyValuePair<string, string>(a.Source.Name.Name, a.SourceColumns.First().Name));
			foreach (var root in roots)
			{
				var jsonRoot = new SchemaItemViewModel { Name = root.Name.Name, Path = root.Name.Name, Type = JsonSchemaItemType.Root };
				CreateTree(jsonRoot, root, collections);
				yield return jsonRoot;
			}
		}

		private static void CreateTree(SchemaItemViewModel jsonRoot, Table root, Dictionary<KeyValuePair<string, string>, ForeignKey> collections)
		{
			foreach (var column in root.Columns)
			{
				// String columns become leaves unless the name contains ":". Columns of any type
				// other than string or Table are skipped.
				if (column.DataType == typeof(string))
				{
					if (column.Name.Contains(":"))
						continue;
					var node = new SchemaItemViewModel { Name = column.Name, Path = jsonRoot.Path + "/" + column.Name };
					jsonRoot.AddChild(node);
					continue;
				}
				if (column.DataType != typeof(Table))
				{
					continue;
				}

				var tableNode = new SchemaItemViewModel { Name = column.Name, Path = jsonRoot.Path + "/" + column.Name, Type = JsonSchemaItemType.Array };
				jsonRoot.AddChild(tableNode);
				// A Table column's child table is found by the (this table, column) key. If no
				// such key exists, a KeyNotFoundException is thrown.
				var childTable = collections[new KeyValuePair<string, string>(root.Name.Name, column.Name)].Destination;
				CreateTree(tableNode, childTable, collections);
			}
		}

		/// <summary>
		/// A closed set of states with three shared instances. Error is created per failure and
		/// carries its exception.
		/// </summary>
		public abstract class ModelState
		{
			public static TreeQueryEditorViewModel.Error Error(Exception exception)
			{
				return new TreeQueryEditorViewModel.Error(exception);
			}

			protected ModelState()
			{
			}

			public static TreeQueryEditorViewModel.Preparing Preparing = new TreeQueryEditorViewModel.Preparing();
			public static TreeQueryEditorViewModel.Ready Ready = new TreeQueryEditorViewModel.Ready();
			public static TreeQueryEditorViewModel.Loading Loading = new TreeQueryEditorViewModel.Loading();
		}

		public sealed class Preparing : ModelState
		{
		}

		public sealed class Ready : ModelState
		{
		}

		public sealed class Loading : ModelState
		{
		}

		public sealed class Error : ModelState
		{
			public readonly Exception Exception;

			public Error(Exception exception)
			{
				Exception = exception;
			}
		}
	}

	/// <summary>
	/// A tree node whose children are only added through AddChild. Children is never null and is
	/// exposed read-only.
	/// </summary>
	internal class SchemaItemViewModel
	{
		public SchemaItemViewModel(string name = null, string path = null)
		{
			Name = name;
			Path = path;
		}

		public string Name;
		public string Path;
		public JsonSchemaItemType Type;
		public IReadOnlyCollection<SchemaItemViewModel> Children => _children;

		private readonly List<SchemaItemViewModel> _children = new List<SchemaItemViewModel>();

		public void AddChild(SchemaItemViewModel child)
		{
			_children.Add(child);
		}
	}
}
