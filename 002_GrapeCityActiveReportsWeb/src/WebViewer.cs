using System;
using System.Collections.Generic;
using System.Reflection;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text.Json;
using GrapeCity.ActiveReports.Web.ExportOptions;
using GrapeCity.ActiveReports.Web.Internal;
using GrapeCity.Licenses.Web;
using Microsoft.Win32;
using System.Drawing.Design;

namespace GrapeCity.ActiveReports.Web
{
	/// <summary>
	/// Web server control for rendering and viewing active reports on the web.
	/// </summary>
	[ToolboxData("<{0}:WebViewer width=345 height=46 runat=server></{0}:WebViewer>")]
	[Designer("GrapeCity.ActiveReports.Web.Design.WebViewerDesigner, SOLDENIX.ActiveReports.Web.Design")]
	[ParseChildren(true)]
	[LocalizedDescription("Properties_WebViewer")]
	[ToolboxBitmap("GrapeCity.ActiveReports.WebResources.WebViewer.bmp")]
	[LicenseProvider(typeof(GrapeCity.Licenses.Web.ActiveReportsWebFormsViewerLicenseProvider))]
	public class WebViewer : WebControl
	{
		private const Exports DefaultExports = Exports.Pdf | Exports.Xls | Exports.Xlsx | Exports.Rtf | Exports.Tiff | Exports.Txt | Exports.Mht | Exports.Csv | Exports.Json | Exports.Docx | Exports.Doc | Exports.Xml;

		private string _reportName;
		private object _report;
		private string _webViewerId;
		private ReportResolver _reportResolver;
		private string _localeUri;

		/// <summary>
		/// Do not change WebViewerPostfix without changing it in webviewer.handlers.js
		/// </summary>
		private const string WebViewerPostfix = "ArWebViewerDiv_";

		private static string bkgndSrcRegexp = @"/background-image\:(\s*)url(?!(\((?:\""|\')data:))\((?:\""|\')(.+?)(?:\""|\')\)/g";
		private static string imgSrcRegexp = @"/\ssrc=(?:(?:'(?!data)(?!\/)([^']*)')|(?:""(?!data)(?!\/)([^ ""]*)""))/g";

		/// <summary>
		/// Checks if report should be automatically executed with default params.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[DefaultValue(true)]
	    [NotifyParentProperty(true)]
	    public bool AutoExecuteWithDefaultParams { get; set; } = true;
		
		private bool _isLicensed;

		static WebViewer()
		{
			LocalizedResourceManager.InjectTo(typeof(Resources));
		}

		/// <summary>
		/// Creates a new instance of <see cref="WebViewer"/>.
		/// </summary>
		public WebViewer()
		{
			AvailableExports = Exports.Pdf | Exports.Xls | Exports.Xlsx | Exports.Rtf | Exports.Tiff | Exports.Txt | Exports.Mht | Exports.Csv | Exports.Json | Exports.Docx | Exports.Doc | Exports.Xml;
			PdfExportOptions = new PdfExportOptions();
			ReportService = new ReportService();
			DefaultExportSettings = new DefaultExportSettings();
		    Animation = new AnimationOptions();
			PageView = new PageViewOptions();
            ReportItemsStyles = new ReportItemsStyles();
			ValidateLicense();
		}

        /// <summary>
        /// Gets the page view options.
        /// </summary>
        [Browsable(true)]
        [LocalizedCategory("Categories_WebViewer")]
        [LocalizedDescription("Properties_PageView")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [NotifyParentProperty(true)]
        public PageViewOptions PageView { get; }

        /// <summary>
        /// Gets the animation options.
        /// </summary>
        [Browsable(true)]
        [LocalizedCategory("Categories_WebViewer")]
        [LocalizedDescription("Properties_AnimationOptions")]
        [PersistenceMode(PersistenceMode.InnerProperty)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [NotifyParentProperty(true)]
        public AnimationOptions Animation { get; }

		
		/// <summary>
		/// Pdf-specific options used by Acrobat viewer.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_PdfExportOptions")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		public PdfExportOptions PdfExportOptions { get; }

		/// <summary>
		/// Gets or sets whether WebViewer should render as continuous or paged report.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_DisplayMode")]
		[DefaultValue(Web.DisplayMode.Single)]
		public DisplayMode DisplayMode { get; set; }

		/// <summary>
		/// Gets or sets whether the viewer uses an automatic background color.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_AutoBackgroundColor")]
		[DefaultValue(false)]
		public bool AutoBackgroundColor { get; set; }

		/// <summary>
		/// Gets or sets the parameters for the web-base viewer to send a report-generation request to its service.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_ReportService")]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[PersistenceMode(PersistenceMode.Attribute)]
		public ReportService ReportService { get; set; }


        /// <summary>
        /// Gets or sets the parameters for the web-base viewer to use custom styles for report variables.
        /// </summary>
        [Browsable(true)]
        [LocalizedCategory("Categories_WebViewer")]
        [LocalizedDescription("Properties_ReportItemsStyles")]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        [PersistenceMode(PersistenceMode.Attribute)]
        public ReportItemsStyles ReportItemsStyles { get; set; }


        /// <summary>
        /// Gets or sets the location of the parameters panel in web-based viewer UI.
        /// </summary>
        [Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_ParametersPanel_Location")]
		[DefaultValue(ParametersPanelLocation.Default)]
	    [NotifyParentProperty(true)]
	    public ParametersPanelLocation ParametersPanelLocation { get; set; }

		/// <summary>
		/// Gets or sets whether the parameters panel in web-based viewer UI should be opened/closed initially.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_ParametersPanel_Open")]
		[DefaultValue(ParametersPanelOpen.Auto)]
	    [NotifyParentProperty(true)]
	    public ParametersPanelOpen ParametersPanelOpen { get; set; }

		/// <summary>
		///Sets the initial zoom mode of the viewer.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_InitialZoom_Mode")]
		[DefaultValue(null)]
		[NotifyParentProperty(true)]
		public ZoomMode? InitialZoomMode { get; set; }

		/// <summary>
		/// Sets the initial zoom percentage.
		/// If value is set, <see cref="InitialZoomMode"/> takes no effect.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_InitialZoom_Percentage")]
		[DefaultValue(null)]
		[NotifyParentProperty(true)]
		public int? InitialZoomPercentage { get; set; }

		/// <summary>
		/// Gets or sets the name of the viewing report.
		/// </summary>
		[Browsable(true)]
        [TypeConverter("GrapeCity.ActiveReports.Web.Design.WebReportObjectConverter, SOLDENIX.ActiveReports.Web.Design")]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_Report")]
		public string ReportName
		{
			get
			{
				return _reportName;
			}
			set
			{
				_report = null;
				_reportResolver = null;
				_reportName = value;
			}
		}

        /// <summary>
        /// Gets or sets the viewing report.
        /// </summary>
        [Browsable(false)]
        [LocalizedCategory("Categories_WebViewer")]
        [LocalizedDescription("Properties_Report")]
        public object Report
        {
            get
            {
                return _report;
            }
            set
            {
                _reportName = null;
                _reportResolver = null;
                _report = value;
            }
        }
        
		/// <summary>
		/// Sets a default location of report files.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_ReportsFolder")]
		public string ReportsFolder { get; set; }

		/// <summary>
		/// Gets or sets <see cref="ViewerType"/> to use.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_ViewerType")]
		[DefaultValue(ViewerType.HtmlViewer)]
		public ViewerType ViewerType { get; set; }

		/// <summary>
		/// Gets or sets rendering mode.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_RenderMode")]
		[DefaultValue(RenderMode.Paginated)]
		public RenderMode RenderMode { get; set; }

		/// <summary>
		/// Gets or sets rendering format.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_RenderFormat")]
		[DefaultValue(RenderFormat.Auto)]
		public RenderFormat RenderFormat { get; set; }

		/// <summary>
		/// Gets or sets available exports to use in UI.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_AvailableExports")]
		[Editor(typeof(EnumValueEditor), typeof(UITypeEditor))]
		public Exports AvailableExports { get; set; }

		/// <summary>
		/// Gets or sets default export settings to use while exporting a report.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_DefaultExportSettings")]
		[PersistenceMode(PersistenceMode.InnerProperty)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		[NotifyParentProperty(true)]
		public DefaultExportSettings DefaultExportSettings { get; set; }

		/// <summary>
		/// Gets or sets URI to locale json data.
		/// </summary>
		[Browsable(true)]
		[LocalizedCategory("Categories_WebViewer")]
		[LocalizedDescription("Properties_LocaleURI")]
		public string LocalizationJson
		{
			get
			{
				return _localeUri;
			}
			set
			{
				if(string.IsNullOrEmpty(value))
				{
					_localeUri = null;
					LocaleData = null;
					return;
				}

				if(value.TrimStart().StartsWith("{"))
				{
					LocaleData = JsonDocument.Parse(value).RootElement.Clone();
					return;
				}

				if(_localeUri == value) { return; }
				_localeUri = value;

				JsonResolver resolver = null;

				try
				{
					ResolverFactory.TryCreateJsonResolver(this, _localeUri, out resolver);
				}
				catch(Exception ex)
				{
					if(!this.DesignMode)
						throw new ViewerOperationException(string.Format(Resources.LocalizationNotAvailable, _localeUri), ex);
				}

				if(resolver != null)
				{
					try
					{
						LocaleData = resolver.ResolveJson();
					}
					catch(Exception ex)
					{
						if(!this.DesignMode)
							throw new ViewerOperationException(string.Format(Resources.LocalizationNotAvailable, _localeUri), ex);
					}
				}
			}
		}

		private static JsonElement? LocaleData 
		{
			get => ((LocalizedResourceManager)Resources.ResourceManager).LocalizationData;
			set => ((LocalizedResourceManager)Resources.ResourceManager).LocalizationData = value;
		}

		private string DisposeScript
		{
			get
			{
				return
@"
window.onbeforeunload = function() {
	if (window.hasOwnProperty('viewers')) {
		window.viewers.forEach(function(value, key) {
			var viewerId = value.id;
			var rawViewer = window['_' + viewerId];
			if (rawViewer) {
				rawViewer.destroy();
				try {
					if (!navigator.sendBeacon) {
						navigator.sendBeacon = function(url, data){
							return window.fetch(url, {method: 'POST', body: data, credentials: 'include'});
						};
					}
					var url = window.location.origin;
					navigator.sendBeacon(url + '/api/reporting/windows/' + viewerId + '/removeViewer', '');
				} catch (e) {
					const controlDiv = document.getElementById(viewerId);
					if (controlDiv) {
						controlDiv.innerHTML = e.message || 'Error';
					}
				}
			}	
		});
	}
};";
			}
		}

		private string GenerateWebViewerUniqueId()
		{
			string controlid = UniqueID;
			if (!string.IsNullOrEmpty(this.Page?.MasterPageFile))
			{
				controlid = controlid.Replace('$', '_');
			}
			return controlid + "_" + Guid.NewGuid().ToString("N");
		}

		/// <summary>
		/// Prepares the control for rendering.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			_webViewerId = WebViewerPostfix + GenerateWebViewerUniqueId();

			object oldReference;
			ReportRegistry.Instance.Reports.TryRemove(_webViewerId, out oldReference);
			ReportResolver oldResolver;
			ReportRegistry.Instance.Resolvers.TryRemove(_webViewerId, out oldResolver);

			if (Report != null)
			{
				ReportRegistry.Instance.Reports.TryAdd(_webViewerId, Report);
			}
			else if (!string.IsNullOrEmpty(ReportName))
			{
				if (_reportResolver == null)
				{
					if (ResolverFactory.TryCreateReportResolver(this, out _reportResolver))
					{
						ReportRegistry.Instance.Resolvers.TryAdd(_webViewerId, _reportResolver);
					}
				}
				else
				{
					ReportRegistry.Instance.Resolvers.TryAdd(_webViewerId, _reportResolver);
				}
			}
			
			base.OnPreRender(e);
			if (this.ViewerType != ViewerType.RawHtml)
			{
				ViewerScriptRegistration.RegisterJsViewer(this.Page, this.ViewerType, (Animation.LoadChart?.Enabled ?? false) ||
				                                                            (Animation.HoverChart != null && Animation.HoverChart.Enabled));
			}
		}

		/// <summary>
		/// Draws the contents of this server control to the specified <see cref="HtmlTextWriter"/> for rendering viewer on the client side.
		/// </summary>
		protected override void RenderChildren(HtmlTextWriter writer)
		{
			if (this.ViewerType == Web.ViewerType.AcrobatReader && PdfExportOptions.OnlyForPrint)
			{
				writer.RenderBeginTag(HtmlTextWriterTag.Script);
				writer.Write(GetPrintScript());
				writer.RenderEndTag();
				return;
			}

			writer.AddAttribute("id", _webViewerId);
			writer.AddAttribute("style", "width:100%;height:100%");
			writer.RenderBeginTag(HtmlTextWriterTag.Div);
			writer.Write(Resources.Rendering);
			writer.RenderEndTag();

			writer.RenderBeginTag(HtmlTextWriterTag.Script);
			switch (this.ViewerType)
			{
				case Web.ViewerType.HtmlViewer:
					writer.Write(GetJsViewerCreationScript(_webViewerId));
					break;
				case Web.ViewerType.RawHtml:
					if (_licenseError != null) 
						throw _licenseError;
					writer.Write(GetRawViewerCreationScript(_webViewerId));
					break;
				case Web.ViewerType.AcrobatReader:
					if (_licenseError != null)
						throw _licenseError;
					writer.Write(GetPdfViewerCreationScript(_webViewerId));
					break;
			}
			writer.RenderEndTag();

			base.RenderChildren(writer);
		}

		private string GetJsViewerCreationScript(string webViewerId)
		{
			string JsViewerCreationScript = $@"
window._{webViewerId} = GrapeCity.ActiveReports.JSViewer.create({{
	element: '#{webViewerId}', 
	reportID: '{GetReportName()}',
	displayMode : '{DisplayMode}',
	renderMode : '{RenderMode}',
	renderFormat : '{RenderFormat.ToString().ToLowerInvariant()}',
	autoBackgroundColor : {AutoBackgroundColor.ToString().ToLower()},
	{GetParametersPanelProp()}
	autoExecuteWithDefaultParams: {AutoExecuteWithDefaultParams.ToString().ToLower()},
	{GetAvailableExportsProp()}
	{GetJsonReportingServiceProp()}
	{GetDefaultExportSettingsProp()}
	{GetLocaleDataProp()}
	{GetInitialZoomModeProp()}
	{GetCustomCssStylesProp()}
	{string.Join(",", new string[] {GetPageViewProps(), GetAnimationProp()})}
}});";


			string GetWebViewerFunctionScript = @"
		window.GetWebViewer = function (id) {
			if (window.viewers.has(id))
			{
				var viewer = window.viewers.get(id);
				return viewer.viewModel;
			}
			return null;
		}";

			string mapScript = $@"
if ('{_webViewerId}') {{
	if (!window.viewers) {{
		window.viewers = new Map();

		{GetWebViewerFunctionScript}
	}}
	
	class ViewerDescriptor {{
	  constructor(id, viewModel) {{
	    this.id = id;
	    this.viewModel = viewModel;
	  }}
	}}

	var viewerId = '{WebViewerPostfix + UniqueID}';
	var viewerDescriptor = new ViewerDescriptor('{webViewerId}', window._{webViewerId});
	window.viewers.set(viewerId, viewerDescriptor);
}}";
			return JsViewerCreationScript + mapScript + DisposeScript;
		}

		private string GetPageViewProps()
		{
		    string alignString, viewModeString;
            switch (PageView.HorizontalAlignment)
            {
                case PageHorizontalAlignment.Left:
                alignString = "left";
                break;
                case PageHorizontalAlignment.Right:
                alignString = "right";
                break;
                default:
                alignString = "center";
                break;
            }

			viewModeString = PageView.ViewMode == PageViewMode.NoPaper ? "noPaper" : "standard";

            return $@"pageView: {{horizontalAlignment:""{alignString}"", viewMode: ""{viewModeString}""}}";

		}

		private string GetAnimationProp()
		{
			bool isLC = Animation.LoadChart?.Enabled ?? false;
			bool isHC = Animation.HoverChart?.Enabled ?? false;
			bool isHT = Animation.HoverTable?.Enabled ?? false;
			if (!isLC && !isHC && !isHT)
			{
				return string.Empty;
			}
			var criteria = new List<string>(3);
			if (isLC)
			{
				criteria.Add(@"loadChart:{enabled:true}");
			}
			if (isHC)
			{
				criteria.Add(@"hoverChart:{enabled:true}");
			}
			if (isHT)
			{
				criteria.Add($@"hoverTable:{{enabled:true, textColor:""{System.Drawing.ColorTranslator.ToHtml(Animation.HoverTable.TextColor)}"", backgroundColor: ""{System.Drawing.ColorTranslator.ToHtml(Animation.HoverTable.BackgroundColor)}""}}");
            }
			return $@"animation: {{{string.Join(",", criteria)}}}";
		}

		private string GetAvailableExportsProp()
		{
			string exports = string.Empty;
			if (AvailableExports == Exports.None)
			{
				exports = "''";
			}
			else if (!AvailableExports.HasFlag(DefaultExports))
			{
				exports = string.Join(",", Enum.GetValues(typeof(Exports)).Cast<Exports>().Where(x => AvailableExports.HasFlag(x) && x != Exports.None).Select(x=> $"'{x}'"));
			}
			else if (AvailableExports.HasFlag(Exports.All))
			{
				exports = string.Join(",", Enum.GetValues(typeof(Exports)).Cast<Exports>().Where(x => x!=Exports.All && x != Exports.None).Select(x => $"'{x}'"));
			}

			return !string.IsNullOrEmpty(exports) ? $"availableExports: [{exports}]," : string.Empty;
		}

		private string GetDefaultExportSettingsProp()
		{
			string settings = this.DefaultExportSettings?.ToJson();
			return !string.IsNullOrEmpty(settings) ? $"defaultExportSettings: {settings}," : string.Empty;
		}

		private string GetLocaleDataProp()
        {
            string SerializeLocaleData() => JsonSerializer.Serialize(LocaleData).Replace("'", "\\'").Replace("\\\"","\\\\\\\"").Replace("\\u0022", "\\\\u0022");

			return LocaleData != null ? $"localeData: JSON.parse('{SerializeLocaleData()}')," : null;
        }

		private string GetParametersPanelProp()
		{
			return string.Format(@"parametersPanel: {{location: '{0}', open: '{1}'}},", ParametersPanelLocation.ToString().ToLower(), ParametersPanelOpen.ToString().ToLower());
		}

		private string GetInitialZoomModeProp()
		{
			if (InitialZoomPercentage != null)
			{
				return $"initialZoomMode: {{percentage: {InitialZoomPercentage.Value}}},";
			}
			else if (InitialZoomMode != null)
			{
				return $"initialZoomMode: '{InitialZoomMode.Value}',";
			}
			return null;
		}

        private string GetCustomCssStylesProp()
        {
            if (ReportItemsStyles == null || string.IsNullOrEmpty(ReportItemsStyles.CssUri))
            {
                return null;
            }
            return $"reportItemsStyles: {{ cssUri: '{ReportItemsStyles.CssUri}'}},";
        }

        #region Acrobat

		private bool IsMozAgent()
		{
			return this.Page.Request.Headers["User-Agent"] != null &&
				   this.Page.Request.Headers["User-Agent"].ToLowerInvariant().IndexOf("firefox") >= 0;
		}

		private string GetPdfViewerCreationScript(string webViewerId)
		{
			bool paginate = this.RenderMode != RenderMode.Galley;
			var iframePositionCode = IsMozAgent() ? "iframe.position = 'absolute';" : string.Empty;

			var exportOptionsJson = JsonSerializer.Serialize(this.PdfExportOptions.AsDictionary()).Trim('{', '}');
			return $@"
(function(){{
	var controlDiv = document.getElementById('{webViewerId}');
	function showError(msg) {{controlDiv.innerHTML = 'Report rendering error.'; alert(msg.details);}}

	function showReport(uri) {{
		var iframe = document.createElement('iframe'); 
		iframe.style['width'] = '100%'; 
		iframe.style['height'] = '100%'; 
		iframe.style['border-style'] = 'none';
		iframe.src = uri; 
		iframe.id = '{webViewerId}_iframe'
		iframe.scrolling = 'no';
		iframe.frameBorder = 0;
		iframe.onload = function(e) {{
			if(iframe.contentDocument && iframe.contentDocument.body.childNodes[0].innerHTML
			&& iframe.contentDocument.body.childNodes[0].innerHTML.startsWith('{{""message"":'))
			{{showError(JSON.parse(iframe.contentDocument.body.childNodes[0].innerHTML).message);}}
		}};
		{iframePositionCode}
		controlDiv.innerHTML='';		
		controlDiv.appendChild(iframe);
	}}

	GrapeCity.ActiveReports.JSViewer.export({{
		reportID:'{GetReportName()}',
		exportType: 'pdf',
		{GetJsonReportingServiceProp()}
		settings: {{
			WebViewer: true, 
			Pagination:'{paginate}', 
			ContentInline: true,
			IsEdge: window.navigator.userAgent.indexOf('Edg') > -1,
			{GetLocaleDataProp()}
			{exportOptionsJson}
		}},
		error: function (e)  {{ showError(e); }},
		callback: showReport
	}});
}})();";
		}

		private string GetPrintScript()
		{
			var exportOptionsJson = JsonSerializer.Serialize(this.PdfExportOptions.AsDictionary()).Trim('{', '}');
			return $@"
(function(){{
	GrapeCity.ActiveReports.JSViewer.print({{
		reportID:'{GetReportName()}',
		{GetJsonReportingServiceProp()}
		settings:{{
			{exportOptionsJson}
		}}
	}});
}})();";
		}

		private string GetJsonReportingServiceProp()
		{
			var serviceSecurityPropsValues = (new[] {
				string.IsNullOrEmpty(this.ReportService?.Url) ? null : $"url: '{this.ReportService.Url}'",
				string.IsNullOrEmpty(this.ReportService?.SecurityToken) ? null : $"securityToken: '{this.ReportService.SecurityToken}'",
			}).Where(x => x != null);
			string serviceSecurityProp = string.Join(",", serviceSecurityPropsValues);
			serviceSecurityProp = String.IsNullOrEmpty(serviceSecurityProp) ? string.Empty : $"reportService : {{{serviceSecurityProp}}},";
			return serviceSecurityProp;
		}

		#endregion

		#region Raw HTML

		private string GetRawViewerCreationScript(string webViewerId)
		{
			string html = $@"
(function(){{
	const controlDiv = document.getElementById('{webViewerId}');
	const securityToken = '{(string.IsNullOrEmpty(this.ReportService?.SecurityToken) ? "" : this.ReportService?.SecurityToken)}';
	const serviceUrl = '{(string.IsNullOrEmpty(this.ReportService?.Url) ? "/api/reporting" : this.ReportService?.Url)}';
	const requestData = {{ InteractiveActions : [], Parameters : {{}}, Settings : {{	Mode : '{RenderMode}', RawHtml : 'true', RenderFormat : '{RenderFormat.ToString().ToLowerInvariant()}'}} }}; 
	
	window._{webViewerId} = {{ ServiceUrl: serviceUrl, SecurityToken: securityToken, DocId:'' }};
 
	function showError(msg) {{controlDiv.innerHTML = msg || 'Error';}}
	
	function showReport(data) {{controlDiv.innerHTML = data;}}
	
	function setSecurityToken(request) {{
		if (securityToken !== ''){{
				request.setRequestHeader('Authorization', securityToken);
			}}
	}}
	
	function fixImageRefs(content,viewId){{
		const bkgImageURL= serviceUrl + '/view/' + viewId + '/resource/$3';
		const imageURL = serviceUrl + '/view/' + viewId + '/resource/$2';
		return content.replace({imgSrcRegexp}, ' src=\'' + imageURL + '\'').replace({bkgndSrcRegexp},'background-image: url(' + bkgImageURL + ')' )
	}}
	
	function keepAlive(docId) {{
		const request = new XMLHttpRequest();
		request.open('POST', serviceUrl + '/session/' + docId + '/keepalive', true);
		setSecurityToken(request);
		request.send();
	}}

	function getRawHtmlPage(viewId) {{
		const request = new XMLHttpRequest();
		request.open('GET', serviceUrl + '/view/' + viewId + '/page/0', true);
		setSecurityToken(request);

		request.onreadystatechange = function() {{
			if (request.readyState == 4) {{
					if (request.status !== 200 ) {{
						showError(request.status + ':' + request.statusText);
						return;
					}}
					showReport(fixImageRefs(request.responseText,viewId));
			}}
		}}
		request.send();			
	}}

	function encodeReportId (reportId) {{
		// Replace all '/' (or '\') characters in the report ID so that IIS
		// can process requests with a relative path in the report ID, e.g.:
		// /reports/reportsFolder/report1.rdlx/info     - ❌
		// /reports/reportsFolder%252Freport1.rdlx/info - ✔️
		//
		// Some additional info here:
		// https://blogs.msdn.microsoft.com/asiatech/2017/01/11/how-to-keep-escape-characters-of-slash-in-url-when-using-iis-arr/
		//
		// '%25' is '%', '%2F' is '/'
		// Test regex here: https://regex101.com/r/xMbTnT/1
		return reportId.replace(/[/\\]/g, '%252F');
	}}
	
	function openReport(reportname) {{
		const request = new XMLHttpRequest();
		request.open('POST', serviceUrl + '/reports/' + encodeReportId(reportname) + '/render', true);
		request.setRequestHeader('Content-Type', 'application/json');
		setSecurityToken(request);

		try {{
				request.onreadystatechange = function() {{
					if (request.readyState == 4) {{
						if (request.status != 200) {{
							showError(request.status + ':' + request.statusText);
							return;
						}} else {{
							const response = JSON.parse(request.response);
							if (response.error) {{
								showError(response.error);
								return;
							}}
							
							getRawHtmlPage(response.viewId);
							window.setInterval(function() {{ keepAlive(response.documentId) }}, 60000);
							window._{webViewerId}.DocId = response.documentId;
						}}
					}}
				}}
				request.send(JSON.stringify(requestData));
			}}

		catch (e) {{ showError('Unable to connect to server'); }}
	}}
	
	openReport('{GetReportName()}');

}})();";
			return html + DisposeScript;
		}
		#endregion

		// <returns> true if id was obtained </returns> false if id was not obtained - the reportname is the actual report name.
		internal static bool TryGetViewerId(string reportName, out string id)
		{
			id = string.Empty;
			if (reportName.Contains("$ReportInstance_"))
			{
				id = reportName.Substring("$ReportInstance_".Length);
				return true;
			}
			return false;
		}

		private bool IsSpecialReportName()
		{
			return ((Report != null) && string.IsNullOrEmpty(ReportName)) 
			       || (_reportResolver != null) 
			       || ResolverFactory.TryCreateReportResolver(this, out _reportResolver);
		}

		private string GetReportName()
		{
			return IsSpecialReportName() ? "$ReportInstance_" + _webViewerId : ReportName;
		}
		
		internal static bool IsLicensed(HttpContext context, object instance)
		{
			return IsLicensed(GetLicense(context, typeof(WebViewer), instance));
		}

		private void ValidateLicense()
		{
			try
			{
				var license = GetLicense(Context, typeof(WebViewer), this);
				_isLicensed = IsLicensed(license);

				if(LicenseManager.UsageMode != LicenseUsageMode.Runtime)
				{
					// allows export licensing
					_license = license;

					var pdfAsm = LoadPdfExportAssembly();
					if(pdfAsm != null)
						LicenseManager.Validate(pdfAsm.GetType("GrapeCity.ActiveReports.Export.Pdf.Section.PdfExport"));
				}
			}
			catch(LicenseException ex)
			{
				_licenseError = ex;  // remember the exception to raise it on Render
			}
		}

		private static Assembly LoadPdfExportAssembly()
		{
			var asmDir = GetAssemblyDir();
			if(asmDir == null) return null;
			var pdfAsmPath = Path.Combine(asmDir, "SOLDENIX.ActiveReports.Export.Pdf.dll");
			try
			{
				return Assembly.LoadFile(pdfAsmPath);
			}
			catch
			{
				return null;
			}
		}

		private static string GetAssemblyDir()
		{
			var root = $@"{Assembly.GetExecutingAssembly().FullName.Split('.')[0]}\ActiveReports\v{Internal.VersionInfo.MajorVersion}";
			var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\" + root) ??
				Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Wow6432Node\" + root);
			if(key == null) return null;
			return key.GetValue("AssemblyDir") as string;
		}

		private static bool IsLicensed(License license)
		{
			return (license != null) &&
					ActiveReportsWebFormsViewerLicenseProvider.IsLicensed(license);
		}

		private static string WEBVIEWERLICENSEKEY = "ARWebViewerLicense_" + Internal.VersionInfo.Version;
		private static License GetLicense(HttpContext context, Type type, object instance)
		{
			bool inRuntime = LicenseManager.UsageMode == LicenseUsageMode.Runtime;
			bool inProc = context != null && context.Session != null && context.Session.Mode == SessionStateMode.InProc;
			License license;
			// optimize license checking, some licensed objects are created very often.
			if(inRuntime)
			{
				license = null;
				if(inProc) license = context.Session[WEBVIEWERLICENSEKEY] as License;
				if(license == null)
				{
					license = GetLicense(type, instance);
					if(inProc) context.Session[WEBVIEWERLICENSEKEY] = license;
				}
			}
			else
			{
				license = GetLicense(type, instance);
			}
			return license;
		}

		private static License GetLicense(Type type, object obj)
		{
			License license = null;
			AssertionHelper.ExecuteWithMemberAccessAssert(_ =>
			{
				license = LicenseManager.Validate(type, obj);
			});
			return license;
		}

		private volatile License _license;
		private LicenseException _licenseError;

		/// <summary>
		/// Releases all resources used by the control.
		/// </summary>
		public override void Dispose()
		{
			if(_license != null)
			{
				_license.Dispose();
				_license = null;
			}
			base.Dispose();
		}
	}

}
