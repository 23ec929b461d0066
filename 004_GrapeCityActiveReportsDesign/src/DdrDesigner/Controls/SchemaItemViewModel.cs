/*
 * Holds one node of the schema tree that TreeQueryEditorViewModel builds and
 * TreeQueryEditorControl shows: a display name, a path used as the node's lookup key, a kind, and
 * children that can only be appended through AddChild.
 */
using System.Collections.Generic;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Controls
{
    internal class SchemaItemViewModel
    {
        private readonly List<SchemaItemViewModel> _children = new List<SchemaItemViewModel>();

        public string Name;
        public string Path;
        public IReadOnlyCollection<SchemaItemViewModel> Children => _children;
        public JsonSchemaItemType Type;

        public SchemaItemViewModel(string name = null, string path = null)
        {
            Name = name;
            Path = path;
        }

        public void AddChild(SchemaItemViewModel item)
        {
            _children.Add(item);
        }
    }
}
