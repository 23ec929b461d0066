/*
 * Chains several functions into one, evaluating them from the last list entry to the first so the
 * result equals nested application. It also satisfies IFunction by carrying an optional Expression
 * that callers set and read back.
 */
using System.Collections.Generic;
using GrapeCity.DataVisualization.TypeScript;

namespace GrapeCity.DataVisualization.Chart
{
    public class _CompositeFunction : IFunction
    {
        private readonly List<IFunction> m_functions;
        private Expression m_expression;

        public string type()
        {
            return "CompositeFunction";
        }

        public _CompositeFunction(List<IFunction> functions)
        {
            m_expression = null;
            m_functions = (List<IFunction>)ArrayExtension.slice(functions);
        }

        public double? y(double? x)
        {
            // Missing or NaN input, or an empty chain, yields null rather than passing x through
            // unchanged.
            if (!x.HasValue || Functions.isNaN(x) || m_functions.Count == 0)
            {
                return null;
            }


            double? f = x;
            int i;
            // Reverse order makes y(x) = f0(f1(...fn(x))); for [g, h] with g(v)=2v and h(v)=v+1,
            // y(3) is h first (4), then g (8).
            for (i = m_functions.Count - 1; i >= 0; --i)
            {
                f = m_functions[i].y(f);
            }

            return f;
        }
        public void setExpression(Expression expression)
        {
            m_expression = expression;
        }

        public Expression expression()
        {
            return m_expression;
        }
    }
}
