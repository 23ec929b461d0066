/*
 * Presents a conditional-format collection as FormatCondition wrappers. Add, the one-based indexer
 * and both enumerators create a new wrapper around the adapter each time, while Count and the two
 * Delete overloads forward to the collection.
 */
using GrapeCity.SharpCells;
using System.Collections.Generic;
using System.Collections;

namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records 
{
    internal class FormatConditions : System.Collections.IEnumerable
    {
        private FormatConditionCollection _FormatConditions;

        internal FormatConditions(FormatConditionCollection FormatConditions)
        {
            _FormatConditions = FormatConditions;
        }

        public void Delete(int index)
        {
            _FormatConditions.Delete(index);
        }

        public void Delete()
        {
            _FormatConditions.Delete();
        }

        public FormatCondition Add(FormatConditionType conditionType, FormatConditionOperator conditionOperator, string formula1, string formula2)
        {
            // Returns a wrapper around the adapter the collection creates, so the caller can go on
            // to change formats on the new condition.
            return new FormatCondition(_FormatConditions.AddCondition(conditionType, conditionOperator, formula1, formula2));
        }

        public FormatCondition this[int index]
        {
            get
            {
                // One-based: this[1] wraps entry 0 of the collection.
                return new FormatCondition(_FormatConditions[index-1]);
            }
        }

        public int Count
        {
            get
            {
                return _FormatConditions.Count;
            }
        }

        /// <summary>
        /// The explicit interface method delegates to the public GetEnumerator, so foreach and
        /// direct callers get the same wrapping enumerator.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return new FormatConditionEnumerator(_FormatConditions.GetEnumerator());
        }

        private class FormatConditionEnumerator : System.Collections.IEnumerator
        {
            private readonly System.Collections.IEnumerator _parent;
            public FormatConditionEnumerator(System.Collections.IEnumerator parent)
            {
                _parent = parent;
            }

            #region IEnumerator Members

            public void Reset()
            {
                _parent.Reset();
            }

            public object Current
            {
                get
                {
                    // Casts each element to FormatConditionAdapter and wraps it, making a new
                    // wrapper on every read of Current.
                    return new FormatCondition((FormatConditionAdapter)_parent.Current);
                }
            }

            public bool MoveNext()
            {
                return _parent.MoveNext();
            }


            #endregion
            
        }
    }
}
