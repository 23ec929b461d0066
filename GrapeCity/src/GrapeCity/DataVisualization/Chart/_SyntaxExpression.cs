/*
 * Turns text templates into strings and ranks chart views. A template expression holds a list of
 * segments. Each segment evaluates its own expression through its engine, which is either the
 * Excel-style engine or the token engine. It then formats the result using the segment's format or
 * the proxy's default, plus the proxy's format type and string formatting. The identity proxy
 * recognises "current" expressions, resolves them through an identifier proxy and keeps the type
 * of the last value reported to its callback. The comparer orders views by hover state first, then
 * by floated state.
 */
using System;
using System.Collections.Generic;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.DataVisualization.Options;
using GrapeCity.DataVisualization.TypeScript;

internal class IdentityCalculationProxy : ICalculationEngineProxy
{
    public IdentityCalculationProxy(IIdentifierProxy identifierProxy)
    {
        _identifierProxy = identifierProxy;
        // The stored type stays null until resultCallback runs, so GetValueType returns null
        // before any value has been reported.
        _result = null;
    }
    private IIdentifierProxy _identifierProxy;
    public DataValueType GetValueType()
    {
        // Gives the type of the most recent value passed to resultCallback; each callback
        // overwrites the previous one.
        return _result;
    }
    public bool isIdentityExpression(string syntaxExpression)
    {
        // Matches exactly "current", or a string longer than 8 characters that begins with
        // "current.". For example, "current.x" (9 characters) matches, while "current." alone (8)
        // and "currentX" do not.
        return syntaxExpression == "current" || syntaxExpression.Length > 8 && StringExtension.substring(syntaxExpression, 0, 8) == "current.";
    }
    public object getIdentityValue(string syntaxExpression)
    {
        // The whole expression, including its "current" prefix, is handed to the identifier proxy
        // unchanged.
        return _identifierProxy.getIdentifierValue(syntaxExpression);
    }
    public void resultCallback(object value)
    {
        // Only the converted type is kept, not the raw value.
        _result = _DataValueTypeExtension._toDataValueType(value);
    }
    private DataValueType _result;
}

internal class ExcelTemplateSegment : ITemplateSegment
{
    public ExcelTemplateSegment(ISyntaxExpression syntaxExpression, _ExcelSyntaxEngine syntaxEngine, string format = null)
    {
        _syntaxExpression = syntaxExpression;
        _format = format;
        _syntaxEngine = syntaxEngine;
    }
    private readonly ISyntaxExpression _syntaxExpression;
    private readonly _ExcelSyntaxEngine _syntaxEngine;
    public _ExcelSyntaxEngine GetEngine()
    {
        return _syntaxEngine;
    }
    public ISyntaxExpression syntaxExpression
    {
        get
        {
            return _syntaxExpression;
        }
    }
    private readonly string _format;
    public string format
    {
        get
        {
            return _format;
        }
    }
    public string evaluate(ITemplateProxy templateProxy, List<IConfigPluginOption> options, PluginCollection plugins)
    {
        // The raw value is computed first and only turned into text on the last line.
        var value = _syntaxEngine.evaluate(_syntaxExpression, templateProxy, options, plugins);
        // An explicit segment format wins; without one, the template proxy supplies a default for
        // this particular expression.
        var formatValue = _format ?? templateProxy._getDefaultFormat(_syntaxExpression);
        var formatValueType = templateProxy._getDefaultFormatType();
        var stringFormatting = templateProxy._getStringFormatting();
        // The default converter collection is rebuilt on every call, and the plugin options are
        // applied before the data value is converted.
        return _BuildInTextInfoConverterBuilderCollection._defaultBuildInTextInfoConverterBuilders()._textInfoConverter(options, plugins)._convertDataValue(value, formatValue, formatValueType, stringFormatting);
    }
}

internal class TokenTemplateSegment : ITemplateSegment
{
    public TokenTemplateSegment(ITokenSyntaxExpression syntaxExpression, _TokenSyntaxEngine syntaxEngine, string format = null)
    {
        _syntaxExpression = syntaxExpression;
        _format = format;
        _syntaxEngine = syntaxEngine;
    }
    private readonly ITokenSyntaxExpression _syntaxExpression;
    public ISyntaxExpression syntaxExpression
    {
        get
        {
            return _syntaxExpression;
        }
    }
    private readonly string _format;
    public string format
    {
        get
        {
            return _format;
        }
    }
    private readonly _TokenSyntaxEngine _syntaxEngine;
    public string evaluate(ITemplateProxy templateProxy, List<IConfigPluginOption> options, PluginCollection plugins)
    {
        // The token engine yields value info rather than a plain data value, which is why the last
        // line uses _convertValueInfo.
        var valueInfo = _syntaxEngine.evaluate(_syntaxExpression, templateProxy, options, plugins);
        var formatValue = _format ?? templateProxy._getDefaultFormat(_syntaxExpression);
        var formatValueType = templateProxy._getDefaultFormatType();
        var stringFormatting = templateProxy._getStringFormatting();
        return _BuildInTextInfoConverterBuilderCollection._defaultBuildInTextInfoConverterBuilders()._textInfoConverter(options, plugins)._convertValueInfo(valueInfo, formatValue, formatValueType, stringFormatting);
    }
}

internal class TemplateSyntaxExpression : _SyntaxExpression, ITemplateSyntaxExpression
{
    public TemplateSyntaxExpression(string syntaxExpression, List<ITemplateSegment> segments) : base(syntaxExpression)
    {
        _segments = segments;
    }
    private List<ITemplateSegment> _segments;
    public List<ITemplateSegment> segments
    {
        get
        {
            return _segments;
        }
    }
}

internal class TokenSyntaxExpression : _SyntaxExpression, ITokenSyntaxExpression
{
    /// <summary>
    /// The index is nullable, so a token expression may carry no index at all.
    /// </summary>
    public TokenSyntaxExpression(string syntaxExpression, string token, string path, Nullable<double> index) : base(syntaxExpression)
    {
        _token = token;
        _path = path;
        _index = index;
    }
    private string _token;
    public string token
    {
        get
        {
            return _token;
        }
    }
    private string _path;
    public string path
    {
        get
        {
            return _path;
        }
    }
    private Nullable<double> _index;
    public Nullable<double> index
    {
        get
        {
            return _index;
        }
    }
}

internal class ViewComparer : GrapeCity.DataVisualization.Chart.IComparer<IView>
{
    /// <summary>
    /// Returns 1 when only a is hovered, -1 when only b is, and 0 when both or neither are.
    /// </summary>
    private int _compareHover(IView a, IView b)
    {
        if (_isHoverSeries(a))
        {
            return !_isHoverSeries(b) ? 1 : 0;
        }
        return _isHoverSeries(b) ? -1 : 0;
    }
    private int _compareFloat(IView a, IView b)
    {
        // Uses the same 1, -1, 0 scheme as the hover check, applied to floated point views.
        if (_isFloatSeries(a))
        {
            return !_isFloatSeries(b) ? 1 : 0;
        }
        return _isFloatSeries(b) ? -1 : 0;
    }
    private bool _isHoverSeries(IView a)
    {
        // Views that do not implement IHoverView count as not hovered.
        if (a is IHoverView)
        {
            return (a as IHoverView)._isHover();
        }
        return false;
    }
    private bool _isFloatSeries(IView a)
    {
        // Views that do not implement IPointView count as not floated.
        if (a is IPointView)
        {
            return (a as IPointView)._floated;
        }
        return false;
    }
    public double _compare(IView a, IView b)
    {
        int result;
        // Hover decides first, and float is consulted only on a hover tie. For example, a hovered
        // a against a floated, unhovered b gives 1 whatever a's float state is.
        result = _compareHover(a, b);
        if (result != 0)
        {
            return result;
        }
        result = _compareFloat(a, b);
        return result;
    }
    public ViewComparer()
    {
    }
}

namespace GrapeCity.DataVisualization.Chart
{
    public class _SyntaxExpression : ISyntaxExpression
    {
        public _SyntaxExpression(string syntaxExpression)
        {
            _syntaxExpression = syntaxExpression;
        }
        private string _syntaxExpression;
        public string syntaxExpression
        {
            get
            {
                return _syntaxExpression;
            }
            private set
            {
                // The private setter means the expression text cannot be changed from outside once
                // the constructor has set it.
                _syntaxExpression = value;
            }
        }
    }
}
