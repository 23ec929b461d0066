/*
 * Lists the workbook's chart sheets as Chart2 facades. Enumeration, indexing by one-based position
 * or by name, and Add all build a new Chart2 around the model's ChartSheet on each call, so the
 * collection itself holds only the workbook reference. Visible reads across every chart sheet and
 * collapses them to one value, and when written it sets the same value on all of them.
 */
using GrapeCity.SharpCells;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal sealed class ChartSheets : System.Collections.IEnumerable
    {
        private Workbook3 _sheets;

        internal ChartSheets(Workbook3 sheets)
		{
			_sheets=sheets;
		}

       
		//Enumeration collection
		#region IEnumerable Members

        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            // Wraps the workbook's chart enumerator so that each element comes back as a Chart2
            // rather than the raw ChartSheet.
            return new ChartSheetEnumerator(_sheets.Charts.GetEnumerator());
        }
        ////We need a special enumerator as we are returning wrapper objects on top of the real objects
        private class ChartSheetEnumerator : System.Collections.IEnumerator
        {
            private System.Collections.IEnumerator m_Enumerator;
            public ChartSheetEnumerator(System.Collections.IEnumerator enumerator)
            {
                m_Enumerator = enumerator;
            }

            #region IEnumerator Members

            public bool MoveNext()
            {
                return m_Enumerator.MoveNext();
            }

            public void Reset()
            {
                m_Enumerator.Reset();
            }

            public object Current
            {
                // Creates a new Chart2 on every read of Current, so two reads at one position give
                // distinct wrappers over the same sheet.
                get { return new Chart2((ChartSheet)m_Enumerator.Current); }
            }

            #endregion
        }
		#endregion

		public int Count
		{
			get 
			{
				return _sheets.Charts.Count;
			}
		}

		
		public Chart2 this[int index]
		{
			get 
			{
				// One-based: this[1] wraps Charts[0].
				return new Chart2(_sheets.Charts[index-1]);
			}
		}



        public Chart2 this[string name]
        {

            get
            {
                // The name lookup is done by the workbook's FindChart, and its result is wrapped
                // as found.
                return new Chart2(_sheets.FindChart(name));
            }
        }

        /// <summary>
        /// <para>Returns or sets the visibility of the chart sheets; Undefined when they differ.</para>
        /// </summary>
        public SheetVisibility Visible
        {
            get
            {
                // The first chart sheet supplies the reference value, so the getter expects at
                // least one chart sheet. Example: visibilities Visible, Hidden give Undefined,
                // while Visible, Visible give Visible.
                SheetVisibility visibility = _sheets.Charts[0].Visibility;
                bool same = true;
                foreach (ChartSheet s in _sheets.Charts)
                {
                    if (s.Visibility != visibility)
                        same = false;

                }
                if (same == true)
                {
                    return visibility;
                }
                else
                {
                    return SheetVisibility.Undefined;
                }
            }
            set
            {
                foreach (ChartSheet s in _sheets.Charts)
                {
                    s.Visibility = value;
                }
            }
        }

        public Chart2 Add(object before, object after, object count)
		{
			return new Chart2(_sheets.AddChart());
		}

		
		public Chart2 Add()
		{
			return new Chart2 (_sheets.AddChart());
		}

		public void Delete()
		{
			// Deletes each chart through its Chart2 facade, which removes that chart from the
			// workbook.
			foreach(var obj in this)
			{
				((Chart2)obj).Delete();
			}
		}
    }
}
