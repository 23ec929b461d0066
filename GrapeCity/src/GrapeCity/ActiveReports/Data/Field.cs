using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Globalization;
using System.Xml;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports.Data
{
	/// <summary>
	/// Represents a calculated or database field.
	/// </summary>
	[Designer("GrapeCity.ActiveReports.Design.ArDesigner.Designers.FieldDesigner, SOLDENIX.ActiveReports.Design.Win, Version=18.3.0.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", typeof(IDesigner))]
	[ToolboxItem(false)]
	public class Field : GrapeCity.ActiveReports.Controls.Design.IPersistControl, IComponent, IDisposable
	{
		/// <summary>
		/// Unbound fields keep their own value; List fields read from the cursor by name; others
		/// read by ordinal.
		/// </summary>
		internal Field.Type type;
		/// <summary>
		/// -1 means the ordinal has not been looked up yet; list fields resolve it on first read.
		/// </summary>
		internal int ordinal;
		internal string name;
		/// <summary>
		/// The collection's name index is keyed by this trimmed name, so it must change together
		/// with name.
		/// </summary>
		internal string trimmedName;
		internal FieldCollection fieldCollection;

		internal enum Type
		{
			Default,
			Unbound,
			List
		}

		private ISite site;

		/// <summary>
		/// Occurs when the component is disposed by a call to the Dispose method.
		/// </summary>
		public event EventHandler Disposed;

		System.ComponentModel.ISite System.ComponentModel.IComponent.Site
		{
			get
			{
				return this.site;
			}
			// The rename listener moves from the old site to the new one, so only the current
			// designer can rename this field.
			set
			{
				UnsubscribleRenameEvent(this.site);
				this.site = value;

				if (this.site != null)
				{
					// Adopts the site's name at once so the name, trimmed name and collection
					// index follow the designer.
					this.OnFieldRename(this.site.Name);
					this.SubscribleRenameEvent(this.site);
				}
			}
		}

		private void SubscribleRenameEvent(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				return;

			var changeService = serviceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (changeService == null)
				return;

			changeService.ComponentRename += new ComponentRenameEventHandler(FieldRenameListener);
		}

		private void UnsubscribleRenameEvent(IServiceProvider serviceProvider)
		{
			if (serviceProvider == null)
				return;

			var changeService = serviceProvider.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			if (changeService == null)
				return;

			changeService.ComponentRename -= new ComponentRenameEventHandler(FieldRenameListener);
		}

		private void FieldRenameListener(Object sender, ComponentRenameEventArgs e)
		{
			// The change service reports every component rename, so only this field's own renames
			// are applied.
			if (e.Component == this)
			{
				this.OnFieldRename(e.NewName);
			}
		}

		/// <summary>
		/// Passes the old trimmed name so the owning collection can move its index entry to the new
		/// key.
		/// </summary>
		private void OnFieldRename(string newName)
		{
			var oldTrimmedName = this.trimmedName;
			this.name = newName;
			// Throws if newName is null.
			this.trimmedName = this.name.Trim();

			if (this.fieldCollection != null)
			{
				this.fieldCollection.ApplyNewFieldName(oldTrimmedName, this.trimmedName);
			}
		}

		public Field()
		{
			dataLayer = null;
			type = Type.Unbound;
			ordinal = -1;
		}

		/// <summary>
		/// List fields are named by the cursor and have no site, so the name is set directly here.
		/// </summary>
		internal Field(ReportDataCursor provider, string name)
		{
			this.OnFieldRename(name);
			dataLayer = provider;
			type = Type.List;
			ordinal = -1;
		}

		/// <summary>
		/// Releases all resources used by the <see cref="T:System.ComponentModel.Component"></see>.
		/// </summary>
		/// <PermissionSet>
		/// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/>
		/// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Write="demand"/>
		/// </PermissionSet>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		bool disposed;

		/// <summary>
		/// Releases the unmanaged resources used by the <see cref="T:System.ComponentModel.Component"></see> and optionally releases the managed resources.
		/// </summary>
		/// <param name="bdisposing">true to release both managed and unmanaged resources; false to release only unmanaged resources. </param>
		/// <PermissionSet>
		/// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/>
		/// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Write="demand"/>
		/// </PermissionSet>
		protected virtual void Dispose(bool bdisposing)
		{
			if (!disposed)
			{
				this.UnsubscribleRenameEvent(this.site);
				dataLayer = null;
				if (this.Disposed != null)
				{
					this.Disposed(this, EventArgs.Empty);
				}
			}
			// Set outside the check so later calls do nothing and Disposed is raised at most once.
			disposed = true;
		}

		/// <summary>
		/// Gets or sets the name of this field.
		/// </summary>
		/// 
		/// <value>
		/// A string that contains the names of the field.
		/// </value>
		/// <PermissionSet>
		/// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/>
		/// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="demand"/>
		/// </PermissionSet>
		[Browsable(false)]
		public string Name
		{
			get
			{
				return name;
			}
			set
			{
				// Checks every other component in the container so the designer never holds two
				// components with one name.
				if (name != value)
				{
					if (site != null)
					{

						foreach (IComponent component in site.Container.Components)
						{
							if (component != this)
							{
								if (component.Site != null)
								{
									if (component.Site.Name == value)
									{
										throw new ReportException("Invalid Field Name: " + value + ".  Report component already exists with that name.");
									}
								}
							}
						}
					}
					// The field is renamed before the site; the site rename raises ComponentRename
					// again, but the listener then finds the same name.
					this.OnFieldRename(value);
					if (site != null && site.Name != name)
					{
						site.Name = name;
					}
				}
			}
		}

		#region Private and protected members.

		private ReportDataCursor dataLayer;
		private object value;
		#endregion Private and protected members.

		/// <summary>
		/// The value of the database field or calculated formula.
		/// </summary>
		/// 
		/// <value>
		/// An object that contains the value of the field.
		/// </value>
		/// 
		/// <exception cref="T:System.ArgumentOutOfRangeException">
		/// 	<paramref name="name"/> was null.
		/// </exception>
		/// <PermissionSet>
		/// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/>
		/// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="demand"/>
		/// </PermissionSet>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public object Value
		{
			get
			{
				if (type == Type.Unbound)
				{
					return this.value;
				}
				// Cursor values are read once and kept until ResetCachedValues clears valueCached.
				if (!valueCached)
				{
					if (type != Type.List)
						value = dataLayer.GetFieldValue(ordinal);
					else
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
			set
			{
				// Unbound values are converted to FieldType; null or DBNull falls back to
				// DefaultValue, converted the same way.
				if (type == Type.Unbound)
				{
					valueCached = true;
					if (value == null || value is DBNull)
					{
						this.value = SetValue(this.DefaultValue);
					}
					else
					{
						this.value = SetValue(value);
					}
				}
				else
				{
					// Non-unbound values set here hold until the cache is reset, then are read
					// from the cursor again.
					valueCached = true;
					this.value = value;
				}

			}
		}

		private object tag;

		/// <summary>
		/// Gets or sets an object that contains data about the field.
		/// </summary>
		/// <value>
		/// An object that contains data about the report field.
		/// </value>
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

		internal bool valueCached;
		string formula;

		/// <summary>
		/// Gets or sets the value of the formula's <see cref="P:GrapeCity.ActiveReports.Data.Field.Formula"/> expression.
		/// </summary>
		/// 
		/// <value>
		/// A string that contains the formula for the calculated field.
		/// </value>
		public string Formula
		{
			get
			{
				return formula;
			}
			set
			{
				formula = value;
			}
		}
		internal string expressionString;

		FieldTypeEnum fieldType;
		/// <summary>
		/// Gets or sets the type of field to be drawn.
		/// </summary>
		/// 
		/// <value>
		/// A string that corresponds to the field's type.
		/// </value>
		public FieldTypeEnum FieldType
		{
			get
			{
				return fieldType;
			}
			set
			{
				fieldType = value;
			}
		}

		string defaultValue;
		/// <summary>
		/// Gets or sets the value of the field's default value.
		/// </summary>
		/// 
		/// <value>
		/// A string that contains the value of this field's default value.
		/// </value>
		public string DefaultValue
		{
			get
			{
				return defaultValue;
			}
			set
			{
				defaultValue = value;
			}
		}

		#region IPersistControl

		public override string ToString()
		{
			return string.Format("Name: {0}, FieldValue {1}, FieldType {2}, DefaultValue {3}",
				name, formula, fieldType, defaultValue);
		}

		/// <summary>
		/// Writes the definition of this field to the specified DOM.
		/// </summary>
		/// 
		/// <param name="controlNode">The node that represents the parent element of this field definition.</param>
		/// <returns>
		/// True if successful.
		/// </returns>
		/// <PermissionSet>
		/// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/>
		/// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Read="demand"/>
		/// </PermissionSet>
		public bool WriteXml(XmlElement controlNode)
		{
			ReportUtilities.WriteStringAttr(controlNode, "Name", name);

			// Empty formula and default value are not written, so ReadXml leaves their fields
			// unchanged.
			if (formula != null && formula.Length > 0)
				ReportUtilities.WriteStringAttr(controlNode, "Formula", formula);
			ReportUtilities.WriteStringAttr(controlNode, "FieldType", fieldType.ToString());
			if (defaultValue != null && defaultValue.Length > 0)
				ReportUtilities.WriteStringAttr(controlNode, "DefaultValue", defaultValue);

			return true;
		}


		/// <summary>
		/// Initializes the field from the specified <see cref="T:System.Xml.XmlNode"/>.
		/// </summary>
		/// 
		/// <param name="controlNode">The <see cref="T:System.Xml.XmlNode"/> that defines this field.</param>
		/// <returns>
		/// True if successful.
		/// </returns>
		/// <PermissionSet>
		/// 	<IPermission class="System.Security.Permissions.SecurityPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Flags="SerializationFormatter"/>
		/// 	<IPermission class="System.Security.Permissions.FileIOPermission, mscorlib, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089" version="1" Write="demand"/>
		/// </PermissionSet>
		public bool ReadXml(XmlNode controlNode)
		{
			// A node without "Name" is refused and leaves the field unchanged.
			XmlNode node;
			node = controlNode.Attributes.GetNamedItem("Name");
			if (node == null)
				return false;
			name = node.Value;
			trimmedName = name.Trim();
			node = controlNode.Attributes.GetNamedItem("Formula");
			if (node != null)
				formula = node.Value;
			node = controlNode.Attributes.GetNamedItem("FieldType");
			if (node != null)
				fieldType = GetFieldTypeEnumFromString(node.Value);
			node = controlNode.Attributes.GetNamedItem("DefaultValue");
			if (node != null)
				defaultValue = node.Value;
			return true;
		}

		/// <summary>
		/// Case-insensitive; unknown type names map to None instead of throwing.
		/// </summary>
		internal FieldTypeEnum GetFieldTypeEnumFromString(string s)
		{
			string lval = s.ToLower(CultureInfo.InvariantCulture);
			switch (lval)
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
			}
			return FieldTypeEnum.None;
		}
		#endregion IPersistControl

		/// <summary>
		/// Converts to FieldType using invariant culture, e.g. "3.5" becomes 3.5 as Double whatever
		/// the machine's culture.
		/// </summary>
		internal object SetValue(object value)
		{
			if (value == null)
				return null;

			string sVal = string.Empty;
			try
			{
				// Formatting with the invariant culture keeps "1.5" from turning into "1,5", which
				// the parses below would misread.
				sVal = string.Format(CultureInfo.InvariantCulture, "{0}", value);
			}
			catch (Exception)
			{
				sVal = value.ToString();
			}

			switch (this.FieldType)
			{
				case FieldTypeEnum.None:
					return value;
				case FieldTypeEnum.String:
					return value.ToString();
				case FieldTypeEnum.Date:
					try
					{
						return DateTime.Parse(sVal, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						// A failed conversion returns the DefaultValue string itself, not a value
						// of FieldType.
						return this.DefaultValue;
					}
				case FieldTypeEnum.Int32:
					try
					{
						return Int32.Parse(sVal, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						return this.DefaultValue;
					}
				case FieldTypeEnum.Float:
					try
					{
						return float.Parse(sVal, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						return this.DefaultValue;
					}
				case FieldTypeEnum.Double:
					try
					{
						return Double.Parse(sVal, CultureInfo.InvariantCulture);
					}
					catch (Exception)
					{
						return this.DefaultValue;
					}
				case FieldTypeEnum.Boolean:
					try
					{
						// bool.Parse accepts only "True" or "False" in any case, with surrounding
						// spaces.
						return bool.Parse(value.ToString());
					}
					catch (Exception)
					{
						return this.DefaultValue;
					}
				default:
					return this.DefaultValue;
			}
		}
	}
}
