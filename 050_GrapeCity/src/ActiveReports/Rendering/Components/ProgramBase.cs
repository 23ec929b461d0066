/*
 * Shared base for report-item programs. It keeps the program services and data content and owns
 * one ExpressionCompiler, which receives every CompileExpression call. The IsConst, IsStatic,
 * RequiresRenderingServices and HasThemeRefs flags are read from that compiler rather than stored
 * here. EvalConst bypasses the compiler and evaluates through the services' constant evaluator.
 */
using System;
using GrapeCity.ActiveReports.Expressions;
using GrapeCity.ActiveReports.Annotations;
using Content = GrapeCity.Enterprise.Data.DataEngine.Definitions.Content;
using GrapeCity.ActiveReports.Core.Rendering.Internal;
using ExpressionInfo = GrapeCity.Enterprise.Data.Expressions.ExpressionInfo;
using GrapeCity.ActiveReports.Extensibility.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Components.Interfaces;

namespace GrapeCity.ActiveReports.Rendering.Components
{
  public abstract class ProgramBase : IProgram
  {
    protected ProgramBase(IProgramServices services, Content dataContent, bool isRenderTimeItem = false)
    {
      if (services == null)
      {
        throw new ArgumentNullException("services");
      }
      
      this.Services = services;
      this.DataContent = dataContent;
      // The theme flag is true only when ThemeCount exceeds 1; for example, 0 or 1 themes give
      // false.
      this._expressionsCompiler = new ExpressionCompiler(services.ConstEvaluator, this.Services.ThemeCount > 1, dataContent, isRenderTimeItem);
    }

    public IProgramServices Services { get; private set; }

    public Content DataContent { get; private set; }

    public IReportRenderingContext RenderingContext
    {
      get { return this.Services.RenderingContext; }
    }

    public IReport Report
    {
      get { return this.Services.Report; }
    }

    public bool IsConst
    {
      get { return this._expressionsCompiler.IsConst; }
    }

    public virtual bool IsStatic
    {
      get { return this._expressionsCompiler.IsStatic; }
    }

    public virtual bool RequiresRenderingServices
    {
      get { return this._expressionsCompiler.RequiresRenderingServices; }
    }

    /// <summary>
    /// The disableCache argument is not passed on, and convert is applied through Convert on the
    /// compiled function.
    /// </summary>
    [Obsolete("This method will be removed in future versions. Use CompileExpression<T>(ExpressionInfo expression, T defval) instead.")]
    public virtual EvalFunc<T> CompileExpression<T>(ExpressionInfo expression, T defval, bool disableCache = false, Func<T, T> convert = null)
    {
      return this._expressionsCompiler.CompileExpression<T>(expression, defval).Convert(convert);
    }

    private protected EvalFunc<T> CompileExpression<T>(ExpressionInfo expression, T defval)
    {
      return this._expressionsCompiler.CompileExpression<T>(expression, defval);
    }

    /// <summary>
    /// The fallback is default(T), for example 0 for int or null for string, and the data set name
    /// goes through to the compiler.
    /// </summary>
    private protected EvalFunc<T> CompileExpression<T>(ExpressionInfo expression, Func<object, T> convert, string dataSetName)
    {
      return this._expressionsCompiler.CompileExpression<T>(expression, convert, default(T), dataSetName);
    }

    [Obsolete("This method will be removed in future versions. Use EvalConst<T>(ExpressionInfo expression, T defval) instead.")]
    protected T EvalConst<T>(ExpressionInfo expression, T defval, [CanBeNull] Func<T, T> convert)
    {
      // The constant result goes through ChangeType with defval, and then convert runs only when
      // it is supplied.
      var value = this.Services.ConstEvaluator.Evaluate(expression).ChangeType(defval);
      return convert == null ? value : convert(value);
    }

    /// <summary>
    /// Same as the obsolete overload, without the convert step.
    /// </summary>
    private protected T EvalConst<T>(ExpressionInfo expression, T defval)
    {
      return this.Services.ConstEvaluator.Evaluate(expression).ChangeType(defval);
    }

    internal bool HasThemeRefs
    {
      get { return this._expressionsCompiler.HasThemeRefs; }
    }

    /// <summary>
    /// Created once in the constructor and never replaced, so all compilation and flag reads share
    /// it.
    /// </summary>
    private readonly ExpressionCompiler _expressionsCompiler;
  }
}
