using System;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using PageReportModel = GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using GrapeCity.Enterprise.Data.Expressions;
using GrapeCity.Enterprise.Data.DataEngine.Definitions;

namespace GrapeCity.ActiveReports.Rendering.Components
{
    /// <summary>
    /// Represents the base class for report items.
    /// </summary> 
    public abstract class ProgramBase: IProgram
    {
        /// <summary>
        /// A single compiler per program; IsConst, IsStatic and RequiresRenderingServices report on
        /// every expression compiled through it.
        /// </summary>
        private readonly ExpressionCompiler _expressionsCompiler;

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramBase"/> class.
        /// </summary>
        /// <param name="services">Program services.</param>
        /// <param name="dataContent">Loaded above data to report item.</param>
        /// <exception cref="System.ArgumentNullException">
        /// The services is null.
        /// </exception>
        protected ProgramBase(IProgramServices services, Content dataContent, bool isRenderTimeItem = false)
        {
            // Services is checked first because the compiler set up below reads from it.
            if (services == null)
            {
                throw new ArgumentNullException(nameof(services));
            }

            Services = services;
            DataContent = dataContent;
            // Theme-aware compilation is turned on only when more than one theme exists.
            _expressionsCompiler = new ExpressionCompiler(services.ConstEvaluator, Services.ThemeCount > 1, dataContent, isRenderTimeItem);
        }

        /// <summary>
        /// Gets services provided by runtime of rendered report.
        /// </summary>
        public IProgramServices Services { get; }

        /// <summary>
        /// Gets Loaded above data to report item.
        /// </summary>
        public Content DataContent { get; }

        /// <summary>
        /// Gets rendering context.
        /// </summary>
        public IReportRenderingContext RenderingContext => Services.RenderingContext;

        /// <summary>
        /// Gets rendered report instance.
        /// </summary>
        public IReport Report => Services.Report;

        /// <summary>
        /// Gets a value indicating whether instance is constant.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is constant expressions; otherwise, <c>false</c>.
        /// </value>
        public bool IsConst => _expressionsCompiler.IsConst;

        /// <summary>
        /// Gets a value indicating whether the instance is static.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is static; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsStatic => _expressionsCompiler.IsStatic;

        /// <summary>
        /// Gets a value indicating whether the instance require rendering. 
        /// </summary>
        public virtual bool RequiresRenderingServices => _expressionsCompiler.RequiresRenderingServices;

        /// <summary>
        /// Compiles an expression for evaluating at runtime within rendering context.
        /// </summary>
        /// <typeparam name="T">A type of the result.</typeparam>
        /// <param name="expression">An expression.</param>
        /// <param name="defval">A value of the type <typeparamref name="T"/> that will be set if evaluation of an expression fails.</param>
        /// <returns>
        /// A delegate.
        /// </returns>
        public virtual EvalFunc<T> CompileExpression<T>(ExpressionInfo expression, T defval = default, bool disableCache = false, Func<T, T> convert = null)
        {
            // disableCache is accepted but not forwarded, so this base version ignores it.
            return _expressionsCompiler.CompileExpression(expression, defval, convert);
        }

        /// <summary>
        /// Evaluates a constant expression.
        /// </summary>
        /// <typeparam name="T">A type of the result.</typeparam>
        /// <param name="expression">An expression.</param>
        /// <param name="defval">A value of the type <typeparamref name="T"/> that will be set if evaluation of an expression fails.</param>
        protected T EvalConst<T>(ExpressionInfo expression, T defval = default, Func<T, T> convert = null)
        {
            // Evaluated at once with the constant evaluator, without a rendering context.
            var evalResult = Services.ConstEvaluator.Evaluate(expression);
            // If the result cannot be converted to T, defval is returned instead.
            var value = ValueConverter.ChangeType<T>(evalResult, defval);
            // convert runs only on the converted value, so it also sees defval when conversion
            // fails.
            return convert == null ? value: convert(value);
        }
    }
}
