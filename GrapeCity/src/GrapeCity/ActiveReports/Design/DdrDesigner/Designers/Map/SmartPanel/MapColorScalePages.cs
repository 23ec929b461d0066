/*
 * Builds the smart-panel pages for a map color scale: general, labels and title pages. Each page
 * is an ItemBasePage bound to ColorScaleDesigner or to one of its nested LabelsDesigner and
 * TitleDesigner. Each InitializeControls call appends controls to the collection in sequence.
 * Group headings mark sections, and TableLayoutContainer.Create pairs editors side by side.
 * Editors are addressed by resource label, target object and a property name read from the
 * designer's property descriptors.
 */
using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.Map.SmartPanel
{
	internal static class MapColorScalePages
	{
		public class GeneralPage : ItemBasePage<ColorScaleDesigner>
		{
			public GeneralPage(IServiceProvider sp) 
				: base(sp, "General_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, ColorScaleDesigner designer)
			{
				// The location editor gets the color scale's location designer and a resource
				// naming this item type, which it uses for its dock-outside-viewport label.
				var location = new MapSubItemLocationEditor(ServiceProvider, designer.Location, Resources.MapSmartPanel.MapColorScaleDockOutsideRoot);
				controls.Add(location);

				controls.Add(
					new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.MapSmartPanel.MapColorScaleGeneralColorBarGroupLabel });
				// One row pairs the bar border color with the range gap color, and the table is
				// indented beneath the color bar heading.
				controls.Add(
					TableLayoutContainer.Create(
						ServiceProvider,
						new TypedValueEditor[,]
						{
						{
							CreateEditor(Resources.MapSmartPanel.MapColorScaleGeneralColorBarBorderColor, designer, designer.ColorBarBorderColorProperty.Name),
							CreateEditor(Resources.MapSmartPanel.MapColorScaleGeneralRangeGapColor, designer, designer.RangeGapColorProperty.Name)
						}
						})
					.Indent());
			}
		}

		public class LabelsPage : ItemBasePage<ColorScaleDesigner.LabelsDesigner>
		{
			public LabelsPage(IServiceProvider sp) 
				: base(sp, "Labels_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, ColorScaleDesigner.LabelsDesigner designer)
			{
				// The labels page alternates paired rows and single editors: display with
				// hide-end-labels, then format alone, then placement with interval, then tick mark
				// length alone.
				controls.Add(
					TableLayoutContainer.Create(
						ServiceProvider,
						new TypedValueEditor[,]
						{
						{
							CreateEditor(Resources.MapSmartPanel.MapColorScaleLabelsDisplay, designer, designer.DisplayProperty.Name),
							CreateEditor(Resources.MapSmartPanel.MapColorScaleLabelsHideEndLabels, designer, designer.HideEndLabelsProperty.Name)
						}
						}));
				controls.Add(CreateEditor(Resources.MapSmartPanel.MapColorScaleLabelsFormat, designer, designer.FormatProperty.Name));
				controls.Add(
					TableLayoutContainer.Create(
						ServiceProvider,
						new TypedValueEditor[,]
						{
						{
							CreateEditor(Resources.MapSmartPanel.MapColorScaleLabelsPlacement, designer, designer.PlacementProperty.Name),
							CreateEditor(Resources.MapSmartPanel.MapColorScaleLabelsInterval, designer, designer.IntervalProperty.Name)
						}
						}));
				controls.Add(CreateEditor(Resources.MapSmartPanel.MapColorScaleLabelsTickMarkLength, designer, designer.TickMarkLengthProperty.Name));
			}
		}

		public class TitlePage : ItemBasePage<ColorScaleDesigner.TitleDesigner>
		{
			public TitlePage(IServiceProvider sp)
				: base(sp, "Title_Panel")
			{
			}

			protected override void InitializeControls(ControlCollection controls, ColorScaleDesigner.TitleDesigner designer)
			{
				// The style is read once and reused for every font editor below.
				var style = designer.Style;
				Controls.Add(
					CreateEditor(Resources.MapSmartPanel.MapColorScaleTitleText, designer, designer.CaptionProperty.Name));
				controls.Add(
					new ControlGroupHeadingLabel(ServiceProvider) { Text = Resources.CommonSmartPanel.Font });
				// Each font property editor gets the nested Font object with the property to
				// change, plus the owning style with the name of its Font property. Color and
				// decoration are plain properties of the style itself. The grid has three rows of
				// two.
				controls.Add(
					TableLayoutContainer.Create(
						ServiceProvider,
						new Control[,]
						{
						{
							CreateEditor(Resources.CommonSmartPanel.FontFamily, style.Font, style.Font.FontFamilyProperty.Name, style, style.FontProperty.Name),
							CreateEditor(Resources.CommonSmartPanel.FontSize, style.Font, style.Font.FontSizeProperty.Name, style, style.FontProperty.Name)
						},
						{
							CreateEditor(Resources.CommonSmartPanel.FontStyle, style.Font, style.Font.FontStyleProperty.Name, style, style.FontProperty.Name),
							CreateEditor(Resources.CommonSmartPanel.FontWeight, style.Font, style.Font.FontWeightProperty.Name, style, style.FontProperty.Name)
						},
						{
							CreateEditor(Resources.CommonSmartPanel.FontColor, style, style.ColorProperty.Name),
							CreateEditor(Resources.CommonSmartPanel.FontDecoration, style, style.TextDecorationProperty.Name)
						}
						})
					.Indent());
			}
		}
	}
}
