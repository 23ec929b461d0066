/*
 * Holds the schema tree and the selection state that TreeQueryEditorControl displays. A schema is
 * obtained on the thread pool, either as an ISchemaView or as a DataSchema, and converted into
 * SchemaItemViewModel trees in Fields, while State moves from Loading to Ready or Error and raises
 * property change notifications that the control listens to. Selection is either a single path in
 * SelectedPath, checked against the tree once Ready, or, in multiple mode, the set of checked
 * paths in SelectedPaths; switching the mode clears both.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;
using System.Threading.Tasks;
using System.Reflection;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Controls
{
    // The report helpers it calls are DesignerUtilities', as in CommandProcessorService.
    using Utils = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities;
    using ViewModelBase = GrapeCity.ActiveReports.Design.Win.Internal.ViewModelBase;
    internal class TreeQueryEditorViewModel : ViewModelBase
    {
        private string _currentPath;
        private bool _multipleQueriesEnabled;
        public bool MultipleQueriesEnabled
        {
            get
            {
                return _multipleQueriesEnabled;
            }
            set
            {
                // Switching modes resets SelectedPath to empty and empties SelectedPaths, so
                // neither mode keeps the other's selection.
                if (value != _multipleQueriesEnabled)
                {
                    _multipleQueriesEnabled = value;
                    SelectedPath = string.Empty;
                    SelectedPaths.Clear();
                }
            }
        }

        /// <summary>
        /// Checked paths in multiple mode; SetNodeCheckedState keeps each path at most once.
        /// </summary>
        public ObservableCollection<string> SelectedPaths { get; } = new ObservableCollection<string>();

        private ModelState _state = ModelState.Preparing;
        /// <summary>
        /// States are compared by reference: Preparing, Ready and Loading are shared instances,
        /// while each Error call creates a new one carrying its exception.
        /// </summary>
        public abstract class ModelState
        {
            public static Error Error(Exception e)
            {
                return new Error(e);
            }

            public static Preparing Preparing = new Preparing();
            public static Ready Ready = new Ready();
            public static Loading Loading = new Loading();

            protected ModelState()
            {
            }
        }

        public sealed class Preparing : ModelState { }

        public sealed class Ready : ModelState { }

        public sealed class Loading : ModelState { }

        public sealed class Error : ModelState
        {
            public readonly Exception Exception;

            public Error(Exception e)
            {
                Exception = e;
            }
        }

        /// <summary>
        /// Only used for the warm-up serialization in MakeAction.
        /// </summary>
        private sealed class SerializerWarmUp<T>
        {
            public SerializerWarmUp(T value)
            {
                Value = value;
            }

            public T Value { get; }
        }

        public ModelState State
        {
            get
            {
                return _state;
            }
            set
            {
                // Reassigning the current shared state raises nothing, while a freshly created
                // Error always raises a change.
                if (value == _state)
                {
                    return;
                }

                _state = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// Loads schema and raises necessary events
        /// </summary>
        public async Task LoadSchemaAsync(Func<ISchemaView> getSchema)
        {
            // Loading is set on the caller's thread before the work starts, which also makes the
            // later Ready a real change that gets reported.
            State = ModelState.Loading;
            // MakeAction runs before the try, so a failure there faults the returned task instead
            // of setting the Error state.
            var make = MakeAction(getSchema);
            try
            {
                // getSchema runs on the thread pool, and after the await LoadSchema runs in the
                // caller's synchronization context; an exception from either becomes the Error
                // state and is not rethrown.
                LoadSchema(await Task.Run(make));
            }
            catch (Exception ex)
            {
                State = ModelState.Error(ex);
            }
        }

        /// <summary>
        /// Wraps act so that, while it runs, assembly resolution requests are answered from the
        /// assemblies already loaded in the domain.
        /// </summary>
        private static Func<T> MakeAction<T>(Func<T> act)
        {
            // Serializing once loads System.Text.Json before the snapshot below is taken, so the
            // lookup for it finds the assembly.
            System.Text.Json.JsonSerializer.Serialize(new SerializerWarmUp<string>("x"));

            // Snapshot taken on the calling thread; assemblies loaded later are not in it.
            var asms = AppDomain.CurrentDomain.GetAssemblies();
            var json = asms.FirstOrDefault(x => x.FullName.Contains("System.Text.Json"));

            // A request whose name mentions System.Text.Json gets the loaded assembly whatever
            // version is asked for; other names must match a loaded assembly's full name exactly,
            // and null is returned otherwise.
            Assembly Respond(object s, ResolveEventArgs args)
            {
                if (args.Name.Contains("System.Text.Json"))
                    return json;

                return asms.FirstOrDefault(x => x.FullName == args.Name);
            }

            return () =>
            {
                ResolveEventHandler h = Respond;
                // The handler is domain-wide, so it also answers other threads while act runs, and
                // the finally removes it even when act throws.
                AppDomain.CurrentDomain.AssemblyResolve += h;
                try
                {
                    return act();
                }
                finally
                {
                    AppDomain.CurrentDomain.AssemblyResolve -= h;
                }
            };
        }

        /// <summary>
        /// Converts schema and updates <see cref="Fields"/> collection
        /// </summary>
        internal void LoadSchema(ISchemaView schema)
        {
            // Any existing tree is discarded first; a null schema leaves Fields empty but still
            // reaches Ready.
            Fields.Clear();
            if (schema == null)
            {
                State = ModelState.Ready;
                return;
            }

            // All fields hang under a single root named $ whose Path is also $, so every generated
            // path starts with $.
            var root = new SchemaItemViewModel()
            {
                Name = "$",
                Path = "$",
                Type = JsonSchemaItemType.Root,
            };
            Fields.Add(root);

            CreateTree(root, schema.Fields);

            // Ready has to be set before the selection is resolved, because ValidatePath checks
            // against the tree only in the Ready state.
            State = ModelState.Ready;

            // With no previous selection the root is selected (ignored in multiple mode);
            // otherwise the old path is checked again and falls back to $ if the new tree lacks
            // it.
            if (string.IsNullOrEmpty(SelectedPath) && Fields.Count > 0)
            {
                SetSelectedNode(Fields[0]);
            }
            else
            {
                SetPath(SelectedPath);
            }
        }

        /// <summary>
        /// Current path of selected node
        /// </summary>
        public string SelectedPath
        {
            get
            {
                return _currentPath;
            }
            private set
            {
                if (value == _currentPath)
                {
                    return;
                }
                _currentPath = value;
                OnPropertyChanged();
            }
        }

        /// <summary>
        /// List of field nodes
        /// </summary>
        public ObservableCollection<SchemaItemViewModel> Fields { get; } = new ObservableCollection<SchemaItemViewModel>();

        /// <summary>
        /// Adds schema fields below rootNode: array fields get a [*] node whose children are built
        /// recursively from the array's own fields, plain names become direct children, and names
        /// containing . or [ are split by SmartSplit and placed through CreateSubtree, which reuses
        /// nodes already in the tree.
        /// </summary>
        private void CreateTree(SchemaItemViewModel rootNode, IEnumerable<ISchemaField> fields)
        {
            if (fields == null)
            {
                return;
            }

            foreach (var field in fields)
            {
                string fieldName = field.Name;
                TreeNodeInfo[] arNodes = Utils.SmartSplit(fieldName);
                if (field is ISchemaArrayField arrayField)
                {
                    // Example: an array field items under $ yields $.items and then a child
                    // $.items[*] that holds the element fields; a name whose last segment is
                    // already [*] uses that node directly.
                    var parent = CreateSubtree(rootNode, arNodes, 0);
                    if (parent.Name != "[*]")
                    {
                        var arrNode = new SchemaItemViewModel()
                        {
                            Name = "[*]",
                            Path = parent.Path + "[*]",
                            Type = JsonSchemaItemType.Array,
                        };
                        parent.AddChild(arrNode);
                        parent = arrNode;
                    }
                    CreateTree(parent, arrayField.Fields);
                }
                else if (!fieldName.Contains(".") && !fieldName.Contains("["))
                {
                    // A plain name is added without checking for an existing node with the same
                    // path.
                    var node = new SchemaItemViewModel()
                    {
                        Name = fieldName,
                        Path = rootNode.Path + "." + fieldName,
                    };

                    rootNode.AddChild(node);

                    // Fields whose DataType is an array type also get a [*] child so the elements
                    // can be selected, for example $.tags and $.tags[*].
                    if (field.DataType.IsArray)
                    {
                        node.AddChild(new SchemaItemViewModel()
                        {
                            Name = "[*]",
                            Path = node.Path + "[*]",
                            Type = JsonSchemaItemType.Array,
                        });
                    }
                }
                else
                {
                    CreateSubtree(rootNode, arNodes, 0);
                }
            }
        }

        /// <summary>
        /// Walks the split segments from index, finding or creating one node per segment, and
        /// returns the node of the last segment; path must hold at least index + 1 segments.
        /// </summary>
        private SchemaItemViewModel CreateSubtree(SchemaItemViewModel rootNode, TreeNodeInfo[] path, int index)
        {
            var nodePath = new System.Text.StringBuilder(rootNode.Path);
            // Bracket segments attach without a dot: $.a plus [*] gives $.a[*], while $.a plus b
            // gives $.a.b.
            if (!path[index].Name.StartsWith("["))
                nodePath = nodePath.Append(".");
            nodePath.Append(path[index].Name);

            // The search covers the whole tree, so a node already created for an earlier field is
            // reused instead of duplicated.
            var node = Find(Fields, nodePath.ToString()).FirstOrDefault();
            if (node == null)
            {
                node = new SchemaItemViewModel()
                {
                    Path = nodePath.ToString(),
                    Name = path[index].Name,
                };
                if (node.Path.EndsWith("[*]"))
                {
                    node.Type = JsonSchemaItemType.Array;
                }
                rootNode.AddChild(node);
            }

            if (index < path.Length - 1)
            {
                return CreateSubtree(node, path, index + 1);
            }
            return node;
        }

        /// <summary>
        /// Lazy depth-first walk, parent before children, yielding every node whose Path matches.
        /// </summary>
        private IEnumerable<SchemaItemViewModel> Find(IReadOnlyCollection<SchemaItemViewModel> jsonSchemaItemViewModels, string path)
        {
            foreach (var node in jsonSchemaItemViewModels)
            {
                if (node.Path == path)
                {
                    yield return node;
                }
                if (node.Children != null)
                {
                    foreach (var subNode in Find(node.Children, path))
                    {
                        yield return subNode;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first match, or null when none is found.
        /// </summary>
        public SchemaItemViewModel Find(string path)
        {
            return Find(Fields, path).FirstOrDefault();
        }

        public void SetNodeCheckedState(SchemaItemViewModel node, bool nodeChecked)
        {
            if (!MultipleQueriesEnabled)
            {
                return;
            }
            if (nodeChecked)
            {
                // Adds the path only if it is absent; each Add or Remove raises CollectionChanged,
                // which the control reports to its host.
                if (SelectedPaths.All(x => x != node.Path))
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
            {
                return;
            }
            // In multiple mode single selection is ignored, so SelectedPath stays as the mode
            // switch left it.
            SelectedPath = node.Path;
        }

        public void SetPath(string path)
        {
            // null clears the selection without validation.
            if (path == null)
            {
                SelectedPath = null;
                return;
            }
            path = ValidatePath(path);
            SelectedPath = path;
        }

        /// <summary>
        /// Once Ready, a path absent from the tree is replaced by the first root's path, or by null
        /// when the tree is empty; before Ready the path is kept as given and LoadSchema checks it
        /// later. Example: SetPath("$.missing") on a Ready tree rooted at $ stores $.
        /// </summary>
        private string ValidatePath(string path)
        {
            if (State == ModelState.Ready)
            {
                var node = Find(path);
                if (node == null && Fields.Any())
                {
                    node = Fields.First();
                }
                return node?.Path;
            }
            return path;
        }

        /// <summary>
        /// Same flow as the ISchemaView overload, for a table-based schema.
        /// </summary>
        public async Task LoadSchemaAsync(Func<DataSchema> getSchema)
        {
            State = ModelState.Loading;
            var make = MakeAction(getSchema);
            try
            {
                LoadSchema(await Task.Run(make));
            }
            catch (Exception ex)
            {
                State = ModelState.Error(ex);
            }
        }

        /// <summary>
        /// Replaces Fields with one root per table and leaves SelectedPath unchanged.
        /// </summary>
        internal void LoadSchema(DataSchema schema)
        {
            Fields.Clear();
            foreach (var field in CreateTree(schema))
            {
                Fields.Add(field);
            }
            State = ModelState.Ready;
        }

        private static IEnumerable<SchemaItemViewModel> CreateTree(DataSchema schema)
        {
            // Tables whose name contains / are not made roots; nested tables enter the tree
            // through foreign keys instead.
            var tables = schema.Tables.Where(t => !t.Name.Name.Contains('/'));
            // Foreign keys are keyed by source table name and first source column name;
            // ToDictionary throws if two keys share that pair.
            var forKeyDict = schema.ForeignKeys.ToDictionary(
                fk => new KeyValuePair<string, string>(fk.Source.Name.Name, fk.SourceColumns.First().Name),
                fk => fk);

            foreach (var root in tables)
            {
                // Paths here use / separators starting from the table name, for example orders and
                // orders/id.
                var node = new SchemaItemViewModel(root.Name.Name, root.Name.Name) { Type = JsonSchemaItemType.Root };
                CreateTree(node, root, forKeyDict);
                // Lazy: tables are converted as LoadSchema enumerates them.
                yield return node;
            }
        }

        private static void CreateTree(SchemaItemViewModel parent, Table table, Dictionary<KeyValuePair<string, string>, ForeignKey> keyDict)
        {
            foreach (var column in table.Columns)
            {
                // String columns become leaves unless their name contains a colon; columns of
                // types other than string and Table are skipped.
                if (column.DataType == typeof(string))
                {
                    if (!column.Name.Contains(":"))
                    {
                        var node = new SchemaItemViewModel(column.Name, parent.Path + "/" + column.Name);
                        parent.AddChild(node);
                    }
                }
                else if (column.DataType == typeof(Table))
                {
                    // A Table-typed column becomes an Array node whose children come from the
                    // destination table of the foreign key registered for this table and column,
                    // for example orders/lines and then orders/lines/sku.
                    var node = new SchemaItemViewModel(column.Name, parent.Path + "/" + column.Name)
                    {
                        Type = JsonSchemaItemType.Array
                    };
                    parent.AddChild(node);

                    // The indexer throws KeyNotFoundException when no foreign key matches the
                    // pair.
                    var fk = keyDict[new KeyValuePair<string, string>(table.Name.Name, column.Name)];
                    CreateTree(node, fk.Destination, keyDict);
                }
            }
        }
    }
}
