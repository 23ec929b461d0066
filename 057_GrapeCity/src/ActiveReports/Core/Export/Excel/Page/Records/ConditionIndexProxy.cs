/*
 * Keeps a ConditionIndex that is shared along a chain of nested proxy contexts. The constructor
 * picks the storage. If the parent context is itself a ConditionIndexProxy, get and set forward to
 * it. Otherwise the proxy holds the value itself. So every proxy in a chain reads and writes the
 * value stored by the outermost one.
 */
namespace GrapeCity.ActiveReports.Core.Export.Excel.Page.Records
{
	internal class ConditionIndexProxy : IndexedWorksheetContext
	{
	
        #region fields

		/// <summary>
		/// Either local storage or a forwarder to the parent proxy; it is chosen once and never
		/// replaced.
		/// </summary>
		private ConditionIndexHolder _irecord;
	
        #endregion

        #region .ctor

        public ConditionIndexProxy(RecordContext context)
            :base(context)
        {
            // Any non-proxy parent, including null, gives a fresh local value that starts at 0.
            ConditionIndexProxy casted = context as ConditionIndexProxy;
            if (casted == null)
                _irecord = new EmptyConditionIndexHolder();
            else
                _irecord = new WrappedConditionIndexHolder(casted);
        }

        #endregion

        #region public properties

        public int ConditionIndex
        {
            get { return _irecord.ConditionIndex; }
            set { _irecord.ConditionIndex = value; }
        }

        #endregion

        #region inner structures

        private abstract class ConditionIndexHolder
        {
            public abstract int ConditionIndex { get; set; }
        }

        private class EmptyConditionIndexHolder : ConditionIndexHolder
        {
            private int _conditionIndex;
            
            public override int ConditionIndex
            {
                get { return _conditionIndex; }
                set { _conditionIndex = value; }
            }
        }

        /// <summary>
        /// Forwards both directions, so a value set on a nested proxy is visible on its parent and
        /// the reverse.
        /// </summary>
        private class WrappedConditionIndexHolder : ConditionIndexHolder
        {
            private ConditionIndexProxy _ccf;
            
            public WrappedConditionIndexHolder(ConditionIndexProxy fcc)
            {
                _ccf = fcc;
            }
            public override int ConditionIndex
            {
                get { return _ccf.ConditionIndex; }
                set { _ccf.ConditionIndex = value; }
            }
        }

        #endregion

	}
}
