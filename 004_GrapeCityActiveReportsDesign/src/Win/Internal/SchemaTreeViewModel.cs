/*
 * Builds a tree of schema nodes from either a JSON-style field schema, with paths rooted at "$",
 * or a table-based DataSchema, with paths joined by "/", and tracks the selection. Loading runs
 * the schema getter in a thread-pool task, then fills Fields and moves State from Loading to
 * Ready, or to Error carrying the thrown exception. In single-selection mode SelectedPath holds
 * one path. When MultipleQueriesEnabled is on, checked nodes go into SelectedPaths instead and
 * SetSelectedNode is ignored. Switching modes clears both selections.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    using DataSchema2 = global::GrapeCity.ActiveReports.Design.DdrDesigner.Services.Infrastructure.ReportData.ISchemaView;
    internal class SchemaTreeViewModel : ViewModelBase
    {
        private string _currentPath;

        public ObservableCollection<string> SelectedPaths
        {
            get;
        } = new ObservableCollection<string>();

        public ObservableCollection<JsonSchemaItemViewModel> Fields
        {
            get;
        } = new ObservableCollection<JsonSchemaItemViewModel>();

        private bool _multipleQueriesEnabled;

        public bool MultipleQueriesEnabled
        {
            get => _multipleQueriesEnabled;
            set
            {
                if (value == _multipleQueriesEnabled)
                    return;

                _multipleQueriesEnabled = value;
                // Both selections are discarded so paths chosen in one mode don't carry over into
                // the other.
                SelectedPath = string.Empty;
                SelectedPaths.Clear();
            }
        }

        /// <summary>
        /// States are compared by reference, so the shared static instances must be used for
        /// Preparing, Ready and Loading; each Error call creates a new instance that carries the
        /// exception.
        /// </summary>
        public abstract class ModelState
        {
            protected ModelState()
            {
            }

            public static Error Error(Exception e) => new Error(e);

            public static Preparing Preparing = new Preparing();
            public static Ready Ready = new Ready();
            public static Loading Loading = new Loading();
        }

        public sealed class Preparing : ModelState
        {
            public Preparing()
            {
            }
        }

        public sealed class Ready : ModelState
        {
            public Ready()
            {
            }
        }

        public sealed class Loading : ModelState
        {
            public Loading()
            {
            }
        }

        public sealed class Error : ModelState
        {
            public readonly Exception Exception;

            public Error(Exception e)
            {
                Exception = e;
            }
        }

        private ModelState _state = ModelState.Preparing;

        public ModelState State
        {
            get => _state;
            set
            {
                // Assigning the same shared instance raises no notification, but each new Error
                // instance does.
                if (value == _state)
                    return;

                _state = value;
                OnPropertyChanged(nameof(State));
            }
        }

        public async Task LoadSchemaAsync(Func<DataSchema2> getSchema)
        {
            State = ModelState.Loading;
            // MakeAction returns the delegate unchanged; Task.Run then runs the getter on a
            // thread-pool thread.
            var act = MakeAction(getSchema);
            try
            {
                // After the await, LoadSchema continues on the captured context if there is one.
                // An exception from the getter or from building the tree ends in the Error state.
                var schema = await Task.Run(act);
                LoadSchema(schema);
            }
            catch (Exception ex)
            {
                State = ModelState.Error(ex);
            }
        }

        private static Func<T> MakeAction<T>(Func<T> act) => act;

        internal void LoadSchema(DataSchema2 schema)
        {
            Fields.Clear();
            // A null schema leaves the tree empty and still ends in Ready, with the selection
            // untouched.
            if (schema == null)
            {
                State = ModelState.Ready;
                return;
            }

            var root = new JsonSchemaItemViewModel
            {
                Name = "$",
                Path = "$",
                Type = JsonSchemaItemType.Root
            };
            Fields.Add(root);
            CreateTree(root, schema.Fields);
            State = ModelState.Ready;
            // With no current selection the "$" root is selected, which has no effect in
            // multiple-selection mode. Otherwise SetPath checks the old path against the new tree,
            // because State is already Ready, and replaces it with "$" when it no longer exists.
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
            // Changed only by SetSelectedNode, SetPath and switching selection modes.
            private set
            {
                if (value == _currentPath)
                    return;

                _currentPath = value;
                OnPropertyChanged(nameof(SelectedPath));
            }
        }

        /// <summary>
        /// Adds fields under rootNode, recursing into nested fields. Plain fields whose names
        /// contain "." or "[" are expanded into shared intermediate nodes. Other plain fields
        /// become direct children, with a "[*]" child when their data type is an array.
        /// </summary>
        private void CreateTree(JsonSchemaItemViewModel rootNode, IEnumerable<ISchemaField> fields)
        {
            if (fields == null)
                return;
            foreach (var field in fields)
            {
                var name = field.Name;

                var parsedFields = DesignerUtilities.SmartSplit(name);
                if (field is NestedSchemaField fieldWithInnerFields)
                {
                    var parent = CreateSubtree(rootNode, parsedFields, 0);
                    // Nested fields always end up below an array node. E.g. field "items" under
                    // "$": CreateSubtree returns "$.items", and its name is not "[*]", so
                    // "$.items[*]" is added and the inner fields go below it.
                    if (parent.Name != "[*]")
                    {
                        var node = new JsonSchemaItemViewModel
                        {
                            Name = "[*]",
                            Path = parent.Path + "[*]",
                            Type = JsonSchemaItemType.Array,
                        };
                        parent.AddChild(node);
                        parent = node;
                    }

                    CreateTree(parent, fieldWithInnerFields.Fields);
                }
                else
                {
                    if (name.Contains(".") || name.Contains("["))
                    {
                        CreateSubtree(rootNode, parsedFields, 0);
                    }
                    else
                    {
                        // Simple names are added without a lookup, so a repeated name produces a
                        // second node with the same path.
                        var node = new JsonSchemaItemViewModel
                        {
                            Name = name,
                            Path = rootNode.Path + "." + name,
                        };
                        rootNode.AddChild(node);
                        if (field.DataType.IsArray)
                        {
                            node.AddChild(new JsonSchemaItemViewModel()
                            {
                                Name = "[*]",
                                Path = node.Path + "[*]",
                                Type = JsonSchemaItemType.Array,
                            });
                        }
                    }

                }
            }
        }

        /// <summary>
        /// Walks the segments from index onward and returns the node for the last one, reusing any
        /// node with the computed path or creating it under the current parent. Segments starting
        /// with "[" are appended directly and others after a ".". E.g. segments "a", "[*]", "b"
        /// under "$" give "$.a", "$.a[*]" and "$.a[*].b", and a created "$.a[*]" is typed Array.
        /// path must be non-empty.
        /// </summary>
        private JsonSchemaItemViewModel CreateSubtree(JsonSchemaItemViewModel rootNode, TreeNodeInfo[] path, int index)
        {
            var nodePath = new System.Text.StringBuilder(rootNode.Path);
            if (!path[index].Name.StartsWith("["))
                nodePath = nodePath.Append(".");
            nodePath.Append(path[index].Name);
            // The search starts at Fields, not at rootNode, so each lookup walks the whole tree.
            var node = Find(Fields, nodePath.ToString()).FirstOrDefault();
            if (node == null)
            {
                node = new JsonSchemaItemViewModel() { Path = nodePath.ToString(), Name = path[index].Name };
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
        /// Depth-first and pre-order, it lazily yields every node whose Path equals path, including
        /// matches nested below an earlier match.
        /// </summary>
        private IEnumerable<JsonSchemaItemViewModel> Find(IReadOnlyCollection<JsonSchemaItemViewModel> jsonSchemaItemViewModels, string path)
        {
            foreach (var jsonSchemaItemViewModel in jsonSchemaItemViewModels)
            {
                if (jsonSchemaItemViewModel.Path == path)
                    yield return jsonSchemaItemViewModel;

                if (jsonSchemaItemViewModel.Children != null)
                {
                    foreach (var subItem in Find(jsonSchemaItemViewModel.Children, path))
                    {
                        yield return subItem;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the first match in pre-order, or null.
        /// </summary>
        public JsonSchemaItemViewModel Find(string path)
        {
            return Find(Fields, path).FirstOrDefault();
        }

        /// <summary>
        /// Ignored in single-selection mode. Checking adds the path only if it is absent;
        /// unchecking removes it if present.
        /// </summary>
        public void SetNodeCheckedState(JsonSchemaItemViewModel node, bool nodeChecked)
        {
            if (MultipleQueriesEnabled == false)
                return;

            if (nodeChecked)
            {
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

        public void SetSelectedNode(JsonSchemaItemViewModel node)
        {
            if (MultipleQueriesEnabled)
                return;
            SelectedPath = node.Path;
        }

        public void SetPath(string path)
        {
            // Null clears the selection without any check against the tree.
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
            // Only a Ready tree is consulted. An unknown path falls back to the first top-level
            // node's path, or to null when the tree is empty; in any other state the path is kept
            // as given.
            if (State == ModelState.Ready)
            {
                var pathNode = Find(path);
                if (pathNode == null && Fields.Any())
                {
                    pathNode = Fields.First();
                }

                return pathNode?.Path;
            }

            return path;
        }

        /// <summary>
        /// Same flow as the JSON overload, for table-based schemas.
        /// </summary>
        public async Task LoadSchemaAsync(Func<DataSchema> getSchema)
        {
            State = ModelState.Loading;
            var act = MakeAction(getSchema);
            try
            {
                var schema = await Task.Run(act);
                LoadSchema(schema);
            }
            catch (Exception ex)
            {
                State = ModelState.Error(ex);
            }
        }

        /// <summary>
        /// Unlike the JSON overload, this leaves SelectedPath unchanged. A null schema throws while
        /// the tree is enumerated, and LoadSchemaAsync turns that into the Error state.
        /// </summary>
        internal void LoadSchema(DataSchema schema)
        {
            Fields.Clear();
            foreach (var node in CreateTree(schema))
            {
                Fields.Add(node);
            }
            State = ModelState.Ready;
        }

        private static IEnumerable<JsonSchemaItemViewModel> CreateTree(DataSchema schema)
        {
            // Tables whose name contains "/" are not made top-level roots; they can still appear
            // below a Table column through its foreign key.
            var tables = schema.Tables.Where(t => !t.Name.Name.Contains('/'));
            // Keys are indexed by source table name plus first source column. Because this method
            // is a lazy iterator, this line runs on the first enumeration, and ToDictionary throws
            // there on a duplicate pair.
            var keyDict = schema.ForeignKeys.ToDictionary(fk => new KeyValuePair<string, string>(fk.Source.Name.Name, fk.SourceColumns.First().Name));
            foreach (var table in tables)
            {
                var node = new JsonSchemaItemViewModel(table.Name.Name, table.Name.Name)
                {
                    Type = JsonSchemaItemType.Root
                };
                CreateTree(node, table, keyDict);
                yield return node;
            }
        }

        /// <summary>
        /// Only string and Table columns produce nodes, and string columns with ":" in the name are
        /// skipped. A Table column becomes an Array node filled from its foreign key's destination
        /// table, e.g. column "Lines" of table "Orders" uses key ("Orders", "Lines") and builds
        /// paths like "Orders/Lines/...".
        /// </summary>
        private static void CreateTree(JsonSchemaItemViewModel parent, Table table, Dictionary<KeyValuePair<string, string>, ForeignKey> keyDict)
        {
            foreach (var column in table.Columns)
            {
                if (column.DataType == typeof(string))
                {
                    if (column.Name.Contains(":"))
                        continue;
                    var node = new JsonSchemaItemViewModel(column.Name, parent.Path + "/" + column.Name);
                    parent.AddChild(node);
                }
                else if (column.DataType == typeof(Table))
                {
                    var node = new JsonSchemaItemViewModel(column.Name, parent.Path + "/" + column.Name)
                    {
                        Type = JsonSchemaItemType.Array
                    };
                    parent.AddChild(node);
                    // The indexer throws KeyNotFoundException when no foreign key matches this
                    // table and column.
                    var destination = keyDict[new KeyValuePair<string, string>(table.Name.Name, column.Name)].Destination;
                    CreateTree(node, destination, keyDict);
                }
            }
        }
    }
}
