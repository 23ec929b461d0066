/*
 * Evaluates a named template tag. Each access builds fresh tag arguments from the parameters' own
 * values, in order and recursively, and asks the context's template processor for the result.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
    using System.Collections;

    internal class ExpressionData
    {
        private BiffContext context;
        private string funtionName;
        public ArrayList Parameters = new ArrayList();

        public ExpressionData(BiffContext context, string tagName)
        {
            this.context = context;
            this.funtionName = tagName;
        }

        public virtual object Value
        {
            get
            {
                // The result is not cached, so each read of Value runs the processor again.
                TagEventArgs t = new TagEventArgs();
                t.TagName = this.funtionName;
                foreach (ExpressionData dt in this.Parameters)
                {
                    t.TagArguments.Add(dt.Value);
                }

                this.context.TemplateProcessor.cki(t);

                return t.Value;
            }
        }
    }
}
