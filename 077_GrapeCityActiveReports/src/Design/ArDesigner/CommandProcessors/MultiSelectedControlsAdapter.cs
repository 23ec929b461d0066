/*
 * Lets the designer read and edit one formatting property (alignment, font, colors, class name)
 * across every selected report control at once. Each getter reads the property from all selected
 * controls and reports one value only when they agree; otherwise it returns null, a default, or,
 * for font style, the bits all fonts share. Each setter writes or converts the value per control,
 * and that control is skipped when a selected control rejects the value. Both paths first require
 * every selected control to expose the property as browsable, and they re-read the selection each
 * time they run.
 */
using GrapeCity.ActiveReports.Design.ArDesigner.Designers;
using GrapeCity.ActiveReports.Drawing;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using DocumentSectionModel = GrapeCity.ActiveReports.Document.Section;
using DocumentDrawing = GrapeCity.ActiveReports.Document.Drawing;
using SectionReportModel = GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.CommandProcessors
{
	internal sealed class MultiSelectedControlsAdapter
	{
		/// <summary>
		/// Property names looked up through TypeDescriptor on each selected control, so any control
		/// type exposing a property with that name takes part.
		/// </summary>
		internal const string AlignmentPropertyName = "Alignment";
		internal const string VerticalAlignmentPropertyName = "VerticalAlignment";
		internal const string FontPropertyName = "Font";
		internal const string ForeColorPropertyName = "ForeColor";
		internal const string BackColorPropertyName = "BackColor";
		internal const string ClassNamePropertyName = "ClassName";

		/// <summary>
		/// Source of the current selection; it is queried again on every pass over Controls, so
		/// results follow selection changes without rebuilding the adapter.
		/// </summary>
		private readonly ISelectionService _selectionService;

		public MultiSelectedControlsAdapter(ISelectionService selectionService)
		{
			if (selectionService == null)
				throw new ArgumentNullException(nameof(selectionService));
			_selectionService = selectionService;
		}

		public TextAlignment? Alignment
		{
			get
			{
				if (!EnsureControlsHasProperty(AlignmentPropertyName))
					return null;
				// Maps the three alignment enums that controls may use onto TextAlignment. An
				// unmapped value becomes null, which still counts as a distinct value in
				// GetControlsValue. Example: one control Near and one Left gives Left twice, so
				// the result is Left.
				Converter<object, TextAlignment?> converter = delegate (object value)
				{
					if (value == null) return null;
					if (value is DocumentSectionModel.TextAlignment)
						return (TextAlignment)(DocumentSectionModel.TextAlignment)value;
					if (value is SectionReportModel.StringAlignment)
					{
						switch ((SectionReportModel.StringAlignment)value)
						{
							case SectionReportModel.StringAlignment.Center: return TextAlignment.Center;
							case SectionReportModel.StringAlignment.Far: return TextAlignment.Right;
							case SectionReportModel.StringAlignment.Near: return TextAlignment.Left;
						}
					}
					if (value is DocumentSectionModel.InputTextAlign)
					{
						switch ((DocumentSectionModel.InputTextAlign)value)
						{
							case DocumentSectionModel.InputTextAlign.Center: return TextAlignment.Center;
							case DocumentSectionModel.InputTextAlign.Right: return TextAlignment.Right;
							case DocumentSectionModel.InputTextAlign.Left: return TextAlignment.Left;
						}
					}
					return null;
				};
				return GetControlsValue(AlignmentPropertyName, converter);
			}
			set
			{
				if (!EnsureControlsHasProperty(AlignmentPropertyName))
					return;
				foreach (var control in Controls)
				{
					// The descriptor is not null here, because EnsureControlsHasProperty has
					// already checked that every selected control has the property.
					var descriptor = TypeDescriptor.GetProperties(control)[AlignmentPropertyName];
					if (descriptor.PropertyType.Equals(typeof(global::GrapeCity.ActiveReports.Document.Section.TextAlignment)))
					{
						// A null value leaves controls of this type unchanged, the same as the two
						// other branches.
						if (value.HasValue)
							descriptor.SetValue(control, (global::GrapeCity.ActiveReports.Document.Section.TextAlignment)value.Value);
					}
					else if (descriptor.PropertyType.Equals(typeof(SectionReportModel.StringAlignment)))
					{
						if (!value.HasValue) continue;
						switch (value.GetValueOrDefault())
						{
							case TextAlignment.Center:
								descriptor.SetValue(control, SectionReportModel.StringAlignment.Center);
								break;
							case TextAlignment.Left:
								descriptor.SetValue(control, SectionReportModel.StringAlignment.Near);
								break;
							case TextAlignment.Right:
								descriptor.SetValue(control, SectionReportModel.StringAlignment.Far);
								break;
						}
					}
					else if (descriptor.PropertyType == typeof(global::GrapeCity.ActiveReports.Document.Section.InputTextAlign) && value.HasValue)
					{
						switch (value.GetValueOrDefault())
						{
							case TextAlignment.Left:
								descriptor.SetValue(control, global::GrapeCity.ActiveReports.Document.Section.InputTextAlign.Left);
								break;
							case TextAlignment.Center:
								descriptor.SetValue(control, global::GrapeCity.ActiveReports.Document.Section.InputTextAlign.Center);
								break;
							case TextAlignment.Right:
								descriptor.SetValue(control, global::GrapeCity.ActiveReports.Document.Section.InputTextAlign.Right);
								break;
						}
					}
				}
			}
		}

		public VerticalTextAlignment? VerticalAlignment
		{
			get
			{
				if (!EnsureControlsHasProperty(VerticalAlignmentPropertyName))
					return null;
				// Same scheme as the horizontal case: StringAlignment Near, Center and Far become
				// Top, Middle and Bottom.
				Converter<object, VerticalTextAlignment?> converter = delegate (object value)
				{
					if (value == null) return null;
					if (value is DocumentSectionModel.VerticalTextAlignment)
						return (VerticalTextAlignment)(DocumentSectionModel.VerticalTextAlignment)value;
					if (value is SectionReportModel.StringAlignment)
					{
						switch ((SectionReportModel.StringAlignment)value)
						{
							case SectionReportModel.StringAlignment.Center: return VerticalTextAlignment.Middle;
							case SectionReportModel.StringAlignment.Far: return VerticalTextAlignment.Bottom;
							case SectionReportModel.StringAlignment.Near: return VerticalTextAlignment.Top;
						}
					}
					return null;
				};
				return GetControlsValue(VerticalAlignmentPropertyName, converter);
			}
			set
			{
				if (!EnsureControlsHasProperty(VerticalAlignmentPropertyName))
					return;
				foreach (var control in Controls)
				{
					var descriptor = TypeDescriptor.GetProperties(control)[VerticalAlignmentPropertyName];
					if (descriptor.PropertyType.Equals(typeof(global::GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment)))
					{
						if (value.HasValue)
							descriptor.SetValue(control, (global::GrapeCity.ActiveReports.Document.Section.VerticalTextAlignment)value.Value);
					}
					else if (descriptor.PropertyType.Equals(typeof(SectionReportModel.StringAlignment)) && value.HasValue)
					{
						switch (value.GetValueOrDefault())
						{
							case VerticalTextAlignment.Middle:
								descriptor.SetValue(control, SectionReportModel.StringAlignment.Center);
								break;
							case VerticalTextAlignment.Top:
								descriptor.SetValue(control, SectionReportModel.StringAlignment.Near);
								break;
							case VerticalTextAlignment.Bottom:
								descriptor.SetValue(control, SectionReportModel.StringAlignment.Far);
								break;
						}
					}
				}
			}
		}

		public string FontSize
		{
			get
			{
				// Null when no control holds a FontWrapper or when their sizes differ, and either
				// case falls through to controls whose font is a plain Font.
				string value = GetControlsValue<ReportControlDesignerWithFont.FontWrapper, string>(FontPropertyName, a => a.Size.ToString());
				if (value == null)
					value = GetControlsValue<DocumentDrawing.Font, string>(FontPropertyName, a => a.Size.ToString());
				return value;
			}
			set
			{
				float result;
				// Parsing uses the current culture. Text that does not parse, or a size outside 0
				// up to but not including 1000000, is ignored and nothing changes.
				if (!float.TryParse(value, out result)) return;
				if (result < 0f || result >= 1000000) return;
				SetControlsValue(FontPropertyName, delegate (object a)
				{
					// Handles both font representations, then returns the new font in the same
					// form the control held.
					var font = a as DocumentDrawing.Font ?? (DocumentDrawing.Font)(a as ReportControlDesignerWithFont.FontWrapper);
					font = new DocumentDrawing.Font(font.Name, result, font.Style);
					if (a is DocumentDrawing.Font) return font;
					return new ReportControlDesignerWithFont.FontWrapper(font);
				});
			}
		}

		public string FontName
		{
			get
			{
				string value = GetControlsValue<ReportControlDesignerWithFont.FontWrapper, string>(FontPropertyName, a => a.Name);
				if (value == null)
					value = GetControlsValue<DocumentDrawing.Font, string>(FontPropertyName, a => a.Name);
				return value;
			}
			set
			{
				SetControlsValue(FontPropertyName, delegate (object a)
				{
					var font = a as DocumentDrawing.Font ?? (DocumentDrawing.Font)(a as ReportControlDesignerWithFont.FontWrapper);
					// Keeps each control's size. The old style is converted to its GDI form,
					// passed with the new name through ValidateStyle, and converted back.
					font = new DocumentDrawing.Font(value, font.Size, Win.Internal.xm.ToSection(Win.Internal.FontCatalog.ValidateStyle(value, Win.Internal.xm.ToGdi(font.Style))));
					if (a is DocumentDrawing.Font) return font;
					return new ReportControlDesignerWithFont.FontWrapper(font);
				});
			}
		}

		public DocumentDrawing.FontStyle FontStyle
		{
			get
			{
				if (!EnsureControlsHasProperty(FontPropertyName))
					return DocumentDrawing.FontStyle.Regular;
				// Collects only the distinct FontWrapper styles; controls holding a plain Font do
				// not affect the result.
				var styles = new List<DocumentDrawing.FontStyle>();
				foreach (var control in Controls)
				{
					var fontWrapper = GetPropertyValue(control, FontPropertyName) as ReportControlDesignerWithFont.FontWrapper;
					if (fontWrapper != null && !styles.Contains(fontWrapper.Style))
						styles.Add(fontWrapper.Style);
				}
				if (styles.Count == 0)
					return DocumentDrawing.FontStyle.Regular;
				// ANDs the distinct styles, so only bits every wrapper font has survive. Example:
				// Bold|Italic and Bold give Bold.
				var result = styles[0];
				foreach (var style in styles)
					result &= style;
				return result;
			}
			set
			{
				// Stops when there is no selection, a control lacks a browsable Font property, or
				// any control rejects the style value.
				if (!EnsurePropertyIsAvailable(FontPropertyName, value))
					return;
				// Read once before any control changes, so the toggle decision below is the same
				// for every control.
				var currentFontStyle = this.FontStyle;
				Converter<object, object> getFontValue = delegate (object a)
				{
					var font = a as DocumentDrawing.Font ?? (DocumentDrawing.Font)(a as ReportControlDesignerWithFont.FontWrapper);
					// Toggle: if the shared style already has any of the requested bits they are
					// cleared, otherwise they are added. Example: all Bold, value Bold: Bold&Bold
					// is nonzero, so Bold is removed from each font.
					var newStyle = ((currentFontStyle & value) == 0) ? font.Style | value : font.Style & ~value;
					font = new DocumentDrawing.Font(font.Name, font.Size, Win.Internal.xm.ToSection(Win.Internal.FontCatalog.ValidateStyle(font.Name, Win.Internal.xm.ToGdi(newStyle))));
					if (a is DocumentDrawing.Font) return font;
					return new ReportControlDesignerWithFont.FontWrapper(font);
				};
				this.SetControlsValue(FontPropertyName, getFontValue);
			}
		}

		public Color ForeColor
		{
			// Returns the common color, or default(Color) when the selection is empty or colors
			// differ.
			get { return this.GetControlsValue<Color>(ForeColorPropertyName); }
			set { this.SetControlsValue(ForeColorPropertyName, value); }
		}

		public Color BackColor
		{
			get { return this.GetControlsValue<Color>(BackColorPropertyName); }
			set { this.SetControlsValue(BackColorPropertyName, value); }
		}

		public string ClassName
		{
			get { return this.GetControlsValue<string>(ClassNamePropertyName); }
			set { this.SetControlsValue(ClassNamePropertyName, value); }
		}

		/// <summary>
		/// Lazy sequence over the selected components; anything that is not an ARControl is skipped
		/// rather than rejected.
		/// </summary>
		private IEnumerable<SectionReportModel.ARControl> Controls
		{
			get
			{
				var controls = _selectionService.GetSelectedComponents();
				foreach (var control in controls)
				{
					var c = control as SectionReportModel.ARControl;
					if (c != null)
						yield return c;
				}
			}
		}

		/// <summary>
		/// Returns null for a null control or a missing property, so callers cannot tell these
		/// apart from a property whose value is null.
		/// </summary>
		private static object GetPropertyValue(SectionReportModel.ARControl component, string propertyName)
		{
			if (component == null) return null;
			var propDesc = TypeDescriptor.GetProperties(component)[propertyName];
			if (propDesc == null) return null;
			return propDesc.GetValue(component);
		}

		/// <summary>
		/// A missing property is ignored without error; only a null control throws.
		/// </summary>
		private static void SetPropertyValue(SectionReportModel.ARControl component, string propertyName, object value)
		{
			if (component == null)
				throw new ArgumentNullException("component");
			var propDesc = TypeDescriptor.GetProperties(component)[propertyName];
			if (propDesc != null) propDesc.SetValue(component, value);
		}

		/// <summary>
		/// Returns the value only when all selected controls agree (one distinct entry); differing
		/// values or an unusable property give default(TProperty).
		/// </summary>
		private TProperty GetControlsValue<TProperty>(string propertyName)
		{
			if (!EnsureControlsHasProperty(propertyName))
				return default(TProperty);
			IList<TProperty> propList = new List<TProperty>();
			foreach (var control in this.Controls)
			{
				var prop = (TProperty)GetPropertyValue(control, propertyName);
				if (!propList.Contains(prop))
					propList.Add(prop);
			}
			if (propList.Count == 1)
				return propList[0];
			return default(TProperty);
		}

		/// <summary>
		/// Only controls whose value is a TProp reach the converter, and the others are ignored.
		/// The single-distinct-value rule is applied to the converted results, so fonts that differ
		/// only in other fields still yield one size or name.
		/// </summary>
		private TSubProp GetControlsValue<TProp, TSubProp>(string propertyName, Converter<TProp, TSubProp> converter) where TProp : class
		{
			if (!EnsureControlsHasProperty(propertyName))
				return default(TSubProp);
			IList<TSubProp> propList = new List<TSubProp>();
			foreach (var control in this.Controls)
			{
				var prop = GetPropertyValue(control, propertyName) as TProp;
				if (prop != null)
				{
					var subProp = converter(prop);
					if (!propList.Contains(subProp))
						propList.Add(subProp);
				}
			}
			if (propList.Count == 1)
				return propList[0];
			return default(TSubProp);
		}

		/// <summary>
		/// Wraps a fixed value as a converter that ignores each control's old value.
		/// </summary>
		private void SetControlsValue(string propertyName, object commonValue)
		{
			var value = commonValue;
			this.SetControlsValue(propertyName, delegate (object item) { return value; });
		}

		private void SetControlsValue(string propertyName, Converter<object, object> converter)
		{
			if (!EnsureControlsHasProperty(propertyName)) return;
			foreach (var control in Controls)
			{
				var oldPropValue = GetPropertyValue(control, propertyName);
				// A null converter writes each control's current value back unchanged.
				var newPropValue = converter != null ? converter(oldPropValue) : oldPropValue;
				// EnsurePropertyIsAvailable checks the new value against every selected control,
				// so one control that rejects it causes this control to be skipped too.
				if (!EnsurePropertyIsAvailable(propertyName, newPropValue)) continue;
				SetPropertyValue(control, propertyName, newPropValue);
			}
		}

		/// <summary>
		/// True only if at least one control is selected and every one has the property and does
		/// not mark it Browsable(false). An empty selection gives false.
		/// </summary>
		internal bool EnsureControlsHasProperty(string propertyName)
		{
			var result = true;
			foreach (var control in Controls)
			{
				var propertyDescriptor = TypeDescriptor.GetProperties(control)[propertyName];
				if (propertyDescriptor == null)
					return false;
				var attr = (BrowsableAttribute)propertyDescriptor.Attributes[typeof(BrowsableAttribute)];
				if (attr != null && !attr.Browsable)
					return false;
				// Flips the flag after the first control passes, which turns the empty-selection
				// case into false at the end.
				if (result) result = false;
			}
			return !result;
		}

		/// <summary>
		/// True only if the property passes EnsureControlsHasProperty and no control implementing
		/// IAvailabilityInfo rejects this value. Controls without that interface accept any value.
		/// </summary>
		internal bool EnsurePropertyIsAvailable(string propertyName, object value)
		{
			if (!EnsureControlsHasProperty(propertyName))
				return false;
			var result = false;
			foreach (var control in this.Controls)
			{
				var availabilityInfo = control as Controls.Design.IAvailabilityInfo;
				if (availabilityInfo != null && !availabilityInfo.IsPropertyValueAvailable(propertyName, value))
					return false;
				if (!result) result = true;
			}
			return result;
		}
	}
}
