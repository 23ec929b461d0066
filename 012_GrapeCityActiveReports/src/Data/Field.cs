using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;

using GrapeCity.ActiveReports.Controls.Design;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Represents a field of a table or query.
	/// </summary>
	[ToolboxItem(false)]
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.FieldDesigner, SOLDENIX.ActiveReports.Design.Win, Version=20.2.1.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	public class Field : IDisposable, IPersistControl, IComponent
	{
		internal Type type;
		internal int ordinal;
		internal string name;
		internal string trimmedName;
		internal FieldCollection fieldCollection;

		private ISite site;
		private FieldDataLayer dataLayer;
		private bool disposed;
		private object value;
		private EventHandler _EventDisposed;
		private object tag;
		internal bool valueCached;
		private string formula;
		internal string expressionString;
		private FieldTypeEnum fieldType;
		private string defaultValue;

		/// <summary>
		/// Initializes a new instance of the Field class.
		/// </summary>
		public Field()
		{
			dataLayer = null;
			type = Type.Unbound;
			ordinal = -1;
		}

		/// <summary>
		/// Fields created by the data layer are list-bound and look up their ordinal by name on
		/// first read.
		/// </summary>
		internal Field(FieldDataLayer dataLayer, string name)
		{
			// Runs before fieldCollection is set, so at this point it only sets the name and
			// trimmed name.
			OnFieldRename(name);
			this.dataLayer = dataLayer;
			type = Type.List;
			ordinal = -1;
		}

	    /// <summary>
	    /// Occurs when one of the <see cref="IDisposable.Dispose"/> methods is called.
	    /// </summary>
	    public event EventHandler Disposed
	    {
            add => _EventDisposed = (EventHandler)Delegate.Combine(_EventDisposed, value);
            remove => _EventDisposed = (EventHandler)Delegate.Remove(_EventDisposed, value);
	    }

		ISite IComponent.Site
		{
			get
			{
				return site;
			}
			set
			{
				// Unsubscribes from the previous site before switching, so rename events from the
				// old designer host stop reaching this field.
				UnsubscribleRenameEvent(site);
				site = value;
				if (site != null)
				{
					OnFieldRename(site.Name);
					SubscribleRenameEvent(site);
				}
			}
		}

		private void SubscribleRenameEvent(IServiceProvider provider)
		{
			if (provider == null)
			{
				return;
			}
			if (!(provider.GetService(typeof (IComponentChangeService)) is IComponentChangeService changeService))
			{
				return;
			}
			changeService.ComponentRename += FieldRenameListener;
		}

		private void UnsubscribleRenameEvent(IServiceProvider provider)
		{
			if (provider == null)
			{
				return;
			}
			if (!(provider.GetService(typeof (IComponentChangeService)) is IComponentChangeService changeService))
			{
				return;
			}
			changeService.ComponentRename -= FieldRenameListener;
		}

		private void FieldRenameListener(object sender, ComponentRenameEventArgs e)
		{
			if (e.Component == this)
			{
				OnFieldRename(e.NewName);
			}
		}

		/// <summary>
		/// The collection is keyed by the trimmed name. Leading and trailing spaces are therefore
		/// not significant for lookup, and a null name throws.
		/// </summary>
		private void OnFieldRename(string newName)
		{
			string oldTrimmedName = trimmedName;
			name = newName;
			trimmedName = name.Trim();
			if (fieldCollection != null)
			{
				fieldCollection.ApplyNewFieldName(oldTrimmedName, trimmedName);
			}
		}

		/// <summary>
		/// Releases the unmanaged resources that are used by the object and, optionally, releases the managed resources.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Releases the unmanaged resources that are used by the object and, optionally releases the managed resources.
		/// </summary>
		/// <param name="bdisposing">True to release both managed and unmanaged resources; otherwise false.</param>
		protected virtual void Dispose(bool bdisposing)
		{
			if (!disposed)
			{
				UnsubscribleRenameEvent(site);
				dataLayer = null;
				if (_EventDisposed != null)
					_EventDisposed(this, EventArgs.Empty);
			}
			// Dispose is idempotent; Disposed is raised only on the first call.
			disposed = true;
		}

		/// <summary>
		/// Gets or sets the name of the data field.
		/// </summary>
		/// <returns>A <see cref="String"/> value that contains the field name.</returns>
		/// <value>The string value that contains the field name.</value>
		[Browsable(false)]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				if (name != value)
				{
					// Rejects a name already used by another component in the same container
					// before renaming, so the site's Name assignment cannot clash.
					if (site != null)
					{
						foreach (IComponent comp in site.Container.Components)
						{
							if (comp != this && comp.Site != null && comp.Site.Name == value)
							{
								throw new ReportException("Invalid Field Name: " + value + ".  Report component already exists with that name.");
							}
						}
					}
					OnFieldRename(value);
					if (site != null && site.Name != name)
					{
						site.Name = name;
					}
				}
			}
		}

		/// <summary>
		/// Gets the current value of the field.
		/// </summary>
		/// <returns>The current value of the field.</returns>
		/// <value>Current value of the field.</value>
		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Value
		{
			get
			{
				switch (type)
				{
					case Type.Unbound:
						return value;
					default:
						// Bound values are read from the data layer once and then cached. Whatever
						// moves the record must clear valueCached, or stale values are returned.
						if (valueCached == false)
						{
							// When the list source is null, the value is left unread but still
							// marked cached, so it stays at its previous value until the cache is
							// cleared.
							if (type != Type.List)
							{
								value = dataLayer.GetFieldValue(ordinal);
							}
							else if (!dataLayer.IsListDataSourceNull)
							{
								if (ordinal < 0)
								{
									ordinal = dataLayer.GetListOrdinal(name);
								}
								value = dataLayer.GetListFieldValue(name, ordinal);
							}
							valueCached = true;
						}

						return value;
				}
			}
			set
			{
				if (type == Type.Unbound)
				{
					valueCached = true;
					// Null or DBNull is replaced with DefaultValue, which is converted through
					// FieldType like any other input.
					if (value == null || value is DBNull)
					{
						this.value = SetValue(DefaultValue);
					}
					else
					{
						this.value = SetValue(value);
					}
				}
				else
				{
					valueCached = true;
					this.value = value;
				}
			}
		}

		/// <summary>
		/// Gets or sets the tag object associated with the field.
		/// </summary>
		/// <returns>An object eferring to a <see cref="Tag"/> object.</returns>
		/// <value>The <see cref="Tag"/> object.</value>
		[Browsable(false)]
		public object Tag
		{
			get
			{
				return tag;
			}
			set
			{
				tag = value;
			}
		}

		/// <summary>
		/// Gets or sets the expression string for the field.
		/// </summary>
		/// <returns>A <see cref="String"/> value referring to the expression string.</returns>
		public string Formula
		{
			get { return formula; }
			set { formula = value; }
		}

		/// <summary>
		/// Gets or sets the data type of the field's value.
		/// </summary>
		/// <returns>A <see cref="FieldTypeEnum"/> value that contains the field's data type.</returns>
		public FieldTypeEnum FieldType
		{
			get { return fieldType; }
			set { fieldType = value; }
		}

		/// <summary>
		/// Gets or sets the field's default value.
		/// </summary>
		/// <returns>A <see cref="String"/> value that contains the default value.</returns>
		public string DefaultValue
		{
			get { return defaultValue; }
			set { defaultValue = value; }
		}

		/// <summary>
		/// Returns a string representation for the field.
		/// </summary>
		/// <returns>A string that represents the current <see cref="Field"/> instance.</returns>
		public override string ToString()
		{
			// The FieldValue slot shows the formula, not the current value.
			return string.Format("Name: {0}, FieldValue {1}, FieldType {2}, DefaultValue {3}", name, formula, fieldType, defaultValue);
		}

		/// <summary>
		/// Writes XML node which represent the field. Element ('Field') is appended to parent node.
		/// </summary>
		public bool WriteXml(System.Xml.XmlElement controlNode)
		{
			PlatformInfo.WriteStringAttr(controlNode, "Name", name);
			// Empty formula and default value are omitted, and ReadXml leaves them null when they
			// are absent.
			if (formula != null && formula.Length > 0)
			{
				PlatformInfo.WriteStringAttr(controlNode, "Formula", formula);
			}
			PlatformInfo.WriteStringAttr(controlNode, "FieldType", fieldType.ToString());
			if (defaultValue != null && defaultValue.Length > 0)
			{
				PlatformInfo.WriteStringAttr(controlNode, "DefaultValue", defaultValue);
			}
			return true;
		}

		/// <summary>
		/// Reads XML node which represent the field.
		/// </summary>
		public bool ReadXml(System.Xml.XmlNode controlNode)
		{
			System.Xml.XmlNode n = controlNode.Attributes.GetNamedItem("Name");
			if (n == null)
			{
				return false;
			}
			// Sets the name directly instead of going through OnFieldRename, so the owning
			// collection is not told about the new name.
			name = n.Value;
			trimmedName = name.Trim();
			n = controlNode.Attributes.GetNamedItem("Formula");
			if (n != null)
			{
				formula = n.Value;
			}
			n = controlNode.Attributes.GetNamedItem("FieldType");
			if (n != null)
			{
				fieldType = GetFieldTypeEnumFromString(n.Value);
			}
			n = controlNode.Attributes.GetNamedItem("DefaultValue");
			if (n != null)
			{
				defaultValue = n.Value;
			}
			return true;
		}

		internal FieldTypeEnum GetFieldTypeEnumFromString(string val)
		{
			// Unknown type names fall back to None, which makes SetValue pass values through
			// unchanged.
			val = val.ToLower(CultureInfo.InvariantCulture);
			switch (val)
			{
				case "none":
					return FieldTypeEnum.None;
				case "string":
					return FieldTypeEnum.String;
				case "date":
					return FieldTypeEnum.Date;
				case "int32":
					return FieldTypeEnum.Int32;
				case "float":
					return FieldTypeEnum.Float;
				case "double":
					return FieldTypeEnum.Double;
				case "boolean":
					return FieldTypeEnum.Boolean;
				case "decimal":
					return FieldTypeEnum.Decimal;
			}
			return FieldTypeEnum.None;
		}

		/// <summary>
		/// Converts the value to FieldType using invariant-culture text. If parsing fails, the raw
		/// DefaultValue string is returned, not a typed value. For example, Int32 with "abc" and
		/// default "0" gives the string "0". Boolean parses value.ToString() and accepts only
		/// "True" or "False", ignoring case.
		/// </summary>
		internal object SetValue(object value)
		{
			if (value == null)
				return null;

			string textValue = string.Empty;
			try
			{
				textValue = string.Format(CultureInfo.InvariantCulture, "{0}", value);
			}
			catch (Exception)
			{
				textValue = value.ToString();
			}

			switch (FieldType)
			{
				case FieldTypeEnum.None:
					return value;
				case FieldTypeEnum.String:
					return value.ToString();
				case FieldTypeEnum.Date:
					try
					{
						return DateTime.Parse(textValue, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						return DefaultValue;
					}
				case FieldTypeEnum.Int32:
					try
					{
						return int.Parse(textValue, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						return DefaultValue;
					}
				case FieldTypeEnum.Float:
					try
					{
						return float.Parse(textValue, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						return DefaultValue;
					}
				case FieldTypeEnum.Double:
					try
					{
						return double.Parse(textValue, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						return DefaultValue;
					}
				case FieldTypeEnum.Boolean:
					try
					{
						return bool.Parse(value.ToString());
					}
					catch (Exception)
					{
						return DefaultValue;
					}
				case FieldTypeEnum.Decimal:
					// NumberStyles.Any accepts thousands separators and a currency symbol, so
					// "1,234.5" gives 1234.5m.
					return decimal.TryParse(textValue, NumberStyles.Any, CultureInfo.InvariantCulture, out decimal decVal) ?
						     decVal : DefaultValue;
				default:
					return DefaultValue;
			}
		}

		internal enum Type
		{
			Default = 0,
			Unbound = 1,
			List = 2,
		}
	}
}
