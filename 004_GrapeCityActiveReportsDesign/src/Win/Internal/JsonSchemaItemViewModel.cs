/*
 * Holds one node of a schema tree: a display name, a path used to find or select the node, its
 * kind and an ordered list of child nodes. Children are exposed read-only and grow only through
 * AddChild, which does not check for duplicates.
 */
using System.Collections.Generic;
using GrapeCity.ActiveReports.Design.DdrDesigner.Controls;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
    internal class JsonSchemaItemViewModel
    {
        public string Name;
        public string Path;
        public JsonSchemaItemType Type;

        public IReadOnlyCollection<JsonSchemaItemViewModel> Children => _children;
        private readonly List<JsonSchemaItemViewModel> _children = new List<JsonSchemaItemViewModel>();

        public JsonSchemaItemViewModel(string name = null, string path = null)
        {
            Name = name;
            Path = path;
        }

        public void AddChild(JsonSchemaItemViewModel item)
        {
            _children.Add(item);
        }
    }
}
