/*
 * Builds one aggregator per summary text box or report-info control in every section, then
 * accumulates values into it and writes evaluated results back to the controls. PrepareTotalsArray
 * walks all sections and, for each such control, works out the running mode, group level and
 * whether the value is delayed. It then registers the item in Totals and TotalsForGlobalStored,
 * and delayed ones also in the section's m_totalsInfo. Values enter a TotalItem through Accumulate
 * or AccumulateDistinct. Page totals, and running grand totals on a page footer, wait in a queue
 * until UnQueuePageTotals releases them. ResetPageTotals and ResetGroupTotals restart counters at
 * boundaries, and the ApplyLevel0 methods push results into controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using GrapeCity.ActiveReports.Document.Section;

namespace GrapeCity.ActiveReports.Internal
{
	/// <summary>
	/// Both lists are filled and emptied together by PrepareTotalsArray, so they hold the same
	/// TotalItem instances.
	/// </summary>
	internal class TotalsManager
	{
		/// <summary>
		/// Only read for the running page number shown by page-count items.
		/// </summary>
		private SectionReport m_report;
		/// <summary>
		/// Supplies the section list and the group header and footer start positions that map group
		/// names to group indexes.
		/// </summary>
		private ReportProcessor2 m_process;
		public TotalsManager(SectionReport report, ReportProcessor2 process)
		{
			m_report = report;
			m_process = process;
		}

		/// <summary>
		/// Items appear in both lists through AddItemToTotals, so both lists are cleared to drop
		/// every reference.
		/// </summary>
		public void Dispose()
		{
			m_report = null;
			m_process = null;

			if ( _totals != null )
			{
				_totals.Clear();
				_totals = null;
			}
			if ( _totalsForGlobalStored != null )
			{
				_totalsForGlobalStored.Clear();
				_totalsForGlobalStored = null;
			}
		}

		internal List<TotalItem> Totals
		{
			get
			{
				return _totals;
			}
			set
			{
				_totals = value;
			}
		}

		/// <summary>
		/// Clear() empties only Totals, so items registered here survive it until the next
		/// PrepareTotalsArray or Dispose.
		/// </summary>
		internal List<TotalItem> TotalsForGlobalStored
		{
			get
			{
				return _totalsForGlobalStored;
			}
			set
			{
				_totalsForGlobalStored = value;
			}
		}
		/// <summary>
		/// This class performs all the aggregation operations.
		/// </summary>
		internal class TotalItem
		{
			/// <summary>
			/// Values are kept in double form until the first decimal value arrives; _decData stays
			/// null until then, and its presence switches the item to decimal mode.
			/// </summary>
			private DoubleAggregate _dblData = new DoubleAggregate();
			private DecimalAggregate _decData;
			private DecimalAggregate DecData
			{
				get
				{
					// The decimal store is seeded from the current double sums, so switching modes
					// keeps what was counted so far. Example: doubles 1.5 and 2.5 give total 4 and
					// count 2; a later 1m then yields total 5m and count 3.
					return _decData ?? (_decData = DecimalAggregate.FromDouble(_dblData));
				}
			}
			public SectionReportModel.SummaryType TotalType;
			public SectionReportModel.SummaryRunning Running;
			public SectionReportModel.SummaryFunc Func;
			/// <summary>
			/// Stays -1 unless the item is a SubTotal or PageCount with a resolvable group;
			/// ResetGroupTotals matches on this value exactly.
			/// </summary>
			public int groupIndex;
			/// <summary>
			/// Items with this flag set are skipped by both ApplyLevel0 methods.
			/// </summary>
			public bool RequiresDelay;
			public bool bDistinct;
			/// <summary>
			/// Records whether the latest distinct add met an unseen key; the undo paths read it to
			/// decide whether distinct sums and the key must be removed too.
			/// </summary>
			public bool bWasNewHashEntry;

			private HashSet<string> _distinctHash;
			/// <summary>
			/// While true, the next value goes through Set instead of AddVal, so min and max start
			/// at the first value rather than at zero.
			/// </summary>
			private bool _firstUpdate;
			/// <summary>
			/// Values held back by UseQueue, in arrival order; _dqueue holds the matching distinct
			/// keys at the same positions.
			/// </summary>
			private ArrayList _queue;
			private ArrayList _dqueue;
			/// <summary>
			/// Set once any DateTime is accumulated; Evaluate and DefaultValue then turn the double
			/// result back into a DateTime.
			/// </summary>
			private bool _isDate;

			public SectionReportModel.ARControl Control;
			public int sectionIndex;
			public SectionReportModel.TextBox m_pField;
			public bool IsPageFooter;

			// functions
			public TotalItem()
			{
				Reset();
			}

			/// <summary>
			/// Unlike ResetCounters, this also discards values still waiting in the queues.
			/// </summary>
			public void Reset()
			{
				_firstUpdate = true;

				_dblData.Reset();
				// Dropping the decimal store returns the item to double mode until another decimal
				// value arrives.
				_decData = null;
				if ( _distinctHash != null )
				{
					_distinctHash.Clear();
				}
				if ( _queue != null )
				{
					_queue.Clear();
				}
				if ( _dqueue != null )
				{
					_dqueue.Clear();
				}
			}

			/// <summary>
			/// Keeps queued values, so items reset at a page break still release values queued
			/// before it.
			/// </summary>
			public void ResetCounters()
			{
				_firstUpdate = true;

				_dblData.Reset();
				_decData = null;
				if ( _distinctHash != null )
				{
					_distinctHash.Clear();
				}
			}

			/// <summary>
			/// Only double or decimal reach here, because ConvertValue normalizes every other type
			/// first.
			/// </summary>
			private void AddNew(object val)
			{
				if ( val is double )
				{
					var dblValue = (double)val;
					// In decimal mode doubles are converted; values outside the decimal range
					// become 0m through SafeConvertToDecimal.
					if ( _decData != null )
						AddNewDec(SafeConvertToDecimal(dblValue));
					else
						AddNewDbl(dblValue);
				}
				else
				{
					if ( !( val is decimal ) )
						throw new NotSupportedException("Unsupported data type for aggregation");
					var aggrValue = (decimal)val;
					AddNewDec(aggrValue);
				}
			}

			private void QueueVal(object val)
			{
				if ( _queue == null )
				{
					_queue = new ArrayList();
				}

				_queue.Add(val);
			}

			/// <summary>
			/// Distinct sums change only for a key not seen before, but AddNew at the end always
			/// runs, so the plain sums count every value. Example: keys A, A, B with values 1, 1, 2
			/// give dtotal 3 and dcount 2, but total 4 and count 3.
			/// </summary>
			private void AddNewDistinct(object val, string distinctValue)
			{
				
				// The first value seeds the hash and the distinct sums with Set; the flag itself
				// is cleared by AddNew below.
				if ( _firstUpdate )
				{
					if ( _distinctHash == null )
					{
						_distinctHash = new HashSet<string>();
					}

					_distinctHash.Add(distinctValue);
					switch (val)
					{
						case double dblVal when _decData == null:
							_dblData.SetDistinct(dblVal);
							break;
						case double dblVal when _decData != null:
							SetDistinct(SafeConvertToDecimal(dblVal));
							break;
						case decimal decVal:
							SetDistinct(decVal);
							break;
						default:
							throw new NotSupportedException("Unsupported data type for aggregation");
					}

					bWasNewHashEntry = true;
					void SetDistinct(decimal decValue)
					{
						DecData.SetDistinct(decValue);
					}
				}
				else
				{
					// If no hash exists yet, distinct sums are left untouched and only the plain
					// sums are updated.
					if ( _distinctHash != null )
					{
						if ( _distinctHash.Add(distinctValue) )
						{
							bWasNewHashEntry = true;
							switch (val)
							{
								case double dblVal when _decData == null:
									_dblData.AddDistinct(dblVal);
									break;
								case double dblVal when _decData != null:
									AddDistinct(SafeConvertToDecimal(dblVal));
									break;
								case decimal decVal:
									AddDistinct(decVal);
									break;
								default:
									throw new NotSupportedException("Unsupported data type for aggregation");
							}
						}
						else
						{
							bWasNewHashEntry = false;
						}
					}

					void AddDistinct(decimal decValue)
					{
						DecData.AddDistinct(decValue);
					}
				}

				// Runs after the distinct branch, which means the _firstUpdate check inside AddNew
				// sees the same state as the distinct branch did.
				AddNew(val);
			}

			/// <summary>
			/// This function reverses the AddNewDistinct statistics updates.
			/// This also has to removed from records both from 
			/// the running _dXXXX values, the _distinctHash
			/// </summary>
			/// <param name="val"></param>
			public void UndoDAddNew(object val, string dval)
			{
				// bWasNewHashEntry describes the most recent distinct add, so the undo matches
				// that call.
				switch (val)
				{
					case double dblVal when _decData == null:
						UndoAddNewDbl(dval, dblVal);
						break;
					case double dblVal when _decData != null:
						UndoAddNewDec(SafeConvertToDecimal(dblVal), dval);
						break;
					case decimal decVal:
						UndoAddNewDec(decVal, dval);
						break;
					default:
						throw new NotSupportedException("Unsupported data type for aggregation");
				}
			}

			/// <summary>
			/// Releases the oldest values first, clamping amount to the queue size. Example: queue
			/// [3, 5, 7] with amount 2 adds 3 and 5 and leaves [7].
			/// </summary>
			public void UnQueueVal(int amount)
			{
				if ( _queue == null || _queue.Count == 0 )
					return;

				if ( amount > _queue.Count )
					amount = _queue.Count;

				if ( bDistinct && _dqueue != null )
				{
					for ( int i = 0; i < amount; i++ )
					{
						// DQueueVal grows both lists in step, so index i pairs each value with its
						// key.
						AddNewDistinct(_queue[i], (string)_dqueue[i]);
					}
					_queue.RemoveRange(0, amount);
					_dqueue.RemoveRange(0, amount);
				}
				else
				{
					for ( int i = 0; i < amount; i++ )
					{
						AddNew(_queue[i]);
					}
					_queue.RemoveRange(0, amount);
				}
			}

			public void UndoQueueVal()
			{
				// Removes the most recently queued value; at least one value must be queued.
				_queue.RemoveAt(_queue.Count - 1);
			}

			private void DQueueVal(object val, string dval)
			{
				if ( _dqueue == null )
				{
					_dqueue = new ArrayList();
				}

				// The key is added before the value, so both lists keep equal length.
				_dqueue.Add(dval);

				QueueVal(val);
			}

			public void UndoDQueueVal()
			{
				_dqueue.RemoveAt(_dqueue.Count - 1);
				UndoQueueVal();
			}

			/// <summary>
			/// Gets CountNullValues from the data field if there is one.
			/// </summary>
			/// <returns></returns>
			public bool GetCountNullValuesCR11787()
			{
				// Report-info items have no text box and so return false.
				if ( m_pField != null )
				{
					return m_pField.CountNullValues;
				}
				return false;
			}

			public bool IsCountWithoutDataField()
			{
				if ( m_pField != null )
				{
					// True only for a Count or DCount text box whose DataField is null or empty.
					return ( m_pField.SummaryFunc == SectionReportModel.SummaryFunc.Count || m_pField.SummaryFunc == SectionReportModel.SummaryFunc.DCount )
						 && string.IsNullOrEmpty(m_pField.DataField);
				}

				return false;
			}

			public TotalItem Clone()
			{
				TotalItem ret = new TotalItem();
				ret.sectionIndex = sectionIndex;
				ret.m_pField = m_pField;
				ret.TotalType = TotalType;
				ret.Running = Running;
				ret.Func = Func;
				ret.groupIndex = groupIndex;
				ret.RequiresDelay = RequiresDelay;
				ret.bDistinct = bDistinct;
				ret.bWasNewHashEntry = bWasNewHashEntry;
				// The aggregates are copied, but the hash and queues are shared by reference as
				// they are now; a list created later by either item belongs to that item only.
				ret._dblData = _dblData.Clone();
				ret._decData = _decData?.Clone();
				ret._distinctHash = _distinctHash;
				ret._firstUpdate = _firstUpdate;
				ret._queue = _queue;
				ret._dqueue = _dqueue;
				ret.Control = Control;
				ret._isDate = _isDate;
				ret.IsPageFooter = IsPageFooter;
				return ret;
			}

			public object Evaluate()
			{
				// Decimal mode wins once _decData exists; otherwise the double result becomes a
				// DateTime when dates were accumulated.
				if ( _decData != null )
					return _decData.Evaluate(Func);
				var val = _dblData.Evaluate(Func);
				return _isDate ? (object)DateTime.FromOADate(val) : val;
			}

			private bool UseQueue
			{
				get
				{
					// Page totals always queue; grand totals queue only when running and placed on
					// a page footer.
					if ( TotalType == SectionReportModel.SummaryType.PageTotal )
					{
						return true;
					}

					if ( TotalType == SectionReportModel.SummaryType.GrandTotal )
					{
						return Running != SectionReportModel.SummaryRunning.None && IsPageFooter;
					}

					return false;
				}
			}

			/// <summary>
			/// A zero in the item's current mode: the OLE Automation base date, 0.0, or 0.0m.
			/// </summary>
			public object DefaultValue
			{
				get
				{
					if ( _isDate )
						return DateTime.FromOADate(0);
					return _decData == null ? (object)0.0 : 0.0m;
				}
			}

			/// <summary>
			/// This function will "Add" a new data value to the aggregation.
			/// </summary>
			/// <param name="value"></param>
			public void Accumulate(object value)
			{
				// Normalizing before queuing means the queue holds only double or decimal, and
				// _isDate is set even for values that stay queued.
				value = ConvertValue(value);
				if ( UseQueue )
				{
					QueueVal(value);
				}
				else
				{
					AddNew(value);
				}
			}

			public void AccumulateDistinct(object value, string distinctVal)
			{
				// Distinct values follow the same queuing rule as Accumulate, with the key queued
				// beside the value.
				value = ConvertValue(value);
				if ( UseQueue )
				{
					DQueueVal(value, distinctVal);
				}
				else
				{
					AddNewDistinct(value, distinctVal);
				}
			}

			private object ConvertValue(object value)
			{
				switch (value)
				{
					case DateTime dateValue:
						_isDate = true;
						value = dateValue.ToOADate();
						break;
					case double _:
					case decimal _:
						break;
					default:
						try
						{
							value = Convert.ToDouble(value);
						}
						catch ( Exception e ) when (e is FormatException || e is InvalidCastException || e is OverflowException)
						{
							// Only format, cast and overflow failures are mapped to zero; any
							// other exception propagates.
							value = 0.0;
						}
						break;
				}

				return value;
			}

			/// <summary>
			/// This function reverses the AddNew statistics updates.
			/// </summary>
			/// <param name="val"></param>
			public void UndoAddNew(object val)
			{
				// The decimal case uses DecData, so undoing a decimal in double mode first moves
				// the item into decimal mode.
				switch (val)
				{
					case double dblValue when _decData != null:
						DecData.UndoAddNew(SafeConvertToDecimal(dblValue));
						break;
					case double dblValue:
						_dblData.UndoAddNew(dblValue);
						break;
					case decimal decValue:
						DecData.UndoAddNew(decValue);
						break;
					default:
						throw new NotSupportedException("Unsupported data type for aggregation");
				}
			}

			/// <summary>
			/// The first value seeds the sums through Set, which also clears the remembered
			/// previous min and max.
			/// </summary>
			private void AddNewDbl(double dblValue)
			{
				if ( _firstUpdate )
				{
					_dblData.Set(dblValue);
					_firstUpdate = false;
				}
				else
				{
					_dblData.AddVal(dblValue);
				}
			}

			private void UndoAddNewDbl(string dval, double dblValue)
			{
				// The distinct contribution and key are removed only when the last distinct add
				// was new; the plain contribution is always removed.
				if ( bWasNewHashEntry )
				{
					_dblData.UndoAddNewDistinct(dblValue);
					_distinctHash.Remove(dval);
				}

				_dblData.UndoAddNew(dblValue);
			}

			private void AddNewDec(decimal decValue)
			{
				if ( _firstUpdate )
				{
					DecData.Set(decValue);
					_firstUpdate = false;
				}
				else
				{
					DecData.AddVal(decValue);
				}
			}

			private void UndoAddNewDec(decimal decValue, string dval)
			{
				// Mirrors UndoAddNewDbl for decimal mode.
				if ( bWasNewHashEntry )
				{
					DecData.UndoAddNewDistinct(decValue);
					_distinctHash.Remove(dval);
				}

				DecData.UndoAddNew(decValue);
			}

			/// <summary>
			/// Convert.ToDecimal throws OverflowException for doubles outside decimal range, NaN or
			/// infinity; those become 0m.
			/// </summary>
			private decimal SafeConvertToDecimal(double dbl)
			{
				try
				{
					return Convert.ToDecimal(dbl);
				}
				catch ( OverflowException )
				{
					return 0.0m;
				}
			}
		}

		/// <summary>
		/// Running sums of values, squares and count, plus min and max, with distinct counterparts
		/// prefixed d. prevmin and prevmax keep one step of history for UndoAddNew.
		/// </summary>
		private class DoubleAggregate
		{
			public double sqTotal;
			public double total;
			public double count;
			public double min;
			public double prevmin;
			public double max;

			public double prevmax;

			public double dsqTotal;
			public double dtotal;
			public double dcount;

			/// <summary>
			/// sqTotal, prevmin and prevmax are left as they are; Set overwrites them on the next
			/// first update.
			/// </summary>
			public void Reset()
			{
				total = 0.0;
				count = 0.0;
				min = 0.0;
				max = 0.0;
				dsqTotal = 0;
				dtotal = 0;
				dcount = 0;
			}

			public void Set(double val)
			{
				sqTotal = val * val;
				total = val;
				count = 1;
				prevmin = 0;
				min = val;
				prevmax = 0;
				max = val;
			}

			public void AddVal(double val)
			{
				sqTotal += val * val;
				total += val;
				count += 1;
				// Strict comparisons mean a value equal to the current min or max leaves the
				// previous value untouched.
				if ( val < min )
				{
					prevmin = min;
					min = val;
				}
				if ( val > max )
				{
					prevmax = max;
					max = val;
				}
			}

			/// <summary>
			/// Restores only one step of min and max. Example: Set(5) then AddVal(3) gives min 3
			/// and prevmin 5; undo restores min 5.
			/// </summary>
			public void UndoAddNew(double val)
			{
				sqTotal -= val * val;
				total -= val;
				--count;
				min = prevmin;
				max = prevmax;
			}

			public void SetDistinct(double val)
			{
				dsqTotal = val * val;
				dtotal = val;
				dcount = 1;
			}

			public void AddDistinct(double val)
			{
				dsqTotal += val * val;
				dtotal += val;
				++dcount;
			}

			public void UndoAddNewDistinct(double val)
			{
				dsqTotal -= val * val;
				dtotal -= val;
				--dcount;
			}

			public DoubleAggregate Clone()
			{
				DoubleAggregate ret = new DoubleAggregate();
				ret.sqTotal = sqTotal;
				ret.total = total;
				ret.count = count;
				ret.min = min;
				ret.prevmin = prevmin;
				ret.max = max;
				ret.prevmax = prevmax;
				ret.dsqTotal = dsqTotal;
				ret.dtotal = dtotal;
				ret.dcount = dcount;
				return ret;
			}

			/// <summary>
			/// Variance uses (n*sumSq - sum^2) / (n*(n-1)) for the sample form and / n^2 for the
			/// population form. Example: values 2, 4, 6 give n 3, sum 12, sumSq 56, so Var = 24/6 =
			/// 4, StdDev = 2 and VarP = 24/9.
			/// </summary>
			public double Evaluate(SectionReportModel.SummaryFunc func)
			{
				switch ( func )
				{
					case SectionReportModel.SummaryFunc.Sum:
						return total;
					case SectionReportModel.SummaryFunc.Avg:
						return total / count;
					case SectionReportModel.SummaryFunc.Count:
						return count;
					case SectionReportModel.SummaryFunc.Min:
						return min;
					case SectionReportModel.SummaryFunc.Max:
						return max;
					case SectionReportModel.SummaryFunc.Var:
						// Sample forms return 0 for a count of one or less; population forms
						// return 0 only for a count of zero or less.
						return count <= 1 ? 0 : (count * sqTotal - total * total) / (count * ( count - 1 ));
					case SectionReportModel.SummaryFunc.VarP:
						return count <= 0 ? 0 : (count * sqTotal - total * total) / (count * count);
					case SectionReportModel.SummaryFunc.StdDev:
						return count <= 1 ? 0 : Math.Sqrt((count * sqTotal - total * total) / (count * ( count - 1 )));
					case SectionReportModel.SummaryFunc.StdDevP:
						return count <= 0 ? 0 : Math.Sqrt((count * sqTotal - total * total) / (count * count));
					case SectionReportModel.SummaryFunc.DSum:
						return dtotal;
					case SectionReportModel.SummaryFunc.DAvg:
						return dtotal / dcount;
					case SectionReportModel.SummaryFunc.DCount:
						return dcount;
					case SectionReportModel.SummaryFunc.DVar:
						return dcount <= 1 ? 0 : (dcount * dsqTotal - dtotal * dtotal) / (dcount * ( dcount - 1 ));
					case SectionReportModel.SummaryFunc.DVarP:
						return dcount <= 0 ? 0 : (dcount * dsqTotal - dtotal * dtotal) / (dcount * dcount);
					case SectionReportModel.SummaryFunc.DStdDev:
						return dcount <= 1 ? 0 : Math.Sqrt((dcount * dsqTotal - dtotal * dtotal) / (dcount * ( dcount - 1 )));
					case SectionReportModel.SummaryFunc.DStdDevP:
						return dcount <= 0 ? 0 : Math.Sqrt((dcount * dsqTotal - dtotal * dtotal) / (dcount * dcount));
					default:
						return 0;
				}
			}
		}

		/// <summary>
		/// Same layout and formulas as DoubleAggregate, in decimal form.
		/// </summary>
		private class DecimalAggregate
		{
			private decimal _sqTotal;
			private decimal _total;
			private decimal _count;
			private decimal _min;
			private decimal _prevmin;
			private decimal _max;

			private decimal _prevmax;

			private decimal _dsqTotal;
			private decimal _dtotal;
			private decimal _dcount;

			public void Set(decimal val)
			{
				_sqTotal = val * val;
				_total = val;
				_count = decimal.One;
				_prevmin = decimal.Zero;
				_min = val;
				_prevmax = decimal.Zero;
				_max = val;
			}

			public void AddVal(decimal val)
			{
				_sqTotal += val * val;
				_total += val;
				_count += 1;
				if ( val < _min )
				{
					_prevmin = _min;
					_min = val;
				}
				if ( val > _max )
				{
					_prevmax = _max;
					_max = val;
				}
			}

			public void UndoAddNew(decimal val)
			{
				_sqTotal -= val * val;
				_total -= val;
				--_count;
				_min = _prevmin;
				_max = _prevmax;
			}

			public void SetDistinct(decimal val)
			{
				_dsqTotal = val * val;
				_dtotal = val;
				_dcount = decimal.One;
			}

			public void AddDistinct(decimal val)
			{
				_dsqTotal += val * val;
				_dtotal += val;
				_dcount += decimal.One;
			}

			public void UndoAddNewDistinct(decimal val)
			{
				_dsqTotal -= val * val;
				_dtotal -= val;
				--_dcount;
			}

			public DecimalAggregate Clone()
			{
				DecimalAggregate ret = new DecimalAggregate();
				ret._sqTotal = _sqTotal;
				ret._total = _total;
				ret._count = _count;
				ret._min = _min;
				ret._prevmin = _prevmin;
				ret._max = _max;
				ret._prevmax = _prevmax;
				ret._dsqTotal = _dsqTotal;
				ret._dtotal = _dtotal;
				ret._dcount = _dcount;
				return ret;
			}

			public decimal Evaluate(SectionReportModel.SummaryFunc func)
			{
				switch ( func )
				{
					case SectionReportModel.SummaryFunc.Sum:
						return _total;
					case SectionReportModel.SummaryFunc.Avg:
						return _total / _count;
					case SectionReportModel.SummaryFunc.Count:
						return _count;
					case SectionReportModel.SummaryFunc.Min:
						return _min;
					case SectionReportModel.SummaryFunc.Max:
						return _max;
					case SectionReportModel.SummaryFunc.Var:
						return _count <= decimal.One ? 0.0m : (_count * _sqTotal - _total * _total) / (_count * ( _count - decimal.One ));
					case SectionReportModel.SummaryFunc.VarP:
						return _count <= decimal.Zero ? 0.0m : (_count * _sqTotal - _total * _total) / (_count * _count);
					case SectionReportModel.SummaryFunc.StdDev:
						return _count <= decimal.One ? 0.0m : Sqrt((_count * _sqTotal - _total * _total) / (_count * ( _count - decimal.One )));
					case SectionReportModel.SummaryFunc.StdDevP:
						return _count <= decimal.Zero ? 0.0m : Sqrt((_count * _sqTotal - _total * _total) / (_count * _count));
					case SectionReportModel.SummaryFunc.DSum:
						return _dtotal;
					case SectionReportModel.SummaryFunc.DAvg:
						return _dtotal / _dcount;
					case SectionReportModel.SummaryFunc.DCount:
						return _dcount;
					case SectionReportModel.SummaryFunc.DVar:
						return _dcount <= decimal.One ? 0.0m : (_dcount * _dsqTotal - _dtotal * _dtotal) / (_dcount * ( _dcount - decimal.One ));
					case SectionReportModel.SummaryFunc.DVarP:
						return _dcount <= decimal.Zero ? 0.0m : (_dcount * _dsqTotal - _dtotal * _dtotal) / (_dcount * _dcount);
					case SectionReportModel.SummaryFunc.DStdDev:
						return _dcount <= decimal.One ? 0.0m : Sqrt((_dcount * _dsqTotal - _dtotal * _dtotal) / (_dcount * ( _dcount - decimal.One )));
					case SectionReportModel.SummaryFunc.DStdDevP:
						return _dcount <= decimal.Zero ? 0.0m : Sqrt((_dcount * _dsqTotal - _dtotal * _dtotal) / (_dcount * _dcount));
					default:
						return 0.0m;
				}
			}

			/// <summary>
			/// Explicit casts carry every field over, including the previous min and max and the
			/// distinct sums.
			/// </summary>
			public static DecimalAggregate FromDouble(DoubleAggregate dblData)
			{
				return new DecimalAggregate
				{
					_sqTotal = (decimal)dblData.sqTotal,
					_total = (decimal)dblData.total,
					_count = (decimal)dblData.count,
					_min = (decimal)dblData.min,
					_prevmin = (decimal)dblData.prevmin,
					_max = (decimal)dblData.max,
					_prevmax = (decimal)dblData.prevmax,
					_dsqTotal = (decimal)dblData.dsqTotal,
					_dtotal = (decimal)dblData.dtotal,
					_dcount = (decimal)dblData.dcount
				};
			}

			/// <summary>
			/// The root is taken in double, so the result has double precision, not full decimal
			/// precision.
			/// </summary>
			private static decimal Sqrt(decimal val)
			{
				return (decimal)Math.Sqrt((double)val);
			}
		}

		private List<TotalItem> _totals;
		private List<TotalItem> _totalsForGlobalStored;

		/// <summary>
		/// This function prepares the _totals array used for the rest of the process.
		/// </summary>
		public void PrepareTotalsArray()
		{
			// Both lists are emptied first, so calling this again does not duplicate items.
			ClearItemFromTotals();

			int count = m_process.m_sections.Count;
			for ( int i = 0 ; i < count ; i++ )
				PrepareTotalsArrayItem(i);
		}

		public void SaveTotalsData(BinaryWriter writer, int sectionIndex)
		{
		}

		public void LoadTotalsData(BinaryReader reader, int sectionIndex)
		{
		}

		public void PrepareTotalsArrayItem(int sectionIndex)
		{
			int nControl, nControlCount;
			SectionReportModel.Section section = m_process.m_sections[sectionIndex];

			// Drops this section's delayed items and fixup flags, so they reflect only this pass.
			if ( section.m_totalsInfo != null )
				section.m_totalsInfo.Clear();
			section.m_bGlobalNeedsFixUp = false;
			section.m_bNeedsFixUp = false;

			SectionReportModel.ARControl control;
			SectionType sectionType = section.Type;

			nControlCount = section.Controls.Count;
			for ( nControl = 0 ; nControl < nControlCount ; ++nControl )
			{
				control = section.Controls[nControl];

				var field = control as SectionReportModel.TextBox;
				var reportInfo = control as SectionReportModel.ReportInfo;
				// Only text boxes and report-info controls take part in totals.
				if ( field == null && reportInfo == null )
					continue;
				var type = field?.SummaryType ?? reportInfo.SummaryType;
				if ( type == SectionReportModel.SummaryType.None )
					continue;
				var groupName = field == null ? reportInfo.SummaryGroup : field.SummaryGroup;
				//cr15315 Running Sum not adding up for subTotals
				if ( ( string.IsNullOrEmpty(groupName) && type == SectionReportModel.SummaryType.SubTotal ) )
					continue;

				// Every item starts out delayed; the branches below clear RequiresDelay when the
				// value can be applied directly.
				TotalItem totals = new TotalItem();
				bool emptyDataSet = false;
				totals.RequiresDelay = true;
				totals.Control = control;
				if ( field != null )
					totals.m_pField = field;

				totals.TotalType = type;
				if ( field == null ) // use group information for report info
				{
					// Report info runs over All by default, over Group when a group name is set
					// (an empty string counts), and not at all in the report header.
					totals.Running = SectionReportModel.SummaryRunning.All;
					if ( groupName != null )
						totals.Running = SectionReportModel.SummaryRunning.Group;
					if ( sectionType == SectionType.ReportHeader )
						totals.Running = SectionReportModel.SummaryRunning.None; // no running for RH
				}
				else
					totals.Running = field.SummaryRunning;

				// if running sum is on the page footer, treat it as a page total
				if ( ( totals.TotalType == SectionReportModel.SummaryType.GrandTotal ) && ( totals.Running != SectionReportModel.SummaryRunning.None )
						&& ( section.Type == SectionType.PageFooter ) )
					totals.TotalType = SectionReportModel.SummaryType.PageTotal;
				// Set after the possible conversion to PageTotal; UseQueue reads it for grand
				// totals.
				totals.IsPageFooter = ( section.Type == SectionType.PageFooter );

				totals.sectionIndex = sectionIndex;
				// -1 means no group level; only SubTotal and PageCount can change it.
				totals.groupIndex = -1;

				// A footer index maps in reverse, a header index directly. Example: groupCount 3
				// with footers starting at 10 maps index 11 to 3 - 1 = 2; headers starting at 4
				// map index 5 to 1. A blank name gives a SubTotal level 0, and an unknown
				// non-empty name throws.
				if ( type == SectionReportModel.SummaryType.SubTotal || type == SectionReportModel.SummaryType.PageCount ) //works only for aggregate and pagecount CR
				{
					int tmp = m_process.m_sections.IndexOf(groupName);
					if ( tmp == -1 )
					{
						if ( null != groupName && groupName.Length > 0 )
							throw new ReportException(
									String.Format(Properties.Resources.AggergatorException1, groupName) + $"Please check Control '{control.Name}'");
						// cr11195 Report should not proceed if an invalid group name is set.
						else if ( type == SectionReportModel.SummaryType.SubTotal ) // it is detail, i.e. first level
							totals.groupIndex = 0;
					}
					else if ( tmp >= m_process.groupFootersStartPos )
						totals.groupIndex = m_process.groupCount - ( tmp - m_process.groupFootersStartPos );
					else
						totals.groupIndex = ( tmp - m_process.groupHeadersStartPos );
				}

				// Running items in the report header are never registered. A running-All page
				// count from a text box is not delayed. Other running items are not delayed unless
				// they are page totals on the page footer.
				if ( totals.Running != SectionReportModel.SummaryRunning.None ) // need to delay ? they have already been optimized for sections
				{
					if ( sectionType == SectionType.ReportHeader ) // RH w/ no delayed, skip it !
						emptyDataSet = true;
					else if ( totals.TotalType == SectionReportModel.SummaryType.PageCount )
					{
						//merge.m_pReport->GetRunningPageNo()+1 is used instead for report info and any delayed page count
						if ( reportInfo == null && totals.Running == SectionReportModel.SummaryRunning.All )
							totals.RequiresDelay = false;
					}
					else if ( !( sectionType == SectionType.PageFooter && totals.TotalType == SectionReportModel.SummaryType.PageTotal ) )
					{
						totals.RequiresDelay = false;
					}
				}
				else
				{
					// For a non-running item, a group-footer subtotal is not delayed when its
					// level reaches groupCount - 1 - (sectionIndex - groupFootersStartPos).
					// Example: groupCount 3 with footers starting at 10 gives threshold 2 for
					// section 10.
					switch ( sectionType )
					{
						case SectionType.GroupFooter:
							if ( ( type == SectionReportModel.SummaryType.SubTotal )
									&& ( totals.groupIndex >= ( m_process.groupCount - 1 - ( sectionIndex - m_process.groupFootersStartPos ) ) )
							   ) // when the running group is the same level as its footer / detail => delay not required
								totals.RequiresDelay = false;
							break;
						case SectionType.PageFooter:
							if ( type == SectionReportModel.SummaryType.PageTotal )
								totals.RequiresDelay = false; // page sections don't need delay
							break;
					}
					if ( totals.RequiresDelay )
						section.m_bGlobalNeedsFixUp = true; // set flag to tell us that we need to fixup this section
				}

				if ( !emptyDataSet )
				{
					// Delayed items are listed in m_totalsInfo; report info is listed only when it
					// shows the N form.
					if ( totals.RequiresDelay )
					{
						section.m_bGlobalNeedsFixUp = true; // set flag to tell us that we need to fixup this section
						if ( section.m_totalsInfo == null )
							section.m_totalsInfo = new ArrayList();
						if ( reportInfo != null )
						{
							if ( reportInfo.HasPageNString() )
								section.m_totalsInfo.Add(totals);
						}
						else
							section.m_totalsInfo.Add(totals);
					}

					// each control of a section may have its own summary running, so each control is processed on its own
					SectionReportModel.SummaryFunc opera = ( field == null ? reportInfo.SummaryFunc : field.SummaryFunc );
					totals.Func = opera;
					// Marks the distinct functions so queued values are released through the
					// distinct path.
					totals.bDistinct = ( opera == SectionReportModel.SummaryFunc.DSum || opera == SectionReportModel.SummaryFunc.DAvg || //older ARs
																	 opera == SectionReportModel.SummaryFunc.DCount || opera == SectionReportModel.SummaryFunc.DVar || opera == SectionReportModel.SummaryFunc.DVarP
																	 || opera == SectionReportModel.SummaryFunc.DStdDev || opera == SectionReportModel.SummaryFunc.DStdDevP );

					if ( Totals == null )
						Totals = new List<TotalItem>();
					if ( TotalsForGlobalStored == null )
						TotalsForGlobalStored = new List<TotalItem>();
					// Report info is added to Totals only for the N form, its M-form clone, or
					// both; report info with neither form is not tracked.
					if ( reportInfo != null )
					{
						if ( reportInfo.HasPageNString() ) //add to current secion only
							// moved to index > nPageCountPos && hence not being updated by fixed up function else section level pageno were not being printed correctly
							AddItemToTotals(totals);

						// 9.0 cr10316 ReportInfo handling for PageTotal (i.e. "Page M") and PageCount (i.e. "Page N of M" or "Page M of N")
						// 16677 If totals is local stored it does not need to be checked in ApplyLevel0TotalFields again
						if ( reportInfo.HasPageMString() )
						{
							section.m_bGlobalNeedsFixUp = true; // fixup on page ending
							// The clone is taken after Func and bDistinct are set, so it carries
							// them, but it gets its own aggregates.
							TotalItem ptr = totals.Clone();
							// M is always to show cumulative page no for the report
							ptr.Running = SectionReportModel.SummaryRunning.None;
							AddItemToTotals(ptr);
							if ( section.m_totalsInfo == null )
								section.m_totalsInfo = new ArrayList();
							section.m_totalsInfo.Add(ptr);
						}
					}
					else
						AddItemToTotals(totals); // local stored
				}
			}
		}

		/// <summary>
		/// Reset all the page running totals.
		/// </summary>
		public void ResetPageTotals()
		{
			if ( Totals == null )
				return;

			int nTotalsCount = Totals.Count;
			for ( int i = 0 ; i < nTotalsCount ; i++ )
			{
				TotalItem ptr = Totals[i];
				// Only non-running page totals restart; running page totals, including grand
				// totals turned into page totals, keep accumulating across pages.
				if ( ptr.TotalType == SectionReportModel.SummaryType.PageTotal )
				{
					if ( ptr.Running == SectionReportModel.SummaryRunning.None )
					{
						ptr.ResetCounters(); //Reset the  Distinct hashset so it can be used again
					}
				}
			}
		}

		/// <summary>
		/// Reset all the group running totals.
		/// </summary>
		/// <param name="level"></param>
		public void ResetGroupTotals(int level)
		{
			if ( Totals == null )
				return;

			int nTotalsCount = Totals.Count;

			for ( int i = 0 ; i < nTotalsCount ; i++ )
			{
				TotalItem ptr = Totals[i];

				// Reset also discards queued values; items at level -1 are touched only when -1 is
				// passed.
				if ( ptr.groupIndex == level )
					ptr.Reset();
			}
		}

		/// <summary>
		/// Called only at the beginning of the .Detail_Format loop.
		/// </summary>
		/// <param name="sectionIndex"></param>
		public void ApplyLevel0TotalFields(int sectionIndex)
		{
			// Passing -1 disables the group-default branch, so every matching item shows its
			// evaluated value.
			ApplyLevel0TotalFields(sectionIndex, -1);
		}

		/// <summary>
		/// Called only at the beginning of a .{BaseGroupName}_Format loop.
		/// </summary>
		/// <param name="secIndex"></param>
		public void ApplyLevel0TotalFields(int secIndex, int baseGroupIndex)
		{
			if ( Totals == null )
				return;
			foreach ( TotalItem ptr in Totals )
			{
				// Delayed items are not written here.
				if ( ptr.RequiresDelay )
					continue;
				if ( ptr.sectionIndex == secIndex )
				{
				    object val;
					if ( ptr.TotalType == SectionReportModel.SummaryType.PageCount )
					{
						// Page numbers are zero-based here, so a running page number of 0 is shown
						// as 1.
						val = ( (double)( m_report.GetRunningPageNo() ) + 1 );
					}
					else if ( baseGroupIndex != -1 && ptr.Running == SectionReportModel.SummaryRunning.Group && baseGroupIndex <= ptr.groupIndex )
					{
						// Group-running items at or below the base group level show a zero of the
						// right type instead of their accumulated value.
						val = ptr.DefaultValue;
					}
					else
					{
						// The result is written as the control's default bound value.
						val = ptr.Evaluate();
					}
					((IRenderableControl)ptr.Control).SetDefaultBoundValue(val);
				}
			}
		}

		/// <summary>
		/// Called only at the beginning of the .Detail_Format loop.
		/// </summary>
		/// <param name="secIndex"></param>
		public void ApplyLevel0PageCount(int secIndex)
		{
			if ( Totals == null )
				return;

			int nTotalsCount = Totals.Count;

			for ( int i = 0 ; i < nTotalsCount ; i++ )
			{
				TotalItem ptr = Totals[i];
				// cr15315 Using the report Info/PageNo, Running Sum not adding up for subTotals were not being printed
				if ( ptr.RequiresDelay )
					continue;

				// Only running-All page counts are refreshed here, with the same plus-one page
				// number.
				if ( ptr.sectionIndex == secIndex && ptr.TotalType == SectionReportModel.SummaryType.PageCount &&
						 ptr.Running == SectionReportModel.SummaryRunning.All )
				{
					double val = ( (double)( m_report.GetRunningPageNo() ) + 1 );
					((IRenderableControl)ptr.Control).SetDefaultBoundValue(val);
				}

			}
		}

		/// <summary>
		/// Unqueue up to Amount accumulated values from all PageTotal and All Page type objects
		/// </summary>
		/// <param name="amount"></param>
		public void UnQueuePageTotals(int amount)
		{
			if ( Totals == null )
				return;

			int nTotalsCount = Totals.Count;

			for ( int i = 0 ; i < nTotalsCount ; i++ )
			{
				TotalItem ptr = Totals[i];
				// Releases values for page totals and running grand totals; each item then clamps
				// amount to its own queue size.
				if ( ptr.TotalType == SectionReportModel.SummaryType.PageTotal ||
						 ( ptr.TotalType == SectionReportModel.SummaryType.GrandTotal &&  ptr.Running != SectionReportModel.SummaryRunning.None ) )
					ptr.UnQueueVal(amount);

			}
		}

		/// <summary>
		/// Clear all totals array
		/// </summary>
		public void Clear()
		{
			// TotalsForGlobalStored is left intact.
			if ( Totals != null )
			{
				Totals.Clear();
			}
		}

		private void AddItemToTotals(TotalItem ptr)
		{
			// The same instance goes into both lists, so an update through one list is seen
			// through the other.
			Totals.Add(ptr);
			TotalsForGlobalStored.Add(ptr);
		}

		private void ClearItemFromTotals()
		{
			// Each list is cleared only if it has been created.
			if ( Totals != null )
				Totals.Clear();
			if ( TotalsForGlobalStored != null )
				TotalsForGlobalStored.Clear();
		}
	}
}
