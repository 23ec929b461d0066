/*
 * Wraps values and scope callbacks as EvalFunc objects so callers can treat fixed values and
 * data-dependent expressions through one Invoke call. A fixed value becomes a function that is
 * always constant. A scope callback becomes a function that is never reported constant. Convert
 * layers a post-processing step over an existing function and keeps its constness.
 */
using System;
using GrapeCity.ActiveReports.Rendering;
using GrapeCity.ActiveReports.Rendering.Components;
using GrapeCity.ActiveReports.Rendering.Data;
using GrapeCity.ActiveReports.PageReportModel;

namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    internal static class ExpressionConverter
    {
        private sealed class ConvertFunc<T> : EvalFunc<T>
        {
            /// <summary>
            /// Evaluated first on each Invoke; its result is the converter's input.
            /// </summary>
            private EvalFunc<T> innerFunc;

            /// <summary>
            /// Runs on every Invoke; the result is not cached, so the converter runs again for each
            /// scope.
            /// </summary>
            private Func<T, T> converter;

            public ConvertFunc(EvalFunc<T> func, Func<T, T> convert)
            {
                innerFunc = func;
                converter = convert;
            }

            public override T Invoke(IDataScopeInternal scope)
            {
                return converter(innerFunc.Invoke(scope));
            }

            public override bool IsConst
            {
                // Constness comes from the inner function alone, so a converter that gives varying
                // output for the same input would still be treated as constant.
                get { return innerFunc.IsConst; }
            }
        }

        private sealed class ConstFunc<T> : EvalFunc<T>
        {
            private readonly T constValue;

            public ConstFunc(T value)
            {
                constValue = value;
            }

            public override T Invoke(IDataScopeInternal scope)
            {
                return constValue;
            }

            public override bool IsConst
            {
                get { return true; }
            }
        }

        private sealed class ScopeEvalFunc<T> : EvalFunc<T>
        {
            private readonly ScopeFunc<T> scopeFunc;

            public ScopeEvalFunc(ScopeFunc<T> func)
            {
                scopeFunc = func;
            }

            public override T Invoke(IDataScopeInternal scope)
            {
                return scopeFunc.Invoke(scope);
            }

            public override bool IsConst
            {
                // Reported non-constant even when the callback ignores the scope, so callers never
                // skip re-evaluating it.
                get { return false; }
            }
        }

        public static EvalFunc<T> New<T>(T value)
        {
            return new ConstFunc<T>(value);
        }

        public static EvalFunc<T> New<T>(ScopeFunc<T> f)
        {
            return new ScopeEvalFunc<T>(f);
        }

        public static EvalFunc<T> Convert<T>(this EvalFunc<T> func, Func<T, T> convert)
        {
            // With no converter, the same function object is returned unwrapped, which avoids an
            // extra call layer per evaluation.
            if (convert != null)
            {
                return new ConvertFunc<T>(func, convert);
            }
            return func;
        }
    }
}
