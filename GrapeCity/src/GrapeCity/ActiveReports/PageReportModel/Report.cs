using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using GrapeCity.ActiveReports.Core.Rdl.Serialization;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.Enterprise.Data.Expressions;
using ValidationContext=GrapeCity.ActiveReports.PageReportModel.ValidationContext;
using EmbeddedStyleSheet = GrapeCity.ActiveReports.PageReportModel.EmbeddedStyleSheet;

namespace GrapeCity.ActiveReports.PageReportModel {
using AssemblyResources = GrapeCity.ActiveReports.Rdl.AssemblyResources;

	/// <summary>
	/// Contains all the top level elements of a report definition.
	/// </summary>
	[ToolboxItem(false)]
	[DebuggerDisplay("Name = {Name}")]
	public sealed class Report : ReportComponent, IReportComponentContainer, IValidateable {
		/* Element List  */
		private string _name = "";
		private string _description = "";
		private string _author = "";
		readonly private DataSourceCollection _dataSources = new DataSourceCollection();
		private int _autoRefresh;
		readonly private DataSetCollection _dataSets = new DataSetCollection();
		private Body _body;
		readonly private ReportParameterCollection _reportParameters = new ReportParameterCollection();
		private Custom _custom = new Custom();
		private CustomPropertyDefinitionCollection _customProperties;
		private string _code = "";
		private Length _width;
		private PageHeaderFooter _pageHeader;
		private PageHeaderFooter _pageFooter;
		/// <summary>
		/// Default name for DataElement.
		/// </summary>
		private const string DataElementNameDefault = "Report";
		/// <summary>
		/// Default value for DataElementStyle.
		/// </summary>
		private const DataElementStyle DataElementStyleDefault = DataElementStyle.AttributeNormal;
		private const string IsMasterProperty = "IsMaster";
		private const String MasterURIProperty = "MasterReport";
		private const string PaperOrientationProperty = "PaperOrientation";

		private Length _interactiveHeight;
		private Length _interactiveWidth;
		//rdl 2008 elements
		private readonly EmbeddedImageCollection _embeddedImages = new EmbeddedImageCollection();
		private readonly List<EmbeddedStyleSheet> _embeddedStyleSheets = new List<EmbeddedStyleSheet>();
		private ExpressionInfo _language = ExpressionInfo.EmptyString;
		private readonly StringCollection _codeModules = new StringCollection();
		private readonly CodeClassCollection _classes = new CodeClassCollection();
		private string _dataTransform = "";
		private string _dataSchema = "";
		private string _dataElementName = DataElementNameDefault;
		private DataElementStyle _dataElementStyle = DataElementStyleDefault;
		private readonly LocalizationResourceCollection _localizationResources = new LocalizationResourceCollection();
		internal bool ConsumeContainerWhitespaceDefaultValue;
		private StringCollection _themes;

		/// <summary>
		/// Create a new Report instance.
		/// </summary>
		public Report() {
			// The body is created up front with this report as parent, so Body is non-null unless
			// a caller sets it to null.
			_body = new Body() { Parent = this };

			DocumentMap = new DocumentMap();

			// Page numbering starts at 1 unless a caller sets StartPageNumber.
			StartPageNumber = 1;

			Layers = new LayerCollection(this);

			ReportSections = new ReportSectionsCollection();
			// Only Add actions set Parent, so a section that is removed keeps its reference to
			// this report. If ReportSections is replaced, the new collection gets no such handler.
			ReportSections.CollectionChanged += (sender, args) => {
				if (args.Action == NotifyCollectionChangedAction.Add) {
					foreach (ReportSection section in args.NewItems.Cast<ReportSection>()) { // ItemsManipulated doesnt handle collection's changing
						section.Parent = this;
					}
				}
			};
		}

		/// <summary>
		/// Gets the collection of slicers of the report.
		/// </summary>
		public ReportSlicersCollection ReportSlicers { get; internal set; } = new ReportSlicersCollection();

		/// <summary>
		/// Gets or sets a list of report sections.
		/// </summary>
		public ReportSectionsCollection ReportSections { get; set; }

		/// <summary>
		/// The name of a report object. Can be referenced by expressions to form a
		/// unique ID for data caching scenarios, or to reference specific items within a report.
		/// </summary>
		public string Name {
			get { return _name; }
			set {
				// Null is stored as the empty string, so Name never returns null. Description,
				// Author, Code and the data settings below follow the same rule.
				if (value == null)
					value = "";
				_name = value;
			}
		}

		/// <summary>
		/// Describes the actual report.
		/// </summary>
		public string Description {
			get { return _description; }
			set {
				if (value == null) value = "";
				_description = value;
			}
		}

		/// <summary>
		/// An optional element that specifies the author of the report.
		/// </summary>
		public string Author {
			get { return _author; }
			set {
				if (value == null) value = "";
				_author = value;
			}
		}
		/// <summary>
		/// For interactive reports, specifies that a viewer should automatically re-execute the
		/// report when the specified interval has elapsed.
		/// </summary>
		[Browsable(false)]
		public int AutoRefresh {
			get { return _autoRefresh; }
			set {
				ReportValidator.ValidateInteger(value);
				_autoRefresh = value;
			}
		}
		/// <summary>
		/// Description of the document map for this report.
		/// </summary>
		public DocumentMap DocumentMap {get; private set;}
		/// <summary>
		/// Collection of data sources for the report.
		/// </summary>
		public DataSourceCollection DataSources {
			get { return _dataSources; }
		}
		/// <summary>
		/// Collection of datasets for the report.
		/// </summary>
		public DataSetCollection DataSets {
			get { return _dataSets; }
		}
		/// <summary>
		/// The body of the report.
		/// </summary>
		public Body Body {
			get { return _body; }
			set {
				_body = value;
				if (_body != null)
					_body.Parent = this;
			}
		}
		/// <summary>
		/// Collection of parameters defined for the report.
		/// </summary>
		public ReportParameterCollection ReportParameters {
			get { return _reportParameters; }
		}

		/// <summary>
		/// Represents the optional custom report object.
		/// </summary>
		public Custom Custom {
			get {
				return _custom;
			}
			set {
				_custom = value;
			}
		}
		/// <summary>
		/// Contains custom properties associated with the report.
		/// </summary>
		public CustomPropertyDefinitionCollection CustomProperties {
			get {
				// The collection is created on first read, so this getter never returns null. The
				// properties stored in it, such as MasterReport, IsMaster and PaperOrientation,
				// depend on that.
				return _customProperties ?? (_customProperties = new CustomPropertyDefinitionCollection());
			}
		}
		/// <summary>
		/// Contains Code classes associated with the report.
		/// </summary>
		public string Code {
			get { return _code; }
			set {
				if (value == null)
					value = "";
				_code = value;
			}
		}

		/// <summary>
		/// The width of a report.
		/// Note that this value is optional—if not specified, the report width is determined
		/// by the sum of all column and detail widths for a single row. This property cannot
		/// be specified if dynamic column widths are used.
		/// </summary>
		public Length Width {
			get { return _width; }
			set {
				ReportValidator.ValidateLength(value);
				_width = value;
			}
		}

		/// <summary>
		/// The optional page header information for the report.
		/// </summary>
		public PageHeaderFooter PageHeader {
			get { return _pageHeader; }
			set {
				_pageHeader = value;
				if (_pageHeader != null)
					_pageHeader.Parent = this;
			}
		}

		/// <summary>
		/// The optional page footer information for the report.
		/// </summary>
		public PageHeaderFooter PageFooter {
			get { return _pageFooter; }
			set {
				_pageFooter = value;
				if (_pageFooter != null)
					_pageFooter.Parent = this;
			}
		}

		private Length _pageHeight;
		private Length _pageWidth;
		private Length _leftMargin;
		private Length _rightMargin;
		private Length _topMargin;
		private Length _bottomMargin;

		/// <summary>
		/// Specifies the height of a physical display medium, such as a sheet of paper.
		/// Corresponds to the height of a section in the section report model.
		/// Note that it is the viewer's responsibility to properly layout report content
		/// within panel boundaries. In addition, multicolumn layout may produce an undesired
		/// report when combined with fixed-size panels.
		/// </summary>
		public Length PageHeight {
			get { return _pageHeight; }
			set {
				// Page height must lie between zero and 1000 inches. In a fixed-page report the
				// body height follows the page height, so both must be changed together.
				ReportValidator.ValidateLength(value, Length.Zero, new Length("1000in"));
				_pageHeight = value;
				if(IsFixedPageReport) {
					Body.Height = value;
				}
			}
		}

		/// <summary>
		/// Specifies the width of a physical display medium, such as a sheet of paper.
		/// Corresponds to the width of a section in the section report model.
		/// Note that it is the viewer's responsibility to properly layout report content
		/// within panel boundaries. In addition, multicolumn layout may produce an undesired
		/// report when combined with fixed-size panels.
		/// </summary>
		public Length PageWidth {
			get { return _pageWidth; }
			set {
				ReportValidator.ValidateLength(value);
				_pageWidth = value;
				// In a fixed-page report the report width follows the page width. The new value
				// passes through the Width setter and its length check.
				if(IsFixedPageReport) {
					Width = value;
				}
			}
		}

		/// <summary>
		/// Specifies the left margin of the report.
		/// </summary>
		public Length LeftMargin {
			get { return _leftMargin; }
			set {
				ReportValidator.ValidateLength(value);
				_leftMargin = value;
			}
		}

		/// <summary>
		/// Specifies the right margin of the report.
		/// </summary>
		public Length RightMargin {
			get { return _rightMargin; }
			set {
				ReportValidator.ValidateLength(value);
				_rightMargin = value;
			}
		}

		/// <summary>
		/// Specifies the top margin of the report.
		/// </summary>
		public Length TopMargin {
			get { return _topMargin; }
			set {
				ReportValidator.ValidateLength(value);
				_topMargin = value;
			}
		}

		/// <summary>
		/// Specifies the bottom margin of the report.
		/// </summary>
		public Length BottomMargin {
			get { return _bottomMargin; }
			set {
				ReportValidator.ValidateLength(value);
				_bottomMargin = value;
			}
		}

		/// <summary>
		/// Collection of embedded images to be ued in the report.
		/// </summary>
		public EmbeddedImageCollection EmbeddedImages {
			get { return _embeddedImages; }
		}

		/// <summary>
		/// List of embedded stylesheets.
		/// </summary>
		[Browsable(false)]
		public List<EmbeddedStyleSheet> EmbeddedStyleSheets {
			get { return _embeddedStyleSheets; }
		}

		/// <summary>
		/// Contains an expression specifying the report language.
		/// </summary>
		public ExpressionInfo Language {
			get { return _language; }
			set { _language = value; }
		}
		/// <summary>
		/// References to assemblies associated with the report.
		/// </summary>
		public StringCollection CodeModules {
			get { return _codeModules; }
		}
		/// <summary>
		/// Contains information about classes instantiated in the report.
		/// </summary>
		public CodeClassCollection Classes {
			get { return _classes; }
		}
		/// <summary>
		/// Specifies the transformation to perform on the published XML data that matches the schema writtern
		/// to the specified DataSchema.
		/// </summary>
		public string DataTransform {
			get { return _dataTransform; }
			set {
				if (value == null)
					value = "";
				_dataTransform = value;
			}
		}
		/// <summary>
		/// Specifies the schema that the report expects the published XML data to match.
		/// </summary>
		public string DataSchema {
			get { return _dataSchema; }
			set {
				if (value == null)
					value = "";
				_dataSchema = value;
			}
		}
		/// <summary>
		/// Specifies the name of an element that encloses report data in the transformed result of the
		/// report's DataTransform and DataSchema.
		/// If not specified, 'Report' is used
		/// </summary>
		public string DataElementName {
			get { return _dataElementName; }
			set {
				if (value == null)
					value = "";
				_dataElementName = value;
			}
		}
		/// <summary>
		/// Specifies how report data is emitted for the transformed result of the report's DataTransform
		/// and DataSchema.
		/// If not specified, 'AttributeNormal' is used
		/// </summary>
		public DataElementStyle DataElementStyle {
			get { return _dataElementStyle; }
			set {
				ReportValidator.ValidateEnum(value, typeof(DataElementStyle));
				_dataElementStyle = value;
			}
		}

		/// <summary>
		/// Specifies the height (vertical length) of the entire report on a viewing device.
		/// If the height value is less than the output device's vertical length,
		/// then the InteractiveHeight property will be ignored.
		/// </summary>
		public Length InteractiveHeight {
			get {
				// An undefined or invalid interactive height falls back to PageHeight, so the
				// getter can return a value that was never assigned here.
				if (_interactiveHeight.IsUndefined || !_interactiveHeight.IsValid) {
					return PageHeight;
				}
				return _interactiveHeight;
			}
			set {
				ReportValidator.ValidateLength(value, true);
				_interactiveHeight = value;
			}
		}
		/// <summary>
		/// Specifies the width (horizontal length) of the entire report on a viewing device.
		/// If the width value is less than the output device's horizontal length,
		/// then the InteractiveWidth property will be ignored.
		/// </summary>
		public Length InteractiveWidth {
			get {
				// An undefined or invalid interactive width falls back to PageWidth in the same
				// way.
				if (_interactiveWidth.IsUndefined || !_interactiveWidth.IsValid) {
					return PageWidth;
				}
				return _interactiveWidth;
			}
			set {
				ReportValidator.ValidateLength(value, true);
				_interactiveWidth = value;
			}
		}
		/// <summary>
		/// Contains resource objects for use in report localization.
		/// </summary>
		public LocalizationResourceCollection LocalizationResources {
			get { return _localizationResources; }
		}

		/// <summary>
		/// Specifies the way a report's rows need to be collated.
		/// </summary>
		[FplOnly]
		public CollateBy CollateBy {
			get;
			set;
		}
		/// <summary>
		/// Specifying whether whitespaces are to be ignored while rendering the report.
		/// </summary>
		public bool ConsumeContainerWhitespace { get; set; }
		/// <summary>
		/// Represents all components of a report.
		/// </summary>
		public ReportComponentCollection Components {
			get {
				// Without sections, the components are the page header, body and page footer, in
				// that order. Each is listed if it has a parent or at least one report item.
				if (ReportSections.Count == 0) {
					ArrayList components = new ArrayList();
					if (_pageHeader != null) {
						if (_pageHeader.Parent != null || _pageHeader.ReportItems.Count > 0)
							components.Add(_pageHeader);
					}
					if (_body != null) {
						if (_body.Parent != null || _body.ReportItems.Count > 0)
							components.Add(_body);
					}
					if (_pageFooter != null) {
						if (_pageFooter.Parent != null || _pageFooter.ReportItems.Count > 0)
							components.Add(_pageFooter);
					}
					return new ReportComponentCollection((IReportComponent[])components.ToArray(typeof(IReportComponent)));
				} else {
					// Once any section exists, only the sections are listed and the report-level
					// header, body and footer are left out.
					return new ReportComponentCollection(ReportSections.Cast<IReportComponent>().ToArray());
				}
			}
		}

		/// <summary>
		/// Report components do not have a parent.
		/// </summary>
		public override IReportComponentContainer Parent {
			// The report is the root of the tree: reading Parent always returns null and setting
			// it does nothing.
			get { return null; }
			set { }
		}

		/// <summary>
		/// Validates the syntax and semantics of report elements.
		/// </summary>
		/// <param name="context">The validation context.</param>
		public ValidationEntry[] Validate(ValidationContext context) {
			if(context == null) {
				throw new ArgumentNullException("context");
			}
			bool addedParametersToContext = false;
			ArrayList results = new ArrayList();
			StringCollection parameterNames = new StringCollection();
			StringCollection dsNames = new StringCollection();
			// Sections are checked when present. A missing report-level Body is an error only when
			// there are no sections.
			if(ReportSections.Count > 0) {
				foreach(ReportSection section in ReportSections) {
					var sectionResults = section.Validate(context);
					if (sectionResults.Length > 0) {
						results.AddRange(sectionResults);
					}
				}
			} else if (Body == null) {
				ValidationReportException ve =	ValidationReportException.MissingRequiredElement(DataElementNameDefault, "Body");
				results.Add(new ValidationEntry(Severity.Error, ve.Message, ve, this));
			}
			// Parameters are checked in the order Sort returns. Each one sees the names of itself
			// and the parameters before it through the "Parameters" entry, so a reference to a
			// later parameter is not among the known names.
			IList<ReportParameter> reportParameters = ReportParameters.Sort().Keys.Cast<ReportParameter>().ToList();
			foreach(ReportParameter param in reportParameters) {
				// A repeated name is reported every time it appears again after the first. Empty
				// names are never recorded, so they are never reported as duplicates.
				if (parameterNames.Contains(param.Name)) {
					string exMessage = string.Format(AssemblyResources.Resources.DuplicateParameterNameInReport, param.Name);
					results.Add(new ValidationEntry(Severity.Error, exMessage, new InvalidOperationException(exMessage), this));
				}
				if(!string.IsNullOrEmpty(param.Name))
					parameterNames.Add(param.Name);
				// The first pass adds the "Parameters" key and later passes overwrite it. Calling
				// Add twice with the same key would throw.
				if (!addedParametersToContext) {
					context.ContextualInformation.Add("Parameters", parameterNames);
					addedParametersToContext = true;
				} else {
					context.ContextualInformation["Parameters"] = parameterNames;
				}
				results.AddRange(param.Validate(context));
			}
			// Removing the key stops later checks from seeing parameter names.
			context.ContextualInformation.Remove("Parameters"); //remove after validation
			// Collect the data set names
			StringCollection dataSetNames = new StringCollection();
			foreach (DataSet ds in DataSets) {
				dataSetNames.Add(ds.Name);
				if (ds.Query != null)
				context.ContextualInformation.Add("DataSource", GetDataSourceByName(ds.Query.DataSourceName));
				results.AddRange(ds.Validate(context));
				// The key is removed after each dataset so that Add does not throw for the next
				// one.
				if (context.ContextualInformation.Contains("DataSource"))
					context.ContextualInformation.Remove("DataSource");
				// An empty dataset name skips the name-rule check here.
				if (ds.Name.Length > 0 && !context.NameValidator.ValidateName(ds.Name, NameType.DataSet)) {
					string exMessage = string.Format(AssemblyResources.Resources.DataSetNameIsNotValid, ds.Name);
					results.Add(new ValidationEntry(Severity.Error, exMessage, new InvalidOperationException(exMessage), this));
				}
			}
			// "DataSetNames" and "MultipleDataSets" are left in the context after this method
			// returns. They are written before the data sources are checked, so those checks can
			// read them.
			if (context.ContextualInformation.Contains("DataSetNames"))
				context.ContextualInformation["DataSetNames"] = dataSetNames;
			else
				context.ContextualInformation.Add("DataSetNames", dataSetNames);
			if (context.ContextualInformation.Contains("MultipleDataSets"))
				context.ContextualInformation["MultipleDataSets"] = DataSets.Count > 1;
			else
				context.ContextualInformation.Add("MultipleDataSets", DataSets.Count > 1);

			dsNames.Clear();
			foreach (DataSource ttSource in DataSources) {
				results.AddRange(ttSource.Validate(context));
				// Data source names are compared exactly here, but GetDataSourceByName ignores
				// case. Unnamed sources are never reported as duplicates.
				if (ttSource.Name.Length > 0) {
					if (dsNames.Contains(ttSource.Name)) {
						string exMessage = string.Format(AssemblyResources.Resources.DuplicateNameDataSource, ttSource.Name);
						results.Add(new ValidationEntry(Severity.Error, exMessage, new InvalidOperationException(exMessage), this));
					} else {
						dsNames.Add(ttSource.Name);
					}
				}
			}
			// validate report language
			ReportComponentValidation.AddExpressionWarning(Language, results, context, "InvalidReportExpression", new object[] { Language.Expression, Name, "Language" }, this);

			//Code classes
			foreach (CodeClass c in this.Classes) {
				results.AddRange(c.Validate(context));
			}

			foreach (EmbeddedImage image in this.EmbeddedImages) {
				results.AddRange(image.Validate(context));
			}
			// no two embedded stylesheets in report may have same name
			int duplicateEmbeddedStyleSheetCount = 0;
			foreach (EmbeddedStyleSheet style in EmbeddedStyleSheets) {
				results.AddRange(style.Validate(context));
				var embeddedStyleSheetName = style.Name;
				// Each stylesheet that shares its name with another adds to the count, for example
				// two named "A" count 2. All duplicates produce a single error entry.
				if (EmbeddedStyleSheets.FindAll(x => x.Name == embeddedStyleSheetName).Count > 1) {
					++duplicateEmbeddedStyleSheetCount;
				}
			}
			if (duplicateEmbeddedStyleSheetCount > 0) {
				string exMessage = AssemblyResources.Resources.DuplicateEmbeddedStyleSheetNames;
				results.Add(new ValidationEntry(Severity.Error, exMessage, this));
			}

			// Layer checks run last, so their entries come at the end of the result.
			results.AddRange(Layers.Validate(context));
			return (ValidationEntry[])results.ToArray(typeof(ValidationEntry));
		}

		private DataSource GetDataSourceByName(string name) {
			foreach (DataSource dataSource in DataSources) {
				// Matches ignoring case and returns the first match. Returns null when none
				// matches, including when there are no data sources.
				if (string.Compare(dataSource.Name, name, true) == 0) {
					return dataSource;
				}
			}
			return null;
		}

		internal string SerializationName {
			get { return DataElementNameDefault; }
		}
		
		/// <summary>
		/// The URI of a master report. Slave report cannot contain a MasterReport.
		/// </summary>
		public string MasterReport {
			get {
				// The master URI is stored as the custom property "MasterReport". Reading it
				// without that property gives the empty string.
				var prop = CustomProperties[MasterURIProperty];
				if (prop == null)
					return string.Empty;
				return EvaluateAsString(prop.Value);
			}
			set {
				// The old property is removed first. A null or empty value leaves no property
				// behind, which clears the master link.
				var prop = CustomProperties[MasterURIProperty];
				if (prop != null)
					CustomProperties.Remove(prop);
				if (!String.IsNullOrEmpty(value))
					CustomProperties.Add(new CustomPropertyDefinition(MasterURIProperty, ExpressionInfo.FromString(value)));
			}
		}

		/// <summary>
		/// Gets or sets a value that specifies whether the report is master.
		/// </summary>
		/// <value>
		/// true if the report is master; otherwise, false. The default is false.
		/// </value>
		public bool IsMaster {
			get {
				var prop = CustomProperties[IsMasterProperty];
				if (prop == null)
					return false;
				return EvaluateAsBool(prop.Value);
			}
			set {
				// Only true is stored. Setting false removes the property, and a missing property
				// reads as false.
				var prop = CustomProperties[IsMasterProperty];
				if (prop != null)
					CustomProperties.Remove(prop);
				if (value)
					CustomProperties.Add(new CustomPropertyDefinition(IsMasterProperty, ExpressionInfo.FromString(value.ToString())));
			}
		}

		/// <summary>
		/// An empty expression, or text that Convert.ToBoolean cannot parse, gives false instead of
		/// throwing. For example "True" and "false" parse, and "yes" gives false.
		/// </summary>
		private static bool EvaluateAsBool(ExpressionInfo expression) {
			if(expression.IsNullOrEmpty())
				return false;
			try {
				return Convert.ToBoolean((string)expression);
			} catch(InvalidCastException) {
				// s2487: according to documentation catch is expected here
			} catch(FormatException) {
			}
			return false;
		}

		private static string EvaluateAsString(ExpressionInfo expression) {
			if (expression.IsNullOrEmpty())
				return string.Empty;
			return expression.ToString();
		}
		/// <summary>
		/// URI of the style sheet used for rendering the report.
		/// </summary>
		public StringCollection Themes {
			get
			{
				return _themes ?? (_themes = new StringCollection());
			}
		}

		/// <summary>
		/// A theme that is currently used in the report.
		/// </summary>
		public string ThemeUri {
			get {
				// The theme in use is whichever theme is first in the list, or the empty string
				// when the list is empty.
				return Themes.Count > 0 ? Themes[0] : string.Empty;
			}
			set {
			// The search matches a stored theme equal to the value, and an empty value the first
			// theme. That entry is removed before the value is put first, so a theme in the list
			// moves to the front instead of appearing twice.
			int index = GetThemeIndex(value);
				if (index != -1) {
					Themes.RemoveAt(index);
				}
				Themes.Insert(0, value);
			}
		}

		private int GetThemeIndex(string theme) {
			return string.IsNullOrEmpty(theme) && Themes.Count > 0 ? 0 : Themes.IndexOf(theme);
		}

		private StyleSheetSource _styleSheetSource = StyleSheetSource.External;
		public StyleSheetSource StyleSheetSource {
			get {
				return _styleSheetSource;
			}
			set {
				_styleSheetSource = value;
			}
		}

		private ExpressionInfo _styleSheetValue = ExpressionInfo.EmptyString;
		public ExpressionInfo StyleSheetValue {
			get {
				return _styleSheetValue;
			}
			set {
				_styleSheetValue = value;
			}
		}

		/// <summary>
		/// Gets or sets the paper orientation for the report. This property is used to configure Ex Landscape support feature.
		/// </summary>
		/// <value>
		/// The default is <see cref="PaperOrientation.Portrait"/>.
		/// </value>
		/// <seealso cref="PaperOrientation"/>
		public PaperOrientation PaperOrientation {
			get {
				// A missing, empty or unparsable value gives Portrait. Names are parsed ignoring
				// case, so "landscape" is accepted.
				var prop = CustomProperties[PaperOrientationProperty];
				if (prop == null)
					return PaperOrientation.Portrait;
				var val = EvaluateAsString(prop.Value);
				if (string.IsNullOrEmpty(val))
					return PaperOrientation.Portrait;
				try {
					return (PaperOrientation)Enum.Parse(typeof(PaperOrientation), val, true);
				} catch(ArgumentException) {
					return PaperOrientation.Portrait;
				}
			}
			set {
				var prop = CustomProperties[PaperOrientationProperty];
				if (prop != null)
					CustomProperties.Remove(prop);
				// Setting always writes the property, even for Portrait, unlike IsMaster, which
				// removes its property for false.
				CustomProperties.Add(new CustomPropertyDefinition(PaperOrientationProperty, ExpressionInfo.Parse(value.ToString())));
			}
		}

		/// <summary>
		/// Gets or sets the data processing strategy applied while rendering the report.
		/// </summary>
		/// <value>
		/// One of the <see cref="PagesLayoutOrder"/> enumeration values. The default value is <see cref="PagesLayoutOrder.ZOrder"/>.
		/// </value>
		public PagesLayoutOrder LayoutOrder {
			get {
				// A value assigned in code takes precedence. Otherwise the "LayoutOrder" custom
				// property is read, with ZOrder as the fallback.
				return _layoutOrder ?? this.GetCustomProperty<PagesLayoutOrder>("LayoutOrder", PagesLayoutOrder.ZOrder);
			}
			set {
				_layoutOrder = value;
			}
		}
		/// <summary>
		/// Gets the type of the viewer which will be used to render this report.
		/// </summary>
		public ViewerType ViewerType {
			get {
				// No code here assigns _viewerType, so the value comes from the "ViewerType"
				// custom property, or Report when it is missing or unparsable.
				return _viewerType ?? this.GetCustomProperty("ViewerType", ViewerType.Report);
			}
		}

		/// <summary>
		/// Only enum types are supported. Other types throw NotSupportedException, which the
		/// ArgumentException handler does not catch. A missing, empty or unknown name returns the
		/// default.
		/// </summary>
		private TProperty GetCustomProperty<TProperty>(string propertyName, TProperty defaultValue) {
			var prop = CustomProperties[propertyName];
			if (prop == null)
				return defaultValue;
			var val = EvaluateAsString(prop.Value);
			if (string.IsNullOrEmpty(val))
				return defaultValue;
			try {
				var propertyType = typeof(TProperty);
				if (propertyType.IsEnum)
					return (TProperty)Enum.Parse(propertyType, val, true);
				throw new NotSupportedException("The custom property type is not supported.");
			} catch(ArgumentException) {
				return defaultValue;
			}
		}
		/// <summary>
		/// Gets collection of defined layers in the report.
		/// </summary>
		public LayerCollection Layers { get; private set; }
		/// <summary>
		/// Gets or sets the starting page number of the report.
		/// </summary>
		public int StartPageNumber {
			get; set;
		}

		private bool _isMerged;
		public bool IsMerged {
			get {
				return _isMerged;
			}
			set {
				_isMerged = value;
			}
		}
		private PagesLayoutOrder? _layoutOrder;
		private ViewerType? _viewerType;

		/// <summary>
		/// Gets if this report is Fixed Page
		/// </summary>
		public bool IsFixedPageReport {
			get {
				// A report is fixed-page when the first item of its body is a FixedPage, or when
				// it has exactly one section whose body starts with a FixedPage.
				return (Body != null && Body.ReportItems.Count > 0 && (Body.ReportItems[0] as FixedPage != null)) ||
					(ReportSections.Count==1 && ReportSections[0].Body.ReportItems.Count>0 && ReportSections[0].Body.ReportItems[0] is FixedPage);
			}
		}

		public LibrariesCollection Libraries { get; set; }
		public ReportPartsCollection ReportParts { get; set; }
	}
}
