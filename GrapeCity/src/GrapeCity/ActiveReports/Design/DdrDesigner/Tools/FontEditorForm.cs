/*
 * Runs a modal dialog that edits a font as four separate expressions (family, size, style and
 * weight) and writes the result either to one item's Font property or to the selected report
 * components. A constructor gets designer services from a type-descriptor context or a designer
 * host. If the required services are found, InitStyle loads the current font into _designFont and
 * Initialize builds and fills the controls. Each list's first entry opens an expression editor,
 * theme font entries may follow it, and the remaining entries are literal values. Each accepted
 * change replaces _designFont with a new FontDesigner and redraws the preview; OK applies
 * _designFont, batching selection edits in one designer transaction.
 */
namespace GrapeCity.ActiveReports.Design.DdrDesigner.Tools
{

	/// <summary>
	/// Font editor dialog.
	/// </summary>
	internal sealed class FontEditorForm : System.Windows.Forms.Form
	{
		/// <summary>
		/// Width in pixels of the "ab" sample column drawn before each font name in the family
		/// list; DrawSampleText also derives the sample's font size from it (30 / 3 = 10).
		/// </summary>
		private const int AbTextWidth = 30;
		/// <summary>
		/// Reference DPI for the layout values; ScaleX and ScaleY multiply by the current DPI over
		/// this, so at 144 DPI a value of 100 becomes 150.
		/// </summary>
		private const int DefaultDpi = 96;
		private const string ThemeMajorValue = "=Theme.Fonts!MajorFont";
		private const string ThemeMinorValue = "=Theme.Fonts!MinorFont";
		/// <summary>
		/// Localized text of the first entry in all four lists; selecting that entry (index 0)
		/// opens the expression dialog instead of applying a literal value.
		/// </summary>
		private readonly static string ExpressionValue = GrapeCity.ActiveReports.Design.Resources.CommonResources.ValueExpression;

		// State editing member.
		private readonly System.ComponentModel.ICustomTypeDescriptor _editedItem;

		/// <summary>
		/// The context-based constructors return before InitStyle and Initialize when this is not
		/// found, so the lists are never filled.
		/// </summary>
		private readonly System.ComponentModel.Design.IDesignerHost _host;
		/// <summary>
		/// Supplies the theme's major and minor fonts; a list gets a theme entry only when the
		/// theme is not empty and that font part is a non-empty string.
		/// </summary>
		private readonly GrapeCity.ActiveReports.Rdl.Themes.ITheme _themeService;
		/// <summary>
		/// Used by every validator and resolver to check and evaluate expressions; they call it
		/// without a null test, so it has to be available once Initialize has run.
		/// </summary>
		private readonly GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService _expressionEvaluator;

		// For editing forms.
		private readonly System.ComponentModel.Design.ISelectionService _selectionService;
		/// <summary>
		/// When null, messages go through MessageBox and the expression dialog is shown with
		/// ShowDialog directly.
		/// </summary>
		private readonly System.Windows.Forms.Design.IUIService _uiService;

		// Number of leading entries in the font family list that are not font names.
		private int _nonFontIndicesCount = 1;
		/// <summary>
		/// Holds the captions and texts of the invalid-value messages shown by the four change
		/// handlers.
		/// </summary>
		private static readonly System.Resources.ResourceManager stringsManager = new
			 System.Resources.ResourceManager(typeof(GrapeCity.ActiveReports.Design.Resources.FontEditorForm));

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label lblFontPreview;
		private System.Windows.Forms.Label lblFamily;
		private System.Windows.Forms.TextBox txtFontFamily;
		private System.Windows.Forms.ListBox listFontFamilies;
		private System.Windows.Forms.ListBox listFontSizes;
		private System.Windows.Forms.TextBox txtFontSize;
		private System.Windows.Forms.Label lblSize;
		private System.Windows.Forms.ListBox listFontStyles;
		private System.Windows.Forms.TextBox txtFontStyle;
		private System.Windows.Forms.Label lblStyle;
		private System.Windows.Forms.ListBox listFontWeights;
		private System.Windows.Forms.TextBox txtFontWeight;
		private System.Windows.Forms.Label lblWeight;
		private System.Windows.Forms.Button btnOk;
		private System.Windows.Forms.Button btnCancel;

		// Resolved fonts info private fields
		/// <summary>
		///  Font used for design mode. <see cref="IFont"/>
		/// </summary>
		private GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFont _designFont =
			 new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FontDesigner(new GrapeCity.ActiveReports.PageReportModel.Style());

		/// <summary>
		/// Initializes a new instance of the <see cref="FontEditorForm"/> class.
		/// </summary>
		public FontEditorForm()
		{
			this.InitializeComponent();
			// Lets the form see key presses before the focused control does.
			this.KeyPreview = true;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FontEditorForm"/> class
		/// for editing font property of ICustomTypeDescriptor items.
		/// </summary>
		/// <param name="context">The type descriptor context for dialog.</param>
		/// <param name="item">The edited item.</param>
		public FontEditorForm(System.ComponentModel.ITypeDescriptorContext context, System.ComponentModel.ICustomTypeDescriptor item)
		{
			this.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;

			// With an edited item, InitStyle and OnAcceptChanges work through this item's Font
			// property, so this constructor does not request a selection service.
			this._editedItem = item;
			this._host = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(System.ComponentModel.Design.IDesignerHost), context) as System.ComponentModel.Design.IDesignerHost;
			this._expressionEvaluator = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService), context) as GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService;
			// Returning here also skips InitializeComponent, which this constructor only reaches
			// through Initialize.
			if (this._host == null)
			{
				return;
			}

			this._themeService = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(GrapeCity.ActiveReports.Rdl.Themes.ITheme), context) as GrapeCity.ActiveReports.Rdl.Themes.ITheme;
			if (this._themeService == null)
			{
				return;
			}

			this._uiService = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(System.Windows.Forms.Design.IUIService), context) as System.Windows.Forms.Design.IUIService;

			// When InitStyle finds no font to edit, Initialize is skipped and the dialog stays
			// unbuilt.
			if (this.InitStyle())
			{
				this.Initialize();
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FontEditorForm "/> class.
		/// </summary>
		/// <param name="context">The type descriptor context for dialog.</param>
		public FontEditorForm(System.ComponentModel.ITypeDescriptorContext context)
		{
			this.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;

			this._host = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(System.ComponentModel.Design.IDesignerHost), context) as System.ComponentModel.Design.IDesignerHost;
			this._expressionEvaluator = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService), context) as GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService;
			if (this._host == null)
			{
				return;
			}

			this._themeService = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(GrapeCity.ActiveReports.Rdl.Themes.ITheme), context) as GrapeCity.ActiveReports.Rdl.Themes.ITheme;
			if (this._themeService == null)
			{
				return;
			}

			this._selectionService = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(System.ComponentModel.Design.ISelectionService), context) as System.ComponentModel.Design.ISelectionService;
			if (this._selectionService == null)
			{
				return;
			}
			// context.Instance has to be an ICollection of components, or this cast throws; making
			// them the selection lets InitStyle read PrimarySelection and ApplyChangesToSelection
			// find the same components.
			this._selectionService.SetSelectedComponents((System.Collections.ICollection)context.Instance);

			this._uiService = GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.GetServiceFromTypeDescriptorContext(typeof(System.Windows.Forms.Design.IUIService), context) as System.Windows.Forms.Design.IUIService;

			if (this.InitStyle())
			{
				this.Initialize();
			}
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="FontEditorForm"/> class.
		/// </summary>
		/// <param name="host">The designer host of report.</param>
		public FontEditorForm(System.ComponentModel.Design.IDesignerHost host)
		{
			this.Font = GrapeCity.ActiveReports.Viewer.Win.DefaultFontFactory.ApplicationDefaultFont;
			// In this constructor the services come straight from the host, the selection service
			// is checked before the theme service, and no UI service is requested.
			this._host = host;

			this._expressionEvaluator = host.GetService(typeof(GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService)) as GrapeCity.ActiveReports.Core.Rendering.IExpressionEvaluatorService;
			this._selectionService = host.GetService(typeof(System.ComponentModel.Design.ISelectionService)) as System.ComponentModel.Design.ISelectionService;
			if (this._selectionService == null)
			{
				return;
			}

			this._themeService = host.GetService(typeof(GrapeCity.ActiveReports.Rdl.Themes.ITheme)) as GrapeCity.ActiveReports.Rdl.Themes.ITheme;
			if (this._themeService == null)
			{
				return;
			}

			if (this.InitStyle())
			{
				this.Initialize();
			}
		}

		/// <summary>
		/// Looks the property up by name through TypeDescriptor and, for an IComponent, returns the
		/// computed value from GetComputedValue instead of the raw descriptor value. Throws
		/// ArgumentNullException for a null name and InvalidOperationException when the object has
		/// no such property.
		/// </summary>
		private object GetPropertyValue(object obj, string name)
		{
			// ReSharper disable once JoinNullCheckWithUsage
			if (name == null)
			{

				throw new System.ArgumentNullException(nameof(name));
			}

			var prop = System.ComponentModel.TypeDescriptor.GetProperties(obj)[name];

			if (prop == null)
			{

				throw new System.InvalidOperationException("No '" + name + "' property.");
			}

			var component = obj as System.ComponentModel.IComponent;

			return component != null ? GrapeCity.ActiveReports.Design.DdrDesigner.Designers.StylePropertyDescriptorExtensions.GetComputedValue(prop, component) : prop.GetValue(obj);
		}

		/// <summary>
		/// Uses the same name lookup and exceptions as GetPropertyValue, then writes through the
		/// property descriptor.
		/// </summary>
		private void SetPropertyValue(object obj, string name, object value)
		{
			// ReSharper disable once JoinNullCheckWithUsage
			if (name == null)
			{

				throw new System.ArgumentNullException(nameof(name));
			}

			var prop = System.ComponentModel.TypeDescriptor.GetProperties(obj)[name];

			if (prop == null)
			{

				throw new System.InvalidOperationException("No '" + name + "' property.");
			}

			prop.SetValue(obj, value);
		}

		/// <summary>
		/// Loads the font to edit into _designFont and returns false when there is nothing to edit,
		/// which makes the constructors skip Initialize. An edited item is read through its Font
		/// property. Otherwise the primary selection is used, or the parent when it is a child
		/// item, and the font comes from its style.
		/// </summary>
		private bool InitStyle()
		{
			if (this._editedItem != null)
			{
				var value = this.GetPropertyValue(this._editedItem, "Font");
				var valueDv = value as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.FontDesigner;
				if (valueDv != null)
				{
					// The chart font's four expressions are copied into a new FontDesigner; the
					// chart object receives edits only when ApplyChangesToItem calls Update on OK.
					this._designFont =
						 new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FontDesigner(valueDv.FontStyle,
							  valueDv.FontFamily, valueDv.FontSize, valueDv.FontWeight);
					return this._designFont != null;
				}

				// Any other value must implement IFont; otherwise _designFont becomes null and the
				// method returns false.
				this._designFont = value as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IFont;
				return this._designFont != null;
			}

			object item = null;
			// Reached only without an edited item, which is the case in the constructors that set
			// _selectionService.
			var selectedItem = this._selectionService.PrimarySelection;
			if (selectedItem is GrapeCity.ActiveReports.PageReportModel.ReportItem || selectedItem is System.ComponentModel.ICustomTypeDescriptor)
			{
				item = selectedItem;
			}
			else if (selectedItem is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild)
			{
				// A child item takes its font from its parent's style.
				item = ((GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild)selectedItem).Parent;
			}

			if (item == null)
			{
				return false;
			}

			// No Style property on the item's type means the item is a descriptor wrapper, whose
			// style is reached through StyleDesigner.
			var propDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(item.GetType())["Style"];
			if (propDescriptor == null)
			{
				if (!(item is ReportItemCustomTypeDescriptor r) || r.StyleDesigner == null)
				{
					return false;
				}
				this._designFont = r.StyleDesigner.ComputedStyle.Font;
			}
			else
			{
				// For a report item (or a child's parent) the Style value is the model Style
				// itself. For a descriptor it is a StyleDesigner whose Style is unwrapped. The
				// style is cloned before a StyleDesigner is built to compute the font.
				var localSD = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.StyleDesigner((GrapeCity.ActiveReports.PageReportModel.Style)GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.Clone(selectedItem is GrapeCity.ActiveReports.PageReportModel.ReportItem || selectedItem is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild
#pragma warning disable format
                                                      ? propDescriptor.GetValue(item)
                                                      : ((GrapeCity.ActiveReports.Design.DdrDesigner.Designers.StyleDesigner)propDescriptor.GetValue(item)).Style), new Styles[0], false);
#pragma warning restore format
				this._designFont = localSD.ComputedStyle.Font;
			}
			return true;
		}

		/// <summary>
		/// The order matters: the controls must exist before the lists are filled. SetInitialStates
		/// sets SelectedIndex before AttachEventHandlers runs, so the initial selection, often
		/// index 0, does not open the expression dialog or show messages.
		/// </summary>
		internal void Initialize()
		{
			this.InitializeComponent();
			this.FillLists();
			this.SetInitialStates();
			this.UpdatePreview();
			this.AttachEventHandlers();
		}

		private static System.Resources.ResourceManager StringsManager => FontEditorForm.stringsManager;

		/// <summary>
		/// Only the four lists drive edits; the text boxes are read-only mirrors of the current
		/// expressions.
		/// </summary>
		private void AttachEventHandlers()
		{
			// List -> text, label.
			this.listFontFamilies.SelectedIndexChanged += this.OnFontFamilyChanged;
			this.listFontSizes.SelectedIndexChanged += this.OnFontSizeChanged;
			this.listFontStyles.SelectedIndexChanged += this.OnFontStyleChanged;
			this.listFontWeights.SelectedIndexChanged += this.OnFontWeightChanged;
		}

		/// <summary>
		/// Routes the message through the designer UI service when present, otherwise shows a
		/// MessageBox owned by this form.
		/// </summary>
		private void ShowMessage(string title, string message)
		{
			if (this._uiService != null)
			{
				_ = this._uiService.ShowMessage(message, title, System.Windows.Forms.MessageBoxButtons.OK);
			}
			else
			{
				_ = System.Windows.Forms.MessageBox.Show(this, message, title, System.Windows.Forms.MessageBoxButtons.OK);
			}
		}

		/// <summary>
		/// Returns false for an expression the evaluator rejects and true for any valid
		/// non-constant expression, without checking its value. A constant must be a String that
		/// names a member of enumType, and result is then rebuilt from that name. Enum.IsDefined is
		/// case-sensitive, so for FontWeight "Bold" passes and "bold" fails.
		/// </summary>
		private bool EnumExpressionIsValid(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression,
			 System.Type enumType, out GrapeCity.Enterprise.Data.Expressions.ExpressionInfo result)
		{
			result = expression;
			if (!this._expressionEvaluator.IsValid(expression))
			{
				return false;
			}

			if (!expression.IsConstant)
			{
				return true;
			}

			if (expression.ResultType != GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.String)
			{
				return false;
			}
			var code = this._expressionEvaluator.Evaluate(expression) as string;
			if (!System.Enum.IsDefined(enumType, code))
			{
				return false;
			}

			result = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(code);
			return true;
		}

		/// <summary>
		/// Index 0 asks for an expression, seeded with the current weight; other rows supply their
		/// text. A valid result replaces the weight, is mirrored in the text box and redraws the
		/// preview. An invalid one shows a message and leaves _designFont as it was.
		/// </summary>
		private void OnFontWeightChanged(object sender, System.EventArgs e)
		{
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo newFontWeight;

			if (this.listFontWeights.SelectedIndex == 0)
			{
				newFontWeight = this.ShowExpressionDialog(this.StyleFontWeight);
			}
			else
			{
				// Theme rows such as "=Theme.Fonts!MajorFont.Weight" are non-constant expressions,
				// so EnumExpressionIsValid accepts them without evaluation.
				newFontWeight = this.listFontWeights.SelectedItem.ToString();
			}

			if (this.EnumExpressionIsValid(newFontWeight, typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight),
				 out var correctExpression))
			{
				this.StyleFontWeight = correctExpression;
				this.txtFontWeight.Text = correctExpression;
				this.UpdatePreview();
			}
			else
			{
				var title = FontEditorForm.StringsManager.GetString("InvalidFontWeightCaption");
				var message = FontEditorForm.StringsManager.GetString("InvalidFontWeightText");
				this.ShowMessage(title, message);
			}
		}

		/// <summary>
		/// Like the other three Style* properties, the setter never mutates the current font: it
		/// builds a new FontDesigner from the other three parts plus the new value. The object
		/// loaded by InitStyle is therefore left unchanged by editing.
		/// </summary>
		internal GrapeCity.Enterprise.Data.Expressions.ExpressionInfo StyleFontWeight
		{
			get => this._designFont.FontWeight;

			set => this._designFont = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FontDesigner(this._designFont.FontStyle,
						  this._designFont.FontFamily, this._designFont.FontSize, value);
		}

		internal GrapeCity.Enterprise.Data.Expressions.ExpressionInfo StyleFontStyle
		{
			get => this._designFont.FontStyle;
			set => this._designFont = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FontDesigner(value,
						  this._designFont.FontFamily, this._designFont.FontSize, this._designFont.FontWeight);
		}

		internal GrapeCity.Enterprise.Data.Expressions.ExpressionInfo StyleFontFamily
		{
			get => this._designFont.FontFamily;

			set => this._designFont = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FontDesigner(this._designFont.FontStyle, value,
						  this._designFont.FontSize, this._designFont.FontWeight);
		}

		internal GrapeCity.Enterprise.Data.Expressions.ExpressionInfo StyleFontSize
		{
			get => this._designFont.FontSize;

			set => this._designFont = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FontDesigner(this._designFont.FontStyle,
						  this._designFont.FontFamily, value, this._designFont.FontWeight);
		}

		/// <summary>
		/// Follows the same steps as OnFontWeightChanged, checked against the FontStyle enum.
		/// </summary>
		private void OnFontStyleChanged(object sender, System.EventArgs e)
		{
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo newFontStyle;

			if (this.listFontStyles.SelectedIndex == 0)
			{
				newFontStyle = this.ShowExpressionDialog(this.StyleFontStyle);
			}
			else
			{
				newFontStyle = this.listFontStyles.SelectedItem.ToString();
			}

			if (this.EnumExpressionIsValid(newFontStyle, typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontStyle),
				 out var correctExpression))
			{
				this.StyleFontStyle = correctExpression;
				this.txtFontStyle.Text = correctExpression.ToString();
				this.UpdatePreview();
			}
			else
			{
				var title = FontEditorForm.StringsManager.GetString("InvalidFontStyleCaption");
				var message = FontEditorForm.StringsManager.GetString("InvalidFontStyleText");
				this.ShowMessage(title, message);
			}
		}

		/// <summary>
		/// Follows the same steps as the weight handler, but SizeIsValid checks the value and
		/// rewrites it to a normalized length.
		/// </summary>
		private void OnFontSizeChanged(object sender, System.EventArgs e)
		{
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo newFontSize;

			if (this.listFontSizes.SelectedIndex == 0)
			{
				newFontSize = this.ShowExpressionDialog(this.StyleFontSize);
			}
			else
			{
				newFontSize = this.listFontSizes.SelectedItem.ToString();
			}

			if (this.SizeIsValid(newFontSize, out var correctExpression))
			{
				this.StyleFontSize = correctExpression;
				this.txtFontSize.Text = correctExpression;
				this.UpdatePreview();
			}
			else
			{
				var title = FontEditorForm.StringsManager.GetString("InvalidFontSizeCaption");
				var message = FontEditorForm.StringsManager.GetString("InvalidFontSizeText");
				this.ShowMessage(title, message);
			}
		}

		/// <summary>
		/// Valid non-constant expressions pass unchecked. A constant string is lower-cased, parsed
		/// as a Length, and accepted when it is between 1 and 200 points inclusive; result becomes
		/// the Length's ToString form. For example, "12PT" becomes "12pt", which is 12 points and
		/// accepted, while "0.5pt" and "250pt" are rejected.
		/// </summary>
		private bool SizeIsValid(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression, out GrapeCity.Enterprise.Data.Expressions.ExpressionInfo result)
		{
			result = expression;
			if (!this._expressionEvaluator.IsValid(expression))
			{
				return false;
			}

			if (!expression.IsConstant)
			{
				return true;
			}

			if (expression.ResultType != GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.String)
			{
				return false;
			}
			// The cast is safe here because ResultType was checked to be String just above.
			string str = ((string)this._expressionEvaluator.Evaluate(expression)).ToLower(System.Globalization.CultureInfo.InvariantCulture);
			if (string.IsNullOrEmpty(str))
			{
				return false;
			}

			// ArgumentException, OverflowException and FormatException from parsing or conversion
			// all count as an invalid size and fall through to false.
			try
			{
				var fontSize = new GrapeCity.ActiveReports.PageReportModel.Length(str);
				if (fontSize.IsValid && fontSize.ToPoints() >= 1 && fontSize.ToPoints() <= 200)
				{
					result = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(fontSize.ToString());
					return true;
				}
			}
			catch (System.ArgumentException)
			{
			}
			catch (System.OverflowException)
			{
			}
			catch (System.FormatException)
			{
			}

			return false;
		}

		/// <summary>
		/// Unlike the size and enum handlers, an accepted family is stored exactly as entered,
		/// without normalization.
		/// </summary>
		private void OnFontFamilyChanged(object sender, System.EventArgs e)
		{
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo newFontFamily;

			if (this.listFontFamilies.SelectedIndex == 0)
			{
				newFontFamily = this.ShowExpressionDialog(this.StyleFontFamily);
			}
			else
			{
				newFontFamily = this.listFontFamilies.SelectedItem.ToString();
			}

			if (this.FamilyIsValid(newFontFamily))
			{
				this.StyleFontFamily = newFontFamily;
				this.txtFontFamily.Text = newFontFamily.ToString();
				this.UpdatePreview();
			}
			else
			{
				var title = FontEditorForm.StringsManager.GetString("InvalidFontFamilyCaption");
				var message = FontEditorForm.StringsManager.GetString("InvalidFontFamilyText");
				this.ShowMessage(title, message);
			}
		}

		/// <summary>
		/// Valid non-constant expressions pass. A constant must have a String or Variant result
		/// type and evaluate to a non-empty string; a Variant that evaluates to a non-string gives
		/// null from the as-cast and fails.
		/// </summary>
		private bool FamilyIsValid(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
		{
			if (!this._expressionEvaluator.IsValid(expression))
			{
				return false;
			}

			if (!expression.IsConstant)
			{
				return true;
			}

			if (expression.ResultType != GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.String
				 && expression.ResultType != GrapeCity.Enterprise.Data.Expressions.ExpressionResultType.Variant)
			{
				return false;
			}
			return !string.IsNullOrEmpty(this._expressionEvaluator.Evaluate(expression) as string);
		}

		/// <summary>
		/// The preview is redrawn only when the resolved family is a system font; otherwise the
		/// label text is cleared and its current font is kept. The size and the combined style and
		/// weight are resolved, and ValidateStyle adjusts the style to one the family supports
		/// before the Font is built.
		/// </summary>
		internal void UpdatePreview()
		{
			var family = this.ResolveFamily(this.StyleFontFamily);

			if (!GrapeCity.ActiveReports.Design.Win.Internal.SystemFonts2.IsSystemFont(family))
			{
				this.lblFontPreview.Text = string.Empty;
				return;
			}

			var size = this.ResolveSize(this.StyleFontSize);
			var style = this.ResolveFontStyle(this.StyleFontStyle, this.StyleFontWeight);

			style = GrapeCity.ActiveReports.Design.Win.Internal.SystemFonts2.ValidateStyle(family, style);
			this.lblFontPreview.Font = new System.Drawing.Font(family, size, style);
		}

		/// <summary>
		/// Opens the expression editor seeded with the current expression, or an empty string when
		/// there is none. On OK the edited expression is returned. On any other result the current
		/// expression is returned unchanged, so the caller revalidates the old value and normally
		/// just reapplies it.
		/// </summary>
		private GrapeCity.Enterprise.Data.Expressions.ExpressionInfo ShowExpressionDialog(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo currentExpression)
		{
			GrapeCity.Enterprise.Data.Expressions.ExpressionInfo result;
			var expressionForm = new ExpressionForm(this._host);
			if (string.IsNullOrEmpty(currentExpression))
			{
				expressionForm.Expression = string.Empty;
			}
			else
			{
				expressionForm.Expression = currentExpression;
			}

			var dlgResult = this._uiService == null ? expressionForm.ShowDialog() : this._uiService.ShowDialog(expressionForm);
			result = dlgResult == System.Windows.Forms.DialogResult.OK ? (GrapeCity.Enterprise.Data.Expressions.ExpressionInfo)expressionForm.Expression : currentExpression;

			return result;
		}

		/// <summary>
		/// Returns an empty string for an invalid expression or a null value, which UpdatePreview
		/// then treats as a non-system font.
		/// </summary>
		private string ResolveFamily(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
		{
			var result = string.Empty;
			if (this._expressionEvaluator.IsValid(expression))
			{
				var value = this._expressionEvaluator.Evaluate(expression);
				if (value != null)
				{
					result = value.ToString();
				}
			}

			return result;
		}

		/// <summary>
		/// Falls back to 10 points when the expression is invalid, evaluates to null, or does not
		/// give a valid Length; for example, "12pt" gives 12.
		/// </summary>
		private float ResolveSize(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo expression)
		{
			float result = 10;
			if (this._expressionEvaluator.IsValid(expression))
			{
				var value = this._expressionEvaluator.Evaluate(expression);
				if (value != null)
				{
					var fSize = new GrapeCity.ActiveReports.PageReportModel.Length(value.ToString());
					if (fSize.IsValid)
					{
						result = fSize.ToPoints();
					}
				}
			}

			return result;
		}

		/// <summary>
		/// Selects each list's entry that matches the current expression, falling back to index 0
		/// (the expression entry) when GetSelectionIndex returns -1. The text box shows the raw
		/// expression in every case.
		/// </summary>
		private void SetInitialStates()
		{
			// Family.
			var selectionFamilyIndex = FontEditorForm.GetSelectionIndex(this.StyleFontFamily, this.listFontFamilies, "Family");
			this.listFontFamilies.SelectedIndex = selectionFamilyIndex != -1 ? selectionFamilyIndex : 0;
			this.txtFontFamily.Text = this.StyleFontFamily;

			// Size.
			var selectionSizeIndex = FontEditorForm.GetSelectionIndex(this.StyleFontSize, this.listFontSizes, "Size");
			this.listFontSizes.SelectedIndex = selectionSizeIndex != -1 ? selectionSizeIndex : 0;
			this.txtFontSize.Text = this.StyleFontSize;

			// Style.
			var selectionStyleIndex = FontEditorForm.GetSelectionIndex(this.StyleFontStyle, this.listFontStyles, "Style");
			this.listFontStyles.SelectedIndex = selectionStyleIndex != -1 ? selectionStyleIndex : 0;
			this.txtFontStyle.Text = this.StyleFontStyle;

			// Weight.
			var selectionWeightIndex = FontEditorForm.GetSelectionIndex(this.StyleFontWeight, this.listFontWeights, "Weight");
			this.listFontWeights.SelectedIndex = selectionWeightIndex != -1 ? selectionWeightIndex : 0;
			this.txtFontWeight.Text = this.StyleFontWeight;
		}

		/// <summary>
		/// A non-constant value is matched only against the theme expression for listType, at its
		/// usual position (major at 1, minor at 2); any other expression maps to 0. With both theme
		/// fonts present, "=Theme.Fonts!MinorFont.Size" gives 2. With only the minor font present
		/// it sits at index 1 and this returns 0.
		/// </summary>
		private static int GetSelectionIndex(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo obj,
											  System.Windows.Forms.ListBox listBox, string listType)
		{
			if (!obj.IsConstant)
			{
				var majorFontValue = "=Theme.Fonts!MajorFont." + listType;
				var majorFontExp = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(majorFontValue);

				if (obj == majorFontExp)
				{
					if (string.Compare(listBox.Items[1].ToString(), majorFontValue, System.StringComparison.CurrentCulture) == 0)
					{
						return 1;
					}

					return 0;
				}
				var minorFontValue = "=Theme.Fonts!MinorFont." + listType;
				var minorFontExp = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo.FromString(minorFontValue);

				if (obj == minorFontExp)
				{
					if (string.Compare(listBox.Items[2].ToString(), minorFontValue, System.StringComparison.CurrentCulture) == 0)
					{
						return 2;
					}

					return 0;
				}
				return 0;
			}

			// Constants are compared case-insensitively with every entry, so a stored "bold"
			// selects the "Bold" row.
			for (int i = 0; i < listBox.Items.Count; i++)
			{
				if (string.Compare(listBox.Items[i].ToString(), obj.ToString(), true) == 0)
				{
					return i;
				}
			}

			return -1;
		}

		/// <summary>
		/// Every list is built the same way: the expression entry at index 0, then up to two theme
		/// entries, then the literal values. The handlers rely on index 0 being the expression
		/// entry.
		/// </summary>
		private void FillLists()
		{
			this.FillFontFamiliesList();
			this.FillFontSizes();
			this.FillFontStyles();
			this.FillFontWeights();
		}

		private void FillFontWeights()
		{
			_ = this.listFontWeights.Items.Add(FontEditorForm.ExpressionValue);
			if (!this._themeService.Theme.IsEmpty)
			{
				if (!string.IsNullOrEmpty(this._themeService.Theme.Fonts.MajorFont.Weight))
				{
					_ = this.listFontWeights.Items.Add("=Theme.Fonts!MajorFont.Weight");
				}
				if (!string.IsNullOrEmpty(this._themeService.Theme.Fonts.MinorFont.Weight))
				{
					_ = this.listFontWeights.Items.Add("=Theme.Fonts!MinorFont.Weight");
				}
			}

			// Literal rows are the FontWeight enum names, the same names that
			// EnumExpressionIsValid and ResolveFontStyle accept.
			foreach (var weightStyle in System.Enum.GetNames(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight)))
			{
				_ = this.listFontWeights.Items.Add(weightStyle);
			}
		}

		private void FillFontStyles()
		{
			_ = this.listFontStyles.Items.Add(FontEditorForm.ExpressionValue);
			if (!this._themeService.Theme.IsEmpty)
			{
				if (!string.IsNullOrEmpty(this._themeService.Theme.Fonts.MajorFont.Style))
				{
					_ = this.listFontStyles.Items.Add("=Theme.Fonts!MajorFont.Style");
				}
				if (!string.IsNullOrEmpty(this._themeService.Theme.Fonts.MinorFont.Style))
				{
					_ = this.listFontStyles.Items.Add("=Theme.Fonts!MinorFont.Style");
				}
			}

			foreach (var fontStyle in System.Enum.GetNames(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontStyle)))
			{
				_ = this.listFontStyles.Items.Add(fontStyle);
			}
		}

		private void FillFontSizes()
		{
			_ = this.listFontSizes.Items.Add(FontEditorForm.ExpressionValue);
			if (!this._themeService.Theme.IsEmpty)
			{
				if (!string.IsNullOrEmpty(this._themeService.Theme.Fonts.MajorFont.Size))
				{
					_ = this.listFontSizes.Items.Add("=Theme.Fonts!MajorFont.Size");
				}

				if (!string.IsNullOrEmpty(this._themeService.Theme.Fonts.MinorFont.Size))
				{
					_ = this.listFontSizes.Items.Add("=Theme.Fonts!MinorFont.Size");
				}
			}

			// Each size is shown with a "pt" suffix, for example 12 becomes "12pt", a form that
			// SizeIsValid can parse as a Length.
			foreach (var ffsize in GrapeCity.ActiveReports.Design.Win.Internal.SystemFonts2.SizeList)
			{
				_ = this.listFontSizes.Items.Add(ffsize + "pt");
			}
		}

		/// <summary>
		/// This is the only fill method that updates _nonFontIndicesCount. The count must match the
		/// number of leading non-font rows, or OnDrawFontFamilyItem would try to draw a font sample
		/// for an expression row.
		/// </summary>
		private void FillFontFamiliesList()
		{
			_ = this.listFontFamilies.Items.Add(FontEditorForm.ExpressionValue);

			if (!this._themeService.Theme.IsEmpty)
			{
				if (!string.IsNullOrEmpty(this._themeService.Theme.Fonts.MajorFont.Family))
				{
					_ = this.listFontFamilies.Items.Add("=Theme.Fonts!MajorFont.Family");
					this._nonFontIndicesCount++;
				}

				if (!string.IsNullOrEmpty(this._themeService.Theme.Fonts.MinorFont.Family))
				{
					_ = this.listFontFamilies.Items.Add("=Theme.Fonts!MinorFont.Family");
					this._nonFontIndicesCount++;
				}
			}

			foreach (var item in GrapeCity.ActiveReports.Design.Win.Internal.SystemFonts2.NameList)
			{
				_ = this.listFontFamilies.Items.Add(item);
			}
		}

		/// <summary>
		/// The family list uses OwnerDrawVariable, so each row's height comes from measuring its
		/// text in the list font; non-string items keep the default height.
		/// </summary>
		private void OnListFontFamiliesMeasureItem(object sender, System.Windows.Forms.MeasureItemEventArgs e)
		{
			var list = (System.Windows.Forms.ListBox)sender;
			// ReSharper disable once UseIndexedProperty
			// ReSharper disable once PossibleNullReferenceException
			if (!(list.Items[e.Index] is string text))
			{
				return;
			}

			var textSize = e.Graphics.MeasureString(text, list.Font);
			e.ItemHeight = (int)textSize.Height;
		}

		/// <summary>
		/// Paints the highlight or the default background, then the row text in the list font. Rows
		/// past the non-font prefix first get an "ab" sample in their own font in a 30-pixel
		/// column, and the name is shifted right by that width. For example, with both theme fonts
		/// present the count is 3, so rows 0 to 2 have no sample.
		/// </summary>
		private void OnDrawFontFamilyItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			var list = (System.Windows.Forms.ListBox)sender;

			var isSelected = (e.State & System.Windows.Forms.DrawItemState.Selected) != 0;

			if (isSelected)
			{
				var backRect = e.Bounds;

				using (System.Drawing.Brush highlightBrush = new System.Drawing.SolidBrush(System.Drawing.SystemColors.Highlight))
				{
					e.Graphics.FillRectangle(highlightBrush, backRect);
				}
			}
			else
			{
				e.DrawBackground();
			}

			// The index can be -1, for example when the list has no items, so the text is drawn
			// only for a real row; the focus rectangle is drawn in every case.
			if (e.Index >= 0 && e.Index < list.Items.Count)
			{
				// ReSharper disable once UseIndexedProperty
				// ReSharper disable once PossibleNullReferenceException
				if (list.Items[e.Index] is string text)
				{

					var text2Draw = text;

					var color = isSelected ? System.Drawing.SystemColors.HighlightText : System.Drawing.SystemColors.ControlText;

					// FontName property.
					if (e.Index > this._nonFontIndicesCount - 1)
					{
#pragma warning disable format
                        using (System.Drawing.Brush textBrush2 = new System.Drawing.SolidBrush(color))
#pragma warning restore format
                        {
							e.Graphics.TextRenderingHint = System.Drawing.Text.TextRenderingHint.SystemDefault;
							var abTextRect = new System.Drawing.RectangleF(e.Bounds.X, e.Bounds.Y, FontEditorForm.AbTextWidth, e.Bounds.Height);
							this.DrawSampleText(text2Draw, e, "ab", textBrush2, abTextRect);
						}
					}

					// Font rows start their name after the sample column; the expression and theme
					// rows start at 0.
					var x = e.Index > this._nonFontIndicesCount - 1 ? FontEditorForm.AbTextWidth : 0;

#pragma warning disable format
                    using (System.Drawing.Brush textBrush = new System.Drawing.SolidBrush(color))
#pragma warning restore format
                    {
						var textRect = new System.Drawing.RectangleF(x, e.Bounds.Y, e.Bounds.Width - x, e.Bounds.Height);
						e.Graphics.DrawString(text2Draw, list.Font, textBrush, textRect);
					}
				}
			}
			e.DrawFocusRectangle();
		}

		/// <summary>
		/// Draws the sample centered and unwrapped, right-to-left when the form is. ValidateStyle
		/// swaps Regular for a style the font supports, and the size is AbTextWidth / 3 = 10. The
		/// temporary Font is disposed after each draw.
		/// </summary>
		private void DrawSampleText(string fontName, System.Windows.Forms.DrawItemEventArgs e, string text, System.Drawing.Brush textBrush, System.Drawing.RectangleF rect)
		{
			using (var format = new System.Drawing.StringFormat())
			{
				format.LineAlignment = System.Drawing.StringAlignment.Center;
				format.Alignment = System.Drawing.StringAlignment.Center;
				format.FormatFlags = System.Drawing.StringFormatFlags.NoWrap;
				if (this.RightToLeft == System.Windows.Forms.RightToLeft.Yes)
				{
					format.FormatFlags |= System.Drawing.StringFormatFlags.DirectionRightToLeft;
				}

				var fStyle = GrapeCity.ActiveReports.Design.Win.Internal.SystemFonts2.ValidateStyle(fontName, System.Drawing.FontStyle.Regular);
#pragma warning disable format
                using (var curFont = new System.Drawing.Font(fontName, GrapeCity.ActiveReports.Design.DdrDesigner.Tools.FontEditorForm.AbTextWidth/3.0f, fStyle))
				{
					e.Graphics.DrawString(text, curFont, textBrush, rect, format);
				}
#pragma warning restore format
            }
        }

		/// <summary>
		/// Only a style value equal to "Italic", ignoring case, gives Italic; anything else stays
		/// Regular. The weight is parsed case-insensitively into FontWeight, and a missing or
		/// unparsable value counts as Normal. SemiBold and all heavier listed weights add Bold. For
		/// example, "italic" with "ExtraBold" gives Italic | Bold.
		/// </summary>
		private System.Drawing.FontStyle ResolveFontStyle(GrapeCity.Enterprise.Data.Expressions.ExpressionInfo stylePropertyValue, GrapeCity.Enterprise.Data.Expressions.ExpressionInfo weightPropertyValue)
		{
			var style = System.Drawing.FontStyle.Regular;
			if (this._expressionEvaluator.IsValid(stylePropertyValue))
			{
				var styleValue = this._expressionEvaluator.Evaluate(stylePropertyValue);
				if (styleValue != null && string.Equals(styleValue.ToString(), "Italic", System.StringComparison.InvariantCultureIgnoreCase))
				{
					style = System.Drawing.FontStyle.Italic;
				}
			}

			var weight = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight.Normal;
			if (this._expressionEvaluator.IsValid(weightPropertyValue))
			{
				var weightValue = this._expressionEvaluator.Evaluate(weightPropertyValue);
				string weightCode = null;
				if (weightValue != null)
				{
					weightCode = weightValue.ToString();
				}

				if (!string.IsNullOrEmpty(weightCode))
				{
					try
					{
						weight =
							 (GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight)
							 System.Enum.Parse(typeof(GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight), weightCode, true);
					}
					catch (System.ArgumentException)
					{
						weight = GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight.Normal;
					}
				}
			}

			switch (weight)
			{
				case GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight.SemiBold:
				case GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight.Bold:
				case GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight.ExtraBold:
				case GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight.Heavy:
				case GrapeCity.ActiveReports.Design.DdrDesigner.Tools.Enums.FontWeight.Bolder:
					style |= System.Drawing.FontStyle.Bold;
					break;
			}

			return style;
		}

		/// <summary>
		/// Runs on the OK click; because the button's DialogResult is OK, the modal dialog then
		/// closes with that result.
		/// </summary>
		private void OnAcceptChanges(object sender, System.EventArgs e)
		{
			if (this._editedItem != null)
			{
				this.ApplyChangesToItem(this._editedItem);
			}
			else
			{
				this.ApplyChangesToSelection();
			}
		}

		/// <summary>
		/// When the dialog was opened for a chart font, that font object is updated in place with
		/// the four expressions. Otherwise the given item's Font property is set to _designFont.
		/// The in-place check reads _editedItem, which is null whenever this is called from
		/// ApplyChangesToSelection, so there only SetPropertyValue runs.
		/// </summary>
		private void ApplyChangesToItem(System.ComponentModel.ICustomTypeDescriptor item)
		{
			if (this._editedItem != null)
			{
				var oldValue = this.GetPropertyValue(this._editedItem, "Font") as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.DvChart.FontDesigner;
				if (oldValue != null)
				{
					oldValue.Update(this.StyleFontStyle, this.StyleFontFamily, this.StyleFontSize, this.StyleFontWeight);
					return;
				}
			}

			this.SetPropertyValue(item, "Font", this._designFont);
		}

		/// <summary>
		/// Does nothing for an empty selection. Otherwise it applies the font to each selected
		/// object inside one designer transaction. Descriptors get their Font property set. Report
		/// items, and the parents of child items, get the font through their designer's
		/// StyleDesigner when one exists, else through a wrapper's StyleDesigner or by cloning and
		/// reassigning their Style.
		/// </summary>
		private void ApplyChangesToSelection()
		{
			var objs = this._selectionService.GetSelectedComponents();
			if (objs == null || objs.Count == 0)
			{
				return;
			}

			// Create a transaction to batch these changes.
			var transaction = this._host.CreateTransaction();
#pragma warning disable ERP022 // Unobserved exception in a generic exception handler
			try
			{
				foreach (var obj in objs)
				{
					// This test comes first, so an object that is both a descriptor and a report
					// item is handled as a descriptor.
					if (obj is System.ComponentModel.ICustomTypeDescriptor coll)
					{
						this.ApplyChangesToItem(coll);
					}
					else
					{
						object item = null;
						if (obj is GrapeCity.ActiveReports.PageReportModel.ReportItem)
						{
							item = obj;
						}
						else if (obj is GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild)
						{
							// The parent is taken from obj, so each IReportItemChild in the
							// selection resolves to its own parent.
							item = ((GrapeCity.ActiveReports.Design.DdrDesigner.Designers.IReportItemChild)obj).Parent;
						}

						if (item == null)
						{
							continue;
						}

						// This is null when the item is not a ReportComponent or the host has no
						// ReportComponentDesigner for it.
						var styleDesigner = this.GetStyleDesigner(item as GrapeCity.ActiveReports.PageReportModel.ReportComponent);
						if (styleDesigner != null)
						{
							// The StyleDesigner is treated as a descriptor, so its Font property
							// is set through TypeDescriptor.
							this.ApplyChangesToItem(styleDesigner);
							continue;
						}
						var propDescriptor = System.ComponentModel.TypeDescriptor.GetProperties(item.GetType())["Style"];
						if (propDescriptor == null)
						{
							if (item is ReportItemCustomTypeDescriptor r)
							{
								// Gives the wrapper its own FontDesigner built from _designFont
								// instead of sharing the dialog's instance.
								r.StyleDesigner.Font = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FontDesigner(this._designFont);
							}
						}
						else
						{
							// The style is cloned and the font is set on a StyleDesigner built
							// over the clone. Assigning the clone back through the descriptor
							// delivers the change to the item inside the transaction.
							var style = (GrapeCity.ActiveReports.PageReportModel.Style)GrapeCity.ActiveReports.Design.Win.Internal.DesignerUtilities.Clone(propDescriptor.GetValue(item));

							var styleDesigner1 = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.StyleDesigner(style, new Styles[] { Styles.Font }, false)
							{
								Font = new GrapeCity.ActiveReports.Design.DdrDesigner.Designers.FontDesigner(this._designFont.FontStyle, this._designFont.FontFamily,
																											 this._designFont.FontSize, this._designFont.FontWeight)
							};
							propDescriptor.SetValue(item, style);
						}
					}
				}
			}
			finally
			{
				// Commits in finally, so changes made before an exception are still committed as
				// one transaction.
				transaction.Commit();
			}
#pragma warning restore ERP022 // Unobserved exception in a generic exception handler
		}

		private GrapeCity.ActiveReports.Design.DdrDesigner.Designers.StyleDesigner GetStyleDesigner(GrapeCity.ActiveReports.PageReportModel.ReportComponent reportItem)
		{
			if (reportItem != null)
			{
				return (this._host?.GetDesigner(reportItem) as GrapeCity.ActiveReports.Design.DdrDesigner.Designers.ReportComponentDesigner)?.StyleDesigner;
			}

			return null;
		}

		/// <summary>
		/// Escape closes the form; the key is still passed on to the base processing.
		/// </summary>
		protected override bool ProcessDialogKey(System.Windows.Forms.Keys keyData)
		{
			if (keyData == System.Windows.Forms.Keys.Escape)
			{
				this.Close();
			}

			return base.ProcessDialogKey(keyData);
		}

		/// <summary>
		/// Truncates toward zero, for example 75 * 144 / 96 = 112.5 becomes 112.
		/// </summary>
		private int MulDiv(int number, float numerator, int denominator)
		{
			return (int)((number * numerator) / denominator);
		}

		private int ScaleX(int value)
		{
			return this.MulDiv(value, GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.dpiX, FontEditorForm.DefaultDpi);
		}

		private int ScaleY(int value)
		{
			return this.MulDiv(value, GrapeCity.ActiveReports.Design.Win.Internal.GridSettings2.dpiY, FontEditorForm.DefaultDpi);
		}

		/// <summary>
		/// Scales every control's location and size by the current DPI, then lines them up in two
		/// columns. Each column's text boxes and lists start 10 pixels past its wider label; for
		/// example, label widths of 40 and 43 put the family box at 13 + 10 + 43 = 66. The fixed
		/// offsets 13, 10 and 6 are not DPI-scaled.
		/// </summary>
		private void ResetLayout()
		{
			foreach (System.Windows.Forms.Control c in this.Controls)
			{
				{
					c.Location = new System.Drawing.Point(
						 this.ScaleX(c.Location.X),
						 this.ScaleY(c.Location.Y));
					c.Size = new System.Drawing.Size(
						 this.ScaleX(c.Size.Width),
						 this.ScaleY(c.Size.Height));
				}
			}

			this.lblFontPreview.Left = 13;

			// Position the family and style labels at left.
			this.lblFamily.Left = 13;
			this.lblStyle.Left = 13;

			var labelWidth = this.lblFamily.Width > this.lblStyle.Width ? this.lblFamily.Width : this.lblStyle.Width;
			this.txtFontFamily.Left = this.lblFamily.Left + 10 + labelWidth;

			this.listFontFamilies.Left = this.txtFontFamily.Left;
			this.txtFontStyle.Left = this.txtFontFamily.Left;
			this.listFontStyles.Left = this.txtFontFamily.Left;

			// Position the size and weight labels at middle.
			this.lblSize.Left = this.txtFontFamily.Left + this.txtFontFamily.Width + 10;
			this.lblWeight.Left = this.lblSize.Left;

			var label2Width = this.lblSize.Width > this.lblWeight.Width ? this.lblSize.Width : this.lblWeight.Width;
			this.txtFontSize.Left = this.lblSize.Left + label2Width + 10;

			this.listFontSizes.Left = this.txtFontSize.Left;
			this.txtFontWeight.Left = this.txtFontSize.Left;
			this.listFontWeights.Left = this.txtFontSize.Left;

			// Buttons.
			this.btnCancel.Left = this.txtFontWeight.Left + this.txtFontWeight.Width - this.btnCancel.Width;
			this.btnOk.Left = this.btnCancel.Left - 6 - this.btnOk.Width;

			var prevWidth = this.lblFontPreview.Width;
			// The preview is stretched to span from the family label to the right edge of the size
			// box, so it covers both columns.
			this.lblFontPreview.Width = this.txtFontSize.Left + this.txtFontSize.Width - this.lblFamily.Left;

			// The preview's width change is added to the form width, and then both dimensions are
			// passed through ScaleX and ScaleY.
			this.Size = new System.Drawing.Size(this.ScaleX(this.Size.Width + this.lblFontPreview.Width - prevWidth), this.ScaleY(this.Size.Height));
		}

		/// <summary>
		/// Layout runs once, at Load, after all controls exist and the labels have their auto-sized
		/// widths.
		/// </summary>
		private void FontEditorForm_Load(object sender, System.EventArgs e)
		{
			this.ResetLayout();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Called by the parameterless constructor and by Initialize. The family list is
		/// owner-drawn with variable row heights, and the four text boxes are read-only, so values
		/// change only through the lists. Only OK is wired to OnAcceptChanges, while Cancel just
		/// closes with DialogResult.Cancel.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblFontPreview = new System.Windows.Forms.Label();
			this.lblFamily = new System.Windows.Forms.Label();
			this.txtFontFamily = new System.Windows.Forms.TextBox();
			this.listFontFamilies = new System.Windows.Forms.ListBox();
			this.listFontSizes = new System.Windows.Forms.ListBox();
			this.txtFontSize = new System.Windows.Forms.TextBox();
			this.lblSize = new System.Windows.Forms.Label();
			this.listFontStyles = new System.Windows.Forms.ListBox();
			this.txtFontStyle = new System.Windows.Forms.TextBox();
			this.lblStyle = new System.Windows.Forms.Label();
			this.listFontWeights = new System.Windows.Forms.ListBox();
			this.txtFontWeight = new System.Windows.Forms.TextBox();
			this.lblWeight = new System.Windows.Forms.Label();
			this.btnOk = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			//
			// lblFontPreview
			//
			this.lblFontPreview.BackColor = System.Drawing.SystemColors.Window;
			this.lblFontPreview.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.lblFontPreview.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
			this.lblFontPreview.Location = new System.Drawing.Point(13, 13);
			this.lblFontPreview.Name = "lblFontPreview";
			this.lblFontPreview.Size = new System.Drawing.Size(513, 48);
			this.lblFontPreview.TabIndex = 6;
			this.lblFontPreview.Text = GrapeCity.ActiveReports.Design.Resources.FontEditorForm.LblFontPreviewText;
			this.lblFontPreview.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			//
			// lblFamily
			//
			this.lblFamily.AutoSize = true;
			this.lblFamily.Location = new System.Drawing.Point(12, 78);
			this.lblFamily.Name = "lblFamily";
			this.lblFamily.Size = new System.Drawing.Size(40, 17);
			this.lblFamily.TabIndex = 11;
			this.lblFamily.Text = GrapeCity.ActiveReports.Design.Resources.FontEditorForm.LblFamilyText;
			//
			// txtFontFamily
			//
			this.txtFontFamily.Location = new System.Drawing.Point(51, 75);
			this.txtFontFamily.Name = "txtFontFamily";
			this.txtFontFamily.ReadOnly = true;
			this.txtFontFamily.Size = new System.Drawing.Size(208, 22);
			this.txtFontFamily.TabIndex = 7;
			this.txtFontFamily.TabStop = false;
			//
			// listFontFamilies
			//
			this.listFontFamilies.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawVariable;
			this.listFontFamilies.FormattingEnabled = true;
			this.listFontFamilies.Location = new System.Drawing.Point(51, 101);
			this.listFontFamilies.Name = "listFontFamilies";
			this.listFontFamilies.Size = new System.Drawing.Size(208, 134);
			this.listFontFamilies.TabIndex = 0;
			this.listFontFamilies.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.OnDrawFontFamilyItem);
			this.listFontFamilies.MeasureItem += new System.Windows.Forms.MeasureItemEventHandler(this.OnListFontFamiliesMeasureItem);
			//
			// listFontSizes
			//
			this.listFontSizes.FormattingEnabled = true;
			this.listFontSizes.ItemHeight = 16;
			this.listFontSizes.Location = new System.Drawing.Point(318, 101);
			this.listFontSizes.Name = "listFontSizes";
			this.listFontSizes.Size = new System.Drawing.Size(208, 132);
			this.listFontSizes.TabIndex = 1;
			//
			// txtFontSize
			//
			this.txtFontSize.Location = new System.Drawing.Point(318, 75);
			this.txtFontSize.Name = "txtFontSize";
			this.txtFontSize.ReadOnly = true;
			this.txtFontSize.Size = new System.Drawing.Size(208, 22);
			this.txtFontSize.TabIndex = 8;
			this.txtFontSize.TabStop = false;
			//
			// lblSize
			//
			this.lblSize.AutoSize = true;
			this.lblSize.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblSize.Location = new System.Drawing.Point(282, 78);
			this.lblSize.Name = "lblSize";
			this.lblSize.Size = new System.Drawing.Size(39, 17);
			this.lblSize.TabIndex = 12;
			this.lblSize.Text = GrapeCity.ActiveReports.Design.Resources.FontEditorForm.LblSizeText;
			//
			// listFontStyles
			//
			this.listFontStyles.FormattingEnabled = true;
			this.listFontStyles.ItemHeight = 16;
			this.listFontStyles.Location = new System.Drawing.Point(51, 273);
			this.listFontStyles.Name = "listFontStyles";
			this.listFontStyles.Size = new System.Drawing.Size(208, 132);
			this.listFontStyles.TabIndex = 2;
			//
			// txtFontStyle
			//
			this.txtFontStyle.Location = new System.Drawing.Point(51, 247);
			this.txtFontStyle.Name = "txtFontStyle";
			this.txtFontStyle.ReadOnly = true;
			this.txtFontStyle.Size = new System.Drawing.Size(208, 22);
			this.txtFontStyle.TabIndex = 9;
			this.txtFontStyle.TabStop = false;
			//
			// lblStyle
			//
			this.lblStyle.AutoSize = true;
			this.lblStyle.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblStyle.Location = new System.Drawing.Point(12, 250);
			this.lblStyle.Name = "lblStyle";
			this.lblStyle.Size = new System.Drawing.Size(43, 17);
			this.lblStyle.TabIndex = 13;
			this.lblStyle.Text = GrapeCity.ActiveReports.Design.Resources.FontEditorForm.LblStyleText;
			//
			// listFontWeights
			//
			this.listFontWeights.FormattingEnabled = true;
			this.listFontWeights.ItemHeight = 16;
			this.listFontWeights.Location = new System.Drawing.Point(318, 273);
			this.listFontWeights.Name = "listFontWeights";
			this.listFontWeights.Size = new System.Drawing.Size(208, 132);
			this.listFontWeights.TabIndex = 3;
			//
			// txtFontWeight
			//
			this.txtFontWeight.Location = new System.Drawing.Point(318, 247);
			this.txtFontWeight.Name = "txtFontWeight";
			this.txtFontWeight.ReadOnly = true;
			this.txtFontWeight.Size = new System.Drawing.Size(208, 22);
			this.txtFontWeight.TabIndex = 10;
			this.txtFontWeight.TabStop = false;
			//
			// lblWeight
			//
			this.lblWeight.AutoSize = true;
			this.lblWeight.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.lblWeight.Location = new System.Drawing.Point(268, 250);
			this.lblWeight.Name = "lblWeight";
			this.lblWeight.Size = new System.Drawing.Size(56, 17);
			this.lblWeight.TabIndex = 14;
			this.lblWeight.Text = GrapeCity.ActiveReports.Design.Resources.FontEditorForm.LblWeightText;
			//
			// btnOk
			//
			this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnOk.Location = new System.Drawing.Point(370, 416);
			this.btnOk.Name = "btnOk";
			this.btnOk.Size = new System.Drawing.Size(75, 23);
			this.btnOk.TabIndex = 4;
			this.btnOk.Text = GrapeCity.ActiveReports.Design.Resources.FontEditorForm.BtnOkText;
			this.btnOk.UseVisualStyleBackColor = true;
			this.btnOk.Click += this.OnAcceptChanges;
			//
			// btnCancel
			//
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.btnCancel.ImeMode = System.Windows.Forms.ImeMode.NoControl;
			this.btnCancel.Location = new System.Drawing.Point(451, 416);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 5;
			this.btnCancel.Text = GrapeCity.ActiveReports.Design.Resources.FontEditorForm.BtnCancelText;
			this.btnCancel.UseVisualStyleBackColor = true;
			//
			// FontEditorForm
			//
			this.BackColor = System.Drawing.SystemColors.Control;
			this.ClientSize = new System.Drawing.Size(538, 446);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOk);
			this.Controls.Add(this.listFontWeights);
			this.Controls.Add(this.txtFontWeight);
			this.Controls.Add(this.lblWeight);
			this.Controls.Add(this.listFontStyles);
			this.Controls.Add(this.txtFontStyle);
			this.Controls.Add(this.lblStyle);
			this.Controls.Add(this.listFontSizes);
			this.Controls.Add(this.txtFontSize);
			this.Controls.Add(this.lblSize);
			this.Controls.Add(this.listFontFamilies);
			this.Controls.Add(this.txtFontFamily);
			this.Controls.Add(this.lblFamily);
			this.Controls.Add(this.lblFontPreview);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FontEditorForm";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = GrapeCity.ActiveReports.Design.Resources.FontEditorForm.FormText;
			this.Load += this.FontEditorForm_Load;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
