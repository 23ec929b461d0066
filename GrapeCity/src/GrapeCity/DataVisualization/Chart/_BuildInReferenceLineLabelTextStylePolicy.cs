/*
 * Picks the text style for reference line labels. A collection of plugin builders is asked, in the
 * order the base collection yields them, for a style policy. The first non-null policy is used,
 * otherwise a shared default policy is returned. The default builds one empty style and applies
 * three text style options to it in turn: the definition's dv config option, then its plot config
 * option, then the option passed in, so the label's own option is applied last.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;




using GrapeCity.DataVisualization.Options;
namespace GrapeCity.DataVisualization.Chart
{
    #region DefaultReferenceLineLabelTextStylePolicy
    public class DefaultReferenceLineLabelTextStylePolicy : IReferenceLineLabelTextStylePolicy
    {
        /// <summary>
        /// Shared instance, returned as the fallback whenever no plugin builder supplies a policy.
        /// </summary>
        public static readonly DefaultReferenceLineLabelTextStylePolicy _defaultReferenceLineLabelTextStylePolicy = new DefaultReferenceLineLabelTextStylePolicy();
    
        public IStyle _getTextStyle(ITextStyleOption textStyleOption, IReferenceLineCartesianOverlayItemView referenceLineItem) 
        { 
            // All seven arguments are null, so the style starts empty and gets its values only
            // from the options applied below.
            IStyle textStyle = _StyleUtility._buildStyle(null, null,null , null, null, null, null);
            _OptionUtility._applyTextStyleOption(textStyle, referenceLineItem._getOverlayView()._getDefinition()._dvConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(textStyle, referenceLineItem._getOverlayView()._getDefinition()._plotConfigOption.textStyle);
            _OptionUtility._applyTextStyleOption(textStyle, textStyleOption);     
            return textStyle;
        }
    }
    #endregion DefaultReferenceLineLabelTextStylePolicy
    #region _BuildInReferenceLineLabelTextStylePolicyBuilderCollection

    public class _BuildInReferenceLineLabelTextStylePolicyBuilderCollection :  _BuildInObjectCollection< IReferenceLineLabelTextStylePolicyBuilder >
    {
        /// <summary>
        /// Null until the accessor below first runs, and then reused by every later call.
        /// </summary>
        private static _BuildInReferenceLineLabelTextStylePolicyBuilderCollection _defaultBuildInReferenceLineLabelTextStylePolicyBuilderCollection;
        public const String _pluginType = "ReferenceLineLabelTextStylePolicyBuilder";
    
        /// <summary>
        /// Synchronized locks the type for the null check and creation, so concurrent first calls
        /// still create only one collection. It starts with an empty builder list and the plugin
        /// type name.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public static _BuildInReferenceLineLabelTextStylePolicyBuilderCollection _defaultBuildInReferenceLineLabelTextStylePolicyBuilders() { if (_defaultBuildInReferenceLineLabelTextStylePolicyBuilderCollection == null) _defaultBuildInReferenceLineLabelTextStylePolicyBuilderCollection = new _BuildInReferenceLineLabelTextStylePolicyBuilderCollection(new List<IReferenceLineLabelTextStylePolicyBuilder>(), _pluginType); return _defaultBuildInReferenceLineLabelTextStylePolicyBuilderCollection; }

        public _BuildInReferenceLineLabelTextStylePolicyBuilderCollection(List< IReferenceLineLabelTextStylePolicyBuilder > objects, string type) : base(objects, type) { }

        protected override  IReferenceLineLabelTextStylePolicyBuilder _convert(IPlugin plugin)  
        {
            // A plugin that is not a text style policy builder converts to null.
            return plugin is IReferenceLineLabelTextStylePolicyBuilder ? plugin as IReferenceLineLabelTextStylePolicyBuilder : null;
        }   

        public IReferenceLineLabelTextStylePolicy _referenceLineLabelTextStylePolicy(List<IConfigPluginOption> pluginOptions, PluginCollection pluginCollection) 
        {
            // A builder that returns null is skipped, so a later builder can still supply the
            // policy.
            foreach ( _BuildInObjectInfo< IReferenceLineLabelTextStylePolicyBuilder > o in _objects(pluginOptions, pluginCollection)) 
            {
                IReferenceLineLabelTextStylePolicy p = o.item._buildReferenceLineLabelTextStylePolicy();
                if ( p == null ) continue;
                return p;
            }
            // Reached when no builders are found or every one returned null.
            return DefaultReferenceLineLabelTextStylePolicy._defaultReferenceLineLabelTextStylePolicy;
        }
    }
    #endregion  _BuildInReferenceLineLabelTextStylePolicyBuilderCollection
}
