/*
 * Exposes a report's Parameters collection through IList so a property editor can list and edit
 * it. Reads pass straight to the report's collection. Each change (Add, Insert, Remove, RemoveAt,
 * Clear) is wrapped in OnComponentChanging and OnComponentChanged calls on the report's Parameters
 * property, so designer listeners see the edit. The change service and the property descriptor are
 * looked up from the report's site the first time they are needed.
 */
using GrapeCity.ActiveReports.SectionReportModel;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace GrapeCity.ActiveReports.Design.ArDesigner.ReportDesigner
{
	/// <summary>
	/// Parameter collection to support collection behaver in the property editor
	/// </summary>
	internal class ParameterCollection: IList
	{
		/// <summary>
		/// The report whose Parameters collection every member reads and changes.
		/// </summary>
		private readonly SectionReport _rpt;

		/// <summary>
		/// Descriptor for the report's "Parameters" property, passed to every change notification;
		/// it is set only inside ComponentChangeService.
		/// </summary>
		PropertyDescriptor _pdParameters;
		IComponentChangeService _componentChangeService;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="rpt"></param>
		public ParameterCollection(SectionReport rpt)
		{
			_rpt = rpt;
		}

		/// <summary>
		/// Members must read this property before using _pdParameters, since both fields are filled
		/// here together. The report must be sited, or reading Site throws. If the site returns no
		/// service, the field stays null and the lookup runs again on the next access.
		/// </summary>
		internal IComponentChangeService ComponentChangeService
		{
			get
			{
				if(_componentChangeService == null)
				{
					_pdParameters = TypeDescriptor.GetProperties(_rpt)["Parameters"];
					_componentChangeService = ((IComponent)_rpt).Site.GetService(typeof(IComponentChangeService))
						as IComponentChangeService;
				}
				return _componentChangeService;
			}
		}

		#region IList Members

		public void Remove(Parameter param)
		{
			// Changing is raised before the removal and Changed after it, with null old and new
			// values, so listeners treat the whole Parameters property as changed.
			IComponentChangeService changeSvc = ComponentChangeService;

			if(changeSvc != null)
				changeSvc.OnComponentChanging(_rpt, _pdParameters);
			_rpt.Parameters.Remove(param);
			if(changeSvc != null)
				changeSvc.OnComponentChanged(_rpt, _pdParameters, null, null);
		}

		#endregion

		#region ICollection Members

		public bool IsSynchronized
		{
			get { return false; }
		}

		public int Count
		{
			get { return _rpt.Parameters.Count; }
		}

		public void CopyTo(System.Array array, int index)
		{
			// If the report's collection is not an ICollection, nothing is copied.
			ICollection coll = _rpt.Parameters as ICollection;
			coll?.CopyTo(array, index);
		}

		public object SyncRoot
		{
			get { return null; }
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
			get { return false; }
		}

		public object this[int index]
		{
			get	{ return _rpt.Parameters[index];}
			set{}
		}

		public void RemoveAt(int index)
		{
			IComponentChangeService changeSvc = ComponentChangeService;

			if(changeSvc != null)
				changeSvc.OnComponentChanging(_rpt, _pdParameters);
			_rpt.Parameters.RemoveAt(index);
			if(changeSvc != null)
				changeSvc.OnComponentChanged(_rpt, _pdParameters, null, null);
		}

		public void Insert(int index, object value)
		{
			IComponentChangeService changeSvc = ComponentChangeService;

			if(changeSvc != null)
				changeSvc.OnComponentChanging(_rpt, _pdParameters);

			// A value that is not a Parameter reaches the report's collection as null.
			_rpt.Parameters.Insert(index, value as Parameter);

			if(changeSvc != null)
				changeSvc.OnComponentChanged(_rpt, _pdParameters, null, null);
		}

		public void Remove(object value)
		{
			IComponentChangeService changeSvc = ComponentChangeService;

			if(changeSvc != null)
				changeSvc.OnComponentChanging(_rpt, _pdParameters);
			_rpt.Parameters.Remove(value as Parameter);
			if(changeSvc != null)
				changeSvc.OnComponentChanged(_rpt, _pdParameters, null, null);
		}

		public bool Contains(object value)
		{
			return false;
		}

		public void Clear()
		{
			IComponentChangeService changeSvc = ComponentChangeService;

			if(changeSvc != null)
				changeSvc.OnComponentChanging(_rpt, _pdParameters);
			_rpt.Parameters.Clear();
			if(changeSvc != null)
				changeSvc.OnComponentChanged(_rpt, _pdParameters, null, null);
		}

		public int IndexOf(object value)
		{
			IComponentChangeService changeSvc = ComponentChangeService;

			if(changeSvc != null)
				changeSvc.OnComponentChanging(_rpt, _pdParameters);
			int retIndex = _rpt.Parameters.IndexOf(value as Parameter);
			if(changeSvc != null)
				changeSvc.OnComponentChanged(_rpt, _pdParameters, null, null);
			return retIndex;
		}

		public int Add(object value)
		{
			IComponentChangeService changeSvc = ComponentChangeService;

			if(changeSvc != null)
				changeSvc.OnComponentChanging(_rpt, _pdParameters);

			// Returns the index that the report's own collection reports for the added item.
			int retIndex = _rpt.Parameters.Add(value as Parameter);

			if(changeSvc != null)
				changeSvc.OnComponentChanged(_rpt, _pdParameters, null, null);

			return retIndex;
		}

		public bool IsFixedSize
		{
			get { return false; }
		}
		#endregion
	}
}
