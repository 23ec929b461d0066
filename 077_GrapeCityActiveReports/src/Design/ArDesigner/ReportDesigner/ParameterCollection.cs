/*
 * Presents a SectionReport's Parameters as a non-generic IList that designer editors can work
 * with. Every call that can change the list is wrapped in OnComponentChanging and
 * OnComponentChanged for the report's "Parameters" property, so the designer host is told about
 * each edit. The change service and the property descriptor are looked up lazily from the report's
 * site on first access. Reads such as Count, the indexer and GetEnumerator go straight to the
 * report's collection.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Design;
using GrapeCity.ActiveReports.Design.Win.Internal;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	internal class ParameterCollection : IList
	{
		readonly SectionReport _rpt;
		private PropertyDescriptor _pdParameters;
		private IComponentChangeService _componentChangeService;

		public ParameterCollection(SectionReport rpt)
		{
			_rpt = rpt;
		}

		internal IComponentChangeService ComponentChangeService
		{
			get
			{
				// This lookup is the only place that sets _pdParameters, so each method reads
				// ComponentChangeService before passing _pdParameters on. If the site has no
				// change service, the lookup runs again on every access and the edit proceeds
				// without notifications.
				if (_componentChangeService == null)
				{
					_pdParameters = TypeDescriptor.GetProperties(_rpt)["Parameters"];
					IComponent x = _rpt;
					_componentChangeService = x.Site.GetService(typeof (IComponentChangeService)) as IComponentChangeService;
				}

				return _componentChangeService;
			}
		}

		public void Remove(Parameter par)
		{
			// Changing is raised before the edit and Changed after it, with null old and new
			// values. Listeners therefore see the Parameters property as a whole changing, not a
			// particular item.
			IComponentChangeService ccs = ComponentChangeService;
			if (ccs != null)
				ccs.OnComponentChanging(_rpt, _pdParameters);

			_rpt.Parameters.Remove(par);

			if (ccs != null)
			{
				ccs.OnComponentChanged(_rpt, _pdParameters, null, null);
			}
		}

		#region ICollection Members

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public int Count
		{
			get
			{
				return _rpt.Parameters.Count;
			}
		}

		public void CopyTo(Array array, int index)
		{
			// If the report's Parameters is not an ICollection, the copy returns without writing
			// anything, and the target array keeps its existing contents.
			ICollection col = _rpt.Parameters as ICollection;
			if (col == null)
			{
				return;
			}
			col.CopyTo(array, index);
		}

		public object SyncRoot
		{
			get
			{
				return null;
			}
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return _rpt.Parameters.GetEnumerator();
		}

		#endregion

		#region IList Members

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public object this[int index]
		{
			get
			{
				return _rpt.Parameters[index];
			}
			set
			{
			}
		}

		public void RemoveAt(int index)
		{
			IComponentChangeService ccs = ComponentChangeService;
			if (ccs != null)
				ccs.OnComponentChanging(_rpt, _pdParameters);

			_rpt.Parameters.RemoveAt(index);

			if (ccs != null)
			{
				ccs.OnComponentChanged(_rpt, _pdParameters, null, null);
			}
		}

		public void Insert(int index, object value)
		{
			IComponentChangeService ccs = ComponentChangeService;
			if (ccs != null)
				ccs.OnComponentChanging(_rpt, _pdParameters);

			// The value is cast with "as", so anything that is not a Parameter is passed on to the
			// report's collection as null.
			_rpt.Parameters.Insert(index, value as Parameter);

			if (ccs != null)
			{
				ccs.OnComponentChanged(_rpt, _pdParameters, null, null);
			}
		}

		public void Remove(object value)
		{
			IComponentChangeService ccs = ComponentChangeService;
			if (ccs != null)
				ccs.OnComponentChanging(_rpt, _pdParameters);

			_rpt.Parameters.Remove(value as Parameter);

			if (ccs != null)
			{
				ccs.OnComponentChanged(_rpt, _pdParameters, null, null);
			}
		}

		public bool Contains(object value)
		{
			return false;
		}

		public void Clear()
		{
			IComponentChangeService ccs = ComponentChangeService;
			if (ccs != null)
				ccs.OnComponentChanging(_rpt, _pdParameters);

			_rpt.Parameters.Clear();

			if (ccs != null)
			{
				ccs.OnComponentChanged(_rpt, _pdParameters, null, null);
			}
		}

		public int IndexOf(object value)
		{
			IComponentChangeService ccs = ComponentChangeService;
			if (ccs != null)
				ccs.OnComponentChanging(_rpt, _pdParameters);

			int retVal = _rpt.Parameters.IndexOf(value as Parameter);

			if (ccs != null)
			{
				ccs.OnComponentChanged(_rpt, _pdParameters, null, null);
			}

			return retVal;
		}

		public int Add(object value)
		{
			IComponentChangeService ccs = ComponentChangeService;
			if (ccs != null)
				ccs.OnComponentChanging(_rpt, _pdParameters);

			// The returned index is exactly what the report's Parameters.Add returns, handed back
			// unchanged as the IList.Add result.
			int retVal = _rpt.Parameters.Add(value as Parameter);

			if (ccs != null)
			{
				ccs.OnComponentChanged(_rpt, _pdParameters, null, null);
			}

			return retVal;
		}

		public bool IsFixedSize
		{
			get
			{
				return false;
			}
		}
		#endregion
	}
}
