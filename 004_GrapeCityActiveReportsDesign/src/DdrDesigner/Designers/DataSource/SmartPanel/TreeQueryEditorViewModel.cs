/*
 * Backs a JSON Path picker: a schema is fetched on the thread pool and turned into a tree of
 * SchemaItemViewModel nodes under a single "$" root, stored in Fields. The user either picks one
 * SelectedPath or, when MultipleQueriesEnabled is set, checks nodes into SelectedPaths, and the
 * two modes ignore each other's calls. State moves through Preparing, Loading, Ready or Error and
 * raises change notification. Nodes are identified by their full path string, which Find uses to
 * look them up depth-first and CreateSubtree uses to reuse existing nodes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Plugin.Workers;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel
{
    /// <summary>
    /// Implements logic of JSON Path query tree.
    /// </summary>
    internal partial class TreeQueryEditorViewModel : NotifyPropertyChanged
    {
        private string _currentPath;
        /// <summary>
        /// Stays Preparing until the first load starts.
        /// </summary>
        private ModelState _state = ModelState.Preparing;

        private bool _multipleQueriesEnabled = false;

        public ObservableCollection<SchemaItemViewModel> Fields { get; } = new ObservableCollection<SchemaItemViewModel>();
        /// <summary>
        /// Used only in multi-selection mode; SetNodeCheckedState keeps each path in it at most
        /// once.
        /// </summary>
        public ObservableCollection<string> SelectedPaths { get; } = new ObservableCollection<string>();

        public bool MultipleQueriesEnabled
        {
            get { return _multipleQueriesEnabled; }
            set
            {
                // Switching mode resets both the single path and the checked paths, so no
                // selection carries over.
                if (value == _multipleQueriesEnabled)
                    return;
                _multipleQueriesEnabled = value;
                SelectedPath = string.Empty;
                SelectedPaths.Clear();
            }
        }

        public ModelState State
        {
            get => _state;
            set
            {
                // ModelState has no equality operator, so this is reference equality: the shared
                // Ready, Loading and Preparing instances are suppressed on repeat, while every
                // Error is a new object and always notifies.
                if (value == _state)
                    return;
                _state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        /// <summary>
        /// Load  fields tree.
        /// </summary>
        /// <param name="getSchema">Method used to obtain schema.</param>
        public async Task LoadSchemaAsync(Func<JsonSchema?> getSchema)
        {
            State = ModelState.Loading;
            Func<JsonSchema?> one = MakeAction(getSchema);
            try
            {
                // getSchema runs on the thread pool, and the continuation that fills Fields
                // resumes on the captured context when one exists.
                var model = await Task.Run(one);
                LoadSchema(model);
            }
            catch (Exception e)
            {
                // Fields may already be cleared or partly built when the Error state is set.
                State = ModelState.Error(e);
            }
        }

        private static Func<T> MakeAction<T>(Func<T> action)
        {
            // Returns the delegate unchanged.
            return action;
        }

        internal void LoadSchema(JsonSchema? model)
        {
            // Clearing before the null check means a null schema leaves an empty tree in the Ready
            // state.
            Fields.Clear();

            if (model == null)
            {
                State = ModelState.Ready;
                return;
            }

            var root = new SchemaItemViewModel
            {
                Name = "$",
                Path = "$",
                Type = JsonSchemaItemType.Root
            };
            Fields.Add(root);
            CreateTree(root, model.Fields);

            State = ModelState.Ready;

            // If nothing is selected yet, the root is chosen; otherwise, because State is now
            // Ready, SetPath revalidates the old path and falls back to "$" when it no longer
            // exists. For example, "$.a.b" missing from the new schema becomes "$".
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
            get { return _currentPath; }
            private set
            {
                if (value == _currentPath)
                    return;

                _currentPath = value;
                OnPropertyChanged(nameof(SelectedPath));
            }
        }

        /// <summary>
        /// Array fields get a "[*]" child and recurse into their own fields. Plain names without
        /// "." or "[" become direct children, for example "a" under "$" becomes "$.a", with a "[*]"
        /// child added when DataType is an array. All other names go through CreateSubtree, which
        /// reuses nodes that already exist.
        /// </summary>
        private void CreateTree(SchemaItemViewModel root, IEnumerable<ISchemaField> fields)
        {
// ReSharper disable once PossibleMultipleEnumeration
            if (fields == null)
                return;

// ReSharper disable once PossibleMultipleEnumeration
            foreach (var field in fields)
            {
                string name = field.Name;

                var tree = DesignerHelper.SmartSplit(name);

                switch (field)
                {
                    case ArraySchemaField arrayField:
                    {
                        var item = CreateSubtree(root, tree, 0);
                        // A name whose last segment is already "[*]" needs no extra wildcard node.
                        if (item.Name != "[*]")
                        {
                            var subItem = new SchemaItemViewModel
                            {
                                Name = "[*]",
                                Path = item.Path + "[*]",
                                Type = JsonSchemaItemType.Array
                            };
                            item.AddChild(subItem);
                            item = subItem;
                        }

                        CreateTree(item, arrayField.Fields);
                        continue;
                    }
                    case var _ when !name.Contains(".") && !name.Contains("["):
                    {
                        var item = new SchemaItemViewModel
                            {Name = name, Path = root.Path + "." + name};

                        root.AddChild(item);

                        //if it is array - a separate element * is created
                        if (field.DataType.IsArray)
                        {
                            var subItem = new SchemaItemViewModel
                            {
                                Name = "[*]",
                                Path = item.Path + "[*]",
                                Type = JsonSchemaItemType.Array
                            };
                            item.AddChild(subItem);
                        }

                        continue;
                    }
                    default:
                        // Dotted or bracketed non-array names only create or reuse path nodes,
                        // with no wildcard added.
                        CreateSubtree(root, tree, 0);
                        break;
                }
            }
        }

        /// <summary>
        /// Appends each segment name from index to the end of tree, after a "." unless the segment
        /// starts with "[", and returns the node for the last segment. tree must be non-empty and
        /// index in range.
        /// </summary>
        private SchemaItemViewModel CreateSubtree(SchemaItemViewModel parent, TreeNodeInfo[] tree, int index)
        {
            // For example, parent "$" with segment "a" gives "$.a", while segment "[0]" gives
            // "$[0]".
            var path = new StringBuilder(parent.Path);
            if (!tree[index].Name.StartsWith("["))
                path.Append(".");
            path.Append(tree[index].Name);

            // The whole tree is searched from Fields, not only this parent's children, so any node
            // that already has this path is reused.
            SchemaItemViewModel found = Find(Fields, path.ToString()).FirstOrDefault();
            if (found == null)
            {
                found = new SchemaItemViewModel {Path = path.ToString(), Name = tree[index].Name};
                if (found.Path.EndsWith("[*]"))
                    found.Type = JsonSchemaItemType.Array;
                parent.AddChild(found);
            }

            // Recurses one segment deeper until the last segment, whose node is returned.
            return index < tree.Length - 1 
                ? CreateSubtree(found, tree, index + 1) 
                : found;
        }

        /// <summary>
        /// Walks the tree depth-first, checking each node before its children, and lazily yields
        /// every node with an exactly equal path, including duplicates.
        /// </summary>
        private  IEnumerable<SchemaItemViewModel> Find(IReadOnlyCollection<SchemaItemViewModel> jsonSchemaItemViewModels, string path)
        {
// ReSharper disable once PossibleMultipleEnumeration
            foreach (var obj in jsonSchemaItemViewModels)
            {
                if (obj.Path == path)
                {
                    yield return obj;
                }

                if (obj.Children == null)
                    continue;
                // ReSharper disable once PossibleMultipleEnumeration
                foreach (var item in Find(obj.Children, path))
                    yield return item;
            }
        }

        public SchemaItemViewModel Find(string path)
        {
            // Returns null when no node has this path.
            return Find(Fields, path).FirstOrDefault();
        }

        public void SetNodeCheckedState(SchemaItemViewModel node, bool isChecked)
        {
            // Ignored in single-selection mode; unchecking a path that is not present changes
            // nothing.
            if (!MultipleQueriesEnabled)
                return;

            if (isChecked)
            {
                if (SelectedPaths.All(i => i != node.Path))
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
            // Ignored in multi-selection mode, where SelectedPaths is used instead.
            if (MultipleQueriesEnabled)
                return;

            SelectedPath = node.Path;
        }

        public void SetPath(string path)
        {
            // Null clears the selection and skips validation.
            if (path == null)
            {
                SelectedPath = null;
                return;
            }
            path = ValidatePath(path);
            SelectedPath = path;
        }

        private string ValidatePath(string path)
        {
            // Before the tree is Ready, the path is stored as given and is checked later when
            // LoadSchema calls SetPath. Once Ready, an unknown path falls back to the first root's
            // path, or to null if the tree is empty.
            if (State == ModelState.Ready)
            {
                var targetNode = Find(path);
                if (targetNode == null)
                {
                    if (Fields.Any())
                        targetNode = Fields.First();
                }

                return targetNode == null
                    ? null
                    : targetNode.Path;
            }

            return path;
        }

        /// <summary>
        /// Preparing, Ready and Loading are shared instances held in static fields, while an Error
        /// is created for each failure and carries its exception.
        /// </summary>
        public abstract class ModelState
        {
            public static Preparing  Preparing  = new Preparing();
            public static Ready      Ready      = new Ready();
            public static Loading    Loading    = new Loading();

            protected ModelState()
            {
            }

            public static Error Error(Exception exception)
            {
                return new Error(exception);
            }

        }

        public sealed class Preparing : ModelState
        {
            public Preparing() { }
        }

        public sealed class Ready : ModelState
        {
            public Ready() { }
        }

        public sealed class Loading : ModelState
        {
            public Loading(){ }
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

    internal partial class SchemaItemViewModel
    {
        /// <summary>
        /// Name is the label of one segment and Path is the full query, which serves as the node's
        /// identity in Find.
        /// </summary>
        public string Name;
        public string Path;
        public JsonSchemaItemType Type;
        /// <summary>
        /// A read-only view of the list, so children can be added only through AddChild.
        /// </summary>
        public IReadOnlyCollection<SchemaItemViewModel> Children => _children;

        /// <summary>
        /// Both arguments default to null; the JSON tree code sets them through object initializers
        /// instead.
        /// </summary>
        public SchemaItemViewModel(string name = null, string path = null)
        {
            _children = new List<SchemaItemViewModel>();
            Name = name;
            Path = path;
        }

        public void AddChild(SchemaItemViewModel item)
        {
            _children.Add(item);
        }
    }
}
