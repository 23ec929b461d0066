/*
 * Builds the tree of schema items that a query editor shows, either from a schema result whose
 * field names are split into path segments under a single "$" root, or from a relational schema
 * where each top-level table becomes a root and table-typed columns lead to child tables through
 * foreign keys. Schemas are fetched on a thread-pool thread through a wrapper that resolves
 * assemblies from a snapshot taken on the calling thread, and the outcome is reported through a
 * small set of state objects. The view model also keeps the user's selection, either one selected
 * path or a set of checked paths, depending on the multiple-queries mode.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel {
    using JsonSchemaItemType = GrapeCity.ActiveReports.Design.DdrDesigner.Controls.JsonSchemaItemType;
    using System;
    using System.Text.Json;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    
    
    /// <summary>
    /// One node of the schema tree; children can only be appended, and callers see them through a
    /// read-only view.
    /// </summary>
    internal class SchemaItemViewModel {
        
        private readonly List<SchemaItemViewModel> _children = new List<SchemaItemViewModel>();
        
        public String Name;
        
        /// <summary>
        /// Full path from the root. In the JSON-style tree it starts with "$" and grows with "."
        /// and "[*]", for example "$.id[*]"; in the table tree segments are joined with "/", for
        /// example "orders/id".
        /// </summary>
        public String Path;
        
        /// <summary>
        /// Left at the enum's default value unless a builder sets Root or Array.
        /// </summary>
        public JsonSchemaItemType Type;
        
        public IReadOnlyCollection<SchemaItemViewModel> Children {
            get {
                return this._children;
            }
        }
        
        public SchemaItemViewModel(String name = null, String path = null) {
            this.Name = name;
            this.Path = path;
        }
        
        public void AddChild(SchemaItemViewModel child) {
            this._children.Add(child);
        }
    }
}
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel {
    using JsonSchemaItemType = GrapeCity.ActiveReports.Design.DdrDesigner.Controls.JsonSchemaItemType;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data;
    using System.Linq;
    using System.Text;
    using System.Threading.Tasks;
    using System.Text.Json;
    using System.Text.Json.Serialization;
    using System.IO;
    using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
    using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
    using GrapeCity.ActiveReports.Design.Win.Internal;
    
    
    /// <summary>
    /// Holds the tree in Fields, the load state and the selection. Once a load finishes, the tree
    /// is replaced and State becomes Ready (or Error). After that, SetPath validates paths against
    /// the new tree.
    /// </summary>
    internal class TreeQueryEditorViewModel : ViewModelBase {
        
        /// <summary>
        /// Preparing, Ready and Loading are shared instances, so comparisons against them by
        /// reference work. Every failure creates a new Error, so setting one always raises a change
        /// notification.
        /// </summary>
        private TreeQueryEditorViewModel.ModelState _state = TreeQueryEditorViewModel.ModelState.Preparing;
        
        private string _currentPath;
        
        private bool _multipleQueriesEnabled;
        
        public bool MultipleQueriesEnabled {
            get {
                return this._multipleQueriesEnabled;
            }
            set {
                // Switching modes drops both kinds of selection, so a single path never survives
                // into multiple mode or the reverse.
                if ((value == this._multipleQueriesEnabled)) {
                    return;
                }
                this._multipleQueriesEnabled = value;
                this.SelectedPath = string.Empty;
                this.SelectedPaths.Clear();
            }
        }
        
        public ObservableCollection<string> SelectedPaths { get; } = new ObservableCollection<string>();

        public ObservableCollection<SchemaItemViewModel> Fields { get; } = new ObservableCollection<SchemaItemViewModel>();

        public TreeQueryEditorViewModel.ModelState State {
            get {
                return this._state;
            }
            set {
                if ((value == this._state)) {
                    return;
                }
                this._state = value;
                this.OnPropertyChanged("State");
            }
        }
        
        /// <summary>
        /// The getSchema call runs on the thread pool. LoadSchema runs after the await, on the
        /// captured context. Any exception from either becomes an Error state holding that
        /// exception and is not rethrown.
        /// </summary>
        public async System.Threading.Tasks.Task LoadSchemaAsync(Func<DataSchemaResult> getSchema) {
            this.State = TreeQueryEditorViewModel.ModelState.Loading;
            var action = MakeAction(getSchema);
            try {
                var schema = await System.Threading.Tasks.Task.Run(action);
                this.LoadSchema(schema);
            }
            catch (System.Exception ex) {
                this.State = TreeQueryEditorViewModel.ModelState.Error(ex);
            }
        }
        
        /// <summary>
        /// Takes the snapshot of loaded assemblies now, on the calling thread. The returned
        /// delegate installs an AssemblyResolve handler only while the wrapped call runs, and
        /// removes it in finally even if the call throws.
        /// </summary>
        private static Func<T> MakeAction<T>(Func<T> a) {
            var act = a;
            // Loads the JSON serializer's assembly before the loaded assemblies are captured.
            System.Text.Json.JsonSerializer.Serialize("x");
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            return () => {
                ResolveEventHandler cb = (cd, b) => {
                    var args = b;
                    // Matches only on the exact full name, so a request for another version or a
                    // partial name gets null and resolution goes on to other handlers.
                    return asms.FirstOrDefault(by => (by.FullName == args.Name));
                };
                System.AppDomain.CurrentDomain.AssemblyResolve += cb;
                try {
                    return act();
                }
                finally {
                    System.AppDomain.CurrentDomain.AssemblyResolve -= cb;
                }
            };
        }
        
        /// <summary>
        /// A null schema leaves an empty tree and sets Ready without touching the selection.
        /// Otherwise the tree gets one "$" root, and the fields hang beneath it.
        /// </summary>
        internal void LoadSchema(DataSchemaResult schema) {
            this.Fields.Clear();
            if ((schema == null)) {
                this.State = TreeQueryEditorViewModel.ModelState.Ready;
                return;
            }
            SchemaItemViewModel root = new SchemaItemViewModel(null, null) {
                Name = "$",
                Path = "$",
                Type = JsonSchemaItemType.Root,
            };
            this.Fields.Add(root);
            this.CreateTree(root, schema.Fields);
            this.State = TreeQueryEditorViewModel.ModelState.Ready;
            // With nothing selected yet, the root is selected, but SetSelectedNode ignores this in
            // multiple mode. An existing path is instead checked against the new tree, and a path
            // that is no longer found falls back to "$".
            if ((string.IsNullOrEmpty(this.SelectedPath) 
                        && (this.Fields.Count > 0))) {
                this.SetSelectedNode(this.Fields[0]);
                return;
            }
            this.SetPath(this.SelectedPath);
        }
        
        public string SelectedPath {
            get {
                return this._currentPath;
            }
            // Changed only through SetPath, SetSelectedNode and the mode switch.
            private set {
                if ((value == this._currentPath)) {
                    return;
                }
                this._currentPath = value;
                OnPropertyChanged("SelectedPath");
            }
        }
        
        /// <summary>
        /// Group fields become a container node with a "[*]" array node under it, and the group's
        /// own fields are nested under that array node. Names without "." or "[" become direct
        /// children. Any other name is split into segments and merged into existing nodes by path.
        /// </summary>
        private void CreateTree(SchemaItemViewModel parent, IEnumerable<SchemaField> fields) {
            if ((fields == null)) {
                return;
            }
            foreach (var field in fields) {
                var name = field.Name;
                // Each element of the split result supplies one path segment through its Name.
                var splittedName = ReportDesignHelpers.SmartSplit(name);
                if (field is SchemaGroupField) {
                    var subtree = ((SchemaGroupField)(field));
                    var containerNode = CreateSubtree(parent, splittedName, 0);
                    // If the last segment is already "[*]", the container itself serves as the
                    // array node and no extra level is added.
                    if ((containerNode.Name != "[*]")) {
                        SchemaItemViewModel lengthNode = new SchemaItemViewModel(null, null) {
                            Name = "[*]",
                            Path = (containerNode.Path + "[*]"),
                            Type = JsonSchemaItemType.Array,
                        };
                        containerNode.AddChild(lengthNode);
                        containerNode = lengthNode;
                    }
                    this.CreateTree(containerNode, subtree.Fields);
                    continue;
                }
                // No lookup is done on this branch, so a simple name that appears twice yields two
                // sibling nodes with the same path.
                if (((name.Contains(".") == false) 
                            && (name.Contains("[") == false))) {
                    SchemaItemViewModel jsonSchemaItemViewModel = new SchemaItemViewModel(null, null) {
                        Name = name,
                        Path = (parent.Path + ("." + name)),
                    };
                    parent.AddChild(jsonSchemaItemViewModel);
                    // For example, an array-typed field "id" under the root gives "$.id" with a
                    // child "$.id[*]".
                    if (field.DataType.IsArray) {
                        jsonSchemaItemViewModel.AddChild(new SchemaItemViewModel(null, null) {
                            Name = "[*]",
                            Path = (jsonSchemaItemViewModel.Path + "[*]"),
                            Type = JsonSchemaItemType.Array,
                        });
                    }
                    continue;
                }
                // The returned node is not needed here; what matters is that the chain of segment
                // nodes now exists in the tree.
                this.CreateSubtree(parent, splittedName, 0);
            }
        }
        
        /// <summary>
        /// Builds the path parent.Path + "." + segment, reuses the node with exactly that path if
        /// one exists, and otherwise creates one. It then recurses until the last segment and
        /// returns the deepest node. For segments "a" and "b" under "$", this yields "$.a" and then
        /// "$.a.b". The segment array must not be empty.
        /// </summary>
        private SchemaItemViewModel CreateSubtree(SchemaItemViewModel parent, TreeNodeInfo[] splittedName, int level) {
            var path = new StringBuilder(parent.Path);
            path = path.Append(".");
            path.Append(splittedName[level].Name);
            // The search covers the whole tree from the roots, not only the parent's children, so
            // reuse depends entirely on the full path string.
            var node = this.Find(this.Fields, path.ToString()).FirstOrDefault();
            if ((node == null)) {
                node = new SchemaItemViewModel(null, null) {
                    Path = path.ToString(),
                    Name = splittedName[level].Name,
                };
                // A created node counts as an array exactly when its path ends in "[*]".
                if (node.Path.EndsWith("[*]")) {
                    node.Type = JsonSchemaItemType.Array;
                }
                parent.AddChild(node);
            }
            if ((level < (splittedName.Length - 1))) {
                return this.CreateSubtree(node, splittedName, (level + 1));
            }
            return node;
        }
        
        /// <summary>
        /// A lazy, depth-first, parent-before-children walk that yields every node whose path
        /// matches.
        /// </summary>
        private IEnumerable<SchemaItemViewModel> Find(IReadOnlyCollection<SchemaItemViewModel> jsonSchemaItemViewModels, string path) {
            foreach (var jsonSchemaItemViewModel in jsonSchemaItemViewModels) {
                if ((jsonSchemaItemViewModel.Path == path)) {
                    yield return jsonSchemaItemViewModel;
                }
                if ((jsonSchemaItemViewModel.Children != null)) {
                    foreach (var child in this.Find(jsonSchemaItemViewModel.Children, path)) {
                        yield return child;
                    }
                }
            }
        }
        
        public SchemaItemViewModel Find(string path) {
            // Returns the first match in that walk order, or null.
            return this.Find(this.Fields, path).FirstOrDefault();
        }
        
        /// <summary>
        /// Works only in multiple mode. Checking a node adds its path once, and a second check of
        /// the same path is ignored. Unchecking removes the path if it is present.
        /// </summary>
        public void SetNodeCheckedState(SchemaItemViewModel node, bool wasChecked) {
            if ((this.MultipleQueriesEnabled == false)) {
                return;
            }
            if (wasChecked) {
                if (this.SelectedPaths.All(by => (by != node.Path))) {
                    this.SelectedPaths.Add(node.Path);
                }
                return;
            }
            this.SelectedPaths.Remove(node.Path);
        }
        
        /// <summary>
        /// Works only in single mode; the node must not be null.
        /// </summary>
        public void SetSelectedNode(SchemaItemViewModel node) {
            if (this.MultipleQueriesEnabled) {
                return;
            }
            this.SelectedPath = node.Path;
        }
        
        /// <summary>
        /// Null clears the selection without validation. Any other path is checked against the tree
        /// first.
        /// </summary>
        public void SetPath(string path) {
            if ((path == null)) {
                this.SelectedPath = null;
                return;
            }
            path = this.ValidatePath(path);
            this.SelectedPath = path;
        }
        
        /// <summary>
        /// While Ready, an unknown path falls back to the path of the first top-level node, or to
        /// null when the tree is empty. In any other state the path is kept as given, and the
        /// JSON-style LoadSchema checks it again once loading ends.
        /// </summary>
        private string ValidatePath(string path) {
            if ((this.State == TreeQueryEditorViewModel.ModelState.Ready)) {
                var node = this.Find(path);
                if ((node == null)) {
                    if (this.Fields.Any()) {
                        node = this.Fields.First();
                    }
                }
                if ((node == null)) {
                    return null;
                }
                return node.Path;
            }
            return path;
        }
        
        /// <summary>
        /// State markers: Preparing, Ready and Loading are single shared instances, while Error is
        /// created per failure and carries its exception.
        /// </summary>
        public abstract class ModelState {
            
            public static Error Error(Exception exc) {
                return new Error(exc);
            }
            
            public static Preparing Preparing = new Preparing();
            
            public static Ready Ready = new Ready();
            
            public static Loading Loading = new Loading();
        }
        
        public sealed class Preparing : TreeQueryEditorViewModel.ModelState {
        }
        
        public sealed class Ready : TreeQueryEditorViewModel.ModelState {
        }
        
        public sealed class Loading : TreeQueryEditorViewModel.ModelState {
        }
        
        public sealed class Error : TreeQueryEditorViewModel.ModelState {
            
            public readonly Exception Exception;
            
            public Error(Exception exception) {
                this.Exception = exception;
            }
        }
        
        /// <summary>
        /// Same loading flow as the other overload, but for a relational schema; MakeAction applies
        /// the same assembly-resolve wrapping.
        /// </summary>
        public async Task LoadSchemaAsync(Func<DataSchema> getSchema) {
            this.State = TreeQueryEditorViewModel.ModelState.Loading;
            var action = MakeAction(getSchema);
            try {
                var schema = await Task.Run(action);
                this.LoadSchema(schema);
            }
            catch (Exception ex) {
                this.State = TreeQueryEditorViewModel.ModelState.Error(ex);
            }
        }
        
        /// <summary>
        /// Replaces the tree with one root per table and leaves the selection untouched. Because
        /// CreateTree is lazy, a null schema throws only once enumeration starts, after Fields has
        /// already been cleared.
        /// </summary>
        internal void LoadSchema(DataSchema schema) {
            this.Fields.Clear();
            foreach (var field in CreateTree(schema)) {
                this.Fields.Add(field);
            }
            this.State = TreeQueryEditorViewModel.ModelState.Ready;
        }
        
        private static IEnumerable<SchemaItemViewModel> CreateTree(DataSchema schema) {
            // Tables whose name contains '/' are not made roots, though they can still appear
            // beneath a parent through a foreign key.
            var tables = schema.Tables.Where(a => (a.Name.Name.Contains('/') == false));
            // Keyed by source table name and first source column name. Two foreign keys with the
            // same pair make ToDictionary throw.
            var foreignKeys = schema.ForeignKeys.ToDictionary(a => new KeyValuePair<string, string>(a.Source.Name.Name, a.SourceColumns.First().Name), a => a);
            foreach (var table in tables) {
                // A root's name and path are both the table name, so its children get paths like
                // "orders/id".
                var jsonSchemaItemViewModel = new SchemaItemViewModel(table.Name.Name, table.Name.Name) {
                    Type = JsonSchemaItemType.Root,
                };
                CreateTree(jsonSchemaItemViewModel, table, foreignKeys);
                yield return jsonSchemaItemViewModel;
            }
        }
        
        /// <summary>
        /// Only string and Table columns become nodes; columns of any other type are skipped.
        /// </summary>
        private static void CreateTree(SchemaItemViewModel parent, Table table, Dictionary<KeyValuePair<string, string>, ForeignKey> foreignKeys) {
            foreach (var column in table.Columns) {
                if ((column.DataType == typeof(string))) {
                    // String columns whose name contains ':' are left out of the tree.
                    if (column.Name.Contains(":")) {
                        continue;
                    }
                    var jsonSchemaItemViewModel = new SchemaItemViewModel(column.Name, (parent.Path + ("/" + column.Name)));
                    parent.AddChild(jsonSchemaItemViewModel);
                    continue;
                }
                if ((column.DataType == typeof(Table))) {
                    var jsonSchemaItemViewModel = new SchemaItemViewModel(column.Name, (parent.Path + ("/" + column.Name))) {
                        Type = JsonSchemaItemType.Array,
                    };
                    parent.AddChild(jsonSchemaItemViewModel);
                    // The pair of this table's name and the column name must exist in the
                    // foreign-key map; otherwise the indexer throws KeyNotFoundException. The
                    // destination table is then expanded under the array node.
                    var secondaryTable = foreignKeys[new KeyValuePair<string, string>(table.Name.Name, column.Name)].Destination;
                    CreateTree(jsonSchemaItemViewModel, secondaryTable, foreignKeys);
                }
            }
        }
    }
}
