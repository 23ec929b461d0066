/*
 * Exposes a map spatial element to the property grid: its vector geometry as editable well-known
 * text, plus one typed property per map field definition. The constructor hooks the shared field
 * definition collection, so adding, deleting, moving, renaming or retyping a definition rebuilds
 * the matching field properties; a MapField is created on the element when none exists. The
 * designer follows the layer's site to reach the component change service. When a property of a
 * spatial element designer changes, it runs the action registered for that property name. Dispose
 * detaches all of these handlers.
 */
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components.Map.GeoData;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rendering.Components.Map.Data.WellKnown;
using GrapeCity.Enterprise.Data.Expressions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using Action = System.Action;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map
{
	internal class SpatialElementDesigner : ItemDesignerBase
	{
		/// <summary>
		/// Each field property is renamed to this prefix plus the definition name, and _fieldMap
		/// maps the definition name to that property name.
		/// </summary>
		private const string ShadowPropertyPrefix = "_Ar8Field_";
		private readonly MapSpatialElement _el;
		private readonly VectorLayerDesigner _layer;
		private IComponentChangeService _notificationService;
		private GeoShape _shape;
		private readonly MapFieldDefinitionCollection _fieldDefinitions;
		private readonly IDictionary<string, string> _fieldMap = new Dictionary<string, string>();
		/// <summary>
		/// These actions run when a property with the same name changes on a spatial element
		/// designer, or all at once from InvalidateDependencyProperties.
		/// </summary>
		private readonly IDictionary<PropertyDescriptor, Action> _dependencyProperties = new Dictionary<PropertyDescriptor, Action>();

		public SpatialElementDesigner(VectorLayerDesigner layer, MapSpatialElement spatialElement, MapFieldDefinitionCollection fieldDefinitions)
		{
			_layer = layer;
			_el = spatialElement;
			_fieldDefinitions = fieldDefinitions;
			_fieldDefinitions.ListChanged += OnFieldDefinitionsChanged;
			_fieldDefinitions.FieldRenamed += OnFieldRenamed;
			_fieldDefinitions.FieldTypeChanged += OnFieldTypeChanged;
			AddProperty(this, t => t.VectorData, Categories.Spatial);
			// Creates one property per existing definition, adding any missing MapFields to the
			// element.
			UpdateFields();
			// Subscribes for the current site now; SiteChanged keeps the subscription in step when
			// the layer is re-sited.
			SubscribeToComponentChanges(_layer.Site);
			_layer.SiteChanged += OnSiteChanged;
		}

		private void OnSiteChanged(ISite obj)
		{
			SubscribeToComponentChanges(obj);
		}

		private void SubscribeToComponentChanges(ISite site)
		{
			// A null site drops the current subscription so the old service no longer calls this
			// designer.
			if (site == null)
			{
				if (_notificationService != null)
					_notificationService.ComponentChanged -= OnComponentChanged;
				_notificationService = null;
				return;
			}

			var notificationService = site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;

			// Re-subscribing only when the service differs avoids attaching the handler twice; if
			// the new site offers no service, the old subscription is kept.
			if (notificationService != null && ReferenceEquals(_notificationService, notificationService) == false)
			{
				if (_notificationService != null)
					_notificationService.ComponentChanged -= OnComponentChanged;

				notificationService.ComponentChanged += OnComponentChanged;
				_notificationService = notificationService;
			}
		}

		private void OnComponentChanged(object sender, ComponentChangedEventArgs e)
		{
			if (e == null)
				return;

			var memberDescriptor = e.Member as PropertyDescriptor;

			// Reacts to changes on any spatial element designer component and matches the
			// registered descriptor by property name only.
			if (e.Component is SpatialElementDesigner && memberDescriptor != null)
			{
				var propertyDescriptor = _dependencyProperties.Keys.FirstOrDefault(it => it.Name == memberDescriptor.Name);

				if (propertyDescriptor != null)
				{
					_dependencyProperties[propertyDescriptor]();
				}
			}
		}

		public override void Dispose()
		{
			if (_layer != null)
				_layer.SiteChanged -= OnSiteChanged;

			_fieldDefinitions.ListChanged -= OnFieldDefinitionsChanged;
			_fieldDefinitions.FieldRenamed -= OnFieldRenamed;
			_fieldDefinitions.FieldTypeChanged -= OnFieldTypeChanged;

			if (_notificationService != null)
				_notificationService.ComponentChanged -= OnComponentChanged;

			base.Dispose();
		}

		private void OnFieldDefinitionsChanged(object sender, ListChangedEventArgs e)
		{
			switch (e.ListChangedType)
			{
				case ListChangedType.ItemAdded:
					var addedDesigner = _fieldDefinitions[e.NewIndex];
					AddFieldProperty(addedDesigner.Component);
					break;
				// A deletion or move can shift indexes, so all field properties are removed and
				// rebuilt from the current definitions rather than patched.
				case ListChangedType.ItemDeleted:
				case ListChangedType.ItemMoved:
					foreach (var key in _fieldMap.Values)
						RemoveProperty(key);
					_fieldMap.Clear();
					UpdateFields();
					break;
				default:
					break;
			}
		}

		private void OnFieldRenamed(string oldName, string newName)
		{
			// Both the renamed definition and the element field still carrying the old name must
			// exist; otherwise an InvalidOperationException is thrown.
			var definitionDesigner = _fieldDefinitions.FirstOrDefault(it => it.Name == newName);
			if (definitionDesigner == null)
				throw new InvalidOperationException();

			var romField = _el.MapFields.FirstOrDefault(it => it.Name == oldName);
			if (romField == null)
				throw new InvalidOperationException();

			// Renaming the element field in place keeps its stored value, and then the property is
			// rebuilt under the new name.
			romField.Name = newName;
			RemoveFieldProperty(oldName);
			AddFieldProperty(definitionDesigner.Component);
		}

		private void OnFieldTypeChanged(string s)
		{
			// A type change rebuilds the property under the same name so its getter matches the
			// new data type; the stored string value is kept and read with the new type.
			OnFieldRenamed(s, s);
		}

		private void UpdateFields()
		{
			foreach (var definition in _fieldDefinitions)
				AddFieldProperty(definition.Component);
		}

		private void RemoveFieldProperty(string fieldDefinitionName)
		{
			// The dictionary indexer throws KeyNotFoundException if no property was registered for
			// this name.
			string key = _fieldMap[fieldDefinitionName];
			_fieldMap.Remove(fieldDefinitionName);
			RemoveProperty(key);
		}

		private void AddFieldProperty(MapFieldDefinition definition)
		{
			var name = ShadowPropertyPrefix + definition.Name;
			// Matching ignores case, so a definition named "Pop" reuses an existing field named
			// "POP" and keeps its value.
			var field = _el.MapFields.FirstOrDefault(it => string.Equals(it.Name, definition.Name, StringComparison.OrdinalIgnoreCase));
			if (field == null)
			{
				field = new MapField
				{
					Name = definition.Name,
					Value = null
				};
				_el.MapFields.Add(field);
			}
			_fieldMap[definition.Name] = name;

			var designer = new FieldDesigner(field, definition.DataType);
			// The property is added with the definition name as its display name, then renamed to
			// the prefixed key that _fieldMap tracks.
			var old = AddProperty(designer.FieldsHolder, ToPropertyGetter(definition.DataType),
				Categories.Data, new DisplayNameAttribute(definition.Name));
			RenameProperty(old, name);
		}

		/// <summary>
		/// Decodes the base64 well-known binary in VectorData on first read and caches it. Empty
		/// data clears the cache. Data that fails to decode leaves the cache null, so decoding is
		/// tried again on the next read.
		/// </summary>
		protected GeoShape Shape
		{
			get
			{
				if (string.IsNullOrEmpty(_el.VectorData))
				{
					_shape = null;
					return null;
				}


				if (_shape == null)
				{
					try
					{
						_shape = WkCoder.FromBase64String(_el.VectorData);
					}
					catch
					{
					}
				}
				return _shape;
			}
		}

		/// <summary>
		/// Byte order used when VectorData is encoded back to base64 binary.
		/// </summary>
		internal static readonly WkCoder.WkbByteOrder ByteOrder = WkCoder.WkbByteOrder.LittleEndian;
		[RefreshProperties(RefreshProperties.All)]
		public string VectorData
		{
			get
			{
				if (string.IsNullOrEmpty(_el.VectorData))
					return string.Empty;

				// A null Shape here means the stored bytes are not valid well-known binary but
				// ASCII text saved by the setter's fallback; for example, text "abc" stored as
				// "YWJj" is shown again as "abc".
				if (Shape == null)
					return new string(System.Text.Encoding.ASCII.GetChars(Convert.FromBase64String(_el.VectorData)));

				try
				{
					return WkCoder.ToString(Shape);
				}
				catch
				{
				}
				return string.Empty;
			}
			set
			{
				if (string.IsNullOrEmpty(value))
				{
					_el.VectorData = null;
				}
				else
				{
					// Valid well-known text is parsed and stored as base64 binary, and the cached
					// shape is refreshed.
					try
					{
						_shape = WkCoder.FromString(value);
						_el.VectorData = WkCoder.ToBase64String(_shape, ByteOrder);
					}
					catch (Exception)
					{
						// Text that does not parse is still kept, as base64 of its ASCII bytes, so
						// the input is not lost; the cache is cleared so Shape tries decoding
						// again.
						_shape = null;
						_el.VectorData = System.Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(value));
					}
				}
			}
		}

		protected void InvalidateDependencyProperties()
		{
			foreach (var item in _dependencyProperties)
			{
				item.Value();
			}
		}

		/// <summary>
		/// Dictionary.Add throws if the same descriptor is registered twice.
		/// </summary>
		protected void RegisterDependencyProperty(PropertyDescriptor property, Action action)
		{
			_dependencyProperties.Add(property, action);
		}

		protected static bool EvaluateToBool(ExpressionInfo ei)
		{
			bool value;

			// True only for a constant expression whose text parses as boolean true, such as
			// "True"; any non-constant expression gives false.
			return ei.IsConstant && bool.TryParse(ei.Expression, out value) && value;
		}

		/// <summary>
		/// Holds typed accessors over one MapField whose value is stored as a string; the grid
		/// reads and writes it through the getter that matches the field's data type.
		/// </summary>
		internal class FieldDesigner : ItemDesignerBase
		{
			public FieldDesigner(MapField field, MapDataType dataType)
			{
				FieldsHolder = new Fields(field, dataType);
			}

			internal Fields FieldsHolder { get; private set; }

			internal class Fields
			{
				private readonly MapField _field;

				public Fields(MapField field, MapDataType dataType)
				{
					_field = field;
					DataType = dataType;
				}

				public MapDataType DataType { get; private set; }

				public string StringValue
				{
					get { return (string)GetValue(MapDataType.String); }
					set { SetValue(value); }
				}

				public bool? BooleanValue
				{
					get { return (bool?)GetValue(MapDataType.Boolean); }
					set { SetValue(value); }
				}

				public DateTime? DateTimeValue
				{
					get { return (DateTime?)GetValue(MapDataType.DateTime); }
					set { SetValue(value); }
				}

				public int? IntegerValue
				{
					get { return (int?)GetValue(MapDataType.Integer); }
					set { SetValue(value); }
				}

				public float? FloatValue
				{
					get { return (float?)GetValue(MapDataType.Float); }
					set { SetValue(value); }
				}

				public decimal? DecimalValue
				{
					get { return (decimal?)GetValue(MapDataType.Decimal); }
					set { SetValue(value); }
				}

				/// <summary>
				/// Empty strings and values that fail to convert to the requested type both read as
				/// null, so after a type change the field shows empty instead of throwing.
				/// </summary>
				private object GetValue(MapDataType type)
				{
					if (string.IsNullOrEmpty(_field.Value))
						return null;

					try
					{
						return ChangeType(_field.Value, type);
					}
					catch (Exception)
					{
						return null;
					}
				}

				private void SetValue(Object value)
				{
					// Every typed value is stored as its invariant-culture string, for example
					// float 1.5 becomes "1.5"; null clears the stored value.
					_field.Value = value != null ? (string)ChangeType(value, MapDataType.String) : null;
				}
			}
		}

		/// <summary>
		/// Invariant culture keeps stored strings independent of the user's locale.
		/// </summary>
		internal static object ChangeType(object value, MapDataType type)
		{
			return Convert.ChangeType(value, ToType(type), CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Builds a lambda that reads the typed property for the data type. Non-string values are
		/// boxed with a Convert node because the lambda returns object. Unknown types throw
		/// ArgumentOutOfRangeException.
		/// </summary>
		private static Expression<Func<FieldDesigner.Fields, object>> ToPropertyGetter(MapDataType type)
		{
			switch (type)
			{
				case MapDataType.String:
					{
						var arg = Expression.Parameter(typeof(FieldDesigner.Fields));
						return Expression.Lambda<Func<FieldDesigner.Fields, object>>(Expression.Property(arg, typeof(FieldDesigner.Fields).GetMethod("get_StringValue")), arg);
					}
				case MapDataType.Boolean:
					{
						var arg = Expression.Parameter(typeof(FieldDesigner.Fields));
						return Expression.Lambda<Func<FieldDesigner.Fields, object>>(Expression.Convert(Expression.Property(arg, typeof(FieldDesigner.Fields).GetMethod("get_BooleanValue")), typeof(object)), arg);
					}
				case MapDataType.DateTime:
					{
						var arg = Expression.Parameter(typeof(FieldDesigner.Fields));
						return Expression.Lambda<Func<FieldDesigner.Fields, object>>(Expression.Convert(Expression.Property(arg, typeof(FieldDesigner.Fields).GetMethod("get_DateTimeValue")), typeof(object)), arg);
					}
				case MapDataType.Integer:
					{
						var arg = Expression.Parameter(typeof(FieldDesigner.Fields));
						return Expression.Lambda<Func<FieldDesigner.Fields, object>>(Expression.Convert(Expression.Property(arg, typeof(FieldDesigner.Fields).GetMethod("get_IntegerValue")), typeof(object)), arg);
					}
				case MapDataType.Float:
					{
						var arg = Expression.Parameter(typeof(FieldDesigner.Fields));
						return Expression.Lambda<Func<FieldDesigner.Fields, object>>(Expression.Convert(Expression.Property(arg, typeof(FieldDesigner.Fields).GetMethod("get_FloatValue")), typeof(object)), arg);
					}
				case MapDataType.Decimal:
					{
						var arg = Expression.Parameter(typeof(FieldDesigner.Fields));
						return Expression.Lambda<Func<FieldDesigner.Fields, object>>(Expression.Convert(Expression.Property(arg, typeof(FieldDesigner.Fields).GetMethod("get_DecimalValue")), typeof(object)), arg);
					}
				default:
					throw new ArgumentOutOfRangeException("type");
			}
		}

		/// <summary>
		/// Maps each map data type to the CLR type used for conversion; unknown values throw.
		/// </summary>
		private static Type ToType(MapDataType type)
		{
			switch (type)
			{
				case MapDataType.String:
					return typeof(string);
				case MapDataType.Boolean:
					return typeof(bool);
				case MapDataType.DateTime:
					return typeof(DateTime);
				case MapDataType.Integer:
					return typeof(int);
				case MapDataType.Float:
					return typeof(float);
				case MapDataType.Decimal:
					return typeof(decimal);
				default:
					throw new ArgumentOutOfRangeException("type");
			}
		}
	}
}
