/*
 * Lists reference-type items and renders them as text: ToString writes a "Line Count" header and
 * then each item's own ToString in list order, with no separator between items.
 */
using System.Collections.Generic;
using System.Text;

namespace GrapeCity.ActiveReports.Core.Document.Support
{
    internal class DumpableList<T0> : List<T0> where T0 : class
    {
        public DumpableList(int capacity)
            : base(capacity)
        {
        }

        class ItemWriter
        {
            #region Fields (1)

            public StringBuilder sb;

            #endregion Fields

            #region Methods (1)

            public void Append(T0 page)
            {
                (sb).AppendFormat("{0}", page.ToString());
            }
            #endregion Methods
        }

        #region Methods

        public override string ToString()
        {
            var vp = new ItemWriter
            {
                sb = new StringBuilder()
            };
            (vp.sb).AppendFormat("\tLine Count: {0}\r\n", Count);
            // ForEach calls ItemWriter.Append for each item, and Append writes into the one shared
            // StringBuilder; a null item throws.
            ForEach(vp.Append);
            return (vp.sb).ToString();
        }
        #endregion Methods
    }
}
