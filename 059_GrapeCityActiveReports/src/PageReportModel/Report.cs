using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using GrapeCity.ActiveReports.PageReportModel.Validation;
using GrapeCity.ActiveReports.Rdl;
using GrapeCity.ActiveReports.Rdl.Tools;
using GrapeCity.ActiveReports.Rdl.Validation;
using GrapeCity.ActiveReports.Rdl.AssemblyResources;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.ActiveReports.Core.Rdl.Serializers;

namespace GrapeCity.ActiveReports.PageReportModel
{
	/// <summary>
	/// Represents a report definition, containing the data, layout, and processing instructions necessary to
	/// combine data with a layout.
	/// </summary>
	[ToolboxItem(false)]
	[DebuggerDisplay("Name = {Name}")]
	public sealed class Report : ReportComponent, IReportComponentContainer, IValidateable
	{
		#region Fields
		private string _name = "";
		private string _description = "";
		private string _author = "";
		private int _autoRefresh;
		private readonly DataSourceCollection _dataSources = new DataSourceCollection();
		private readonly DataSetCollection _dataSets = new DataSetCollection();
		private Body _body;

		private readonly ReportParameterCollection _reportParameters = new ReportParameterCollection();
		private Custom _custom = new Custom();
		private CustomPropertyDefinitionCollection _customProperties;
		private string _code = "";
		private Length _width;

		private PageHeaderFooter _pageHeader;
		private PageHeaderFooter _pageFooter;

		private Length _interactiveHeight;
		private Length _interactiveWidth;
		private Length _pageHeight;
		private Length _pageWidth;
		private Length _leftMargin;
		private Length _rightMargin;
		private Length _topMargin;
		private Length _bottomMargin;
		private readonly EmbeddedImageCollection _embeddedImages = new EmbeddedImageCollection();
		private readonly List<EmbeddedStyleSheet> _embeddedStyleSheets = new List<EmbeddedStyleSheet>();
		private ExpressionInfo _language = ExpressionInfo.EmptyString;
		private readonly StringCollection _codeModules = new StringCollection();
		private readonly CodeClassCollection _classes = new CodeClassCollection();
		private string _dataTransform = "";
		private string _dataSchema = "";

		private const string DataElementNameDefault = "Report";

		private string _dataElementName = DataElementNameDefault;
		private const DataElementStyle DataElementStyleDefault = DataElementStyle.AttributeNormal;

		private DataElementStyle _dataElementStyle =
			DataElementStyle.AttributeNormal;

		private readonly LocalizationResourceCollection _localizationResources = new LocalizationResourceCollection();

		private ExpressionInfoCollection _themes;

		private StyleSheetSource _styleSheetSource = StyleSheetSource.External;
		private ExpressionInfo _styleSheetValue = ExpressionInfo.EmptyString;

		private const string IsMasterProperty = "IsMaster";
		private const string MasterURIProperty = "MasterReport";
		private const string PaperOrientationProperty = "PaperOrientation";

		private PagesLayoutOrder? _layoutOrder;
		private ViewerType? _viewerType;
		#endregion

		/// <summary>
		/// Initializes a new instance of <see cref="Report"/>.
		/// </summary>
		public Report()
		{
			// The body is created here and parented to this report, so Body is non-null until a
			// caller sets it to null.
			_body = new Body() { Parent = this };
			DocumentMap = new DocumentMap();
			StartPageNumber = 1;
			Layers = new LayerCollection(this);
			ReportSections = new ReportSectionsCollection();
			// Only Add actions reparent sections; a Replace or Reset leaves the new items' Parent
			// untouched, and removed sections keep pointing at this report.
			ReportSections.CollectionChanged += (sender, args) =>
			{
				if (args.Action == NotifyCollectionChangedAction.Add)
				{
					foreach (ReportSection rs in args.NewItems.Cast<ReportSection>())
					{
						rs.Parent = this;
					}
				}
			};
		}

		/// <summary>
		/// Report Sections to be used in Extension Report
		/// </summary>
		public ReportSectionsCollection ReportSections { get; set; }

		#region Properties

		/// <summary>
		/// Report name.
		/// </summary>
		public string Name
		{
			get
			{
				return _name;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}

				_name = value;
			}
		}

		/// <summary>
		/// Textual description of the report.
		/// </summary>
		public string Description
		{
			get
			{
				return _description;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}

				_description = value;
			}
		}

		/// <summary>
		/// Author name
		/// </summary>
		public string Author
		{
			get { return _author; }
			set
			{
				if (value == null)
				{
					value = "";
				}

				_author = value;
			}
		}

		/// <summary>
		/// Default interval in seconds before the client should refresh the report.
		/// 0 - No refresh.
		/// </summary>
		[Browsable(false)]
		public int AutoRefresh
		{
			get
			{
				return _autoRefresh;
			}
			set
			{
				ValidationUtils.ValidateInteger(value);

				_autoRefresh = value;
			}
		}

		/// <summary>
		/// Report document map.
		/// </summary>
		public DocumentMap DocumentMap { get; set; }

		/// <summary>
		/// Connection information for a DataSet.
		/// </summary>
		public DataSourceCollection DataSources
		{
			get
			{
				return _dataSources;
			}
		}

		/// <summary>
		/// Data retrieval description for use in defining the report layout as well as a datapoint in transformations.
		/// </summary>
		public DataSetCollection DataSets
		{
			get
			{
				return _dataSets;
			}
		}

		/// <summary>
		/// Body of the report.
		/// </summary>
		public Body Body
		{
			get
			{
				return _body;
			}
			set
			{
				_body = value;
				if (_body != null)
				{
					_body.Parent = this;
				}
			}
		}

		/// <summary>
		/// Set of user parameters.
		/// </summary>
		public ReportParameterCollection ReportParameters
		{
			get
			{
				return _reportParameters;
			}
		}

		/// <summary>
		/// External application data.
		/// </summary>
		public Custom Custom
		{
			get
			{
				return _custom;
			}
			set
			{
				_custom = value;
			}
		}

		/// <summary>
		/// Additional user defined properties.
		/// </summary>
		public CustomPropertyDefinitionCollection CustomProperties
		{
			get
			{
				return _customProperties ?? (_customProperties = new CustomPropertyDefinitionCollection());
			}
		}

		/// <summary>
		/// Visual Basic .Net code containing Function, Sub, and Dim declarations.
		/// </summary>
		public string Code
		{
			get
			{
				return _code;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}

				_code = value;
			}
		}

		/// <summary>
		/// Report width. If specified, overrides the entire set of <see cref="Width"/> defined in all children of the report.
		/// </summary>
		public Length Width
		{
			get
			{
				return _width;
			}
			set
			{
				ValidationUtils.ValidateLength(value);

				_width = value;
			}
		}

		/// <summary>
		/// Define for later use with <see cref="PageHeaderFooter"/> and the ReportItem properties Visibility and Toggle.
		/// </summary>
		public PageHeaderFooter PageHeader
		{
			get
			{
				return _pageHeader;
			}
			set
			{
				_pageHeader = value;
				if (_pageHeader != null)
				{
					_pageHeader.Parent = this;
				}
			}
		}

		/// <summary>
		/// Define for later use with Page Header and the ReportItem properties Visibility and Toggle.
		/// </summary>
		public PageHeaderFooter PageFooter
		{
			get
			{
				return _pageFooter;
			}
			set
			{
				_pageFooter = value;
				if (_pageFooter != null)
				{
					_pageFooter.Parent = this;
				}
			}
		}

		/// <summary>
		///  Height of the defined page.
		/// </summary>
		public Length PageHeight
		{
			get
			{
				return _pageHeight;
			}
			set
			{
				// Page height is limited to the range from zero to 1000in; page width and the
				// margins are checked without these bounds.
				ValidationUtils.ValidateLength(value, Length.Zero, new Length("1000in"));

				_pageHeight = value;

				//Body.Height plays the role of PageHeight for fixed pages
				if (IsFixedPageReport)
				{
					Body.Height = value;
				}
			}
		}

		/// <summary>
		/// Width of the defined page.
		/// </summary>
		public Length PageWidth
		{
			get
			{
				return _pageWidth;
			}
			set
			{
				ValidationUtils.ValidateLength(value);

				_pageWidth = value;

				//Report.Width plays the role of PageWidth for fixed pages
				if (IsFixedPageReport)
				{
					// This goes through the Width setter, so the same length validation runs a
					// second time.
					Width = value;
				}
			}
		}

		/// <summary>
		/// Left margin of all pages in the report.
		/// </summary>
		public Length LeftMargin
		{
			get
			{
				return _leftMargin;
			}
			set
			{
				ValidationUtils.ValidateLength(value);

				_leftMargin = value;
			}
		}

		/// <summary>
		/// Right margin of all pages in the report.
		/// </summary>
		public Length RightMargin
		{
			get
			{
				return _rightMargin;
			}
			set
			{
				ValidationUtils.ValidateLength(value);

				_rightMargin = value;
			}
		}

		/// <summary>
		/// Top margin of all pages in the report.
		/// </summary>
		public Length TopMargin
		{
			get
			{
				return _topMargin;
			}
			set
			{
				ValidationUtils.ValidateLength(value);

				_topMargin = value;
			}
		}

		/// <summary>
		/// Bottom margin of all pages in the report.
		/// </summary>
		public Length BottomMargin
		{
			get
			{
				return _bottomMargin;
			}
			set
			{
				ValidationUtils.ValidateLength(value);

				_bottomMargin = value;
			}
		}

		/// <summary>
		/// Embedded images.
		/// </summary>
		public EmbeddedImageCollection EmbeddedImages
		{
			get
			{
				return _embeddedImages;
			}
		}

		/// <summary>
		/// List of embedded stylesheets.
		/// </summary>
		[Browsable(false)]
		public List<EmbeddedStyleSheet> EmbeddedStyleSheets
		{
			get { return _embeddedStyleSheets; }
		}

		/// <summary>
		/// Expression string defining the programming language used for code in report expressions as well as custom code.
		/// </summary>
		public ExpressionInfo Language
		{
			get
			{
				return _language;
			}
			set
			{
				_language = value;
			}
		}

		/// <summary>
		/// Additional assemblies used in Code.
		/// </summary>
		public StringCollection CodeModules
		{
			get
			{
				return _codeModules;
			}
		}

		/// <summary>
		/// Class instance declarations available for use in expressions.
		/// </summary>
		public CodeClassCollection Classes
		{
			get
			{
				return _classes;
			}
		}

		/// <summary>
		/// Specifies an optional data transform to apply to the retrieved report data.
		/// </summary>
		public string DataTransform
		{
			get
			{
				return _dataTransform;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}

				_dataTransform = value;
			}
		}

		/// <summary>
		/// Used to specify an optional data schema.
		/// </summary>
		public string DataSchema
		{
			get
			{
				return _dataSchema;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}

				_dataSchema = value;
			}
		}

		/// <summary>
		/// Name of the data element. Used for data transforms and XmlDataReport output.
		/// </summary>
		public string DataElementName
		{
			get
			{
				return _dataElementName;
			}
			set
			{
				if (value == null)
				{
					value = "";
				}

				_dataElementName = value;
			}
		}

		/// <summary>
		/// Whether to use attributes, elements, or expand element values for outputting the data fields.
		/// </summary>
		public DataElementStyle DataElementStyle
		{
			get
			{
				return _dataElementStyle;
			}
			set
			{
				ValidationUtils.ValidateEnum(value, typeof(DataElementStyle));

				_dataElementStyle = value;
			}
		}

		/// <summary>
		/// Height of the logical page of an interactive report, specified as a valid report size.
		/// </summary>
		public Length InteractiveHeight
		{
			get
			{
				// An undefined or invalid interactive height falls back to PageHeight, so the
				// getter can return a value that was never assigned here.
				if (_interactiveHeight.IsUndefined || !_interactiveHeight.IsValid)
				{
					return PageHeight;
				}

				return _interactiveHeight;
			}
			set
			{
				ValidationUtils.ValidateLength(value, allowUndefined: true);

				_interactiveHeight = value;
			}
		}

		/// <summary>
		///  Width of the logical page of an interactive report, specified as a valid report size.
		/// </summary>
		public Length InteractiveWidth
		{
			get
			{
				// An undefined or invalid interactive width falls back to PageWidth in the same
				// way.
				if (_interactiveWidth.IsUndefined || !_interactiveWidth.IsValid)
				{
					return PageWidth;
				}

				return _interactiveWidth;
			}
			set
			{
				ValidationUtils.ValidateLength(value, allowUndefined: true);

				_interactiveWidth = value;
			}
		}

		/// <summary>
		/// Collection of string resources,translated,for each of the languages for the specified culturesynthesized by the GrapeCity.ActiveReports.Document.IRPLCultureSynthesizer.
		/// </summary>
		public LocalizationResourceCollection LocalizationResources
		{
			get
			{
				return _localizationResources;
			}
		}

		/// <summary>
		/// Determines which properties collation is done by:
		/// Parameter if data sets collated by the report parameters specified.
		/// Page if each master page collates it's child pages.
		/// IndividualDataSet if each data set is collated independently, ie each data region will start on a new
		///  page and only that page set.
		///</summary>
		public CollateBy CollateBy { get; set; }

		/// <summary>
		/// Flag whether to consume whitespace in containers.
		/// </summary>
		public bool ConsumeContainerWhitespace { get; set; }

		internal bool ConsumeContainerWhitespaceDefaultValue;

		public ReportSlicersCollection ReportSlicers { get; internal set; } = new ReportSlicersCollection();

		/// <summary>
		/// Report components: body, pageheader and pagefooter.
		/// </summary>
		public ReportComponentCollection Components
		{
			get
			{
				// Without report sections, the header, body and footer are listed in that order. A
				// part is included only if it has a parent or holds at least one item.
				if (ReportSections.Count == 0)
				{
					var components = new ArrayList();

					if (_pageHeader != null)
					{
						if ((_pageHeader.Parent != null) || (_pageHeader.ReportItems.Count > 0))
						{
							components.Add(_pageHeader);
						}
					}

					if (_body != null)
					{
						if ((_body.Parent != null) || (_body.ReportItems.Count > 0))
						{
							components.Add(_body);
						}
					}

					if (_pageFooter != null)
					{
						if ((_pageFooter.Parent != null) || (_pageFooter.ReportItems.Count > 0))
						{
							components.Add(_pageFooter);
						}
					}

					return new ReportComponentCollection(
						(IReportComponent[])components.ToArray(typeof(IReportComponent))
					);
				}

				// With sections present, only the sections are returned, and the report's own
				// body, header and footer are ignored.
				return new ReportComponentCollection(ReportSections.Cast<IReportComponent>().ToArray());
			}
		}
		/// <summary>
		/// A report is always the root: the getter returns null and the setter discards the value.
		/// </summary>
		public override IReportComponentContainer Parent
		{
			get
			{
				return null;
			}
			set
			{
			}
		}
		#endregion

		#region Validation

		/// <summary>
		/// Validate the Report.
		/// </summary>
		/// <param name="context">Validation context.</param>
		/// <returns>Array of errors (empty if no errors found).</returns>
		public ValidationEntry[] Validate(ValidationContext context)
		{
			if (context == null)
			{
				throw new ArgumentNullException("context");
			}

			// The "Parameters" key must be added once and then overwritten, because Add on an
			// existing key can throw.
			bool isParameterKeysAdded = false;
			ArrayList results = new ArrayList();

			//Validate Report Sections
			if (ReportSections.Count > 0)
			{
				foreach (ReportSection rs in ReportSections)
				{
					ValidationEntry[] reportSectionResults = rs.Validate(context);
					if (reportSectionResults.Length != 0)
					{
						results.AddRange(reportSectionResults);
					}
				}
			}
			// Validation specific to a non-extension report
			else
			{
				if (Body == null)
				{
					ValidationReportException vre = ValidationReportException.MissingRequiredElement(DataElementNameDefault, "Body");
					results.Add(new ValidationEntry(Severity.Error, vre.Message, vre, this));
				}
			}

			// Validate ReportParameters
			ParameterCollection pc = ParameterCollectionExtensions.Sort(ReportParameters);

			// Loop through our sorted table, as it gives us dependency order based on defaultvalue
			//  expressions and prompt expressions.
			StringCollection paramKeys = new StringCollection();
			foreach (ReportParameter rp in pc.Keys)
			{
				// Does the parameters name already exist? Starting in 2010 these must be unique
				if (paramKeys.Contains(rp.Name))
				{
					// Parameter '{0}' cannot be used because a parameter with the same name already exists.
					string s = string.Format(Resources.Report_ValidationError_2007_ParameterNameMustBeUnique, rp.Name);
					results.Add(new ValidationEntry(Severity.Error, s,
						new InvalidOperationException(s), this));
				}

				if (!string.IsNullOrEmpty(rp.Name))
				{
					paramKeys.Add(rp.Name);
				}

				// Add knowledge about all the parameters in use so far ...
				if (isParameterKeysAdded == false)
				{
					context.ContextualInformation.Add("Parameters", paramKeys);
					isParameterKeysAdded = true;
				}
				else
				{
					context.ContextualInformation["Parameters"] = paramKeys;
				}

				// Validate the parameter
				results.AddRange(rp.Validate(context));
			}
			// The parameter list is removed here, so code after the loop cannot see it.
			context.ContextualInformation.Remove("Parameters"); // free up some memory

			// Validate DataSets
			StringCollection dataSetNames = new StringCollection();
			foreach (DataSet ds in DataSets)
			{
				// prepare DataSetNames collection
				dataSetNames.Add(ds.Name);

				if (ds.Query != null)
				{
					// The lookup may give null when no data source matches, and null is still
					// stored under the key.
					context.ContextualInformation.Add("DataSource", GetDataSourceByName(ds.Query.DataSourceName));
				}
				if(!string.IsNullOrEmpty(ds.Name))
				{
					context.ContextualInformation.Add("DataSet", ds.Name);
				}
				results.AddRange(ds.Validate(context));
				// Both keys are removed after every data set, so Add on the next data set does not
				// meet a key that already exists.
				if (context.ContextualInformation.Contains("DataSource"))
				{
					context.ContextualInformation.Remove("DataSource");
				}
				if (context.ContextualInformation.Contains("DataSet"))
				{
					context.ContextualInformation.Remove("DataSet");
				}
				// Empty data set names skip the naming-rule check, but they are still added to
				// DataSetNames.
				if (ds.Name.Length > 0 && !context.NameValidator.ValidateName(ds.Name, NameType.DataSet))
				{
					string s = string.Format(Resources.Validation_ValidationError_NotValidReportItemName, ds.Name);
					results.Add(new ValidationEntry(
						Severity.Error, s, new InvalidOperationException(s), this));
				}
			}
			// DataSetNames and MultipleDataSets stay in the context after this method, unlike the
			// parameter and data source keys, for later validators to read.
			if (context.ContextualInformation.Contains("DataSetNames"))
			{
				context.ContextualInformation["DataSetNames"] = dataSetNames;
			}
			else
			{
				context.ContextualInformation.Add("DataSetNames", dataSetNames);
			}

			// Provide information as to whether this report defines more than one data set
			if (context.ContextualInformation.Contains("MultipleDataSets"))
			{
				context.ContextualInformation["MultipleDataSets"] = (DataSets.Count > 1);
			}
			else
			{
				context.ContextualInformation.Add("MultipleDataSets", (DataSets.Count > 1));
			}

			// Validate DataSources
			StringCollection dataSourceNames = new StringCollection();
			foreach (DataSource ds in DataSources)
			{
				// validate the DataSource
				results.AddRange(ds.Validate(context));

				// Verify that all names are distinct
				if (ds.Name.Length == 0)
				{
					continue;
				}

				if (dataSourceNames.Contains(ds.Name))
				{
					string s = string.Format(Resources.Report_ValidationError_2005_ConnectionNamesMustBeUnique, ds.Name);
					results.Add(new ValidationEntry(Severity.Error, s,
						new InvalidOperationException(s), this));
				}
				else
				{
					dataSourceNames.Add(ds.Name);
				}
			}

			ExpressionValidator.ValidateExpression(Language, results, context, "InvalidReportExpression", new object[] { Language.Expression, Name, "Language" }, this);
			// Validate CodeClasses
			foreach (CodeClass cc in Classes)
			{
				results.AddRange(cc.Validate(context));
			}

			// Validate EmbeddedImages
			foreach (EmbeddedImage ei in EmbeddedImages)
			{
				results.AddRange(ei.Validate(context));
			}

			//Validate Embedded Style Sheets
			var embeddedStyleSheetDuplicates = 0;

			foreach (EmbeddedStyleSheet embeddedStyleSheet in EmbeddedStyleSheets)
			{
				results.AddRange(embeddedStyleSheet.Validate(context));

				var embeddedStyleSheetName = embeddedStyleSheet.Name;
				// Each sheet searches the whole list, so the cost grows with the square of the
				// count. Two sheets with the same name give a count of 2, yet only one error is
				// reported whatever the count.
				var duplicateEmbeddedStyleSheets =
					EmbeddedStyleSheets.FindAll(delegate(EmbeddedStyleSheet x) { return x.Name == embeddedStyleSheetName; });

				if (duplicateEmbeddedStyleSheets.Count > 1)
				{
					embeddedStyleSheetDuplicates++;
				}
			}
			if (embeddedStyleSheetDuplicates > 0)
			{
				var s = Resources.Report_ValidationError_EmbeddedStyleSheetNames_MustBeUnique;
				results.Add(new ValidationEntry(Severity.Error, s, this));
			}

			// Validate Layers
			results.AddRange(Layers.Validate(context));

			return (ValidationEntry[])results.ToArray(typeof(ValidationEntry));
		}

		private DataSource GetDataSourceByName(string name)
		{
			foreach (DataSource ds in DataSources)
			{
				// The data source is matched by name ignoring case, while the uniqueness check
				// above compares names exactly.
				if (String.Compare(ds.Name, name, true) == 0)
				{
					return ds;
				}
			}
			return null;
		}
		#endregion

		/// <summary>
		/// Gets or sets the path to master report.
		/// For details see <see cref="MasterReport"/> overview.
		/// If there are conditions on the report and some of them evaluates to false the main report layout is rendered.
		/// </summary>
		public string MasterReport
		{
			get
			{
				var sourceReport = CustomProperties[MasterURIProperty];
				if (sourceReport == null)
				{
					return string.Empty;
				}
				return EvaluateAsString(sourceReport.Value);
			}
			set
			{
				// Any existing entry is removed first, so at most one entry per key remains; a
				// null or empty value only clears it.
				var sourceReport = CustomProperties[MasterURIProperty];
				if (sourceReport != null)
				{
					CustomProperties.Remove(sourceReport);
				}
				if (!string.IsNullOrEmpty(value))
				{
					CustomProperties.Add(new CustomPropertyDefinition(MasterURIProperty, ExpressionInfo.FromString(value)));
				}
			}
		}

		/// <summary>
		/// Gets or sets whether this report should be used as a source of report pages for other reports.
		/// Property value is stored as a custom property of the report: docs:IsMaster.
		/// </summary>
		public bool IsMaster
		{
			get
			{
				var isMaster = CustomProperties[IsMasterProperty];
				if (isMaster == null)
				{
					return false;
				}
				return EvaluateAsBool(isMaster.Value);
			}
			set
			{
				var isMaster = CustomProperties[IsMasterProperty];
				if (isMaster != null)
				{
					CustomProperties.Remove(isMaster);
				}
				// False is stored by removing the entry, and a missing entry reads back as false.
				if (value)
				{
					CustomProperties.Add(new CustomPropertyDefinition(IsMasterProperty, ExpressionInfo.FromString(value.ToString())));
				}
			}
		}

		#region Helpers
		private static bool EvaluateAsBool(ExpressionInfo expression)
		{
			if (expression.IsNullOrEmpty())
			{
				return false;
			}
			try
			{
				// Text that is not "true" or "false" makes Convert.ToBoolean throw
				// FormatException, which is treated as false.
				return Convert.ToBoolean((string)expression);
			}
			catch (InvalidCastException)
			{
			}
			catch (FormatException)
			{
			}
			return false;
		}

		private static string EvaluateAsString(ExpressionInfo expression)
		{
			if (expression.IsNullOrEmpty())
			{
				return string.Empty;
			}
			return expression.ToString();
		}
		#endregion

		#region Themes support
		/// <summary>
		/// Gets the list of themes where the last added theme has the highest priority.
		/// </summary>
		public ExpressionInfoCollection Themes { get => _themes ?? (_themes = new ExpressionInfoCollection()); }

		/// <summary>
		/// Theme to be used for your report.
		/// </summary>
		[Obsolete("Use Themes instead.")]
		public ExpressionInfo ThemeUri
		{
			// The obsolete single theme maps onto the first entry, which is the lowest priority in
			// Themes.
			get => Themes.Any() ? Themes[0] : ExpressionInfo.EmptyString;
			set
			{
				// Matching uses substring containment, so a short value can match and remove a
				// longer, different theme.
				int index = GetThemeIndex((string)value);
				if (index != -1)
				{
					Themes.RemoveAt(index);
				}
				Themes.Insert(0, value);
			}
		}

		private int GetThemeIndex(string theme)
		{
			ExpressionInfo matchedTheme =
				Themes.FirstOrDefault(reportTheme => reportTheme.Expression.Contains(theme));
			// A theme whose expression is empty is treated as not found.
			return string.IsNullOrEmpty((string)matchedTheme) ? -1 : Themes.IndexOf(matchedTheme);
		}

		public StyleSheetSource StyleSheetSource
		{
			get => _styleSheetSource;
			set => _styleSheetSource = value;
		}

		public ExpressionInfo StyleSheetValue
		{
			get => _styleSheetValue;
			set => _styleSheetValue = value;
		}
		#endregion

		#region PBI Extensions
		/// <summary>
		/// Paper orientation of report pages.
		/// </summary>
		public PaperOrientation PaperOrientation
		{
			get
			{
				var paperOrientationCustomProperty = CustomProperties[PaperOrientationProperty];
				if (paperOrientationCustomProperty == null)
				{
					return PaperOrientation.Portrait;
				}
				var value = EvaluateAsString(paperOrientationCustomProperty.Value);
				if (string.IsNullOrEmpty(value))
				{
					return PaperOrientation.Portrait;
				}
				try
				{
					// The name is parsed ignoring case; an unknown or malformed value falls back
					// to Portrait rather than throwing.
					return (PaperOrientation) Enum.Parse(typeof(PaperOrientation), value, true);
				}
				catch (ArgumentException)
				{
					return PaperOrientation.Portrait;
				}
			}
			set
			{
				var paperOrientationCustomProperty = CustomProperties[PaperOrientationProperty];
				if (paperOrientationCustomProperty != null)
				{
					CustomProperties.Remove(paperOrientationCustomProperty);
				}
				// Unlike IsMaster, every value is written, so even Portrait leaves an entry
				// behind.
				CustomProperties.Add(new CustomPropertyDefinition(PaperOrientationProperty, ExpressionInfo.FromString(value.ToString())));
			}
		}

		public PagesLayoutOrder LayoutOrder
		{
			// A value set directly takes precedence over the custom property; with neither, the
			// default is ZOrder.
			get => _layoutOrder ?? GetCustomProperty(nameof(LayoutOrder), PagesLayoutOrder.ZOrder);
			set => _layoutOrder = value;
		}

		public ViewerType ViewerType
		{
			get => _viewerType ?? GetCustomProperty(nameof(ViewerType), GrapeCity.ActiveReports.PageReportModel.ViewerType.Report);
		}

		private TProperty GetCustomProperty<TProperty>(string propertyName, TProperty defaultValue)
		{
			var customPropertyDefinition = CustomProperties[propertyName];
			if (customPropertyDefinition == null)
			{
				return defaultValue;
			}

			var strValue = EvaluateAsString(customPropertyDefinition.Value);
			if (string.IsNullOrEmpty(strValue))
			{
				return defaultValue;
			}

			try
			{
				var type = typeof(TProperty);
				if (type.IsEnum)
				{
					return (TProperty)Enum.Parse(type, strValue, ignoreCase: true);
				}

				// NotSupportedException is not an ArgumentException, so any type other than an
				// enum throws to the caller instead of returning the default.
				throw new NotSupportedException("The custom property type is not supported.");
			}
			catch (ArgumentException)
			{
				return defaultValue;
			}
		}

		public LayerCollection Layers { get; private set; }

		/// <summary>
		/// Gets or sets the number of the first page.
		/// </summary>
		public int StartPageNumber { get; set; }

		/// <summary>
		/// Gets or sets whether a merged report is a child report or a master report.
		/// </summary>
		public bool IsMerged
		{
			get
			{
				return _isMerged;
			}

			set
			{
				_isMerged = value;
			}
		}

		private bool _isMerged;

		/// <summary>
		/// Gets whether the report is a fixed page report.
		/// </summary>
		public bool IsFixedPageReport
		{
			get
			{
				// This reads true only when the first item of the body, or of the one section, is
				// a FixedPage. With two or more sections it is always false.
				return (Body != null && Body.ReportItems.Count > 0 && Body.ReportItems[0] is FixedPage)
					|| (ReportSections.Count == 1 && ReportSections[0].Body.ReportItems.Count > 0 && ReportSections[0].Body.ReportItems[0] is FixedPage);
			}
		}
		public LibrariesCollection Libraries { get; set; }
		public ReportPartsCollection ReportParts { get; set; }
		#endregion

	}
}
