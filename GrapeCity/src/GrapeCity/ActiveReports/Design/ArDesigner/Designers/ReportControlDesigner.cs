/*
 * Supplies design-time behaviour for section report controls. ReportControlDesigner changes how
 * the property grid shows and converts layout properties, picks a wizard for each control kind,
 * and offers no verbs for InputField. ReportControlDesignerWithFont adds a designer-side Font
 * property that stands in for the control's own font. Edits go through a FontWrapper: each setter
 * builds a new Font and raises OnChanged, and the designer copies that font to the control and
 * announces the change to the component change service. Outside a CodeDOM host the font is also
 * kept as style text (FontInternalStyle), so the change is recorded in a form the property can
 * take back.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Drawing.Design;
using System.Reflection;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.ArDesigner;
using GrapeCity.ActiveReports.Design.ArDesigner.SmartDialog;
using GrapeCity.ActiveReports.Design.ArDesigner.TypeEditors;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI;
using GrapeCity.ActiveReports.Design.Win.Internal;
using Attribute = System.Attribute;
using ARControl = GrapeCity.ActiveReports.SectionReportModel.ARControl;
using Font = GrapeCity.ActiveReports.Document.Drawing.Font;
using FontStyle = GrapeCity.ActiveReports.Document.Drawing.FontStyle;
using GraphicsUnit = GrapeCity.ActiveReports.Document.Drawing.GraphicsUnit;

namespace GrapeCity.ActiveReports.Design.ArDesigner.Designers
{
	/// <summary>
	/// Designer for control's design time
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ReportControlDesigner : SectionReportComponentDesigner
	{
		// Fields...
		private ARControl _control;
		/// <summary>
		/// Gets the ARControl.
		/// </summary>
		internal ARControl Control => _control ?? (_control = Component as ARControl);

		/// <summary>
		/// Initailize a new component.
		/// </summary>
		/// <param name="defaultValues">default values of the new component</param>
		public override void InitializeNewComponent(IDictionary defaultValues)
		{
			// The base runs first so its defaults are applied before Modifiers is set to Private.
			// Find ignores case and returns null when the component has no such property; the
			// null-conditional then skips the assignment.
			base.InitializeNewComponent(defaultValues);
			var modifierProperty = TypeDescriptor.GetProperties(Component).Find("Modifiers", true);
			modifierProperty?.SetValue(Component, System.CodeDom.MemberAttributes.Private);
		}

		/// <summary>
		/// Initialize the design time elements with a control and an instance of an IComponent
		/// associated with the designer.
		/// </summary>
		/// <param name="component">component to initialize with</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Caching here saves the Control property from casting Component lazily on first use.
			_control = component as ARControl;
		}

		/// <summary>
		/// Add or remove properties from the managed object.
		/// </summary>
		/// <param name="properties">properties to be modified</param>
		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);

			// Lines keep the base descriptors untouched, so none of the Location, Size or radius
			// replacements below apply to them.
			if (Component is SectionReportModel.Line)
				return;

			// Location and Size stay visible in the grid with their own converters, but their
			// serialization visibility is Hidden, so the designer serializer does not write them
			// through these descriptors.
			ControlDesignersImpl.ReplacePropertyAttributes(properties, "Location",
				BrowsableAttribute.Yes,
				new TypeConverterAttribute(typeof(LocationTypeConverter)),
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

			ControlDesignersImpl.ReplacePropertyAttributes(
				properties, "Size",
				BrowsableAttribute.Yes,
				new TypeConverterAttribute(typeof(SizeTypeConverter)),
				new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden));

			// Only one radius property is replaced per control. Shape gets CornersRadius with a
			// percent converter, CrossSectionBox gets CornersRadius with a point converter, and
			// every other control gets RoundingRadius.
			if (Component is SectionReportModel.Shape)
				ControlDesignersImpl.ReplacePropertyAttributes(
					properties, "CornersRadius",
					BrowsableAttribute.Yes,
					new TypeConverterAttribute(typeof(CornersRadiusConverterPercent)),
					new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible));
			else if (Component is SectionReportModel.CrossSectionBox)
				ControlDesignersImpl.ReplacePropertyAttributes(
					properties, "CornersRadius",
					BrowsableAttribute.Yes,
					new TypeConverterAttribute(typeof(CornersRadiusConverterPoint)),
					new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible));
			else
				ControlDesignersImpl.ReplacePropertyAttributes(
					properties, "RoundingRadius",
					BrowsableAttribute.Yes,
					new TypeConverterAttribute(typeof(RoundingRadiusConverter)),
					new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible));
		}

		/// <summary>
		/// Create and set up a wizard for the processing of control.
		/// </summary>
		internal override DdrDesigner.Services.UI.DesignerActionUI.IWizardNavigator CreateWizardCore()
		{
			// The first matching control type decides the wizard; any other control falls back to
			// the base wizard.
			if (Control is SectionReportModel.Shape)
				return ShapeWizard.CreateWizard(this);
			if (Control is SectionReportModel.SubReport)
				return SubReportWizard.CreateWizard(this);
			if (Control is SectionReportModel.Picture)
				return PictureWizard.CreateWizard(this);

			return base.CreateWizardCore();
		}

		/// <summary>
		/// Gets the design-time verbs supported by the component that is associated with the designer.
		/// </summary>
		/// <value>
		/// A <see cref="DesignerVerbCollection" /> that hosts the various design-time verbs that are
		/// supported by the component that is associated with the designer.
		/// </value>
		public override DesignerVerbCollection Verbs
		{
			get
			{
				// Returning null means an InputField offers no design-time verbs at all.
				if (Control is SectionReportModel.InputField)
					return null;
				else
					return base.Verbs;
			}
		}

		/// <summary>
		/// A fixed 6 by 6 size, protected so derived designers can share it.
		/// </summary>
		protected static readonly Size AdornmentDimensions = new Size(6, 6);
	}

	/// <summary>
	/// Designer for control's design time
	/// </summary>
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class ReportControlDesignerWithFont : ReportControlDesigner
	{
		//Fields...
		private IDesignerHost _host;
		/// <summary>
		/// Used to announce Changing/Changed for every font edit; may be null, and each use guards
		/// it with ?.
		/// </summary>
		private IComponentChangeService _changeService;
		/// <summary>
		/// Obtained and subscribed only in CodeDOM mode; Dispose unsubscribes it.
		/// </summary>
		private ISelectionService _selectionService;
		/// <summary>
		/// Created lazily by the Font getter and replaced by the Font setter; it always carries the
		/// OnFontWrapperChanged subscription.
		/// </summary>
		private FontWrapper _fontWrapper;
		/// <summary>
		/// Created lazily by EnsureStyle from the current font and then kept in step with font
		/// edits.
		/// </summary>
		private MivoVia.StyleSheetRule _style;

		/// <summary>
		/// Initialize the design time elements with a control and an instance of an IComponent
		/// associated with the designer.
		/// </summary>
		/// <param name="component">component to initialize with</param>
		public override void Initialize(IComponent component)
		{
			base.Initialize(component);
			// Site is dereferenced directly, so the component must already be sited. The as casts
			// give null when a service is missing.
			_host = component.Site.GetService(typeof(IDesignerHost)) as IDesignerHost;
			_changeService = component.Site.GetService(typeof(IComponentChangeService)) as IComponentChangeService;
			var codeDomPackageService = _host?.GetService(typeof(ICodeDomPackageService)) as ICodeDomPackageService;
			// CodeDOM mode means the host offers ICodeDomPackageService and that service is not
			// also an IPackageService. In this mode the control's own Font descriptor is kept (see
			// PreFilterProperties), and Font visibility follows the selection.
			IsCodeDOM = codeDomPackageService != null && !(codeDomPackageService is IPackageService);
			if (IsCodeDOM)
			{
				_selectionService = component.Site.GetService(typeof(ISelectionService)) as ISelectionService;
				if (_selectionService != null)
					_selectionService.SelectionChanged += OnSelectionChanged;
			}
		}

		internal bool IsCodeDOM { get; private set; }

		private void OnSelectionChanged(object sender, EventArgs e)
		{
			// Writes the private "browsable" field of the Font BrowsableAttribute on the control
			// type's descriptor through reflection. Font is then browsable only when zero or one
			// component is selected. If the field is not found, ?. skips the write. Refresh makes
			// the grid query the descriptors again.
			var attribute = (BrowsableAttribute)TypeDescriptor.GetProperties(Control.GetType())["Font"]
				.Attributes[typeof(BrowsableAttribute)];
			attribute.GetType().GetField("browsable", BindingFlags.Instance | BindingFlags.NonPublic)
				?.SetValue(attribute, _selectionService.SelectionCount <= 1);
			TypeDescriptor.Refresh(Control);
		}

		/// <summary>
		/// Releases unmanaged and - optionally - managed resources.
		/// </summary>
		/// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Unsubscribing keeps the selection service from holding and calling a disposed
				// designer.
				if (_selectionService != null)
					_selectionService.SelectionChanged -= OnSelectionChanged;
			}

			base.Dispose(disposing);
		}

		protected override void PreFilterProperties(IDictionary properties)
		{
			base.PreFilterProperties(properties);

			// Outside CodeDOM the grid's Font becomes the designer's Font, wrapped so that edits
			// go through the designer setter. FontInternalStyle is also added from the designer's
			// own properties unless a derived designer turns it off.
			if (!IsCodeDOM)
			{
				var propertyDescriptors = TypeDescriptor.GetProperties(this);

				properties["Font"] = new DesignerFontDescriptor(this, propertyDescriptors["Font"]);
				if (RequiredFontInternalStyle)
				{
					properties["FontInternalStyle"] = propertyDescriptors["FontInternalStyle"];
				}
			}
		}

		/// <summary>
		/// The designer's Font in the control's place. It is set on the designer, whose setter announces the change
		/// with the member the undo engine can put back (<see cref="FontMember"/>); the reflected descriptor announced
		/// it as the FontWrapper itself, which the undo store writes back as a Font the property cannot take.
		/// </summary>
		private sealed class DesignerFontDescriptor : PropertyDescriptor
		{
			private readonly ReportControlDesignerWithFont _designer;
			private readonly PropertyDescriptor _font;

			public DesignerFontDescriptor(ReportControlDesignerWithFont designer, PropertyDescriptor font) : base(font)
			{
				_designer = designer;
				_font = font;
			}

			public override Type ComponentType => _font.ComponentType;
			public override bool IsReadOnly => _font.IsReadOnly;
			public override Type PropertyType => _font.PropertyType;
			/// <summary>
			/// With CanResetValue false and ResetValue empty, the grid offers no Reset for the
			/// font.
			/// </summary>
			public override bool CanResetValue(object component) => false;
			public override object GetValue(object component) => _designer.Font;
			public override void ResetValue(object component) { }
			/// <summary>
			/// The value must be a FontWrapper. The designer setter wraps a copy of its Font, so
			/// the passed wrapper is never subscribed.
			/// </summary>
			public override void SetValue(object component, object value) => _designer.Font = (FontWrapper)value;
			/// <summary>
			/// Asks the designer's own Font descriptor, passing the designer as the component
			/// instead of the control.
			/// </summary>
			public override bool ShouldSerializeValue(object component) => _font.ShouldSerializeValue(_designer);
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		[NotifyParentProperty(true)]
		[Browsable(false)]
		public string FontInternalStyle
		{
			get
			{
				// EnsureStyle seeds the rule from the current font, so the first read returns
				// style text for the control's font.
				EnsureStyle();
				return _style.CSSText;
			}
			set
			{
				EnsureStyle();
				// Parses the text into the rule, then routes the rule's font through the Font
				// setter. That setter updates the control, announces the change and writes the
				// same font back into _style.
				_style.CSSText = value;
				Font = new FontWrapper(_style.Font);
			}
		}
		/// <summary>
		/// Derived designers return false to drop FontInternalStyle; FontMember then announces
		/// changes as "Style".
		/// </summary>
		protected virtual bool RequiredFontInternalStyle => true;

		private void EnsureStyle()
		{
			// Reading Font.Font below may itself create the wrapper from the control on first use.
			if (_style != null)
				return;

			_style = new MivoVia.StyleSheetRule
			{
				Font = Font.Font
			};
		}

		[Editor(typeof(FontWrapperTypeEditor), typeof(UITypeEditor))]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		[LocalizedDescriptionAttribute2("PropertyFontDescription")]
		[Category("Appearance")]
		[NotifyParentProperty(true)]
		public FontWrapper Font
		{
			get
			{
				if (_fontWrapper == null)
				{
					// On first read the font is taken from whichever of the six handled control
					// types matches; otherwise wrappedFont stays null.
					Font wrappedFont = null;
					switch (Control)
					{
						case SectionReportModel.TextBox textBox:
							wrappedFont = textBox.Font;
							break;
						case SectionReportModel.Label label:
							wrappedFont = label.Font;
							break;
						case SectionReportModel.ReportInfo reportInfo:
							wrappedFont = reportInfo.Font;
							break;
						case SectionReportModel.CheckBox checkBox:
							wrappedFont = checkBox.Font;
							break;
						case SectionReportModel.InputFieldText inputFieldText:
							wrappedFont = inputFieldText.Font;
							break;
						case SectionReportModel.Barcode barcode:
							wrappedFont = barcode.Font;
							break;
					}
					_fontWrapper = new FontWrapper(wrappedFont);
					// Subscribing lets in-place sub-property edits, such as ticking Bold in the
					// grid, reach the control.
					_fontWrapper.OnChanged += OnFontWrapperChanged;
				}
				return _fontWrapper;
			}
			set
			{
				if (_fontWrapper != null)
				{
					// Detaching the old wrapper stops later edits to it from writing to the
					// control.
					_fontWrapper.OnChanged -= OnFontWrapperChanged;
				}
				// Changing is announced while the control still holds the old font, so the
				// previous value can be recorded. The handler is then called with notifyChanging
				// false, so Changing is not announced twice.
				_changeService?.OnComponentChanging(Control, FontMember);
				_fontWrapper = new FontWrapper(value.Font);
				_fontWrapper.OnChanged += OnFontWrapperChanged;
				OnFontWrapperChanged(_fontWrapper.Font, false);
			}
		}

		private void OnFontWrapperChanged(Font font)
		{
			// Sub-property edits arrive here with no setter having announced Changing, so this
			// overload asks for it.
			OnFontWrapperChanged(font, true);
		}
		private void OnFontWrapperChanged(Font font, bool notifyChanging)
		{
			// Order matters: Changing, write to the control, sync the style, Changed, Refresh.
			// FontMember picks "Font" under CodeDOM, otherwise "FontInternalStyle", or "Style"
			// when RequiredFontInternalStyle is false.
			if (notifyChanging)
			{
				_changeService?.OnComponentChanging(Control, FontMember);
			}
			switch (Control)
			{
				case SectionReportModel.TextBox textBox:
					textBox.Font = font;
					break;
				case SectionReportModel.Label label:
					label.Font = font;
					break;
				case SectionReportModel.ReportInfo reportInfo:
					reportInfo.Font = font;
					break;
				case SectionReportModel.CheckBox checkBox:
					checkBox.Font = font;
					break;
				case SectionReportModel.InputFieldText inputFieldText:
					inputFieldText.Font = font;
					break;
				case SectionReportModel.Barcode barcode:
					barcode.Font = font;
					break;
			}
			// The style copy is kept in step only when FontInternalStyle is in use, so its getter
			// reflects the latest edit.
			if (!IsCodeDOM && RequiredFontInternalStyle)
			{
				EnsureStyle();
				_style.Font = font;
			}
			_changeService?.OnComponentChanged(Control, FontMember, null, null);
			// Refresh makes the grid re-read the control's properties after the change.
			TypeDescriptor.Refresh(Control);
		}

		/// <summary>
		/// The member a font change is announced with, so that the undo engine records the font in the form the
		/// designer persists it and can put back (the style text; the control's own Font under the CodeDOM host):
		/// the FontWrapper shadow cannot take back a Font, and Mono's undo engine throws on a null member.
		/// </summary>
		private MemberDescriptor FontMember =>
			TypeDescriptor.GetProperties(Control)[IsCodeDOM ? "Font" : RequiredFontInternalStyle ? "FontInternalStyle" : "Style"];

		/// <summary>
		/// Modal editor that opens a Windows Forms FontDialog seeded from the current wrapper and
		/// returns a new wrapper when confirmed.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[System.Security.Permissions.PermissionSet(System.Security.Permissions.SecurityAction.InheritanceDemand, Name = "FullTrust")]
#pragma warning disable CS0618
		[System.Security.SecurityCritical]
#pragma warning restore CS0618
		[System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
		internal sealed class FontWrapperTypeEditor : UITypeEditor
		{
			/// <summary>
			/// Created on the first EditValue call and reused for later edits through this editor
			/// instance.
			/// </summary>
			private System.Windows.Forms.FontDialog _fontDialog;

			public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
			{
				if (_fontDialog == null)
				{
					_fontDialog = new System.Windows.Forms.FontDialog();
				}
				if (value is FontWrapper wrapper)
				{
					// The style and unit enums are converted by casting, so they map by numeric
					// value between the two font types.
					_fontDialog.Font = new System.Drawing.Font(wrapper.Font.Name, wrapper.Font.Size, (System.Drawing.FontStyle)wrapper.Font.Style, (System.Drawing.GraphicsUnit)wrapper.Font.Unit, wrapper.Font.GdiCharSet, wrapper.Font.GdiVerticalFont);
				}
				// On OK a new wrapper built from the dialog font is returned; on cancel the
				// incoming value is returned unchanged.
				if (_fontDialog.ShowDialog() == DialogResult.OK)
				{
					System.Drawing.Font dialogFont = _fontDialog.Font;
					value = new FontWrapper(new Font(dialogFont.Name, dialogFont.Size, (FontStyle)dialogFont.Style, (GraphicsUnit)(int)dialogFont.Unit, dialogFont.GdiCharSet, dialogFont.GdiVerticalFont));
				}
				return value;
			}

			public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
			{
				return UITypeEditorEditStyle.Modal;
			}
		}

		/// <summary>
		/// Mutable grid-facing view of a Font. Each setter builds a new Font with one field
		/// changed, stores it and raises OnChanged. The expandable converter and
		/// ICustomTypeDescriptor let the grid show Bold, Name, Size and the rest as sub-properties.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		[TypeConverter(typeof(FontWrapperConverter))]
		public sealed class FontWrapper : ICustomTypeDescriptor, ICloneable
		{
			private Font _font;

			internal FontWrapper(Font font)
			{
				_font = font;
			}

			public static implicit operator Font(FontWrapper wrapper)
			{
				return wrapper._font;
			}

			internal Font Font => _font;

			/// <summary>
			/// Internal, so it is not listed in the grid; Equals compares it in place of the four
			/// bool properties.
			/// </summary>
			internal FontStyle Style => _font.Style;


			#region public Event
			/// <summary>
			/// Raised after every setter with the new font; the owning designer listens to it.
			/// </summary>
			internal event Action<Font> OnChanged;

			#endregion

			#region public Properties

			[NotifyParentProperty(true)]
			public bool Bold
			{
				get => _font.Bold;
				set
				{
					// The Bold bit is cleared, then ORed back in or ORed with Bold & ~Bold, which
					// is zero. Example: Bold|Italic set to false gives (Bold|Italic) & ~Bold =
					// Italic, then Italic | 0 = Italic.
					_font = new Font(_font.Name, _font.Size, _font.Style & ~FontStyle.Bold | (value ? FontStyle.Bold : FontStyle.Bold & ~FontStyle.Bold), _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont);
					OnChanged?.Invoke(_font);
				}
			}

			public byte GdiCharSet
			{
				get => _font.GdiCharSet;
				set
				{
					_font = new Font(_font.Name, _font.Size, _font.Style, _font.Unit, value, _font.GdiVerticalFont);
					OnChanged?.Invoke(_font);
				}
			}

			public bool GdiVerticalFont
			{
				get => _font.GdiVerticalFont;
				set
				{
					_font = new Font(_font.Name, _font.Size, _font.Style, _font.Unit, _font.GdiCharSet, value);
					OnChanged?.Invoke(_font);
				}
			}

			public bool Italic
			{
				get => _font.Italic;
				set
				{
					// Same clear-then-set pattern as Bold, applied to the Italic bit.
					_font = new Font(_font.Name, _font.Size, _font.Style & ~FontStyle.Italic | (value ? FontStyle.Italic : FontStyle.Italic & ~FontStyle.Italic), _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont);
					OnChanged?.Invoke(_font);
				}
			}

			/// <summary>
			/// The font-name editor is named by its assembly-qualified type name and is resolved
			/// when the grid needs it; the converter supplies the name list.
			/// </summary>
			[Editor("System.Drawing.Design.FontNameEditor, System.Drawing.Design, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", "System.Drawing.Design.UITypeEditor, System.Drawing, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
			[TypeConverter(typeof(GrapeCity.ActiveReports.Document.Drawing.Internal.FontNameConverter))]
			public string Name
			{
				get => _font.Name;
				set
				{
					_font = new Font(value, _font.Size, _font.Style, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont);
					OnChanged?.Invoke(_font);
				}
			}

			public bool Strikeout
			{
				get => _font.Strikeout;
				set
				{
					// Same clear-then-set pattern, for Strikeout and, below, Underline.
					_font = new Font(_font.Name, _font.Size, _font.Style & ~FontStyle.Strikeout | (value ? FontStyle.Strikeout : FontStyle.Strikeout & ~FontStyle.Strikeout), _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont);
					OnChanged?.Invoke(_font);
				}
			}

			public bool Underline
			{
				get => _font.Underline;
				set
				{
					_font = new Font(_font.Name, _font.Size, _font.Style & ~FontStyle.Underline | (value ? FontStyle.Underline : FontStyle.Underline & ~FontStyle.Underline), _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont);
					OnChanged?.Invoke(_font);
				}
			}

			public float Size
			{
				get => _font.Size;
				set
				{
					_font = new Font(_font.Name, value, _font.Style, _font.Unit, _font.GdiCharSet, _font.GdiVerticalFont);
					OnChanged?.Invoke(_font);
				}
			}

			public GraphicsUnit Unit
			{
				get => _font.Unit;
				set
				{
					_font = new Font(_font.Name, _font.Size, _font.Style, value, _font.GdiCharSet, _font.GdiVerticalFont);
					OnChanged?.Invoke(_font);
				}
			}

			#endregion

			#region public Method

			public override bool Equals(Object obj)
			{
				// A reference match returns true at once. Otherwise the two wrappers are equal
				// when name, vertical flag, style bits, charset, size and unit all match.
				if (obj == this)
					return true;
				if (obj is FontWrapper font)
				{
					return (font.Name == Name && font.GdiVerticalFont == GdiVerticalFont && font.Style == Style && font.GdiCharSet == GdiCharSet && font.Size == Size && font.Unit == Unit);
				}
				return false;
			}

			public override int GetHashCode()
			{
				// Combines style rotated by 13 bits, unit shifted into the high bits, and the
				// whole part of Size shifted by 7; Name is not used. Example: Size 10.5 gives
				// (uint)10 = 10, contributing 10 << 7 = 1280. Equal wrappers still get equal
				// hashes, because every input is also compared in Equals.
				return ((int)Style << 13 | (int)((uint)Style >> 19)) ^ ((int)Unit << 26 | (int)((uint)Unit >> 6)) ^ ((int)(uint)Size << 7 | (int)((uint)Size >> 25));
			}

			public override string ToString()
			{
				// Invariant culture keeps the decimal separator fixed. Unit is printed as its
				// number, and style is not printed.
				return string.Format(System.Globalization.CultureInfo.InvariantCulture, "[Font: Name={0}, Size={1}, Units={2}, GdiCharSet={3}, GdiVerticalFont={4}]", Name, Size, (int)Unit, GdiCharSet, GdiVerticalFont);
			}

			public AttributeCollection GetAttributes()
			{
				// Each descriptor method passes noCustomTypeDesc true, so TypeDescriptor reflects
				// on the type instead of calling back into this interface.
				return TypeDescriptor.GetAttributes(this, true);
			}

			public string GetClassName()
			{
				return TypeDescriptor.GetClassName(this, true);
			}

			public string GetComponentName()
			{
				return TypeDescriptor.GetComponentName(this, true);
			}

			public TypeConverter GetConverter()
			{
				return TypeDescriptor.GetConverter(this, true);
			}

			public EventDescriptor GetDefaultEvent()
			{
				return TypeDescriptor.GetDefaultEvent(this, true);
			}

			public PropertyDescriptor GetDefaultProperty()
			{
				return TypeDescriptor.GetDefaultProperty(this, true);
			}

			public object GetEditor(Type editorBaseType)
			{
				return TypeDescriptor.GetEditor(this, editorBaseType, true);
			}

			public EventDescriptorCollection GetEvents()
			{
				return TypeDescriptor.GetEvents(this, true);
			}

			public EventDescriptorCollection GetEvents(Attribute[] attributes)
			{
				return TypeDescriptor.GetEvents(this, attributes, true);
			}

			public PropertyDescriptorCollection GetProperties()
			{
				return GetProperties(new Attribute[0]);
			}

			public PropertyDescriptorCollection GetProperties(Attribute[] attributes)
			{
				return TypeDescriptor.GetProperties(this, attributes, true);
			}

			public object GetPropertyOwner(PropertyDescriptor pd)
			{
				// The wrapper owns its own sub-properties, so grid edits set them on this instance
				// and raise OnChanged.
				return this;
			}
			#endregion

			public object Clone()
			{
				// The copy shares the current Font but starts with no OnChanged subscribers.
				return new FontWrapper(_font);
			}
		}

		/// <summary>
		/// Converts through the document FontConverter on the wrapped Font, and expands in the grid
		/// to show the wrapper's own properties.
		/// </summary>
		internal sealed class FontWrapperConverter : ExpandableObjectConverter
		{
			static readonly GrapeCity.ActiveReports.Document.Drawing.Internal.FontConverter BaseConverter = new GrapeCity.ActiveReports.Document.Drawing.Internal.FontConverter();

			public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
			{
				if (sourceType == typeof(string))
					return true;
				return base.CanConvertFrom(context, sourceType);
			}

			public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
			{
				// InstanceDescriptor requests are accepted and handed to the base converter along
				// with the inner Font.
				if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
					return true;
				return base.CanConvertTo(context, destinationType);
			}

			public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
			{
				// If the base converter does not yield a Font, the as cast leaves the new wrapper
				// holding null.
				return new FontWrapper(BaseConverter.ConvertFrom(context, culture, value) as Font);
			}

			public override object ConvertTo(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				var obj = value as FontWrapper; // must cast successfully b/c only FontWrapper types will be passed to this method
				return BaseConverter.ConvertTo(context, culture, obj.Font, destinationType);
			}

			public override PropertyDescriptorCollection GetProperties(ITypeDescriptorContext context, object value, Attribute[] attributes)
			{
				// Sort places Name, Size and Unit first, followed by the remaining properties in
				// alphabetical order.
				return TypeDescriptor.GetProperties(typeof(FontWrapper), attributes).Sort(new string[] { "Name", "Size", "Unit" });
			}

			public override bool GetCreateInstanceSupported(ITypeDescriptorContext context)
			{
				// False means the grid never rebuilds a wrapper from its sub-property values;
				// those edits are set on the existing wrapper instead.
				return false;
			}

			public override bool GetPropertiesSupported(ITypeDescriptorContext context)
			{
				return true;
			}
		}
	}
}
