/*
 * Holds the style of chart labels (border line, backdrop, font, format string and alignment) and
 * turns it into a cached renderer object for drawing. Constructors and setters attach the border,
 * backdrop and font to this item as parent, and Format is checked against the chart's data source
 * before it is kept. CreateDrawElement rebuilds the cached renderer only when the item is dirty or
 * the magnification changes. The same five properties drive equality, hashing and XML
 * serialization, and a nested converter maps labels to and from style names and designer instance
 * descriptors.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using GrapeCity.ActiveReports.Chart.Styling;
using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Представляет информацию о надписях.
	/// </summary>
	[TypeConverter(typeof(LabelInfo.LabelInfoConverter))]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=18.0.5.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
	[Serializable]

	public sealed class LabelInfo :
		DrawCustomizableItem
	{
		private GrapeCity.ActiveReports.Chart.Graphics.Line border;
		private GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop;
		private FontInfo font;
		private string format;
		private Alignment alignment;
		/// <summary>
		/// Optional override of the format used for drawing; when non-null it takes precedence over
		/// the public format in CreateDrawElement, and it is left out of equality, hashing and XML
		/// serialization.
		/// </summary>
		private string internalFormat;

		/// <summary>
		/// Same text as the DefaultValue attribute on the Format property.
		/// </summary>
		internal const string DEFAULT_FORMAT = "{Value}";

		/// <summary>
		/// The renderer cache is not serialized, so after deserialization it is null and the first
		/// CreateDrawElement call rebuilds it.
		/// </summary>
		[NonSerialized]
		private IItemRenderer cachedElement;

		[NonSerialized]
		private int cachedMagnification;
		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="LabelInfo"/>.
		/// </summary>
		public LabelInfo()
			:
			this(new GrapeCity.ActiveReports.Chart.Graphics.Line(),
				new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(),
			new FontInfo(), ResourceStringTable.GetResourceString(23880), Alignment.Bottom)
		{
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="LabelInfo"/>.
		/// </summary>
		/// <param name="antiAliasMode">Режим сглаживания.</param>
		public LabelInfo(GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode antiAliasMode)
			:
			this(new GrapeCity.ActiveReports.Chart.Graphics.Line(),
			 new GrapeCity.ActiveReports.Chart.Graphics.Backdrop(),
				new FontInfo(), ResourceStringTable.GetResourceString(23872), Alignment.Bottom, antiAliasMode)
		{
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="LabelInfo"/>.
		/// </summary>
		/// <param name="border">Экземпляр класса <see cref="Border"/>, представляющий линию границ надписи.</param>
		/// <param name="backdrop">Экземпляр класса <see cref="Backdrop"/>, представляющий фон установленных сзади надписей.</param>
		/// <param name="font">Экземпляр класса <see cref="FontInfo"/>, представляющий шрифт надписи.</param>
		/// <param name="format">Строка формата надписи.</param>
		/// <param name="alignment">Расположение надписи.</param>
		public LabelInfo(
			GrapeCity.ActiveReports.Chart.Graphics.Line border,
			GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop,
			FontInfo font,
			string format,
			Alignment alignment
			)
		{
			// Assigning through the properties rather than the fields makes the sub-objects attach
			// this label as their parent and runs format validation, so every argument must be
			// non-null.
			this.Border = border;
			this.Backdrop = backdrop;
			this.Font = font;
			this.Format = format;
			this.Alignment = alignment;
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="LabelInfo"/>.
		/// </summary>
		/// <param name="border">Экземпляр класса <see cref="Border"/>, представляющий линию границ надписи.</param>
		/// <param name="backdrop">Экземпляр класса <see cref="Backdrop"/>, представляющий фон установленных сзади надписей.</param>
		/// <param name="font">Экземпляр класса <see cref="FontInfo"/>, представляющий шрифт надписи.</param>
		/// <param name="format">Строка формата надписи.</param>
		/// <param name="alignment">Расположение надписи.</param>
		/// <param name="antiAliasMode">Режим сглаживания.</param>
		public LabelInfo(
			GrapeCity.ActiveReports.Chart.Graphics.Line border,
			GrapeCity.ActiveReports.Chart.Graphics.Backdrop backdrop,
			FontInfo font,
			string format,
			Alignment alignment,
			GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics.AntiAliasMode antiAliasMode
			)
			:
			base(antiAliasMode)
		{
			this.Border = border;
			this.Backdrop = backdrop;
			this.Font = font;
			this.Format = format;
			this.Alignment = alignment;
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="LabelInfo"/>.
		/// </summary>
		/// <param name="xml">XML-строка содержащая параметры надписей.</param>
		public LabelInfo(string xml)
			:
			this(xml, null)
		{
		}

		/// <summary>
		/// Инициализирует новый экземпляр класса <see cref="LabelInfo"/>.
		/// </summary>
		/// <param name="xml">XML-строка содержащая параметры надписей.</param>
		/// <param name="context">Контекст для парсинга файлов старого формата.</param>
		public LabelInfo(string xml, GraphXmlSerializationContext context)
			:
			this()
		{
			// The default constructor runs first, so any property the XML leaves out keeps its
			// default value.
			XmlDocument doc = new XmlDocument();
			doc.Load(new System.IO.StringReader(xml));
			// Without a caller-supplied context, a FromXml context over this document is built
			// with useDefaultWhenNoPropertyNode set, so missing property nodes fall back to
			// defaults.
			this.FromXml(doc.FirstChild, context ??
				new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, doc, useDefaultWhenNoPropertyNode: true));
		}

		[LocalizedDescription("Description_Label_Border")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(GrapeCity.ActiveReports.Chart.Graphics.Line), "(Default)")]

		public GrapeCity.ActiveReports.Chart.Graphics.Line Border
		{
			get
			{
				return this.border;
			}
			set
			{
				// The value must not be null, because AttachParent is called on it right after the
				// field is set.
				this.border = value;
				((IGraphItem)value).AttachParent(this);
			}
		}

		[LocalizedDescription("Description_Label_Backdrop")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(GrapeCity.ActiveReports.Chart.Graphics.Backdrop), "(Default)")]

		public GrapeCity.ActiveReports.Chart.Graphics.Backdrop Backdrop
		{
			get
			{
				return this.backdrop;
			}
			set
			{
				this.backdrop = value;
				((IGraphItem)value).AttachParent(this);
			}
		}

		[LocalizedDescription("Description_Label_Font")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(FontInfo), "(Default)")]

		public FontInfo Font
		{
			get
			{
				return this.font;
			}
			set
			{
				this.font = value;
				((IGraphItem)value).AttachParent(this);
			}
		}

		[LocalizedDescription("Description_Label_Format")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue("{Value}")]

		public string Format
		{
			get
			{
				return this.format;
			}
			set
			{
				// The previous value is kept so that a format rejected by validation can be rolled
				// back.
				string old = this.format;

				this.format = value;
				try
				{
					// Validation ends in CheckPropertiesValidityImpl, which checks the format
					// against the owning chart's data source.
					this.CheckPropertiesValidity();
				}
				catch (ArgumentException ex)
				{
					// Restores the old format before rethrowing, so a rejected value leaves the
					// label unchanged and IsDirty is not set.
					this.format = old;
					throw ex;
				}
				((IGraphItem)this).IsDirty = true;
			}
		}

		internal string InternalFormat
		{
			get
			{
				return this.internalFormat;
			}
			set
			{
				this.internalFormat = value;
			}
		}

		[LocalizedDescription("Description_Label_Alignment")]
		[RefreshProperties(RefreshProperties.All)]
		[DefaultValue(typeof(Alignment), "Bottom")]

		public Alignment Alignment
		{
			get
			{
				return this.alignment;
			}
			set
			{
				// Marking the item dirty makes the next CreateDrawElement call rebuild the cached
				// renderer with the new alignment.
				this.alignment = value;
				((IGraphItem)this).IsDirty = true;
			}
		}

		#region ISharpGraphItem Members

		internal override ElementBase CreateDrawElement(int magnificationFactor)
		{
			// The cache is rebuilt when the item is dirty, when nothing is cached, or when a
			// nonzero magnification differs from the cached one. For example, with a cache built
			// at 2, a call with 0 or 2 reuses it, while a call with 3 rebuilds it.
			if (((IGraphItem)this).IsDirty || this.cachedElement == null
				|| (magnificationFactor != 0 && magnificationFactor != this.cachedMagnification))
			{
				this.cachedElement = new IItemRenderer();
				this.cachedElement.Border = this.border;
				// The backdrop and font are turned into snapshots at the requested magnification,
				// while the border line object is passed on as it is.
				this.cachedElement.Backdrop = (BackdropElement)this.backdrop.CreateBackdropElement(magnificationFactor);
				this.cachedElement.Font = this.font.BuildSnapshot(magnificationFactor);
				// InternalFormat, when set, overrides the public Format for drawing only.
				if (this.internalFormat != null)
					this.cachedElement.Format = this.internalFormat;
				else
					this.cachedElement.Format = this.format;
				this.cachedElement.Alignment = (GrapeCity.ActiveReports.Chart.Core.Objects.Alignment)this.alignment;

				((IGraphItem)this).IsDirty = false;
				// Recording the factor lets later calls with the same factor, or with 0, reuse
				// this renderer.
				this.cachedMagnification = magnificationFactor;
			}
			// Anti-aliasing is applied on every call, including cache hits, so a changed
			// anti-alias mode takes effect without a rebuild.
			ApplyAntiAliasMode(this.cachedElement);
			return this.cachedElement;
		}

		#endregion ISharpGraphItem Members

		public override object Clone()
		{
			LabelInfo info = base.Clone() as LabelInfo;
			// The sub-objects are cloned and set through the properties so the copy does not share
			// them with the original and they attach to the copy as their parent.
			info.Border = border.Clone() as GrapeCity.ActiveReports.Chart.Graphics.Line;
			info.Backdrop = backdrop.Clone() as GrapeCity.ActiveReports.Chart.Graphics.Backdrop;
			info.Font = font.Clone() as FontInfo;
			// The copy drops the renderer cache so that it builds its own on first draw.
			info.cachedElement = null;
			info.cachedMagnification = 0;
			return info;
		}

		/// <summary>
		/// Проверяет корректность свойств.
		/// </summary>
		/// <param name="control">Элемент, для которого необходимо проверить корректность параметров.</param>
		protected override void CheckPropertiesValidityImpl(ISharpGraph control)
		{
			object dataSource = control.DataSource;
			// Throws when the format is not valid for the chart's data source; the Format setter
			// depends on this to roll back a rejected value.
			Series.LabelFormatter.ValidateLabelFormat(this.Format, dataSource);
		}

		public override bool Equals(object obj)
		{
			LabelInfo other = obj as LabelInfo;
			// Objects that are not labels are handed to the base comparison.
			if (other == null)
				return base.Equals(obj);

			// Equality covers the same five properties that GetHashCode combines, so equal labels
			// produce equal hashes.
			return this.Border.Equals(other.Border)
				&& this.Backdrop.Equals(other.Backdrop)
				&& this.Font.Equals(other.Font)
				&& this.Format.Equals(other.Format)
				&& this.Alignment.Equals(other.Alignment);
		}

		public override int GetHashCode()
		{
			return border.GetHashCode() ^ backdrop.GetHashCode() ^ this.font.GetHashCode()
				^ this.format.GetHashCode() ^ this.alignment.GetHashCode();
		}

		internal override PropertyInfo[] GetPropertiesForXmlSerialization(
			GraphXmlSerializationContext context)
		{
			// The context is ignored, and every call returns the same array that the static
			// constructor builds.
			return AllProperties;
		}

		static readonly PropertyInfo[] AllProperties;

		static LabelInfo()
		{
			// Built once per type: all public instance properties except those marked
			// GraphXmlNonSerializable. The internal InternalFormat is not public, so it is never
			// included.
			AllProperties =
				typeof(LabelInfo).GetProperties(BindingFlags.Public | BindingFlags.Instance)
					.Where(
						pi => Attribute.GetCustomAttribute(pi, typeof(GraphXmlNonSerializableAttribute)) == null)
				.ToArray();
		}

		/// <summary>
		/// Lets property grids and designers turn a style name into a label and a label back into a
		/// name or into code.
		/// </summary>
		[Browsable(false)]
		internal class LabelInfoConverter : TxExpandableObjectConverter
		{
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
					return true;
				return base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				if (value is string)
					return StyleManager.GetValue(typeof(LabelInfo), (string)value);
				return base.ConvertFrom(context, culture, value);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				// InstanceDescriptor support lets designer code serialization emit constructor
				// calls for a label.
				if (destinationType == typeof(InstanceDescriptor))
					return true;
				return base.CanConvertTo(context, destinationType);
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				if (destinationType == null)
					throw new ArgumentNullException(ResourceStringTable.GetResourceString(23905));

				if (destinationType == typeof(string) && value != null)
					return StyleManager.GetName(value, null);

				if (destinationType == typeof(InstanceDescriptor) && value != null)
				{
					InstanceDescriptor descriptor = ChartUtilities.CreateInstanceDescriptor(value, typeof(LabelInfo));
					// When the helper cannot build a descriptor, the base converter handles the
					// conversion.
					if (descriptor != null)
						return descriptor;
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
	}
}
