/*
 * Contract for a formula engine that holds formulas by integer id. BindingUtil calls Prepare after
 * providers are set up and calls Unprepare once every row is built.
 */
namespace GrapeCity.ActiveReports.Chart.Axes
{
    internal abstract class FormulaEvaluator
    {
        public abstract void Prepare();
        public abstract void Unprepare() ;
        public abstract int AddFormula();
        public abstract void RemoveFormula(int formulaId);
        public abstract void Evaluate(int formulaId, object[] args, out object result);
        public abstract void SetFormulaExpression(int formulaId, string expression) ;
    }
}
