/*
 * Connects report expressions and a donut drawing routine to the chart library through plugins.
 * CalculationEnginePlugin builds an ExpressionCalculationEngine around the report's evaluation
 * context. That engine parses each expression as a Boolean, evaluates it against a
 * ChartExpressionContext and passes any bool result to the proxy's callback.
 * ChartExpressionContext answers "Chart" and the CurrentValue, NextValue and PreviousValue
 * functions itself, and sends other names and calls on to the wrapped context. DonutRenderPlugin
 * forwards donut drawing to ChartRenderEngine, and both plugins answer queryInterface by returning
 * themselves or null.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using GrapeCity.DataVisualization.Chart;
using GrapeCity.Enterprise.Data.DataEngine.ExpressionEvaluation;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.Expressions.Evaluation;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal class CalculationEnginePlugin : ICalculationEngineBuilder, IQueryInterface, IPlugin
    {
        private GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext _context;
        private string _name = "CustomCalculationEngine";
        private string _type = "CalculationEngine";
        /// <summary>
        /// Nothing in the class assigns this, so priority always reports 0.
        /// </summary>
        private double _priority;
        public CalculationEnginePlugin(GrapeCity.ActiveReports.Core.Rendering.IEvaluationContext context)
        {
            this._context = context;
        }
        /// <summary>
        /// The name argument is ignored, and each call builds a new engine that shares the one
        /// evaluation context.
        /// </summary>
        public ICalculationEngine buildCalculationEngine(string name, ICalculationEngineProxy proxy)
        {
            return new ExpressionCalculationEngine(proxy, this._context);
        }
        string IPlugin.PluginType
        {
            get { return _type; }
        }

        string IPlugin.PluginName
        {
            get { return _name; }
        }

        public double priority
        {
            get { return _priority; }
        }

        /// <summary>
        /// The match is exact and case-sensitive, so any other name, including "iplugin", yields
        /// null.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "ICalculationEngineBuilder":
                case "IPlugin":
                    return this;
            }
            return null;
        }
    }

    internal class ExpressionCalculationEngine : ICalculationEngine
    {
        private ICalculationEngineProxy m_proxy;
        private IExpressionContext m_context;

        public ExpressionCalculationEngine(ICalculationEngineProxy proxy, IExpressionContext expressionContext)
        {
            this.m_proxy = proxy;
            // The wrapper lets expressions reach the chart's data points through the same proxy
            // that receives results.
            this.m_context = new ChartExpressionContext(expressionContext, proxy);
        }
        public void evaluate(string expressionID, string expressionString)
        {
            // The text is parsed expecting a Boolean result, compiled with no compile context,
            // then run against the chart-aware context.
            var evalResult = Eval.Compile(ExpressionInfo.Parse(expressionString, ExpressionResultType.Boolean), (Eval.CompileContext)null).Invoke(Eval.CreateContext(this.m_context)).ToObject();
            // A result that is not a bool, such as null, triggers no callback at all.
            if (evalResult is bool)
            {
                var result = (bool)evalResult;
                this.m_proxy.resultCallback(result);
            }
        }
    }

    internal class ChartExpressionContext : IExpressionContext, IDynamicObject
    {

        private IExpressionContext m_BaseContext;
        private GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.DvChart m_Chart;
        /// <summary>
        /// These are the allowed values for the optional second argument of the data point
        /// functions.
        /// </summary>
        private readonly string[] m_eventMethodArgsPos = new[] { "high", "low", "open", "close", "upper", "lower" };
        private readonly string[] m_dataPointMethods = new[] { "currentvalue", "nextvalue", "previousvalue" };

        public ChartExpressionContext(IExpressionContext baseContext, ICalculationEngineProxy proxy)
        {
            this.m_BaseContext = baseContext;
            this.m_Chart = new GrapeCity.ActiveReports.Expressions.Remote.GlobalDataTypes.DvChart(proxy);
        }

        public System.Globalization.CultureInfo Culture
        {
            get { return m_BaseContext.Culture; }
        }

        public object GetValue(string memberName)
        {
            // "Chart" is matched case-sensitively, so "chart" goes to the base context.
            if (memberName == "Chart")
            {
                return this.m_Chart;
            }
            else
            {
                return m_BaseContext.GetValue(memberName);
            }
        }

        public object Invoke(string methodName, object[] args)
        {
            if (m_dataPointMethods.Contains(methodName.ToLower()))
            {
                // With two arguments the field must be listed. CurrentValue("Sales", "Close")
                // passes because "close" is in the list, while "Volume" throws. With one argument
                // the field defaults to "value".
                if (args.Length == 2 && !m_eventMethodArgsPos.Contains(args[1].ToString().ToLower()))
                {
                    throw new ArgumentException();
                }
                var all = (List<IPlotModel>)this.m_Chart.GetPlots();
                // Single throws if no plot, or more than one plot, has the given name. The index
                // is that plot's position in the GetPlots list.
                var index = all.IndexOf(all.Where(d => d.option.name == args[0].ToString()).Single());

                if (string.Equals(methodName, "CurrentValue", StringComparison.OrdinalIgnoreCase))
                {
                    return this.m_Chart.GetPlotDataPointValue(index, "current", args.Length > 1 ? args[1].ToString() : "value");
                }
                else if (string.Equals(methodName, "NextValue", StringComparison.OrdinalIgnoreCase))
                {
                    return this.m_Chart.GetPlotDataPointValue(index, "next", args.Length > 1 ? args[1].ToString() : "value");
                }
                else if (string.Equals(methodName, "PreviousValue", StringComparison.OrdinalIgnoreCase))
                {
                    return this.m_Chart.GetPlotDataPointValue(index, "previous", args.Length > 1 ? args[1].ToString() : "value");
                }

            }
            // Reached only for names outside the three data point functions, because a lowered
            // match always hits one of the branches above.
            return m_BaseContext.Invoke(methodName, args);
        }
    }

    internal class DonutRenderPlugin : IDrawDonutRenderApi, IRenderApi, IRenderApiBuilder, IQueryInterface, IPlugin
    {
        public string api
        {
            get { return "drawDonut"; }
        }
        public string PluginName
        {
            get { return "CustomDonutRenderer"; }
        }
        public string PluginType
        {
            get { return "RenderApi"; }
        }


        public double priority
        {
            get { return 10; }
        }

        /// <summary>
        /// Returns itself only for the "drawDonut" api and ignores the option argument.
        /// </summary>
        public IRenderApi buildRenderApi(string api, GrapeCity.DataVisualization.Options.IConfigPluginOption n)
        {
            if (api == this.api)

                return this;
            else return null;
        }
        /// <summary>
        /// The engine must be a ChartRenderEngine or the cast throws, and region and ctm are not
        /// passed on.
        /// </summary>
        public void drawDonut(IRenderEngine engine, double x, double y, double r, double i, double o, double a, IRegion region = null, IMatrix ctm = null)
        {
            ((ChartRenderEngine)engine).drawDonutSegment(x, y, r, i, o, a);
        }
        /// <summary>
        /// Returns itself for exact matches of its builder and plugin interface names, and null for
        /// any other name.
        /// </summary>
        public IQueryInterface queryInterface(string name)
        {
            switch (name)
            {
                case "IRenderApiBuilder":
                case "IPlugin":
                    return this;
            }
            return null;
        }
    }



}
