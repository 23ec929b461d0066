namespace GrapeCity.ActiveReports.Design.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    internal partial class CommonResources {
        
        /// <summary>
        ///   Looks up a localized string similar to Line template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot; SeriesSymbolType=&quot;Circle&quot; SeriesSymbolSize=&quot;4pt&quot;&gt;
        ///	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;Y&gt;1&lt;/Y&gt;
        ///					&lt;Y&gt;2&lt;/Y&gt;
        ///					&lt;Y&gt;3&lt;/Y&gt;
        ///				&lt;/Values&gt;
        ///			&lt;/Series&gt;
        ///		&lt;/SeriesCollection&gt;
        ///	&lt;/ChartData&gt;
        ///	&lt;ChartArea Name=&quot;My Chart Area&quot; BackColor=&quot;White&quot;&gt;
        ///	&lt;/ChartArea&gt;
        ///	&lt;ChartLegends&gt;
        ///		&lt;ChartLegend Name=&quot;Legend1&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;BorderStyle&gt;None&lt;/BorderStyle&gt;
        ///				&lt;BackgroundColor&gt;Transparent&lt;/BackgroundColor&gt;
        ///			&lt;/Style&gt;
        ///		&lt;/ChartLegend&gt;
        ///	&lt;/ChartLegends&gt;
        ///	&lt;ChartTitles&gt;
        ///		&lt;ChartTitle Name=&quot; [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplateLine {
            get {
                // ResourceManager.GetString looks the key up for resourceCulture; when
                // resourceCulture is null the current UI culture is used, and a key with no entry
                // yields null rather than an exception. The key text must match the resource entry
                // name exactly, so renaming this property does not rename the entry.
                return ResourceManager.GetString("ChartSmartPanelTemplateLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pie template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot; RightToLeft=&quot;No&quot;&gt;
        ///  	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;Y&gt;1&lt;/Y&gt;
        ///					&lt;Y&gt;2&lt;/Y&gt;
        ///					&lt;Y&gt;3&lt;/Y&gt;
        ///				&lt;/Values&gt;
        ///				&lt;Color&gt;Transparent&lt;/Color&gt;
        ///				&lt;ChartSeriesBorderColor /&gt;
        ///				&lt;ChartSeriesBorderWidth /&gt;
        ///				&lt;ChartPointMarker&gt;
        ///					&lt;Type&gt;None&lt;/Type&gt;
        ///					&lt;Size&gt;6pt&lt;/Size&gt;
        ///					&lt;MarginColor&gt;Transparent&lt;/MarginColor&gt;
        ///				 [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplatePie {
            get {
                // The pie template is XML text that a caller parses into a chart. Any localized
                // copy must stay well-formed XML, because a broken tag surfaces only when the
                // template is loaded.
                return ResourceManager.GetString("ChartSmartPanelTemplatePie", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Polar template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot; SeriesSymbolType=&quot;Circle&quot; SeriesSymbolSize=&quot;4pt&quot;&gt;
        ///	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;X&gt;1&lt;/X&gt;
        ///					&lt;Y&gt;1&lt;/Y&gt;
        ///				&lt;/Values&gt;
        ///			&lt;/Series&gt;
        ///		&lt;/SeriesCollection&gt;
        ///	&lt;/ChartData&gt;
        ///	&lt;ChartArea Name=&quot;My Chart Area&quot; BackColor=&quot;White&quot;&gt;
        ///	&lt;/ChartArea&gt;
        ///	&lt;ChartLegends&gt;
        ///		&lt;ChartLegend Name=&quot;Legend1&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;BorderStyle&gt;None&lt;/BorderStyle&gt;
        ///				&lt;BackgroundColor&gt;Transparent&lt;/BackgroundColor&gt;
        ///			&lt;/Style&gt;
        ///		&lt;/ChartLegend&gt;
        ///	&lt;/ChartLegends&gt;
        ///	&lt;ChartTitles&gt;
        ///		&lt;ChartTitle Name=&quot;MyTitle&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;BackgroundColor&gt;Transparent&lt;/BackgroundColor&gt;
        ///				&lt;Color&gt;Black&lt;/Color&gt;
        ///				&lt;FontSize&gt;14pt&lt;/FontSize&gt;
        ///			&lt;/Style&gt;
        ///		&lt;/ChartTitle&gt;
        ///	&lt;/ChartTit [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplatePolar {
            get {
                // The polar template puts both X and Y values in one point. A translation may
                // change only display text such as titles, not element names, or the chart reader
                // will no longer recognise them.
                return ResourceManager.GetString("ChartSmartPanelTemplatePolar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Pyramid template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot;&gt;
        ///	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;Y&gt;50&lt;/Y&gt;
        ///					&lt;Y&gt;100&lt;/Y&gt;
        ///				&lt;/Values&gt;
        ///				&lt;IndependentValues&gt;
        ///					&lt;Value&gt;Category 1&lt;/Value&gt;
        ///					&lt;Value&gt;Category 2&lt;/Value&gt;
        ///				&lt;/IndependentValues&gt;
        ///				&lt;Color&gt;128,255,255&lt;/Color&gt;
        ///				&lt;ChartDataLabel&gt;
        ///					&lt;Style&gt;
        ///						&lt;FontSize&gt;10pt&lt;/FontSize&gt;
        ///					&lt;/St [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplatePyramid {
            get {
                // This template carries category names and a colour written as red,green,blue
                // components. Translators may localize the category names, but the colour must
                // keep its three comma-separated numbers.
                return ResourceManager.GetString("ChartSmartPanelTemplatePyramid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Radar area template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot; SeriesSymbolType=&quot;Circle&quot; SeriesSymbolSize=&quot;4pt&quot;&gt;
        ///	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;Y&gt;50&lt;/Y&gt;
        ///					&lt;Y&gt;100&lt;/Y&gt;
        ///					&lt;Y&gt;60&lt;/Y&gt;
        ///				&lt;/Values&gt;
        ///			&lt;/Series&gt;
        ///		&lt;/SeriesCollection&gt;
        ///	&lt;/ChartData&gt;
        ///	&lt;ChartArea Name=&quot;My Chart Area&quot; BackColor=&quot;White&quot;&gt;
        ///	&lt;/ChartArea&gt;
        ///	&lt;ChartLegends&gt;
        ///		&lt;ChartLegend Name=&quot;Legend1&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;BorderStyle&gt;None&lt;/BorderStyle&gt;
        ///				&lt;BackgroundColor&gt;Transparent&lt;/BackgroundColor&gt;
        ///			&lt;/Style&gt;
        ///		&lt;/ChartLegend&gt;
        ///	&lt;/ChartLegends&gt;
        ///	&lt;ChartTitles&gt;
        ///		&lt;ChartTitle Name=&quot;My Title&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;Backgro [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplateRadarArea {
            get {
                // The radar templates share the same chart, area, legend and title layout and
                // differ mainly in their series values. Keep that layout in step across them when
                // editing one.
                return ResourceManager.GetString("ChartSmartPanelTemplateRadarArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Radar bubble template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot; SeriesSymbolType=&quot;Circle&quot; SeriesSymbolSize=&quot;4pt&quot;&gt;
        ///	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;X&gt;10&lt;/X&gt;
        ///					&lt;Y&gt;12&lt;/Y&gt;
        ///					&lt;Z&gt;2&lt;/Z&gt;
        ///				&lt;/Values&gt;
        ///			&lt;/Series&gt;
        ///		&lt;/SeriesCollection&gt;
        ///	&lt;/ChartData&gt;
        ///	&lt;ChartArea Name=&quot;My Chart Area&quot; BackColor=&quot;White&quot;&gt;
        ///	&lt;/ChartArea&gt;
        ///	&lt;ChartLegends&gt;
        ///		&lt;ChartLegend Name=&quot;Legend1&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;BorderStyle&gt;None&lt;/BorderStyle&gt;
        ///				&lt;BackgroundColor&gt;Transparent&lt;/BackgroundColor&gt;
        ///			&lt;/Style&gt;
        ///		&lt;/ChartLegend&gt;
        ///	&lt;/ChartLegends&gt;
        ///	&lt;ChartTitles&gt;
        ///		&lt;ChartTitle Name= [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplateRadarBubble {
            get {
                // This bubble template gives each point an X, a Y and a Z value, where Z is the
                // third dimension. A point without Z would not match the shape the other bubble
                // data uses.
                return ResourceManager.GetString("ChartSmartPanelTemplateRadarBubble", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Radar line template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot; SeriesSymbolType=&quot;Circle&quot; SeriesSymbolSize=&quot;4pt&quot;&gt;
        ///	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;Y&gt;50&lt;/Y&gt;
        ///					&lt;Y&gt;100&lt;/Y&gt;
        ///					&lt;Y&gt;60&lt;/Y&gt;
        ///				&lt;/Values&gt;
        ///			&lt;/Series&gt;
        ///		&lt;/SeriesCollection&gt;
        ///	&lt;/ChartData&gt;
        ///	&lt;ChartArea Name=&quot;My Chart Area&quot; BackColor=&quot;White&quot;&gt;
        ///	&lt;/ChartArea&gt;
        ///	&lt;ChartLegends&gt;
        ///		&lt;ChartLegend Name=&quot;Legend1&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;BorderStyle&gt;None&lt;/BorderStyle&gt;
        ///				&lt;BackgroundColor&gt;Transparent&lt;/BackgroundColor&gt;
        ///			&lt;/Style&gt;
        ///		&lt;/ChartLegend&gt;
        ///	&lt;/ChartLegends&gt;
        ///	&lt;ChartTitles&gt;
        ///		&lt;ChartTitle Name=&quot;My Title&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;Backgro [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplateRadarLine {
            get {
                return ResourceManager.GetString("ChartSmartPanelTemplateRadarLine", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Radar scatter template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot; SeriesSymbolType=&quot;Circle&quot; SeriesSymbolSize=&quot;4pt&quot;&gt;
        ///	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;X&gt;10&lt;/X&gt;
        ///					&lt;Y&gt;12&lt;/Y&gt;
        ///				&lt;/Values&gt;
        ///			&lt;/Series&gt;
        ///		&lt;/SeriesCollection&gt;
        ///	&lt;/ChartData&gt;
        ///	&lt;ChartArea Name=&quot;My Chart Area&quot; BackColor=&quot;White&quot;&gt;
        ///	&lt;/ChartArea&gt;
        ///	&lt;ChartLegends&gt;
        ///		&lt;ChartLegend Name=&quot;Legend1&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;BorderStyle&gt;None&lt;/BorderStyle&gt;
        ///				&lt;BackgroundColor&gt;Transparent&lt;/BackgroundColor&gt;
        ///			&lt;/Style&gt;
        ///		&lt;/ChartLegend&gt;
        ///	&lt;/ChartLegends&gt;
        ///	&lt;ChartTitles&gt;
        ///		&lt;ChartTitle Name=&quot;My Title&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;Backgroun [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplateRadarScatter {
            get {
                // The scatter template uses X and Y pairs, unlike the radar line and area
                // templates, which carry only Y values.
                return ResourceManager.GetString("ChartSmartPanelTemplateRadarScatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Range area template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot; SeriesSymbolType=&quot;Circle&quot; SeriesSymbolSize=&quot;4pt&quot;&gt;
        ///	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;Low&gt;0&lt;/Low&gt;
        ///					&lt;Y&gt;40&lt;/Y&gt;
        ///				&lt;/Values&gt;
        ///			&lt;/Series&gt;
        ///		&lt;/SeriesCollection&gt;
        ///	&lt;/ChartData&gt;
        ///	&lt;ChartArea Name=&quot;My Chart Area&quot; BackColor=&quot;White&quot;&gt;
        ///		&lt;NoDataString&gt;No Data Available&lt;/NoDataString&gt;
        ///	&lt;/ChartArea&gt;
        ///	&lt;ChartAxes&gt;
        ///		&lt;ChartAxis Name=&quot;ChartX [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplateRangeArea {
            get {
                // The range templates give each point a Low value and a Y value; in the sample
                // point, 0 to 40 is the span drawn. The "No Data Available" text inside the
                // template is display text, so it may be translated without breaking the XML.
                return ResourceManager.GetString("ChartSmartPanelTemplateRangeArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Range bar template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot; SeriesSymbolType=&quot;Circle&quot; SeriesSymbolSize=&quot;4pt&quot;&gt;
        ///	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;Low&gt;0&lt;/Low&gt;
        ///					&lt;Y&gt;40&lt;/Y&gt;
        ///				&lt;/Values&gt;
        ///			&lt;/Series&gt;
        ///		&lt;/SeriesCollection&gt;
        ///	&lt;/ChartData&gt;
        ///	&lt;ChartArea Name=&quot;My Chart Area&quot; BackColor=&quot;White&quot;&gt;
        ///		&lt;NoDataString&gt;No Data Available&lt;/NoDataString&gt;
        ///	&lt;/ChartArea&gt;
        ///	&lt;ChartAxes&gt;
        ///		&lt;ChartAxis Name=&quot;ChartX&quot; Location [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplateRangeBar {
            get {
                // Same Low and Y value shape as the range area template. Edits to the axes section
                // should stay consistent across the three range templates.
                return ResourceManager.GetString("ChartSmartPanelTemplateRangeBar", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Range column template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot; SeriesSymbolType=&quot;Circle&quot; SeriesSymbolSize=&quot;4pt&quot;&gt;
        ///	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;Low&gt;0&lt;/Low&gt;
        ///					&lt;Y&gt;40&lt;/Y&gt;
        ///				&lt;/Values&gt;
        ///			&lt;/Series&gt;
        ///		&lt;/SeriesCollection&gt;
        ///	&lt;/ChartData&gt;
        ///	&lt;ChartArea Name=&quot;My Chart Area&quot; BackColor=&quot;White&quot;&gt;
        ///		&lt;NoDataString&gt;No Data Available&lt;/NoDataString&gt;
        ///	&lt;/ChartArea&gt;
        ///	&lt;ChartAxes&gt;
        ///		&lt;ChartAxis Name=&quot;ChartXA [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplateRangeColumn {
            get {
                // Same Low and Y value shape as the other range templates.
                return ResourceManager.GetString("ChartSmartPanelTemplateRangeColumn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Scatter template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot; SeriesSymbolType=&quot;Circle&quot; SeriesSymbolSize=&quot;4pt&quot;&gt;
        ///	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;X&gt;10&lt;/X&gt;
        ///					&lt;Y&gt;20&lt;/Y&gt;
        ///				&lt;/Values&gt;
        ///			&lt;/Series&gt;
        ///		&lt;/SeriesCollection&gt;
        ///	&lt;/ChartData&gt;
        ///	&lt;ChartArea Name=&quot;My Chart Area&quot; BackColor=&quot;White&quot;&gt;
        ///	&lt;/ChartArea&gt;
        ///	&lt;ChartLegends&gt;
        ///		&lt;ChartLegend Name=&quot;Legend1&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;BorderStyle&gt;None&lt;/BorderStyle&gt;
        ///				&lt;BackgroundColor&gt;Transparent&lt;/BackgroundColor&gt;
        ///			&lt;/Style&gt;
        ///		&lt;/ChartLegend&gt;
        ///	&lt;/ChartLegends&gt;
        ///	&lt;ChartTitles&gt;
        ///		&lt;ChartTitle Name=&quot;MyTitl [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplateScatter {
            get {
                // The sample point 10,20 gives the designer preview something to draw. An empty
                // Values element would leave the preview blank.
                return ResourceManager.GetString("ChartSmartPanelTemplateScatter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Spiral template for charts.
        /// &lt;Chart Name=&quot;MyChart&quot; SeriesSymbolType=&quot;Circle&quot; SeriesSymbolSize=&quot;4pt&quot;&gt;
        ///	&lt;ChartData&gt;
        ///		&lt;SeriesCollection&gt;
        ///			&lt;Series&gt;
        ///				&lt;Name&gt;Series1&lt;/Name&gt;
        ///				&lt;Values&gt;
        ///					&lt;X&gt;1&lt;/X&gt;
        ///					&lt;Y&gt;1&lt;/Y&gt;
        ///				&lt;/Values&gt;
        ///			&lt;/Series&gt;
        ///		&lt;/SeriesCollection&gt;
        ///	&lt;/ChartData&gt;
        ///	&lt;ChartArea Name=&quot;My Chart Area&quot; BackColor=&quot;White&quot;&gt;
        ///	&lt;/ChartArea&gt;
        ///	&lt;ChartLegends&gt;
        ///		&lt;ChartLegend Name=&quot;Legend1&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;BorderStyle&gt;None&lt;/BorderStyle&gt;
        ///				&lt;BackgroundColor&gt;Transparent&lt;/BackgroundColor&gt;
        ///			&lt;/Style&gt;
        ///		&lt;/ChartLegend&gt;
        ///	&lt;/ChartLegends&gt;
        ///	&lt;ChartTitles&gt;
        ///		&lt;ChartTitle Name=&quot;MyTitle&quot;&gt;
        ///			&lt;Style&gt;
        ///				&lt;BackgroundColor&gt;Transparent&lt;/BackgroundColor&gt;
        ///				&lt;Color&gt;Black&lt;/Color&gt;
        ///				&lt;FontSize&gt;14pt&lt;/FontSize&gt;
        ///			&lt;/Style&gt;
        ///		&lt;/ChartTitle&gt;
        ///	&lt;/ChartTit [rest of string was truncated]&quot;;.
        /// </summary>
        internal static string ChartSmartPanelTemplateSpiral {
            get {
                // Spiral uses the same X and Y point shape as polar, so the two templates share
                // one data layout.
                return ResourceManager.GetString("ChartSmartPanelTemplateSpiral", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;Clear Chart.
        /// </summary>
        internal static string CHARTVERBCLEARCHART {
            get {
                // The ampersand marks the next letter as the menu access key. A translation should
                // keep exactly one, placed on a letter that no other verb in the same menu uses.
                return ResourceManager.GetString("CHARTVERBCLEARCHART", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to C&amp;ustomize Chart....
        /// </summary>
        internal static string CHARTVERBCUSTOMIZE {
            get {
                // The trailing ellipsis tells the user that this command opens a dialog, and the
                // ampersand sets the access key.
                return ResourceManager.GetString("CHARTVERBCUSTOMIZE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Set Data Source....
        /// </summary>
        internal static string CHARTVERBDATASOURCE {
            get {
                return ResourceManager.GetString("CHARTVERBDATASOURCE", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Load.
        /// </summary>
        internal static string CHARTVERBLOAD {
            get {
                return ResourceManager.GetString("CHARTVERBLOAD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Re&amp;ad Current State.
        /// </summary>
        internal static string CHARTVERBSAVEAS {
            get {
                // The key name and the shown text differ. Callers find this entry by the key, not
                // by its wording.
                return ResourceManager.GetString("CHARTVERBSAVEAS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Wi&amp;zard....
        /// </summary>
        internal static string CHARTVERBWIZARD {
            get {
                return ResourceManager.GetString("CHARTVERBWIZARD", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The X Axis is shared with the current chart.
        /////Go to x axis anyway?.
        /// </summary>
        internal static string ChartXAxisLinkText {
            get {
                // The text spans more than one line; the line break is part of the resource value,
                // so message boxes show it as a two-line prompt.
                return ResourceManager.GetString("ChartXAxisLinkText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Y Axis is shared with the current chart.
        /////Go to y axis anyway?.
        /// </summary>
        internal static string ChartYAxisLinkText {
            get {
                return ResourceManager.GetString("ChartYAxisLinkText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear Chart.
        /// </summary>
        internal static string CLEARCHARTCAPTION {
            get {
                return ResourceManager.GetString("CLEARCHARTCAPTION", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The current chart will be cleared, including any areas which have
        ///been linked.
        ///Continue?.
        /// </summary>
        internal static string CLEARCHARTMESSAGEBOX {
            get {
                // This is the confirmation text shown before clearing. Its line breaks are kept in
                // the stored value.
                return ResourceManager.GetString("CLEARCHARTMESSAGEBOX", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK to clear all reports in this library?.
        /// </summary>
        internal static string ClearLibraryReports {
            get {
                return ResourceManager.GetString("ClearLibraryReports", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Barcode Code49 group number value must be between 0 - 7.
        /// </summary>
        internal static string Code49GroupNoOutOfRange {
            get {
                // The range 0 to 7 appears only in the message text. Any limit check has to use
                // the same bounds, or the message will contradict it.
                return ResourceManager.GetString("Code49GroupNoOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Albanian_CI_AS.
        /// </summary>
        internal static string CollationAlbanian {
            get {
                // Collation values are database identifiers, not display text. Translating them
                // would produce collation names the server does not recognise.
                return ResourceManager.GetString("CollationAlbanian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arabic_CI_AS.
        /// </summary>
        internal static string CollationArabic {
            get {
                return ResourceManager.GetString("CollationArabic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chinese_PRC_CI_AS.
        /// </summary>
        internal static string CollationChinese_PRC {
            get {
                return ResourceManager.GetString("CollationChinese_PRC", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chinese_PRC_Stroke_CI_AS.
        /// </summary>
        internal static string CollationChinese_PRC_Stroke {
            get {
                return ResourceManager.GetString("CollationChinese_PRC_Stroke", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chinese_Taiwan_Bopomofo_CI_AS.
        /// </summary>
        internal static string CollationChinese_Taiwan_Bopomofo {
            get {
                return ResourceManager.GetString("CollationChinese_Taiwan_Bopomofo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Chinese_Taiwan_Stroke_CI_AS.
        /// </summary>
        internal static string CollationChinese_Taiwan_Stroke {
            get {
                return ResourceManager.GetString("CollationChinese_Taiwan_Stroke", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Croatian_CI_AS.
        /// </summary>
        internal static string CollationCroatian {
            get {
                return ResourceManager.GetString("CollationCroatian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cyrillic_General_CI_AS.
        /// </summary>
        internal static string CollationCyrillic_General {
            get {
                return ResourceManager.GetString("CollationCyrillic_General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Czech_CI_AS.
        /// </summary>
        internal static string CollationCzech {
            get {
                return ResourceManager.GetString("CollationCzech", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Danish_Norwegian_CI_AS.
        /// </summary>
        internal static string CollationDanish_Norwegian {
            get {
                return ResourceManager.GetString("CollationDanish_Norwegian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to SQL_Latin1_General_CP1_CS_AS.
        /// </summary>
        internal static string CollationDefault {
            get {
                // The default is case sensitive (CS), while the other entries here are case
                // insensitive (CI). Text comparison and sort results differ depending on which one
                // is chosen.
                return ResourceManager.GetString("CollationDefault", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Estonian_CI_AS.
        /// </summary>
        internal static string CollationEstonian {
            get {
                return ResourceManager.GetString("CollationEstonian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Finnish_Swedish_CI_AS.
        /// </summary>
        internal static string CollationFinish_Swedish {
            get {
                // The key spells the name "Finish" while the value reads Finnish_Swedish. Callers
                // must use the key exactly as it stands.
                return ResourceManager.GetString("CollationFinish_Swedish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to French_CI_AS.
        /// </summary>
        internal static string CollationFrench {
            get {
                return ResourceManager.GetString("CollationFrench", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to FYRO_Macedonian_CI_AS.
        /// </summary>
        internal static string CollationFYRO_Macedonian {
            get {
                return ResourceManager.GetString("CollationFYRO_Macedonian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Georgian_Modern_Sort_CI_AS.
        /// </summary>
        internal static string CollationGeorgian_Modern_Sort {
            get {
                return ResourceManager.GetString("CollationGeorgian_Modern_Sort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to German_PhoneBook_CI_AS.
        /// </summary>
        internal static string CollationGerman_PhoneBook {
            get {
                return ResourceManager.GetString("CollationGerman_PhoneBook", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Greek_CI_AS.
        /// </summary>
        internal static string CollationGreek {
            get {
                return ResourceManager.GetString("CollationGreek", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hebrew_CI_AS.
        /// </summary>
        internal static string CollationHebrew {
            get {
                return ResourceManager.GetString("CollationHebrew", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hindi_CI_AS.
        /// </summary>
        internal static string CollationHindi {
            get {
                return ResourceManager.GetString("CollationHindi", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hungarian_CI_AS.
        /// </summary>
        internal static string CollationHungarian {
            get {
                return ResourceManager.GetString("CollationHungarian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hungarian_Technical_CI_AS.
        /// </summary>
        internal static string CollationHungarian_Technical {
            get {
                return ResourceManager.GetString("CollationHungarian_Technical", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Icelandic_CI_AS.
        /// </summary>
        internal static string CollationIcelandic {
            get {
                return ResourceManager.GetString("CollationIcelandic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Japanese_CI_AS.
        /// </summary>
        internal static string CollationJapanese {
            get {
                return ResourceManager.GetString("CollationJapanese", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Japanese_CI_AS.
        /// </summary>
        internal static string CollationJapanese_Unicode {
            get {
                // This entry currently holds the same value as CollationJapanese, so a caller
                // cannot tell the two apart by the string alone.
                return ResourceManager.GetString("CollationJapanese_Unicode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Korean_Wansung_CI_AS.
        /// </summary>
        internal static string CollationKorean_Wansung {
            get {
                return ResourceManager.GetString("CollationKorean_Wansung", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Korean_Wansung_CI_AS.
        /// </summary>
        internal static string CollationKorean_Wansung_Unicode {
            get {
                // This entry holds the same value as CollationKorean_Wansung.
                return ResourceManager.GetString("CollationKorean_Wansung_Unicode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Latin1_General_CI_AS.
        /// </summary>
        internal static string CollationLatin1_General {
            get {
                return ResourceManager.GetString("CollationLatin1_General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Latvian_CI_AS.
        /// </summary>
        internal static string CollationLatvian {
            get {
                return ResourceManager.GetString("CollationLatvian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lithuanian_CI_AS.
        /// </summary>
        internal static string CollationLithuanian {
            get {
                return ResourceManager.GetString("CollationLithuanian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Lithuanian_Classic_CI_AS.
        /// </summary>
        internal static string CollationLithuanian_Classic {
            get {
                return ResourceManager.GetString("CollationLithuanian_Classic", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mexican_Trad_Spanish_CI_AS.
        /// </summary>
        internal static string CollationMexican_Trad_Spanish {
            get {
                return ResourceManager.GetString("CollationMexican_Trad_Spanish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modern_Spanish_CI_AS.
        /// </summary>
        internal static string CollationModern_Spanish {
            get {
                return ResourceManager.GetString("CollationModern_Spanish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Polish_CI_AS.
        /// </summary>
        internal static string CollationPolish {
            get {
                return ResourceManager.GetString("CollationPolish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Romanian_CI_AS.
        /// </summary>
        internal static string CollationRomanian {
            get {
                return ResourceManager.GetString("CollationRomanian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Slovak_CI_AS.
        /// </summary>
        internal static string CollationSlovak {
            get {
                return ResourceManager.GetString("CollationSlovak", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Slovenian_CI_AS.
        /// </summary>
        internal static string CollationSlovenian {
            get {
                return ResourceManager.GetString("CollationSlovenian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Thai_CI_AS.
        /// </summary>
        internal static string CollationThai {
            get {
                return ResourceManager.GetString("CollationThai", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Turkish_CI_AS.
        /// </summary>
        internal static string CollationTurkish {
            get {
                return ResourceManager.GetString("CollationTurkish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ukrainian_CI_AS.
        /// </summary>
        internal static string CollationUkrainian {
            get {
                return ResourceManager.GetString("CollationUkrainian", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vietnamese_CI_AS.
        /// </summary>
        internal static string CollationVietnamese {
            get {
                return ResourceManager.GetString("CollationVietnamese", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string ColorDialogButtonCancel {
            get {
                return ResourceManager.GetString("ColorDialogButtonCancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        internal static string ColorDialogTabCustom {
            get {
                return ResourceManager.GetString("ColorDialogTabCustom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Theme.
        /// </summary>
        internal static string ColorDialogTabTheme {
            get {
                return ResourceManager.GetString("ColorDialogTabTheme", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Web.
        /// </summary>
        internal static string ColorDialogTabWeb {
            get {
                return ResourceManager.GetString("ColorDialogTabWeb", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Color.
        /// </summary>
        internal static string ColorDialogTitle {
            get {
                return ResourceManager.GetString("ColorDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column.
        /// </summary>
        internal static string Column {
            get {
                return ResourceManager.GetString("Column", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap ComboDown {
            get {
                // GetObject returns an object; the cast throws InvalidCastException if the entry
                // is not a Bitmap, and a missing entry comes back as null.
                object obj = ResourceManager.GetObject("ComboDown", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Setting the value of CutText to a string is not supported..
        /// </summary>
        internal static string CommandSetCutMultiple {
            get {
                return ResourceManager.GetString("CommandSetCutMultiple", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cannot insert parameter field. The Datasource property is not set or the data type is an array type..
        /// </summary>
        internal static string CommandTextIsEmpty {
            get {
                return ResourceManager.GetString("CommandTextIsEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to One or more of the components in the report cannot be displayed in Design view because one or more properties are invalid. The following are valid values for each property:
        ///     
        ///{0}.
        /// </summary>
        internal static string COMPONENTDESIGNERCRASH {
            get {
                // The {0} placeholder is filled through string.Format with the list of valid
                // property values. A translation that drops or renumbers the placeholder loses
                // that list or throws a FormatException.
                return ResourceManager.GetString("COMPONENTDESIGNERCRASH", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drop field here.
        /// </summary>
        internal static string ContentPlaceHolderText {
            get {
                return ResourceManager.GetString("ContentPlaceHolderText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &apos;{0}&apos; has been resized..
        /// </summary>
        internal static string ControlResized {
            get {
                // {0} receives the control name; translations must keep the placeholder and its
                // surrounding apostrophes.
                return ResourceManager.GetString("ControlResized", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to C&amp;opy.
        /// </summary>
        internal static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to could not cast the requested object to the correct instance.
        /// </summary>
        internal static string CouldNotCastToCorrectType {
            get {
                return ResourceManager.GetString("CouldNotCastToCorrectType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string CredentialsDialog_btnCancelText {
            get {
                return ResourceManager.GetString("CredentialsDialog_btnCancelText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to &amp;OK.
        /// </summary>
        internal static string CredentialsDialog_btnOKText {
            get {
                // The ampersand makes O the access key for the OK button. The user-name and
                // password labels set their own access keys, so each letter must stay unique
                // within the dialog.
                return ResourceManager.GetString("CredentialsDialog_btnOKText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to P&amp;assword:.
        /// </summary>
        internal static string CredentialsDialog_lblPasswordText {
            get {
                return ResourceManager.GetString("CredentialsDialog_lblPasswordText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to User &amp;name:.
        /// </summary>
        internal static string CredentialsDialog_lblUserText {
            get {
                return ResourceManager.GetString("CredentialsDialog_lblUserText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Credentials.
        /// </summary>
        internal static string CredentialsDialog_Text {
            get {
                return ResourceManager.GetString("CredentialsDialog_Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Field.
        /// </summary>
        internal static string CsvColumnDefaultName {
            get {
                // This is the base name used for CSV columns that have no header. The caller
                // decides how to keep the names distinct when there are several such columns.
                return ResourceManager.GetString("CsvColumnDefaultName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Comma.
        /// </summary>
        internal static string CsvColumnSeparators_Comma {
            get {
                return ResourceManager.GetString("CsvColumnSeparators_Comma", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Semicolon.
        /// </summary>
        internal static string CsvColumnSeparators_Semicolon {
            get {
                return ResourceManager.GetString("CsvColumnSeparators_Semicolon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Space.
        /// </summary>
        internal static string CsvColumnSeparators_Space {
            get {
                return ResourceManager.GetString("CsvColumnSeparators_Space", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tab.
        /// </summary>
        internal static string CsvColumnSeparators_Tab {
            get {
                return ResourceManager.GetString("CsvColumnSeparators_Tab", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column width difference between CSV files is over 300.
        /////Consider using a Multiple Tables data provider.
        /// </summary>
        internal static string CsvColumnWidthError {
            get {
                // The figure 300 is part of the text only. It must match whatever limit the CSV
                // reader actually checks.
                return ResourceManager.GetString("CsvColumnWidthError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CSV Path not found.
        /// </summary>
        internal static string CsvDataNotFound {
            get {
                return ResourceManager.GetString("CsvDataNotFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dataset or CSV Filename.
        /// </summary>
        internal static string CsvDataSource {
            get {
                return ResourceManager.GetString("CsvDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delimited.
        /// </summary>
        internal static string CsvDataType_Delimited {
            get {
                return ResourceManager.GetString("CsvDataType_Delimited", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fixed width.
        /// </summary>
        internal static string CsvDataType_Fixed {
            get {
                return ResourceManager.GetString("CsvDataType_Fixed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CSV Files (*.csv, *.txt)|*.csv;*.txt|All Files (*.*)|*.*.
        /// </summary>
        internal static string CsvFileTypeEditor_Filter {
            get {
                // FileDialog.Filter expects description and pattern pairs separated by '|'. An odd
                // number of parts makes the dialog throw an ArgumentException, so translators must
                // change only the description halves.
                return ResourceManager.GetString("CsvFileTypeEditor_Filter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open CSV File.
        /// </summary>
        internal static string CsvFileTypeEditor_OpenFileTitle {
            get {
                return ResourceManager.GetString("CsvFileTypeEditor_OpenFileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to NA.
        /// </summary>
        internal static string CsvNoDataHasBeenSet {
            get {
                // This value stands in for "no data"; the text itself is what gets shown.
                return ResourceManager.GetString("CsvNoDataHasBeenSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto.
        /// </summary>
        internal static string CsvRowSeparator_Auto {
            get {
                return ResourceManager.GetString("CsvRowSeparator_Auto", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CR (Unix).
        /// </summary>
        internal static string CsvRowSeparator_CR {
            get {
                // The labels name the separator choices. The actual characters used are decided by
                // the code that reads the choice, not by this text.
                return ResourceManager.GetString("CsvRowSeparator_CR", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CRLF (Windows).
        /// </summary>
        internal static string CsvRowSeparator_CRLF {
            get {
                return ResourceManager.GetString("CsvRowSeparator_CRLF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to LF (IBM).
        /// </summary>
        internal static string CsvRowSeparator_LF {
            get {
                return ResourceManager.GetString("CsvRowSeparator_LF", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Quotes.
        /// </summary>
        internal static string CsvTextQualifiers_Quotes {
            get {
                return ResourceManager.GetString("CsvTextQualifiers_Quotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Single Quotes.
        /// </summary>
        internal static string CsvTextQualifiers_SingleQuotes {
            get {
                return ResourceManager.GetString("CsvTextQualifiers_SingleQuotes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dataset or CSV filename expected..
        /// </summary>
        internal static string CsvWrongDataSourceType {
            get {
                return ResourceManager.GetString("CsvWrongDataSourceType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Custom_Colors {
            get {
                object obj = ResourceManager.GetObject("Custom_Colors", resourceCulture);
                // A missing entry returns null, which callers must handle before drawing the
                // image.
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom Colors.
        /// </summary>
        internal static string CustomColorHeader {
            get {
                return ResourceManager.GetString("CustomColorHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        internal static string CustomPageSize {
            get {
                return ResourceManager.GetString("CustomPageSize", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom.
        /// </summary>
        internal static string CUSTOMPAPER {
            get {
                // CustomPageSize and CUSTOMPAPER hold the same text under separate keys, so each
                // can be translated on its own.
                return ResourceManager.GetString("CUSTOMPAPER", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Custom Properties.
        /// </summary>
        internal static string CustomReportItemPropertyCustomProperties {
            get {
                return ResourceManager.GetString("CustomReportItemPropertyCustomProperties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specifies the custom properties for custom report item..
        /// </summary>
        internal static string CustomReportItemPropertyCustomPropertiesDescription {
            get {
                return ResourceManager.GetString("CustomReportItemPropertyCustomPropertiesDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Title.
        /// </summary>
        internal static string CustomTitle {
            get {
                return ResourceManager.GetString("CustomTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shared Data Sources.
        /// </summary>
        internal static string CalroRenamicsDataSources {
            get {
                return ResourceManager.GetString("CalroRenamicsDataSources", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reports.
        /// </summary>
        internal static string CalroRenamicsReportsTabName {
            get {
                return ResourceManager.GetString("CalroRenamicsReportsTabName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reports (EUD).
        /// </summary>
        internal static string CalroRenamicsReportsTabNameEud {
            get {
                return ResourceManager.GetString("CalroRenamicsReportsTabNameEud", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Dataset....
        /// </summary>
        internal static string DataExplorerMenuAddDataSet {
            get {
                return ResourceManager.GetString("DataExplorerMenuAddDataSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Data Source....
        /// </summary>
        internal static string DataExplorerMenuAddDataSource {
            get {
                return ResourceManager.GetString("DataExplorerMenuAddDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Embedded Image....
        /// </summary>
        internal static string DataExplorerMenuAddEmbeddedImage {
            get {
                return ResourceManager.GetString("DataExplorerMenuAddEmbeddedImage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Embedded Style Sheet....
        /// </summary>
        internal static string DataExplorerMenuAddEmbeddedStyleSheet {
            get {
                return ResourceManager.GetString("DataExplorerMenuAddEmbeddedStyleSheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add parameter....
        /// </summary>
        internal static string DataExplorerMenuAddParameter {
            get {
                return ResourceManager.GetString("DataExplorerMenuAddParameter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Add Slicer....
        /// </summary>
        internal static string DataExplorerMenuAddSlicer {
            get {
                return ResourceManager.GetString("DataExplorerMenuAddSlicer", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit....
        /// </summary>
        internal static string DataExplorerMenuEdit {
            get {
                return ResourceManager.GetString("DataExplorerMenuEdit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remove.
        /// </summary>
        internal static string DataExplorerMenuRemove {
            get {
                return ResourceManager.GetString("DataExplorerMenuRemove", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Share Data Source....
        /// </summary>
        internal static string DataExplorerMenuShareDataSource {
            get {
                return ResourceManager.GetString("DataExplorerMenuShareDataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Barcode Data Matrix file identifier value must be between 0 - 99.
        /// </summary>
        internal static string DataMatrixFileIdentifierOutOfRange {
            get {
                return ResourceManager.GetString("DataMatrixFileIdentifierOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Barcode Data Matrix structure number value must be between 0 - 99.
        /// </summary>
        internal static string DataMatrixStructureNumberOutOfRange {
            get {
                return ResourceManager.GetString("DataMatrixStructureNumberOutOfRange", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You must specify a data set before you can modify the fields in this data region..
        /// </summary>
        internal static string DataRegionMustSpecifyDataSet {
            get {
                return ResourceManager.GetString("DataRegionMustSpecifyDataSet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify Data Fields.
        /// </summary>
        internal static string DataSetProviderNoData {
            get {
                return ResourceManager.GetString("DataSetProviderNoData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Specify the main table for this multiple-table dataset.
        /// </summary>
        internal static string DataSetProviderNotSpecifiedMainTable {
            get {
                return ResourceManager.GetString("DataSetProviderNotSpecifiedMainTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data Sets.
        /// </summary>
        internal static string DataSets {
            get {
                return ResourceManager.GetString("DataSets", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data Views.
        /// </summary>
        internal static string DataViews {
            get {
                return ResourceManager.GetString("DataViews", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conditional formatting.
        /// </summary>
        internal static string DataVisualizerEditorAction {
            get {
                return ResourceManager.GetString("DataVisualizerEditorAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        internal static string DataVisualizerFormCancelButtonText {
            get {
                return ResourceManager.GetString("DataVisualizerFormCancelButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum color:.
        /// </summary>
        internal static string DataVisualizerFormColorScaleMaximumColorLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormColorScaleMaximumColorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum value:.
        /// </summary>
        internal static string DataVisualizerFormColorScaleMaximumLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormColorScaleMaximumLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Middle color:.
        /// </summary>
        internal static string DataVisualizerFormColorScaleMiddleColorLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormColorScaleMiddleColorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Middle value:.
        /// </summary>
        internal static string DataVisualizerFormColorScaleMiddleLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormColorScaleMiddleLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimum color:.
        /// </summary>
        internal static string DataVisualizerFormColorScaleMinimumColorLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormColorScaleMinimumColorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimum value:.
        /// </summary>
        internal static string DataVisualizerFormColorScaleMinimumLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormColorScaleMinimumLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value to compare:.
        /// </summary>
        internal static string DataVisualizerFormColorScaleValueLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormColorScaleValueLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Alternate color:.
        /// </summary>
        internal static string DataVisualizerFormDataBarAlternateColorLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormDataBarAlternateColorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color:.
        /// </summary>
        internal static string DataVisualizerFormDataBarColorLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormDataBarColorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum value:.
        /// </summary>
        internal static string DataVisualizerFormDataBarMaximumLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormDataBarMaximumLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimum value:.
        /// </summary>
        internal static string DataVisualizerFormDataBarMinimumLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormDataBarMinimumLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value to display:.
        /// </summary>
        internal static string DataVisualizerFormDataBarValueLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormDataBarValueLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zero value:.
        /// </summary>
        internal static string DataVisualizerFormDataBarZeroValueLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormDataBarZeroValueLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color 1:.
        /// </summary>
        internal static string DataVisualizerFormGradientColor1Label {
            get {
                return ResourceManager.GetString("DataVisualizerFormGradientColor1Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color 2:.
        /// </summary>
        internal static string DataVisualizerFormGradientColor2Label {
            get {
                return ResourceManager.GetString("DataVisualizerFormGradientColor2Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gradient type:.
        /// </summary>
        internal static string DataVisualizerFormGradientTypeLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormGradientTypeLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color 1:.
        /// </summary>
        internal static string DataVisualizerFormHatchColor1Label {
            get {
                return ResourceManager.GetString("DataVisualizerFormHatchColor1Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color 2:.
        /// </summary>
        internal static string DataVisualizerFormHatchColor2Label {
            get {
                return ResourceManager.GetString("DataVisualizerFormHatchColor2Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Hatch style:.
        /// </summary>
        internal static string DataVisualizerFormHatchStyleLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormHatchStyleLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit conditional formatting rule.
        /// </summary>
        internal static string DataVisualizerFormHeadingLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormHeadingLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Icon set:.
        /// </summary>
        internal static string DataVisualizerFormIconSetLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormIconSetLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value 1:.
        /// </summary>
        internal static string DataVisualizerFormIconSetValue1Label {
            get {
                return ResourceManager.GetString("DataVisualizerFormIconSetValue1Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value 2:.
        /// </summary>
        internal static string DataVisualizerFormIconSetValue2Label {
            get {
                return ResourceManager.GetString("DataVisualizerFormIconSetValue2Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value 3:.
        /// </summary>
        internal static string DataVisualizerFormIconSetValue3Label {
            get {
                return ResourceManager.GetString("DataVisualizerFormIconSetValue3Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value 4:.
        /// </summary>
        internal static string DataVisualizerFormIconSetValue4Label {
            get {
                return ResourceManager.GetString("DataVisualizerFormIconSetValue4Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value 5:.
        /// </summary>
        internal static string DataVisualizerFormIconSetValue5Label {
            get {
                return ResourceManager.GetString("DataVisualizerFormIconSetValue5Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        internal static string DataVisualizerFormOKButtonText {
            get {
                return ResourceManager.GetString("DataVisualizerFormOKButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Color:.
        /// </summary>
        internal static string DataVisualizerFormRangeBarColorLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormRangeBarColorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Length to display:.
        /// </summary>
        internal static string DataVisualizerFormRangeBarLengthLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormRangeBarLengthLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maximum value:.
        /// </summary>
        internal static string DataVisualizerFormRangeBarMaximumLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormRangeBarMaximumLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Minimum value:.
        /// </summary>
        internal static string DataVisualizerFormRangeBarMinimumLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormRangeBarMinimumLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Progress color:.
        /// </summary>
        internal static string DataVisualizerFormRangeBarProgressColorLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormRangeBarProgressColorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Progress length:.
        /// </summary>
        internal static string DataVisualizerFormRangeBarProgressLengthLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormRangeBarProgressLengthLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Starting value:.
        /// </summary>
        internal static string DataVisualizerFormRangeBarStartingValueLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormRangeBarStartingValueLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conditional Formatting.
        /// </summary>
        internal static string DataVisualizerFormTitle {
            get {
                return ResourceManager.GetString("DataVisualizerFormTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use alternate color:.
        /// </summary>
        internal static string DataVisualizerFormUseAlternateColorLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormUseAlternateColorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use middle color:.
        /// </summary>
        internal static string DataVisualizerFormUseMiddleColorLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormUseMiddleColorLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Use progress description....
        /// </summary>
        internal static string DataVisualizerFormUseProgressLabel {
            get {
                return ResourceManager.GetString("DataVisualizerFormUseProgressLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Field.
        /// </summary>
        internal static string DbField {
            get {
                return ResourceManager.GetString("DbField", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Object reference not set to an instance of an object.
        /// </summary>
        internal static string DDFormatException1 {
            get {
                return ResourceManager.GetString("DDFormatException1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No sharable data source is selected.
        /// </summary>
        internal static string DDFormatException2 {
            get {
                return ResourceManager.GetString("DDFormatException2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data source &apos;{0}&apos; is current not connected to any data source file, please be noted that the current selected data source object in report explorer will be shared to existing data source file, instead of creating a new data source file..
        /// </summary>
        internal static string DDFormatException3 {
            get {
                // {0} receives the data source name.
                return ResourceManager.GetString("DDFormatException3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete current data source connection and create a shared data source connection.
        /// </summary>
        internal static string DDFormatException4 {
            get {
                return ResourceManager.GetString("DDFormatException4", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to An error occurred when trying to save to the file in the user preferences folder: Designer.DataVisualizer.Preferences.
        /// </summary>
        internal static string DDFormatException5 {
            get {
                // The preferences file name inside the text is an identifier, not prose, and
                // should not be translated.
                return ResourceManager.GetString("DDFormatException5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Shared Data Source File (*.rdsx)|*.rdsx.
        /// </summary>
        internal static string DdrExplorerModel_ShareSelectedDataSource_Shared_Data_Source_File_rdsx {
            get {
                // This is another file dialog filter in description|pattern form; it must stay a
                // single pair so that only .rdsx files are offered.
                return ResourceManager.GetString("DdrExplorerModel_ShareSelectedDataSource_Shared_Data_Source_File_rdsx", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Common Values.
        /// </summary>
        internal static string DdrReportExplorerCommonValuesNode {
            get {
                return ResourceManager.GetString("DdrReportExplorerCommonValuesNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data Sources.
        /// </summary>
        internal static string DdrReportExplorerDataSourcesNode {
            get {
                return ResourceManager.GetString("DdrReportExplorerDataSourcesNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Document Outline.
        /// </summary>
        internal static string DdrReportExplorerDocumentOutlineNode {
            get {
                return ResourceManager.GetString("DdrReportExplorerDocumentOutlineNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Embedded Images.
        /// </summary>
        internal static string DdrReportExplorerEmbeddedImagesNode {
            get {
                return ResourceManager.GetString("DdrReportExplorerEmbeddedImagesNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Embedded Style Sheets.
        /// </summary>
        internal static string DdrReportExplorerEmbeddedStyleSheetsNode {
            get {
                return ResourceManager.GetString("DdrReportExplorerEmbeddedStyleSheetsNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report.
        /// </summary>
        internal static string DdrReportExplorerReportNode {
            get {
                return ResourceManager.GetString("DdrReportExplorerReportNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to CP288.
        /// </summary>
        internal static string DefaultBarcodeCodePage {
            get {
                // This code page name is passed on as a value, not shown as text, so it must stay
                // in a form the barcode encoder accepts.
                return ResourceManager.GetString("DefaultBarcodeCodePage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Detail.
        /// </summary>
        internal static string DefaultDetail {
            get {
                return ResourceManager.GetString("DefaultDetail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to =true.
        /// </summary>
        internal static string DefaultFilter {
            get {
                // This is a filter expression: the leading '=' marks it as an expression, and
                // "true" lets every row pass.
                return ResourceManager.GetString("DefaultFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Arial.
        /// </summary>
        internal static string DefaultFontFamily {
            get {
                // The value is a font family name. If a localized name is not installed, the font
                // is substituted when it is created.
                return ResourceManager.GetString("DefaultFontFamily", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The default layer cannot be renamed..
        /// </summary>
        internal static string DefaultLayerCanNotBeRenamed {
            get {
                return ResourceManager.GetString("DefaultLayerCanNotBeRenamed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PageFooter.
        /// </summary>
        internal static string DefaultPageFooter {
            get {
                return ResourceManager.GetString("DefaultPageFooter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to PageHeader.
        /// </summary>
        internal static string DefaultPageHeader {
            get {
                return ResourceManager.GetString("DefaultPageHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New description.
        /// </summary>
        internal static string DefaultReportDescription {
            get {
                return ResourceManager.GetString("DefaultReportDescription", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Description text box for parameter {0}.
        /// </summary>
        internal static string DefaultReportDescriptionOnModify {
            get {
                // {0} receives the parameter name.
                return ResourceManager.GetString("DefaultReportDescriptionOnModify", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to TextBox.
        /// </summary>
        internal static string DefaultReportParameterName {
            get {
                // This is the base name for new report parameters. Like other element names it
                // should remain a valid identifier after translation.
                return ResourceManager.GetString("DefaultReportParameterName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Report.rpx.
        /// </summary>
        internal static string DefaultSaveFilename {
            get {
                // The .rpx extension in this default file name must be kept, because it identifies
                // the file type in save dialogs.
                return ResourceManager.GetString("DefaultSaveFilename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Detail.
        /// </summary>
        internal static string DefaultSectionReportDetailName {
            get {
                return ResourceManager.GetString("DefaultSectionReportDetailName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Delete element &apos;{0}&apos; of type {1}.
        /// </summary>
        internal static string DeleteControl {
            get {
                // {0} receives the element name and {1} its type name; both placeholders are
                // required by the formatting call.
                return ResourceManager.GetString("DeleteControl", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DeleteDataElement {
            get {
                object obj = ResourceManager.GetObject("DeleteDataElement", resourceCulture);
                // The Bitmap comes straight from the resource set. Whether the caller should
                // dispose it depends on whether it shares the instance elsewhere.
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
