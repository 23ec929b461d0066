using System;
using System.Windows.Forms;
using GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI.Controls;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ToC
{
	/// <summary>
	/// Definition of pages for TocLevelItem smart tag in ActiveReports Designer.
	/// </summary>
	internal static class LevelPages
	{
		/// <summary>
		/// General page for TocLevel smart tag.
		/// </summary>
		internal class GeneralPage : ItemBasePage<TocDesigner.LevelDesigner>
		{
			/// <summary>
			/// Constructor of the class.
			/// </summary>
			public GeneralPage(IServiceProvider serviceProvider) : base(serviceProvider, "General_Panel")
			{
			}

			/// <summary>
			/// Method initializes the controls for page.
			/// </summary>
			protected override void InitializeControls(Control.ControlCollection controls,
				TocDesigner.LevelDesigner designer)
			{
				// Binds the editor to the level's name property by its descriptor name, so
				// renaming the property in code updates the editor too.
				AddEditor(Resources.SmartPanels.ToC.LevelGeneralNameText,
					designer, designer.NameProperty.Name);
			}
		}

		/// <summary>
		/// Appearance page for TocLevel smart tag.
		/// </summary>
		internal class AppearancePage : ItemBasePage<TocDesigner.LevelDesigner>
		{
			/// <summary>
			/// Constructor of the class.
			/// </summary>
			public AppearancePage(IServiceProvider serviceProvider) : base(serviceProvider, "Appearance_Panel")
			{
			}

			/// <summary>
			/// Method initializes the controls for page.
			/// </summary>
			protected override void InitializeControls(Control.ControlCollection controls,
				TocDesigner.LevelDesigner designer)
			{
				// The heading groups the indented background editors beneath it and adds no editor
				// of its own.
				controls.Add(new ControlGroupHeadingLabel(ServiceProvider)
				{
					Text = Resources.SmartPanels.Common.BackgroundLabel,
				});

				AddEditor(Resources.SmartPanels.Common.BackgroundColorLabel,
					designer, Styles.BackgroundColor).Indent();
			}
		}

		/// <summary>
		/// Font page for TocLevel smart tag.
		/// </summary>
		internal class FontPage : ItemBasePage<TocDesigner.LevelDesigner>
		{
			/// <summary>
			/// Constructor of the class.
			/// </summary>
			public FontPage(IServiceProvider serviceProvider) : base(serviceProvider, "Font_Panel")
			{
			}

			/// <summary>
			/// Method initializes the controls for page.
			/// </summary>
			protected override void InitializeControls(Control.ControlCollection controls,
				TocDesigner.LevelDesigner designer)
			{
				AddHeader(Resources.SmartPanels.Common.Font);

				// The font editor works on the level's style object directly, so font edits change
				// that style rather than the designer.
				controls.Add(new StyleFontEditor(ServiceProvider,
					designer.Style).Indent());
			}
		}

		/// <summary>
		/// Format page for TocLevel smart tag.
		/// </summary>
		internal class FormatPage : ItemBasePage<TocDesigner.LevelDesigner>
		{
			/// <summary>
			/// Constructor of the class.
			/// </summary>
			public FormatPage(IServiceProvider serviceProvider) : base(serviceProvider, "Format_Panel")
			{
			}

			/// <summary>
			/// Method initializes the controls for page.
			/// </summary>
			protected override void InitializeControls(Control.ControlCollection controls,
				TocDesigner.LevelDesigner designer)
			{
				// All padding and fill editors in the table share this style instance.
				var style = designer.Style;
				controls.Add(new ControlGroupHeadingLabel(ServiceProvider)
				{
					Text = Resources.SmartPanels.ToC.PaddingLabel
				});

				// Each inner array is one table row of two editors. The padding editors change a
				// single side of style.Padding and pass PaddingProperty as the owning property, so
				// the whole padding value is treated as changed. The remaining editors bind to the
				// designer under style property names, so the designer must expose properties with
				// those names.
				AddTable(new[,]
				{
					{
						CreateEditor(Resources.SmartPanels.ToC.FormatLeftLabel, style.Padding, style.Padding.LeftProperty.Name, style,
							style.PaddingProperty.Name),
						CreateEditor(Resources.SmartPanels.ToC.FormatTopLabel, style.Padding, style.Padding.TopProperty.Name, style,
							style.PaddingProperty.Name)
					},
					{
						CreateEditor(Resources.SmartPanels.ToC.FormatRightLabel, style.Padding, style.Padding.RightProperty.Name,
							style, style.PaddingProperty.Name),
						CreateEditor(Resources.SmartPanels.ToC.FormatBottomLabel, style.Padding, style.Padding.BottomProperty.Name,
							style, style.PaddingProperty.Name)
					},
					{
						CreateEditor(Resources.SmartPanels.ToC.FormatLeadingCharacterLabel, designer, style.FillCharacterProperty.Name),
						CreateEditor(Resources.SmartPanels.ToC.FormatTextIndent, designer, style.TextIndentProperty.Name)
					},
					{
						CreateEditor(Resources.SmartPanels.ToC.FormatDisplayFillCharacters, designer, style.DisplayFillCharactersProperty.Name),
						CreateEditor(Resources.SmartPanels.ToC.FormatDisplayPageNumber, designer, style.DisplayPageNumberProperty.Name)
					}
				});
			}
		}
	}
}
