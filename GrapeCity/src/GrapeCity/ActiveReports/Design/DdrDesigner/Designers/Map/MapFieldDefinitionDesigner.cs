using System;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel;
using System.ComponentModel;
using GrapeCity.ActiveReports.Design.DdrDesigner.TypeConverters;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	/// <summary>
	/// Represents a <see cref="MapFieldDefinition"/> object in the design mode.
	/// </summary>
	internal class MapFieldDefinitionDesigner : ItemDesignerBase, IItemDesigner<MapFieldDefinition>
	{
		private readonly VectorLayerDesigner _layer;

		/// <summary>
		/// Gets the <see cref="PropertyDescriptor"/> object which describes the "Name" property.
		/// </summary>
		public PropertyDescriptor NameProperty { get; private set; }

		/// <summary>
		/// Gets the <see cref="PropertyDescriptor"/> object which describes the "DataType" property.
		/// </summary>
		public PropertyDescriptor DataTypeProperty { get; private set; }

		/// <summary>
		/// Initializes a new instance of <see cref="MapFieldDefinitionDesigner"/>
		/// class with the specified <see cref="VectorLayerDesigner"/> and <see cref="MapFieldDefinition"/> objects.
		/// </summary>
		/// <param name="layer">The <see cref="VectorLayerDesigner"/> object to design the field definition in.</param>
		/// <param name="component">The <see cref="MapFieldDefinition"/> object to design.</param>
		public MapFieldDefinitionDesigner(VectorLayerDesigner layer, MapFieldDefinition component)
		{
			_layer = layer;
			Component = component;
			NameProperty = AddProperty(this, x => x.Name, new Attribute[] { Categories.Data });
			DataTypeProperty = AddProperty(this, x => x.DataType, new Attribute[] { Categories.Data });
		}

		/// <inheritdoc />
		[Browsable(false)]
		public MapFieldDefinition Component { get; private set; }

		#region Properties
		/// <summary>
		/// Gets or sets <see cref="MapFieldDefinition.Name"/> property.
		/// </summary>
		public string Name
		{
			get { return Component.Name; }
			set
			{
				// Null and empty are both rejected, since an unnamed field cannot be referenced by
				// spatial elements.
				if (String.IsNullOrEmpty(value))
					throw new ArgumentNullException("value");
				// Setting the current name again is a no-op, so it neither raises the duplicate
				// error nor fires FieldRenamed.
				if (value == Name)
					return;
				// Names must be unique within the layer. A clash throws before anything changes,
				// so the component keeps its old name.
				if (_layer.FieldDefinitions.Any(a => a.Name == value))
					throw new ArgumentOutOfRangeException("", String.Format(Resources.CommonResources.MapFieldDefinitionExists, value));

				// The old name is captured before assignment because listeners need both names to
				// rewrite references.
				var oldName = Component.Name;
				Component.Name = value;
				_layer.FieldDefinitions.OnRename(oldName, value);
			}
		}

		/// <summary>
		/// Gets or sets <see cref="MapFieldDefinition.DataType"/> property.
		/// </summary>
		[DefaultValue(MapDataType.String)]
		public MapDataType DataType
		{
			get { return Component.DataType; }
			set
			{
				// Converts every non-empty stored value that spatial elements hold for this field.
				// This runs before the definition's type changes, so it happens while the
				// definition still has the old type.
				foreach (var @field in _layer.Component.Elements.SelectMany(a => a.MapFields, (a, b) => new { se = a, f = b }).
					Where(a => a.f.Name == Name && !String.IsNullOrEmpty(a.f.Value)))
				{
					SpatialElementDesigner.ChangeType(@field.f.Value, value);
				}
				Component.DataType = value;
				// Listeners are told only after both the stored values and the definition carry
				// the new type.
				_layer.FieldDefinitions.OnDataTypeChanged(Name);
			}
		}
		#endregion
	}
}
