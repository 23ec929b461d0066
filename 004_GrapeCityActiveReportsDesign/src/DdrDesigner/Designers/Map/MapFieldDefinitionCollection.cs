/*
 * Holds a vector layer's map field definitions for the collection editor, naming each new item so
 * it does not clash with the layer's existing fields and binding every item designer to that same
 * layer. Rename and data-type changes reach subscribers through two events.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using Resources = GrapeCity.ActiveReports.Design.Resources.Ddr.Resources;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Chart;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
    internal sealed class MapFieldDefinitionCollection : DesignCollection<MapFieldDefinition, MapFieldDefinitionDesigner>
    {
        private readonly VectorLayerDesigner _layer;

        /// <summary>
        /// The constructor is private, so instances come only from here, with the layer stored
        /// before the list is filled from its component.
        /// </summary>
        public static MapFieldDefinitionCollection New(VectorLayerDesigner layer)
        {
            var collection = new MapFieldDefinitionCollection(layer);
            collection.Initialize(layer.Component.MapFieldDefinitions);
            return collection;
        }

        private MapFieldDefinitionCollection(VectorLayerDesigner layer)
        {
            Title = Resources.MapFieldDefinitionDesigner_CollectionEditorTitle;
            _layer = layer;
        }

        protected override MapFieldDefinition CreateItem(Type type)
        {
            // Tries Field1, Field2 and so on, taking the first name no existing definition matches
            // exactly; with Field1 and Field3 present, this gives Field2.
            var item = base.CreateItem(type);
            int key = 1;
            string uniqueName;
            do
            {
                uniqueName = "Field" + key++;
            } while (_layer.Component.MapFieldDefinitions.Any(x => x.Name.Equals(uniqueName)));
            item.Name = uniqueName;
            return item;
        }

        public override MapFieldDefinitionDesigner CreateDesigner(MapFieldDefinition item)
        {
            return new MapFieldDefinitionDesigner(_layer, item);
        }

        public event Action<string, string> FieldRenamed;

        public event Action<string> FieldTypeChanged;

        /// <summary>
        /// Does nothing when no handler is subscribed.
        /// </summary>
        public void OnRename(string oldName, string newName)
        {
            FieldRenamed?.Invoke(oldName, newName);
        }

        public void OnDataTypeChanged(string fieldName)
        {
            FieldTypeChanged?.Invoke(fieldName);
        }
    }
}
