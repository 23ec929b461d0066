/*
 * Builds the query tree from a relational DataSchema instead of a JSON schema, reusing the State
 * and Fields of the JSON tree. Each table becomes a root, and table-typed columns are followed
 * through foreign keys to nested tables, with path segments joined by "/".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GrapeCity.ActiveReports.Design.DdrDesigner.Plugin.Workers;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.Extensibility.Data.SchemaModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DataSource.SmartPanel;

/// <summary>
/// Implements logic of JSON Path query tree.
/// </summary>
internal partial class TreeQueryEditorViewModel
{
    public async Task LoadSchemaAsync(Func<DataSchema?> getSchema)
    {
        State = ModelState.Loading;
        var s = MakeAction(getSchema);
        try
        {
            var schema = await Task.Run(s);
            LoadSchema(schema);
        }
        catch (Exception e)
        {
            // Exceptions from getSchema or from building the tree end here as an Error state.
            State = ModelState.Error(e);
        }
    }

    internal void LoadSchema(DataSchema? schema)
    {
        Fields.Clear();

        foreach (var item in CreateTree(schema))
        {
            Fields.Add(item);
        }

        // Unlike the JSON overload, SelectedPath is neither set nor revalidated here.
        State = ModelState.Ready;
    }

    private static IEnumerable<SchemaItemViewModel> CreateTree(DataSchema? schema)
    {
        if (schema == null)
            yield break;

        // Keys pair the source table with its first source column only, and ToDictionary throws if
        // two foreign keys share a key.
        var foreignKeys = schema.ForeignKeys.ToDictionary(
            fk => new KeyValuePair<string, string>(fk.Source.Name.Name, fk.SourceColumns.First().Name), fk => fk);
        foreach (var table in schema.Tables
                                    .Where(t => !t.Name.Name.Contains('/')))
        {
            var item = new SchemaItemViewModel(table.Name.Name, table.Name.Name)
            {
                Type = JsonSchemaItemType.Root
            };
            CreateTree(item, table, foreignKeys);
            yield return item;
        }
    }

    private static void CreateTree(
        SchemaItemViewModel root,
        Table table,
        Dictionary<KeyValuePair<string, string>, ForeignKey> fks)
    {
        foreach (var column in table.Columns)
        {
            switch (column.DataType)
            {
                case {} t when t == typeof(string):
                {
                    // String columns whose name contains ":" are skipped, and columns of any type
                    // other than string or Table are ignored.
                    if (column.Name.Contains(':'))
                        continue;

                    // For example, column "id" of table "orders" gets the path "orders/id".
                    var item = new SchemaItemViewModel(column.Name, root.Path + "/" + column.Name);

                    root.AddChild(item);

                    break;
                }
                case {} t when t == typeof(Table):
                {
                    var item = new SchemaItemViewModel(column.Name, root.Path + "/" + column.Name)
                        {Type = JsonSchemaItemType.Array};

                    root.AddChild(item);

                    // The foreign key for this table and column gives the child table; a missing
                    // entry throws KeyNotFoundException.
                    var next = fks[new KeyValuePair<string, string>(table.Name.Name, column.Name)].Destination;
                    CreateTree(item, next, fks);

                    break;
                }
            }
        }
    }
}
