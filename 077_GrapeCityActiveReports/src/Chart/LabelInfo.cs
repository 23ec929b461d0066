/*
 * Holds the look of a chart data point label, meaning its border, backdrop, font, format text and
 * alignment, and builds an internal DataLabel2 from it for rendering. Setting Format checks it
 * against the owning control's data source and puts the old value back if the check fails.
 * ToCoreObject keeps the built label as a cache and rebuilds it only when needed. The nested
 * Converter maps labels to and from style names, and to constructor calls for designer code.
 */
using System;
using System.Linq;
using GrapeCity.ActiveReports.Chart.Graphics;
using System.Reflection;
using System.ComponentModel;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Items;
using System.Globalization;
using System.ComponentModel.Design.Serialization;
using GrapeCity.ActiveReports.Rendering.Components.Chart.Graphics;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Represents a data point label.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(Converter))]
	[Editor("GrapeCity.ActiveReports.Chart.Win.Editors.StyleEditor, SOLDENIX.ActiveReports.Chart.Win, Version=19.0.3.0, Culture=neutral, PublicKeyToken=cc4967777c49a3ff",
		"System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
    public sealed class LabelInfo : DrawCustomizableItem
    {
		#region Fields

		/// <summary>
		/// The child items are attached to this label as their parent whenever they are assigned
		/// through their properties.
		/// </summary>
		Line border;
		Backdrop backdrop;
		FontInfo font;
		string format;
		Alignment alignment;

	    /// <summary>
	    /// The default constructors start with this format, and the Format property's DefaultValue
	    /// uses it too.
	    /// </summary>
	    internal const string DEFAULT_FORMAT = "{Value}";

        /// <summary>
        /// When this is non-null, it takes the place of Format in the core label. It skips format
        /// checking and does not mark the item dirty, so a change reaches the core label only on
        /// its next rebuild.
        /// </summary>
        string internalFormat;

        /// <summary>
        /// This is the core label cache that ToCoreObject fills. It is not serialized, so a
        /// deserialized label starts with no cache and builds a fresh one.
        /// </summary>
        [NonSerialized]
        private Internal.DataLabel2 coreLabel;

        /// <summary>
        /// This is the generation the cached core label was built for. Clone resets it to 0.
        /// </summary>
        [NonSerialized]
        private int curGeneration;
		#endregion

		#region XML Serialization

	    private static readonly PropertyInfo[] AllProperties;

        /// <summary>
        /// Reflection runs once per type. It keeps every public instance property that lacks
        /// GraphXmlNonSerializableAttribute.
        /// </summary>
        static LabelInfo()
	    {
	        AllProperties = typeof (LabelInfo)
                .GetProperties(BindingFlags.Instance | BindingFlags.Public)
                .Where(p => Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null)
                .ToArray();
	    }

        /// <summary>
        /// Every call gets the same array, whatever the context.
        /// </summary>
        internal override PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
        {
            return AllProperties;
        }
        #endregion

		#region Clone

		/// <summary>
		/// Creates copy of label info.
		/// </summary>
		public override object Clone()
		{
			// The setters give the copy its own border, backdrop and font and attach them to the
			// copy. Clearing the cache makes the copy build its own core label instead of sharing
			// the source's.
			LabelInfo newInfo = (LabelInfo) base.Clone();
			newInfo.Border = (Line) border.Clone();
			newInfo.Backdrop = (Backdrop) backdrop.Clone();
			newInfo.Font = (FontInfo) font.Clone();
	        newInfo.coreLabel = null;
	        newInfo.curGeneration = 0;
			return newInfo;
		}
		#endregion

        /// <summary>
        /// Throws if the label format does not suit the data source of the given control.
        /// </summary>
        protected override void CheckPropertiesValidityImpl(ISharpGraph control)
        {
            var dataSource = control.DataSource;
            Series.LabelsBindingProcessor.CheckLabelFormat(Format, dataSource);
        }

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelInfo"/> class.
        /// </summary>
        public LabelInfo()
			: this(
			new Line(), new Backdrop(), new FontInfo(), DEFAULT_FORMAT, Alignment.Bottom)
		{
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelInfo"/> class.
        /// </summary>
        /// <param name="antiAliasMode">The AntiAliasingMode.</param>
        public LabelInfo(AntiAliasMode antiAliasMode)
			: this(
			new Line(), new Backdrop(), new FontInfo(), DEFAULT_FORMAT, Alignment.Bottom, antiAliasMode)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelInfo"/> class.
		/// </summary>
		/// <param name="border">Label border.</param>
		/// <param name="backdrop">Label backdrop.</param>
		/// <param name="font">Label font.</param>
		/// <param name="format">The format.</param>
		/// <param name="alignment">The alignment.</param>
		public LabelInfo(Line border, Backdrop backdrop, FontInfo font, string format, Alignment alignment)
		{
			// Border, backdrop and font must be non-null, because each setter calls AttachParent
			// on the value. Assigning Format goes through its validating setter.
			this.Border = border;
			Backdrop = backdrop;
			Font = font;
			Format = format;
			this.Alignment = alignment;
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="LabelInfo"/> class.
        /// </summary>
        /// <param name="border">Label border.</param>
        /// <param name="backdrop">Label backdrop.</param>
        /// <param name="font">Label font.</param>
        /// <param name="format">The format.</param>
        /// <param name="alignment">The alignment.</param>
        /// <param name="antiAliasMode">The AntiAliasingMode.</param>
        public LabelInfo(Line border, Backdrop backdrop, FontInfo font, string format, Alignment alignment, AntiAliasMode antiAliasMode)
            : base(antiAliasMode)
        {
            this.Border = border;
            Backdrop = backdrop;
            Font = font;
            Format = format;
            this.Alignment = alignment;
        }

		/// <summary>
		/// Initializes a new instance of the <see cref="LabelInfo"/> class.
		/// </summary>
		/// <param name="xml">Xml with label description.</param>
		public LabelInfo(string xml)
			: this(xml, null)
		{
		}

		/// <summary>
		/// Starts from the default label, and FromXml then overwrites it with the XML values. The
		/// context may be null, as the single-argument constructor passes.
		/// </summary>
		public LabelInfo(string xml, GraphXmlSerializationContext context)
			: this()
		{
			FromXml(xml, context);
		}

		#endregion

		#region Border

		/// <summary>
		/// Gets or sets the border.
		/// </summary>
		[
		DefaultValue(typeof(Line), "(Default)"),
		RefreshProperties(RefreshProperties.All),
		Internal.LocalizedDescription("Description_Label_Border")
		]
		public Line Border
		{
			get
			{
				return border;
			}
			set
			{
				// The new value gets this label as its parent. Unlike Format and Alignment, this
				// setter does not set IsDirty.
				border = value;
				((IGraphItem)value).AttachParent(this);
			}
		}

		#endregion

		#region Backdrop

		/// <summary>
		/// Gets or sets the backdrop.
		/// </summary>
		[
		DefaultValue(typeof(Backdrop), "(Default)"),
		RefreshProperties(RefreshProperties.All),
		Internal.LocalizedDescription("Description_Label_Backdrop")
		]
		public Backdrop Backdrop
		{
			get
			{
				return backdrop;
			}
			set
			{
				backdrop = value;
				((IGraphItem)value).AttachParent(this);
			}
		}

		#endregion

		#region Font

		/// <summary>
		/// Gets or sets the font.
		/// </summary>
		/// <value>The font.</value>
		[
		DefaultValue(typeof(FontInfo), "(Default)"),
		RefreshProperties(RefreshProperties.All),
		Internal.LocalizedDescription("Description_Label_Font")
		]
		public FontInfo Font
		{
			get
			{
				return font;
			}
			set
			{
				font = value;
				((IGraphItem)value).AttachParent(this);
			}
		}

		#endregion

		#region Format

		/// <summary>
		/// Gets or sets the format.
		/// </summary>
		[
		DefaultValue(DEFAULT_FORMAT),
		RefreshProperties(RefreshProperties.All),
		Internal.LocalizedDescription("Description_Label_Format")
		]
		public string Format
		{
			get
			{
				return format;
			}
            set
            {
	            // The old value is kept so that a failed check leaves the label unchanged. The
	            // exception is still passed on to the caller, and IsDirty is set only when the
	            // check succeeds.
	            var oldFormat = format;
                format = value;
                try
                {
                    CheckPropertiesValidity();
                }
                catch (ArgumentException ex)
                {
	                format = oldFormat;
                    throw ex;
                }
                ((IGraphItem)this).IsDirty = true;
            }
		}

        /// <summary>
        /// Plain storage with no checking. ToCoreObject prefers it over Format whenever it is
        /// non-null.
        /// </summary>
        internal string InternalFormat
        {
            get { return internalFormat; }
            set { internalFormat = value; }
        }

		#endregion

		#region Alignment

		/// <summary>
		/// Gets or sets the alignment.
		/// </summary>
		[
		DefaultValue(Alignment.Bottom),
		RefreshProperties(RefreshProperties.All),
		Internal.LocalizedDescription("Description_Label_Alignment")
		]
		public Alignment Alignment
		{
			get
			{
				return alignment;
			}
			set
			{
				alignment = value;
                ((IGraphItem)this).IsDirty = true;
			}
		}

        #endregion

        #region ToCoreObject
        internal override Internal.ElementBase ToCoreObject(int generation)
        {
            // The label is rebuilt when it is dirty, has no cache yet, or is asked for a non-zero
            // generation other than the cached one. For example, if the cache was built for
            // generation 3, a call with 3 or 0 reuses it, while a call with 4 rebuilds it and
            // records 4.
            if (((IGraphItem)this).IsDirty || coreLabel == null || (generation != 0 && generation != curGeneration))
            {
                coreLabel = new Internal.DataLabel2();
                // The border line is passed on as it is. The backdrop and font are turned into
                // core objects for the same generation.
                coreLabel.BorderLine = border;
                coreLabel.Backdrop = (Internal.BackdropElement)backdrop.GetCoreObject(generation);
                coreLabel.Font = font.getCoreFont(generation);

                // For example, with Format "{Value}" and InternalFormat set, the core label shows
                // InternalFormat.
                if (internalFormat != null)
                {
                    coreLabel.Format = internalFormat;
                }
                else
                {
                    coreLabel.Format = format;
                }

                coreLabel.Placement = (GrapeCity.ActiveReports.Chart.Alignment)alignment;

                ((IGraphItem)this).IsDirty = false;
                curGeneration = generation;
            }
            
            // Anti-aliasing settings are applied on every call, including when the cache is
            // reused.
            ApplyAASettingsToCoreObject(coreLabel);
            return coreLabel;
        }
        #endregion

        #region Operator Overloads

        public override bool Equals(object obj)
		{
			if (obj is LabelInfo)
			{
				LabelInfo info = (LabelInfo) obj;
				// Only the five public style properties are compared. InternalFormat,
				// anti-aliasing and the cache play no part in equality.
				return
					Border.Equals(info.Border) &&
					Backdrop.Equals(info.Backdrop) &&
					Font.Equals(info.Font) &&
					Format == info.Format &&
					Alignment == info.Alignment;
			}

			return false;
		}

		public override int GetHashCode()
		{
			return 0; // nothing interesting
		}
		#endregion

		[Browsable(false)]
		internal class Converter : TxExpandableObjectConverter
		{
			/// <summary>
			/// A string is taken as a style name.
			/// </summary>
			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
				{
					return true;
				}
				return base.CanConvertFrom(context, sourceType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
			{
				var stringVal = value as string;
				if (stringVal != null)
				{
					// StyleManager looks up the named label style.
					return Chart.Styling.StyleManager.GetValue(typeof(LabelInfo), stringVal);
				}
				return base.ConvertFrom(context, culture, value);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				if (destinationType == typeof(InstanceDescriptor))
				{
					return true;
				}
				return base.CanConvertTo(context, destinationType);
			}

			public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
			{
				// Giving a null target type is an error.
				if (destinationType == null)
				{
					throw new ArgumentNullException("destinationType");
				}
				else if (destinationType == typeof(string) && value != null)
				{
					// The label is turned into its style name.
					return Chart.Styling.StyleManager.GetName(value, null);
				}
				else if (destinationType == typeof(InstanceDescriptor) && value != null)
				{
					// Builds a constructor call for designer code. If no constructor is found, the
					// base converter handles the request.
					var instanceDescriptor = Internal.ConstructorResolver.GetBestConstructor(value, typeof(LabelInfo));
					if (instanceDescriptor != null)
					{
						return instanceDescriptor;
					}
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}
		}
	}
}
