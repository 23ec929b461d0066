/*
 * Accumulates summary values (sum, average, count, min, max, variance, standard deviation and
 * their distinct-value variants) for summarized TextBox and ReportInfo controls, and writes the
 * results into those controls as sections are laid out. PrepareTotalsArrayItem scans a section's
 * controls, builds one Aggregate per summarized control, decides whether its value can be written
 * at once or must wait (RequiresDelay), and registers it in Totals, TotalsForGlobalStored and,
 * when delayed, the section's m_totalsInfo. Each Aggregate keeps double statistics until a decimal
 * value arrives, then switches to a decimal state seeded from the double one. Page totals and
 * page-footer running grand totals are queued, and UnQueuePageTotals later folds a given number of
 * queued values in. ApplyLevel0TotalFields writes evaluated results to controls, and the reset
 * methods clear totals at page or group boundaries.
 */
using System;
using System.Collections;
using System.IO;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Layout
{
	/// <summary>
	/// Holds the aggregates for one report run; m_process supplies the section list and group
	/// positions, and m_report supplies the running page number for page counts.
	/// </summary>
	internal class Aggregator
	{
		private SectionReport m_report = null;
		private ProcessReport m_process = null;
		/// <summary>
		/// One summary for one control: its statistics, its kind (TotalType, Running, Func), its
		/// group level, and the queues used when values must wait before being counted.
		/// </summary>
		internal class Aggregate
		{
			/// <summary>
			/// Running sums from which every summary function is derived: sum, sum of squares and
			/// count, plus min and max with the one value each replaced. Variance comes from the
			/// sums, e.g. values 2 and 4 give n=2, total=6, sqTotal=20, so Var = (2*20-36)/(2*1) =
			/// 2 and VarP = 4/4 = 1.
			/// </summary>
			private class DblAggregateState
			{

				public double sqTotal = 0.0;
				public double total = 0.0;
				public double count = 0.0;
				public double min = 0.0;
				public double prevmin = 0.0;
				public double max = 0.0;
				public double prevmax = 0.0;

				/// <summary>
				/// Same sums, but only advanced for values whose distinct key had not been seen
				/// before.
				/// </summary>
				public double dsqTotal = 0.0;
				public double dtotal = 0.0;
				public double dcount = 0.0;

				/// <summary>
				/// Works with the owner's _firstUpdate flag: after a reset the next value goes
				/// through Set, which overwrites the non-distinct fields outright.
				/// </summary>
				public void Reset()
				{
					total = 0;
					count = 0;
					min = 0;
					max = 0;
					dsqTotal = 0;
					dtotal = 0;
					dcount = 0;
				}
				/// <summary>
				/// Starts a new series from one value: count 1, min and max equal to it, and the
				/// previous extremes zeroed.
				/// </summary>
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
				/// <summary>
				/// When a value becomes the new min or max, the displaced one is kept in
				/// prevmin/prevmax so one undo can restore it; e.g. min 3, add 1 gives prevmin 3,
				/// min 1.
				/// </summary>
				public void AddVal(double val)
				{
					sqTotal += val * val;
					total += val;
					count++;
					if (val < min)
					{
						prevmin = min;
						min = val;
					}
					if (val > max)
					{
						prevmax = max;
						max = val;
					}
				}
				/// <summary>
				/// Takes the value out of the sums and count and restores min and max from prevmin
				/// and prevmax.
				/// </summary>
				public void UndoAddNew(double val)
				{
					sqTotal -= val * val;
					total -= val;
					count--;

					min = prevmin;
					max = prevmax;

				}

				/// <summary>
				/// Distinct counterpart of Set, used for the first value of a series.
				/// </summary>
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
					dcount++;
				}
				public void UndoAddNewDistinct(double val)
				{
					dsqTotal -= val * val;
					dtotal -= val;
					dcount--;
				}


				/// <summary>
				/// Copies every field, so a cloned Aggregate gets statistics that change
				/// independently.
				/// </summary>
				public DblAggregateState Clone()
				{
					return new DblAggregateState

					{
						sqTotal = this.sqTotal,
						total = this.total,
						count = this.count,
						min = this.min,
						prevmin = this.prevmin,
						max = this.max,
						prevmax = this.prevmax,
						dsqTotal = this.dsqTotal,
						dtotal = this.dtotal,
						dcount = this.dcount,
					};
				}


				/// <summary>
				/// Functions not listed return 0. For an empty series Avg and DAvg divide 0 by 0
				/// and give NaN; Var and StdDev need at least two values, the population forms at
				/// least one, otherwise 0.
				/// </summary>
				public double Evaluate(SummaryFunc func)
				{
					double d = 0.0;
					switch (func)
					{
						case SummaryFunc.Sum:
							d = total;
							break;
						case SummaryFunc.Avg:
							d = total / count;
							break;
						case SummaryFunc.Count:
							d = count;
							break;
						case SummaryFunc.Min:
							d = min;
							break;
						case SummaryFunc.Max:
							d = max;
							break;
						case SummaryFunc.Var:
							d = (count <= 1.0) ? 0.0 : ((count * sqTotal - total * total) / (count * (count - 1)));
							break;
						case SummaryFunc.VarP:
							d = (count <= 0.0) ? 0.0 : ((count * sqTotal - total * total) / (count * count));
							break;
						case SummaryFunc.StdDev:
							d = (count <= 1.0) ? 0.0 : Math.Sqrt((count * sqTotal - total * total) / (count * (count - 1)));
							break;
						case SummaryFunc.StdDevP:
							d = (count <= 0.0) ? 0.0 : Math.Sqrt((count * sqTotal - total * total) / (count * count));
							break;
						case SummaryFunc.DSum:
							d = dtotal;
							break;
						case SummaryFunc.DAvg:
							d = dtotal / dcount;
							break;
						case SummaryFunc.DCount:
							d = dcount;
							break;
						case SummaryFunc.DVar:
							d = (dcount <= 1.0) ? 0.0 : ((dcount * dsqTotal - dtotal * dtotal) / (dcount * (dcount - 1)));
							break;
						case SummaryFunc.DVarP:
							d = (dcount <= 0.0) ? 0.0 : ((dcount * dsqTotal - dtotal * dtotal) / (dcount * dcount));
							break;
						case SummaryFunc.DStdDev:
							d = (dcount <= 1.0) ? 0.0 : Math.Sqrt((dcount * dsqTotal - dtotal * dtotal) / (dcount * (dcount - 1)));
							break;
						case SummaryFunc.DStdDevP:
							d = (dcount <= 0.0) ? 0.0 : Math.Sqrt((dcount * dsqTotal - dtotal * dtotal) / (dcount * dcount));
							break;
					}
					return d;
				}
			}

			/// <summary>
			/// Decimal mirror of the double state; it exists only once a decimal value has been
			/// accumulated.
			/// </summary>
			private class DecAggregateState
			{
				private decimal _sqTotal = 0;
				private decimal _total = 0;
				private decimal _count = 0;
				private decimal _min = 0;
				private decimal _prevmin = 0;
				private decimal _max = 0;
				private decimal _prevmax = 0;

				private decimal _dsqTotal = 0;
				private decimal _dtotal = 0;
				private decimal _dcount = 0;

				public void Set(decimal val)
				{
					_sqTotal = val * val;
					_total = val;
					_count = decimal.One;
					_prevmin = 0;
					_min = val;
					_prevmax = 0;
					_max = val;
				}
				public void AddVal(decimal val)
				{
					_sqTotal += val * val;
					_total += val;
					_count++;
					if (val < _min)
					{
						_prevmin = _min;
						_min = val;
					}
					if (val > _max)
					{
						_prevmax = _max;
						_max = val;
					}
				}

				public void UndoAddNew(decimal val)
				{
					_sqTotal -= val * val;
					_total -= val;
					_count--;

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
					_dcount--;
				}

				public DecAggregateState Clone()
				{
					return new DecAggregateState

					{
						_sqTotal = this._sqTotal,
						_total = this._total,
						_count = this._count,
						_min = this._min,
						_prevmin = this._prevmin,
						_max = this._max,
						_prevmax = this._prevmax,
						_dsqTotal = this._dsqTotal,
						_dtotal = this._dtotal,
						_dcount = this._dcount,
					};
				}


				/// <summary>
				/// Results that fall back to zero use new decimal(0, 0, 0, false, 1), a zero with
				/// one decimal place. Avg and DAvg divide by the count directly, so a count of 0
				/// throws DivideByZeroException.
				/// </summary>
				public decimal Evaluate(SummaryFunc func)
				{
					switch (func)
					{
						case SummaryFunc.Sum:
							return _total;
						case SummaryFunc.Avg:
							return _total / _count;
						case SummaryFunc.Count:
							return _count;
						case SummaryFunc.Min:
							return _min;
						case SummaryFunc.Max:
							return _max;
						case SummaryFunc.Var:
							return _count <= decimal.One ? new decimal(0, 0, 0, false, 1) : (_count * _sqTotal - _total * _total) / (_count * (_count - decimal.One));
						case SummaryFunc.VarP:
							return _count <= decimal.Zero ? new decimal(0, 0, 0, false, 1) : (_count * _sqTotal - _total * _total) / (_count * _count);
						case SummaryFunc.StdDev:
							return _count <= decimal.One ? new decimal(0, 0, 0, false, 1) : Sqrt((_count * _sqTotal - _total * _total) / (_count * (_count - decimal.One)));
						case SummaryFunc.StdDevP:
							return _count <= decimal.Zero ? new decimal(0, 0, 0, false, 1) : Sqrt((_count * _sqTotal - _total * _total) / (_count * _count));
						case SummaryFunc.DSum:
							return _dtotal;
						case SummaryFunc.DAvg:
							return _dtotal / _dcount;
						case SummaryFunc.DCount:
							return _dcount;
						case SummaryFunc.DVar:
							return _dcount <= decimal.One ? new decimal(0, 0, 0, false, 1) : (_dcount * _dsqTotal - _dtotal * _dtotal) / (_dcount * (_dcount - decimal.One));
						case SummaryFunc.DVarP:
							return _dcount <= decimal.Zero ? new decimal(0, 0, 0, false, 1) : (_dcount * _dsqTotal - _dtotal * _dtotal) / (_dcount * _dcount);
						case SummaryFunc.DStdDev:
							return _dcount <= decimal.One ? new decimal(0, 0, 0, false, 1) : Sqrt((_dcount * _dsqTotal - _dtotal * _dtotal) / (_dcount * (_dcount - decimal.One)));
						case SummaryFunc.DStdDevP:
							return _dcount <= decimal.Zero ? new decimal(0, 0, 0, false, 1) : Sqrt((_dcount * _dsqTotal - _dtotal * _dtotal) / (_dcount * _dcount));
					}
					return new decimal(0, 0, 0, false, 1);
				}

				/// <summary>
				/// Seeds the decimal state from the double sums so values accumulated before the
				/// switch are kept; each explicit cast throws OverflowException if a double lies
				/// outside decimal range or is NaN.
				/// </summary>
				public static DecAggregateState FromDouble(DblAggregateState dblData)
				{
					return new DecAggregateState
					{
						_sqTotal = (decimal) dblData.sqTotal,
						_total = (decimal) dblData.total,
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
				/// Goes through double, so the root carries only double precision.
				/// </summary>
				private static decimal Sqrt(decimal val)
				{
					return (decimal) Math.Sqrt((double) val);
				}
			}

			/// <summary>
			/// The double state always exists; _decData stays null until the first decimal value,
			/// after which it carries all statistics.
			/// </summary>
			private DblAggregateState _dblData = new DblAggregateState();
			private DecAggregateState _decData;

			/// <summary>
			/// Creates the decimal state lazily from the double one. Once it exists, AddNew,
			/// UndoAddNew and Evaluate all use it.
			/// </summary>
			private DecAggregateState DecData
			{
				get { return _decData ?? (_decData = DecAggregateState.FromDouble(_dblData)); }
			}

			public SummaryType TotalType;
			public SummaryRunning Running;
			public SummaryFunc Func;
			/// <summary>
			/// Group level this total resets with; -1 means it is not tied to a group.
			/// </summary>
			public int groupIndex;
			/// <summary>
			/// True when the value cannot be written as its section prints; such totals go into the
			/// section's m_totalsInfo to be filled in later.
			/// </summary>
			public bool RequiresDelay;
			public bool bDistinct;
			/// <summary>
			/// Result of the most recent distinct add; UndoDAddNew and the undo helpers read it to
			/// know whether the distinct state and hash must be rolled back too.
			/// </summary>
			public bool bWasNewHashEntry;

			/// <summary>
			/// Keys already counted in the distinct sums.
			/// </summary>
			System.Collections.Generic.HashSet<string> _distinctHash;

			/// <summary>
			/// True after a reset, so the next value seeds the state with Set instead of being
			/// added.
			/// </summary>
			bool _firstUpdate;
			/// <summary>
			/// _queue holds converted values and _dqueue their distinct keys at the same index;
			/// both are drained from the front.
			/// </summary>
			private ArrayList _queue;
			private ArrayList _dqueue;

			/// <summary>
			/// Set once a DateTime is accumulated, so Evaluate and DefaultValue return dates built
			/// from OLE Automation date numbers.
			/// </summary>
			private bool _isDate;

			public ARControl Control;
			public int sectionIndex;

			/// <summary>
			/// The summarized text box, or null when the control is a ReportInfo.
			/// </summary>
			public TextBox m_pField = null;
			public bool IsPageFooter = false;
			public Aggregate()
			{
				Reset();
			}

			/// <summary>
			/// Full reset including the queues; ResetCounters below keeps them so queued page
			/// values survive.
			/// </summary>
			public void Reset()
			{
				_firstUpdate = true;
				_dblData.Reset();
				_decData = null;
				if (_distinctHash != null) _distinctHash.Clear();
				if (_queue != null) _queue.Clear();
				if (_dqueue != null) _dqueue.Clear();
			}
			public void ResetCounters()
			{
				_firstUpdate = true;
				_dblData.Reset();
				_decData = null;
				if (_distinctHash != null) _distinctHash.Clear();
			}
			/// <summary>
			/// Doubles go to the decimal state once it exists; a decimal always switches the
			/// aggregate into decimal mode through DecData. Any other type throws, so callers pass
			/// values already run through ConvertValue.
			/// </summary>
			void AddNew(object val)
			{
				if (val is double)
				{
					var d = (double) val;
					if (_decData != null)
                        AddNewDec(SafeConvertToDecimal(d));
					else
					    AddNewDbl(d);
				}
				else if (val is decimal)
				{
					AddNewDec((decimal) val);
				}
				else
					throw new NotSupportedException("Unsupported data type for aggregation");
			}
			void QueueVal(object val)
			{
				if (_queue == null)
					_queue = new ArrayList();
				_queue.Add(val);
			}
			/// <summary>
			/// Seeds or extends the distinct sums only for keys not seen before, then always passes
			/// the value to AddNew so non-distinct statistics count duplicates too. The
			/// _firstUpdate check must happen here before AddNew clears the flag. E.g. keys "a",
			/// "b", "a" give dcount 2 and count 3.
			/// </summary>
			void AddNewDistinct(object val, string distinctValue)
			{

				if (_firstUpdate)
				{
					if (_distinctHash == null)
						_distinctHash = new System.Collections.Generic.HashSet<string>();
					_distinctHash.Add(distinctValue); //Should always return true, since this should always be first.
					if (val is double)
					{
						var d = (double) val;
						if (_decData == null)
						    _dblData.SetDistinct(d);
						else
                            DecData.SetDistinct(SafeConvertToDecimal(d));
					}
					else if (val is decimal)
					{
						DecData.SetDistinct((decimal) val);
					}
					else
						throw new NotSupportedException("Unsupported data type for aggregation");

					bWasNewHashEntry = true;
				}
				else if (_distinctHash != null)
				{
					if (_distinctHash.Add(distinctValue))
					{
						bWasNewHashEntry = true;
						if (val is double)
						{
							var d = (double) val;
							if (_decData == null)
                                _dblData.AddDistinct(d);
							else
								_decData.AddDistinct(SafeConvertToDecimal(d));
						}
						else if (val is decimal)
						{
							DecData.AddDistinct((decimal) val);
						}
						else
							throw new NotSupportedException("Unsupported data type for aggregation");
					}
					else
						bWasNewHashEntry = false;
				}
				AddNew(val);
			}

			/// <summary>
			/// Reverses the latest distinct add; valid only right after it, since bWasNewHashEntry
			/// reflects just that call.
			/// </summary>
			public void UndoDAddNew(object val, string dval)
			{
				if (val is double)
				{
					var d = (double) val;
                    if (_decData == null)
                        UndoAddNewDbl(dval, d);
					else
                        UndoAddNewDec(SafeConvertToDecimal(d), dval);
				}
				else if (val is decimal)
				{
					UndoAddNewDec((decimal) val, dval);
				}
				else
					throw new NotSupportedException("Unsupported data type for aggregation");
			}

			/// <summary>
			/// Folds the oldest queued values into the statistics in arrival order, clamping amount
			/// to the queue size; e.g. 5 queued and amount 3 adds the first 3 and leaves 2. The
			/// distinct path pairs each value with the key at the same index in _dqueue.
			/// </summary>
			public void UnQueueVal(int amount)
			{
				if (_queue == null || _queue.Count == 0) return;
				if (amount > _queue.Count)
					amount = _queue.Count;
				if (bDistinct && _dqueue != null)
				{
					for (int i = 0; i < amount; i++)
					{
						AddNewDistinct(_queue[i], (string)_dqueue[i]);
					}
					_queue.RemoveRange(0, amount);
					_dqueue.RemoveRange(0, amount);
				}
				else
				{
					for (int i = 0; i < amount; i++)
					{
						AddNew(_queue[i]);
					}
					_queue.RemoveRange(0, amount);
				}
			}
			/// <summary>
			/// Drops the newest queued value; the queue must not be empty.
			/// </summary>
			public void UndoQueueVal()
			{
				_queue.RemoveAt(_queue.Count - 1);
			}

			/// <summary>
			/// Adds the key before the value so _dqueue and _queue stay index-aligned.
			/// </summary>
			void DQueueVal(object val, string dval)
			{
				if (_dqueue == null)
					_dqueue = new ArrayList();
				_dqueue.Add(dval);
				QueueVal(val);
			}
			public void UndoDQueueVal()
			{
				_dqueue.RemoveAt(_dqueue.Count - 1);
				UndoQueueVal();
			}

			/// <summary>
			/// Returns the text box's CountNullValues setting, and false for a ReportInfo.
			/// </summary>
			public bool GetCountNullValuesCR11787()
			{
				if (m_pField != null)
				{
					return m_pField.CountNullValues;
				}
				else
				{
					return false;
				}
			}

			/// <summary>
			/// True for a text box that counts (Count or DCount) without a data field.
			/// </summary>
			public bool IsCountWithoutDataField()
			{
				if (m_pField != null)
				{
					return ((m_pField.SummaryFunc == SummaryFunc.Count ||
							m_pField.SummaryFunc == SummaryFunc.DCount) &&
							String.IsNullOrEmpty(m_pField.DataField));
				}
				else
				{
					return false;
				}
			}

			/// <summary>
			/// Statistics are copied, but the distinct hash and both queues are shared by
			/// reference, so adding to or draining them through either copy affects both.
			/// </summary>
			public Aggregate Clone()
			{
				return new Aggregate

				{
					sectionIndex = this.sectionIndex,
					m_pField = m_pField,
					TotalType = this.TotalType,
					Running = this.Running,
					Func = this.Func,
					groupIndex = this.groupIndex,
					RequiresDelay = this.RequiresDelay,
					bDistinct = this.bDistinct,
					bWasNewHashEntry = this.bWasNewHashEntry,
					_dblData = this._dblData.Clone(),
					_decData = _decData == null ? null : _decData.Clone(),
					_distinctHash = this._distinctHash,
					_firstUpdate = this._firstUpdate,
					_queue = this._queue,
					_dqueue = this._dqueue,
					Control = this.Control,
					_isDate = this._isDate,
					IsPageFooter = this.IsPageFooter
				};
			}

			/// <summary>
			/// In decimal mode the result is a decimal and the date flag is ignored; in double mode
			/// a date total is converted back from its OLE Automation number.
			/// </summary>
			public object Evaluate()
			{
				if (_decData != null)
				{
					return _decData.Evaluate(Func);
				}

				double d = _dblData.Evaluate(Func);
				return _isDate ? DateTime.FromOADate(d) : (object)d;
			}

			private bool UseQueue
			{
                //In this context, the data is stored in the queue and only aggregated when the data is ready to be displayed
				get { return TotalType == SummaryType.PageTotal || (TotalType == SummaryType.GrandTotal && Running != SummaryRunning.None && IsPageFooter); }
			}

			/// <summary>
			/// Zero in whichever form Evaluate would currently return: a date, a decimal 0.0 or a
			/// double.
			/// </summary>
			public object DefaultValue
			{
				get
				{
					if (_isDate)
						return DateTime.FromOADate(0);

					return _decData != null ? (object)new decimal(0, 0, 0, false, 1) : 0.0;
				}
			}

			/// <summary>
			/// Page totals and page-footer running grand totals are queued and counted later by
			/// UnQueueVal; all others are counted at once.
			/// </summary>
			public void Accumulate(object value)
			{
				value = ConvertValue(value);
				if (UseQueue)
					QueueVal(value);
				else
					AddNew(value);
			}

			public void AccumulateDistinct(object value, string distinctVal)
			{
				value = ConvertValue(value);
				if (UseQueue)
					DQueueVal(value, distinctVal);
				else
					AddNewDistinct(value, distinctVal);
			}

			private object ConvertValue(object value)
			{
				if (value is DateTime)
				{
					var date = (DateTime)value;
					_isDate = true;
					value = date.ToOADate();

				}
				else if (!(value is double) && !(value is decimal))
				{
					try
					{
						value = Convert.ToDouble(value);
					}
					catch (Exception e) when (e is FormatException || e is InvalidCastException ||
											  e is OverflowException)
					{
						value = 0.0;
					}
				}

				return value;
			}

			/// <summary>
			/// Non-distinct undo, following the same double/decimal routing as AddNew.
			/// </summary>
			public void UndoAddNew(object val)
			{
				if (val is double)
				{
					var d = (double) val;
					if (_decData != null)
						_decData.UndoAddNew(SafeConvertToDecimal(d));
					else
						_dblData.UndoAddNew(d);
				}
				else if (val is decimal)
				{
					var d = (decimal) val;
					DecData.UndoAddNew(d);
				}
				else
					throw new NotSupportedException("Unsupported data type for aggregation");
			}

			/// <summary>
			/// The first value after a reset seeds the state; later values are added.
			/// </summary>
			void AddNewDbl(double dblValue)
			{
				if (_firstUpdate)
				{
					_dblData.Set(dblValue);
					_firstUpdate = false;
				}
				else
				{
					_dblData.AddVal(dblValue);
				}
			}
			/// <summary>
			/// When the last distinct add was new, the distinct sums and the hash key are rolled
			/// back before the plain statistics.
			/// </summary>
			private void UndoAddNewDbl(string dval, double dblValue)
			{
				if (bWasNewHashEntry)
				{
					_dblData.UndoAddNewDistinct(dblValue);
					_distinctHash.Remove(dval);
				}
				_dblData.UndoAddNew(dblValue);
			}

			private void AddNewDec(decimal decValue)
			{
				if (_firstUpdate)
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
				if (bWasNewHashEntry)
				{
					DecData.UndoAddNewDistinct(decValue);
					_distinctHash.Remove(dval);
				}
				DecData.UndoAddNew(decValue);
			}

			/// <summary>
			/// Convert.ToDecimal throws OverflowException for doubles beyond decimal range (about
			/// 7.9e28), NaN and infinities; those become a decimal 0.0 instead.
			/// </summary>
			private decimal SafeConvertToDecimal(double dbl)
			{
				try
				{
					return Convert.ToDecimal(dbl);
				}
				catch (OverflowException)
				{
					return new decimal(0, 0, 0, false, 1);
				}
			}
		}

		public Aggregator(SectionReport report, ProcessReport process)
		{
			m_report = report;
			m_process = process;
		}

		/// <summary>
		/// Drops the report references and empties both totals lists.
		/// </summary>
		public void Dispose()
		{
			m_report = null;
			m_process = null;

			if (_totals != null)
			{
				_totals.Clear();
				_totals = null;
			}
			if (_totalsForGlobalStored != null)
			{
				_totalsForGlobalStored.Clear();
				_totalsForGlobalStored = null;
			}
		}

		internal System.Collections.Generic.List<Aggregate> Totals { get => _totals; set => _totals = value; }
		internal System.Collections.Generic.List<Aggregate> TotalsForGlobalStored { get => _totalsForGlobalStored; set => _totalsForGlobalStored = value; }

		#region Totals
		System.Collections.Generic.List<Aggregate> _totals;
		System.Collections.Generic.List<Aggregate> _totalsForGlobalStored;

		/// <summary>
		/// Rebuilds all aggregates from scratch, one section at a time in section order.
		/// </summary>
		public void PrepareTotalsArray()
		{
			ClearItemFromTotals();
			int cnt = m_process.m_sections.Count;
			for (int i = 0; i < cnt; i++)
				PrepareTotalsArrayItem(i);
		}

		public void SaveTotalsData(BinaryWriter writer, int sectionIndex)
		{
		}

		public void LoadTotalsData(BinaryReader reader, int sectionIndex)
		{
		}

		/// <summary>
		/// Clears the section's delayed totals and fix-up flags, then builds an Aggregate for each
		/// TextBox or ReportInfo whose SummaryType is not None.
		/// </summary>
		public void PrepareTotalsArrayItem(int sectionIndex)
		{
			int i;
			int cnt;

			Section s = m_process.m_sections[sectionIndex];
			if (s.m_totalsInfo != null)
				s.m_totalsInfo.Clear();
			s.m_bGlobalNeedsFixUp = false;
			s.m_bNeedsFixUp = false;

			ARControl c;
			var type = s.Type;
			ARControlCollection controls = s.Controls;
			for (cnt = s.Controls.Count, i = 0; i < cnt; i++)
			{
				bool bNoSave = false;
				c = controls[i];
				var textBox = c as TextBox;
				var reportInfo = c as ReportInfo;
				if (textBox != null || reportInfo != null)
				{
					if ((reportInfo == null ? textBox.SummaryType : reportInfo.SummaryType) ==
						SummaryType.None)
						continue;
					var sgroup = textBox == null ? reportInfo.SummaryGroup : textBox.SummaryGroup;
					//A sub total without a summary group cannot be calculated, so it is skipped.
					if (string.IsNullOrEmpty(sgroup) &&
						(textBox == null ? reportInfo.SummaryType : textBox.SummaryType) ==
						SummaryType.SubTotal)
						continue;

					// Starts delayed; the checks below clear RequiresDelay where the value is
					// already known when the section prints.
					var total = new Aggregate();
					total.RequiresDelay = true;
					total.Control = c;
					if (textBox != null) { total.m_pField = textBox; }
					total.TotalType = textBox == null ? reportInfo.SummaryType : textBox.SummaryType;

					if (textBox != null)
					{
						total.Running = textBox.SummaryRunning;
					}
					else
					{
						// ReportInfo has no running setting of its own: it runs over groups when a
						// summary group is set, over everything otherwise, and not at all in the
						// detail section.
						total.Running = SummaryRunning.All;
						if (sgroup != null)
							total.Running = SummaryRunning.Group;
						if (type == SectionType.Detail)
							total.Running = SummaryRunning.None;
					}

					// A running grand total in the page footer is handled as a page total, so it
					// is queued and drained per page.
					if (total.TotalType == SummaryType.GrandTotal && total.Running != SummaryRunning.None && s.Type == SectionType.PageFooter)
						total.TotalType = SummaryType.PageTotal;
					total.IsPageFooter = s.Type == SectionType.PageFooter;

					total.sectionIndex = sectionIndex;
					total.groupIndex = -1;
					if ((textBox == null ? reportInfo.SummaryType : textBox.SummaryType) ==
						SummaryType.SubTotal ||
						(textBox == null ? reportInfo.SummaryType : textBox.SummaryType) ==
						SummaryType.PageCount)
					{
						// Group footers are stored in reverse order of their headers. For example,
						// with groupCount 3 and footers starting at 10, a footer at 11 gives group
						// index 3 - 1 - 1 = 1.
						var pos = m_process.m_sections.IndexOf(sgroup);
						// A named group that is not in the section list is a report error;
						// otherwise a missing position leaves groupIndex at -1 or 0.
						if (pos == -1)
						{
							if ( !string.IsNullOrEmpty(sgroup))
							{
								throw new ReportException(string.Format(Resources.AggergatorException1, sgroup) +
									string.Format("Please check Control '{0}'", c.Name));
							}
							else
							{
								if ((textBox == null ? reportInfo.SummaryType : textBox.SummaryType) ==
									SummaryType.SubTotal)
									total.groupIndex = 0;
							}
						}
						else if (pos >= m_process.groupFootersStartPos)
							total.groupIndex = m_process.groupCount - 1 -
								(pos - m_process.groupFootersStartPos);
						else
							total.groupIndex = pos - m_process.groupHeadersStartPos;
					}

					// Running totals in the detail section are not registered at all. Text-box
					// page counts running over all pages and most other running totals are written
					// immediately; page totals in the page footer stay delayed.
					if (total.Running != SummaryRunning.None)
					{
						if (type == SectionType.Detail)
						{
							bNoSave = true;
						}
						else if (total.TotalType == SummaryType.PageCount)
						{
							if ((reportInfo == null && total.Running == SummaryRunning.All))
								total.RequiresDelay = false;
						}
						else if (type == SectionType.PageFooter && total.TotalType == SummaryType.PageTotal) { }
						else
							total.RequiresDelay = false;
					}
					else
					{
						// Non-running subtotals in a group footer are written immediately when
						// their group is at or inside this footer's level; e.g. groupCount 3,
						// footers from 10, section 11 has level 1, so groupIndex 1 or 2 is
						// immediate and 0 stays delayed. Page totals in the page footer are
						// immediate; anything still delayed marks the section for global fix-up.
						switch (type)
						{
							case SectionType.GroupFooter:
								if ((textBox == null ? reportInfo.SummaryType : textBox.SummaryType) ==
									SummaryType.SubTotal &&
									total.groupIndex >=
									m_process.groupCount - 1 -
									(sectionIndex - m_process.groupFootersStartPos))
									total.RequiresDelay = false;
								break;
							case SectionType.PageFooter:
								if ((textBox == null ? reportInfo.SummaryType : textBox.SummaryType) ==
									SummaryType.PageTotal)
									total.RequiresDelay = false;
								break;
						}
						if (total.RequiresDelay)
							s.m_bGlobalNeedsFixUp = true;
					}

					// A delayed ReportInfo is kept for fix-up only when it shows a page-number
					// field.
					if (bNoSave == false)
					{
						if (total.RequiresDelay)
						{
							s.m_bGlobalNeedsFixUp = true;
							if (s.m_totalsInfo == null)
								s.m_totalsInfo = new ArrayList();
							if (reportInfo != null)
							{
								if (reportInfo.HasPageNString())
									s.m_totalsInfo.Add(total);
							}
							else
								s.m_totalsInfo.Add(total);
						}
						var func = textBox == null ? reportInfo.SummaryFunc : textBox.SummaryFunc;
						total.Func = func;
						// Distinct functions switch accumulation to AccumulateDistinct-style
						// handling with key tracking.
						total.bDistinct = func == SummaryFunc.DCount || func == SummaryFunc.DAvg ||
							func == SummaryFunc.DSum || func == SummaryFunc.DStdDev ||
							func == SummaryFunc.DStdDevP || func == SummaryFunc.DVar ||
							func == SummaryFunc.DVarP;
						if (Totals == null)
							Totals = new System.Collections.Generic.List<Aggregate>();
						if (TotalsForGlobalStored == null)
							TotalsForGlobalStored = new System.Collections.Generic.List<Aggregate>();
						if (reportInfo != null)
						{
							if (reportInfo.HasPageNString())
							{
								AddItemToTotals(total);
							}
							// A total-pages field needs a non-running copy that is always fixed up
							// later, so the clone is registered separately and added to the
							// section's delayed list.
							if (reportInfo.HasPageMString())
							{
								//Force the global needsFixup to be true on CodePageM factors in RunningTotals
								s.m_bGlobalNeedsFixUp = true;
								var tot = total.Clone();
								tot.Running = SummaryRunning.None;
								AddItemToTotals(tot);
								s.m_totalsInfo.Add(tot);
							}
						}
						else
						{

							AddItemToTotals(total);
						}
					}
				}
			}
		}

		/// <summary>
		/// Only non-running page totals restart each page; ResetCounters keeps their queues.
		/// </summary>
		public void ResetPageTotals()
		{
			if (Totals == null)
				return;
			foreach (Aggregate t in Totals)
				if (t.TotalType == SummaryType.PageTotal &&
					t.Running == SummaryRunning.None)
					t.ResetCounters();
		}

		/// <summary>
		/// Fully resets every aggregate at the given group level, queues included; aggregates with
		/// groupIndex -1 are untouched unless level is -1.
		/// </summary>
		public void ResetGroupTotals(int level)
		{
			if (Totals == null)
				return;
			foreach (Aggregate t in Totals)
				if (t.groupIndex == level)
					t.Reset();
		}

		public void ApplyLevel0TotalFields(int sectionIndex)
		{
			ApplyLevel0TotalFields(sectionIndex, -1);
		}

		/// <summary>
		/// Writes immediate totals of one section into their controls. Page counts get the running
		/// page number plus one; group-running totals at or inside baseGroupIndex show their zero
		/// default; e.g. baseGroupIndex 1 with groupIndex 2 shows zero. Everything else shows
		/// Evaluate.
		/// </summary>
		public void ApplyLevel0TotalFields(int secIndex, int baseGroupIndex)
		{
			if (Totals == null) return;

			foreach (Aggregate total in Totals)
			{
				if (total.RequiresDelay == false && total.sectionIndex == secIndex)
				{
					object val;
					if (total.TotalType == SummaryType.PageCount)
						val = (double)(m_report.GetRunningPageNo() + 1);

					else if ((baseGroupIndex != -1) && (total.Running == SummaryRunning.Group) &&
							 (baseGroupIndex <= total.groupIndex))
						val = total.DefaultValue;

					else
						val = total.Evaluate();


					((GrapeCity.ActiveReports.Controls.IControlInternal)total.Control).SetDefaultBoundValue(val);
				}
			}
		}

		/// <summary>
		/// Rewrites only the page counts running over all pages with the current running page
		/// number plus one.
		/// </summary>
		public void ApplyLevel0PageCount(int secIndex)
		{
			if (Totals == null) return;

			foreach (Aggregate total in Totals)
			{
				if ((total.RequiresDelay == false) && (total.sectionIndex == secIndex))
				{
					if ((total.TotalType == SummaryType.PageCount) && (total.Running == SummaryRunning.All))
					{
						double finalPageNumber = m_report.GetRunningPageNo() + 1;
						((GrapeCity.ActiveReports.Controls.IControlInternal)total.Control).SetDefaultBoundValue(finalPageNumber);
					}
				}

			}
		}

		/// <summary>
		/// Drains the same amount of queued values into every page total and running grand total.
		/// </summary>
		public void UnQueuePageTotals(int amount)
		{
			if (Totals == null) return;
			foreach (Aggregate total in Totals)
				if (total.TotalType == SummaryType.PageTotal ||
					total.TotalType == SummaryType.GrandTotal && total.Running != SummaryRunning.None)
					total.UnQueueVal(amount);
		}

		/// <summary>
		/// Empties only Totals; TotalsForGlobalStored keeps its aggregates.
		/// </summary>
		public void Clear()
		{
			if (Totals != null)
				Totals.Clear();
		}

		/// <summary>
		/// The same object goes into both lists, so state changes are seen through either.
		/// </summary>
		void AddItemToTotals(Aggregate ptr)
		{
			Totals.Add(ptr);
			TotalsForGlobalStored.Add(ptr);
		}

		void ClearItemFromTotals()
		{
			if (Totals != null)
				Totals.Clear();
			if (TotalsForGlobalStored != null)
				TotalsForGlobalStored.Clear();
		}

		#endregion





	}
}
