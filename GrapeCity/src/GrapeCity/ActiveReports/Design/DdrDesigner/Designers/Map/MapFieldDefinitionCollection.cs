using System;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	/// <summary>
	/// Represents a property whose value is a collection of <see cref="MapFieldDefinition"/> objects.
	/// </summary>
	internal sealed class MapFieldDefinitionCollection : DesignCollection<MapFieldDefinition, MapFieldDefinitionDesigner>
	{
		/// <summary>
		/// The layer whose component holds the definitions, used both to find free names and to
		/// create designers.
		/// </summary>
		private readonly VectorLayerDesigner _layer;

		/// <summary>
		/// Occurs when name of a field is changed.
		/// </summary>
		public event Action<string, string> FieldRenamed;

		/// <summary>
		/// Occurs when type of a field is changed.
		/// </summary>
		public event Action<string> FieldTypeChanged;

		/// <summary>
		/// Initializes a new instance of <see cref="MapFieldDefinitionCollection"/> class.
		/// </summary>
		/// <param name="layer">The <see cref="VectorLayerDesigner"/> object to design the collection in.</param>
		private MapFieldDefinitionCollection(VectorLayerDesigner layer)
		{
			_layer = layer;
		}

		/// <summary>
		/// Initializes a new instance of <see cref="MapFieldDefinitionCollection"/> class.
		/// </summary>
		/// <param name="l">The <see cref="VectorLayerDesigner"/> object to design the collection in.</param>
		/// <returns>The newly created <see cref="MapFieldDefinitionCollection"/> object.</returns>
		public static MapFieldDefinitionCollection New(VectorLayerDesigner l)
		{
			var result = new MapFieldDefinitionCollection(l);
			// Fills the collection from the layer component's current definitions, so it only
			// mirrors what the model already holds.
			result.Initialize(l.Component.MapFieldDefinitions);
			return result;
		}

		/// <inheritdoc />
		protected override MapFieldDefinition CreateItem(Type type)
		{
			var item = base.CreateItem(type);
			int n = 1;
			string newName;
			// Tries "Field1", "Field2" and so on, and takes the first name no existing definition
			// uses, so a new item never collides. The comparison is case-sensitive, so "field1"
			// does not block "Field1".
			do { newName = "Field" + n++; } while (_layer.Component.MapFieldDefinitions.Any(a => a.Name.Equals(newName)));
			item.Name = newName;
			return item;
		}

		/// <inheritdoc />
		public override MapFieldDefinitionDesigner CreateDesigner(MapFieldDefinition component)
		{
			// Every item designer is bound to the same layer, so renames and type changes report
			// back through that layer's collection.
			return new MapFieldDefinitionDesigner(_layer, component);
		}

		/// <summary>
		/// Calls <see cref="FieldRenamed"/> event.
		/// </summary>
		/// <param name="oldName">Old field name.</param>
		/// <param name="newName">New field name.</param>
		public void OnRename(string oldName, string newName) => FieldRenamed?.Invoke(oldName, newName);

		/// <summary>
		/// Calls <see cref="FieldTypeChanged"/> event.
		/// </summary>
		/// <param name="name">Field name.</param>
		public void OnDataTypeChanged(string name) => FieldTypeChanged?.Invoke(name);
	}
}
