/*
 * Builds and runs the summary accumulators for every TextBox and ReportInfo in the layout engine's
 * sections whose SummaryType is not None. PrepareTotalsArray clears both lists and calls
 * PrepareTotalsArrayItem for each section in index order. That method decides each total's group
 * index, running mode and level: level 0 means ApplyLevel0TotalFields computes and shows it
 * directly, while other totals go to the section's m_totalsInfo and set its fix-up flags. During
 * layout, ResetPageTotals and ResetGroupTotals clear counters, and UnQueuePageTotals folds queued
 * values into the sums. Totals and TotalsForGlobalStored receive the same SummaryTotal objects,
 * but Clear empties only Totals.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Specialized;
using System.Collections.Generic;
using GrapeCity.ActiveReports;
using GrapeCity.ActiveReports.Document.Section;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
	internal class SectionTotals
	{
		/// <summary>
		/// Used only for the running page number behind PageCount values.
		/// </summary>
		private SectionReport m_report;
		/// <summary>
		/// Supplies m_sections plus the group header/footer start positions and group count used to
		/// map sections to group indices.
		/// </summary>
		private ReportLayoutEngine m_process;
        /// <summary>
        /// The working list that the reset, apply and unqueue methods walk; null until the first
        /// accepted total, and each of those methods returns early while it is null.
        /// </summary>
        private List<SummaryTotal> _totals;
		/// <summary>
		/// Holds the same objects as Totals because AddItemToTotals adds to both, but Clear leaves
		/// it untouched, so its entries survive a Clear of Totals.
		/// </summary>
		private List<SummaryTotal> _totalsForGlobalStored;

		public SectionTotals(SectionReport report, ReportLayoutEngine process)
		{
			m_report = report;
			m_process = process;
		}

		/// <summary>
		/// Drops every reference; PrepareTotalsArray must not run afterwards because it
		/// dereferences m_process.
		/// </summary>
		public void Dispose()
		{
			m_report = null;
			m_process = null;
			if(_totals!= null)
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

        internal List<SummaryTotal> Totals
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

        internal List<SummaryTotal> TotalsForGlobalStored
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
		/// Clearing first keeps a rerun from duplicating totals; sections are visited in index
		/// order so each sectionIndex matches its position in m_sections.
		/// </summary>
		public void PrepareTotalsArray()
		{
			ClearItemFromTotals();

			int i=0;
			int count = m_process.m_sections.Count;

			while (i < count)
			{
				PrepareTotalsArrayItem(i);
				i++;
			}
		}

        public void SaveTotalsData(System.IO.BinaryWriter bWriter,int saveMode)
        {
        }

        public void LoadTotalsData(System.IO.BinaryReader reader, int mode)
        {
        }

		/// <summary>
		/// Turns the summary settings of one section's controls into SummaryTotal items and resets
		/// and then sets the section's m_totalsInfo and fix-up flags.
		/// </summary>
		public void PrepareTotalsArrayItem(int iSection)
		{
			int i,count;
			Section section;
			ARControl control;
			SectionType sType;

			TextBox field;
			ReportInfo reportInfo;
			SummaryTotal total;
			SummaryType smType;
			bool bSkip;

			string smGroup = null;


			section = m_process.m_sections[iSection];

			// Cleared so repeated preparation does not append the same totals twice.
			if (section.m_totalsInfo != null)
			{
				section.m_totalsInfo.Clear();
			}

			// Both flags start false and are raised below only for totals that need a later global
			// fix-up.
			section.m_bGlobalNeedsFixUp = false;
			section.m_bNeedsFixUp = false;

			sType = section.Type;

			count = section.Controls.Count;

			for(i = 0 ; i < count ; i++)
			{
				control = (ARControl) section.Controls[i];

				// Only these two control types take part; exactly one of field and reportInfo is
				// non-null below.
				if(control is TextBox || control is ReportInfo )
				{
					field = control as TextBox;
					reportInfo = control as ReportInfo;
					if(field != null)
						smType = field.SummaryType;
					else
						smType = reportInfo.SummaryType;
					if(smType != SummaryType.None)
					{
						if(field != null)
							smGroup = field.SummaryGroup;
						else
							smGroup = reportInfo.SummaryGroup;
						// A SubTotal needs a non-empty SummaryGroup and is skipped otherwise;
						// every other summary type is accepted with or without a group.
						if((smGroup != null && smGroup.Length != 0) || smType != SummaryType.SubTotal)
						{
							total = new SummaryTotal();
							bSkip = false;
							// -1 marks a total whose value is not shown directly; 0 marks one that
							// ApplyLevel0TotalFields writes to its control.
							total.level = -1;
							total.Control = control;
							if(field != null)
								total.m_pField = field;
							else
								total.m_reportInfo = reportInfo;
							total.m_smType = smType;
							if(field != null)
							{
								total.m_smRunning = field.SummaryRunning;
							}
							else
							{
								// ReportInfo running mode is derived: All by default, Group when
								// any group name is set, even an empty one, and None in a Detail
								// section, which overrides both.
								total.m_smRunning = SummaryRunning.All;
								if(smGroup != null)
									total.m_smRunning = SummaryRunning.Group;
								if(sType == SectionType.Detail)
									total.m_smRunning = SummaryRunning.None;
							}

							// new in AR 4 can do GrandTotal in a PageFooter if the running is not None
							if(total.m_smType == SummaryType.GrandTotal && total.m_smRunning != SummaryRunning.None && section.Type == SectionType.PageFooter)
							{
								// Only m_smType changes; the local smType keeps GrandTotal for the
								// checks further down.
								total.m_smType = SummaryType.PageTotal;
							}

							total.sectionIndex = iSection;
							total.groupIndex = -1;
							// Maps the named group section to a group index so that a header and
							// its footer get the same number; e.g. groupCount 3, footers starting
							// at 5, footer at 7 gives 3-1-2 = 0, matching a header at
							// groupHeadersStartPos + 0.
							if(smType == SummaryType.SubTotal || smType == SummaryType.PageCount)
							{
								int groupBegin = m_process.m_sections.IndexOf(smGroup);
								if(groupBegin == -1)
								{
									if(smGroup != null && smGroup.Length != 0)
									{
										// An unknown group name stops preparation, and the message
										// names the control to fix.
										throw new ReportException(string.Format(Resources.AggergatorException1, smGroup) +
											string.Format("Please check Control '{0}'", control.Name));
									}
									else if(smType == SummaryType.SubTotal)
									{
										total.groupIndex = 0;  // SubTotal at Detail level 
									}
								}
								else if (groupBegin >= m_process.groupFootersStartPos)
									total.groupIndex = m_process.groupCount - 1 - (groupBegin - m_process.groupFootersStartPos);
								else
									total.groupIndex = (groupBegin - m_process.groupHeadersStartPos);
							}

							// Running totals in a Detail section are dropped entirely; a running
							// PageCount gets level 0 only for a TextBox running over All; any
							// other running total gets level 0 unless it is a PageTotal in the
							// PageFooter.
							if(total.GetSMRunning() != SummaryRunning.None)
							{
								if(sType == SectionType.Detail)
								{
									bSkip = true;
								}
								else if(total.GetSMType() == SummaryType.PageCount)
								{
									if(reportInfo == null && total.GetSMRunning() == SummaryRunning.All)
										total.level = 0;    
								}
								else if(sType != SectionType.PageFooter || total.GetSMType() != SummaryType.PageTotal)
								{
									total.level = 0;
								}
							}
							else
							{

								// Non-running totals get level 0 only in two cases. A SubTotal in
								// a GroupFooter qualifies when its group is this footer's group or
								// an inner one: with groupCount 3 and footers starting at 5,
								// section 6 yields 1, so groupIndex 1 or 2 qualifies. A PageTotal
								// in the PageFooter qualifies too.
								switch(sType)
								{
								case SectionType.GroupFooter:
									if(smType == SummaryType.SubTotal)    // for running vals, all totals will be set to level 0 in PrepareTotalsArray
									{
										if(total.groupIndex >= m_process.groupCount - 1 - (iSection - m_process.groupFootersStartPos))
										{
											total.level = 0;
										}
									}
									break;
								case SectionType.PageFooter:
									if(smType == SummaryType.PageTotal)   // for running vals, all totals will be set to level 0 in PrepareTotalsArray
									{
										total.level = 0;
									}
									break;
								}
								if(total.level != 0) // store it in the loaded array, if the global total fix-up will be required
								{
									section.m_bGlobalNeedsFixUp = true;
								}
							}

							if(!bSkip)
							{
								// Unresolved totals are recorded on the section; a ReportInfo is
								// recorded only when it shows a page-number string.
								if(total.level != 0)
								{
									section.m_bGlobalNeedsFixUp = true;
									if(section.m_totalsInfo == null)
										section.m_totalsInfo = new ArrayList();
									if(reportInfo != null)
									{
										if(reportInfo.HasPageNString())
											section.m_totalsInfo.Add(total);
									}
									else
										section.m_totalsInfo.Add(total);
								}

								SummaryFunc smFunc;

								if(field != null)
									smFunc = field.SummaryFunc;
								else if(reportInfo != null)
									smFunc = reportInfo.SummaryFunc;
								else
									smFunc = SummaryFunc.Sum;
								// The D-prefixed functions aggregate distinct values only;
								// UnQueueVal reads this flag to choose DAddNew over AddNew.
								if(smFunc == SummaryFunc.DSum || smFunc == SummaryFunc.DAvg || smFunc == SummaryFunc.DCount ||
									smFunc == SummaryFunc.DVar || smFunc == SummaryFunc.DVarP || smFunc == SummaryFunc.DStdDev || smFunc == SummaryFunc.DStdDevP)
								{
									total.bDistinct = true;
								}
								else
								{
									total.bDistinct = false;
								}
								// Created lazily, so a report without totals leaves both null and
								// the per-page methods do nothing.
								if (Totals == null)
									Totals = new List<SummaryTotal>();
								if (TotalsForGlobalStored == null)
									TotalsForGlobalStored = new List<SummaryTotal>();

								/*
								 * ReportInfos PageNumbers and TotalPages get turned into special PageTotals that count the pages
								 */
								if(reportInfo != null)
								{
									if(reportInfo.HasPageNString()) // PageNumber and TotalPages always on page
									{
										// A ReportInfo without a page-number string adds nothing
										// here, so one with neither string is never added to
										// Totals.
										AddItemToTotals(total);
									}
									if(reportInfo.HasPageMString())  // PageCount always over the entire duration of the report
									{
										section.m_bGlobalNeedsFixUp = true; // so add copy of control, but with SMRunning none to handle GlobalTotalFixup stuff later
										// Clone copies the hash and queue references, so this copy
										// and the original share them.
										SummaryTotal globalTotal = total.Clone();
										globalTotal.m_smRunning = SummaryRunning.None;
										// the final value will get stored with this item instead below
										AddItemToTotals(globalTotal);
										// A total with level 0 does not create m_totalsInfo, so it
										// is created here when still missing.
										if(section.m_totalsInfo == null)
											section.m_totalsInfo = new ArrayList();
										section.m_totalsInfo.Add(globalTotal);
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
			}

		}

		/// <summary>
		/// Only non-running PageTotals restart; ResetCounters keeps queued values, so pending page
		/// values are not lost.
		/// </summary>
		public void ResetPageTotals()  // call this at the beginning of each page
		{
			if(Totals == null)
				return;
			int i,c;
			SummaryTotal total;
			c = Totals.Count;
			for(i = 0; i < c;i++)
			{
				total = Totals[i];
				if(total.GetSMType() == SummaryType.PageTotal)
				{
					if(total.GetSMRunning() == SummaryRunning.None)
					{
						total.ResetCounters();
					}
				}
			}
		}
   
		/// <summary>
		/// Reset also empties the queues; passing -1 resets every total not tied to a group.
		/// </summary>
		public void ResetGroupTotals(int iGroupIndex) // call this at the end of each group 
		{
			if(Totals == null)
				return;
			int i,c;
			SummaryTotal total;
			c = Totals.Count;
			for(i = 0; i < c;i++)
			{
				total = Totals[i];
				if(total.groupIndex == iGroupIndex)
				{
					total.Reset();
				}
			}
		}

		public void ApplyLevel0TotalFields(int iSection) // show the results of totals that are set to level 0  
		{
			ApplyLevel0TotalFields(iSection, -1);
		}

		/// <summary>
		/// Computes each level-0 total of the given section from its accumulators and writes the
		/// result into its control. Variance uses (n·Σx² − (Σx)²)/(n(n−1)): for values 2 and 4,
		/// n=2, Σx=6, Σx²=20, giving (40−36)/2 = 2, while VarP gives (40−36)/4 = 1. Guards return 0
		/// for sample forms when n ≤ 1 and for population forms when n ≤ 0.
		/// </summary>
		public void ApplyLevel0TotalFields(int iSection, int iGroup) // show the results of totals that are set to level 0  
		{
			if(Totals == null)
				return;
			int i,c;
			SummaryTotal total;
			c = Totals.Count;
			for(i = 0; i < c;i++)
			{
				total = Totals[i];
				if(total.level == 0)
				{
					if(total.sectionIndex == iSection)
					{
						double val;
						SummaryFunc smFunc;
						if(total.GetSMType() == SummaryType.PageCount)
						{
							// PageCount shows one more than the running page number instead of an
							// accumulated value.
							val = m_report.GetRunningPageNo()+1;
						}
						else
						{
							if(total.m_pField != null)
								smFunc = total.m_pField.SummaryFunc;
							else if(total.m_reportInfo != null)
								smFunc = total.m_reportInfo.SummaryFunc;
							else
								smFunc = SummaryFunc.Sum;

							switch(smFunc)
							{
							case SummaryFunc.Sum:
								val = total.total;
								break;
							case SummaryFunc.Avg:
								val = total.total/total.count;
								break;
							case SummaryFunc.Count:
								val = total.count;
								break;
							case SummaryFunc.Min:
								val = total.min;
								break;
							case SummaryFunc.Max:
								val = total.max;
								break;
							case SummaryFunc.Var:
								val = (total.count <= 1? 0: (total.count*total.sqTotal-total.total*total.total)/(total.count*(total.count -1)));
								break;
							case SummaryFunc.VarP:
								val = (total.count <= 0? 0: (total.count*total.sqTotal-total.total*total.total)/(total.count*total.count));
								break;
							case SummaryFunc.StdDev:
								val = (total.count <= 1? 0: Math.Sqrt((total.count*total.sqTotal-total.total*total.total)/(total.count*(total.count -1))));
								break;
							case SummaryFunc.StdDevP:
								val = (total.count <= 0? 0: Math.Sqrt((total.count*total.sqTotal-total.total*total.total)/(total.count*total.count)));
								break;
							case SummaryFunc.DSum:
								val = total.dtotal;
								break;
							case SummaryFunc.DAvg:
								val = total.dtotal/total.dcount;
								break;
							case SummaryFunc.DCount:
								val = total.dcount;
								break;
							case SummaryFunc.DVar:
								val = (total.dcount <= 1? 0: (total.dcount*total.dsqTotal-total.dtotal*total.dtotal)/(total.dcount*(total.dcount-1)));
								break;
							case SummaryFunc.DVarP:
								val = (total.dcount <= 0? 0: (total.dcount*total.dsqTotal-total.dtotal*total.dtotal)/(total.dcount*total.dcount));
								break;
							case SummaryFunc.DStdDev:
								val = (total.dcount <= 1? 0: Math.Sqrt((total.dcount * total.dsqTotal - total.dtotal*total.dtotal)/(total.dcount*(total.dcount-1))));
								break;
							case SummaryFunc.DStdDevP:
								val = (total.dcount <= 0? 0: Math.Sqrt((total.dcount * total.dsqTotal - total.dtotal*total.dtotal)/(total.dcount*total.dcount)));
								break;
							default:
								val = 0;
								break;
							}
							// A group-running total is shown as 0 when the current group is at or
							// outside its own; e.g. groupIndex 2 with iGroup 1 shows 0.
							if(iGroup != -1 && total.GetSMRunning() == SummaryRunning.Group && iGroup <= total.groupIndex)
							{
								val = 0;
							}
						}
						
						// The double is read as an OLE Automation date so date totals render as
						// DateTime.
						if(total.isDate)
						{
							DateTime dt = DateTime.FromOADate(val);
							((IRenderableItem)total.Control).SetDefaultBoundValue(dt) ; 
						}
						else
						{
							((IRenderableItem)total.Control).SetDefaultBoundValue(val); 
						}
					}
				}
			}
		}

		/// <summary>
		/// Writes only the running-over-All PageCount totals of the section, which are the TextBox
		/// ones given level 0 during preparation.
		/// </summary>
		public void ApplyLevel0PageCount(int iSection) // show the results of PageCount totals that are set to level 0  
		{
			if(Totals == null)
				return;
			int i,c;
			SummaryTotal total;
			c = Totals.Count;
			for(i = 0; i < c;i++)
			{
				total = Totals[i];
				if(total.level == 0)
				{
					if(total.sectionIndex == iSection)
					{
						if(total.GetSMType() == SummaryType.PageCount && total.GetSMRunning() == SummaryRunning.All)
						{
							double val;
							val = m_report.GetRunningPageNo()+1;
							((IRenderableItem)total.Control).SetDefaultBoundValue(val);
						}
					}
				}
			}
		}
		/// <summary>
		/// Folds up to queueRemoveCount of the oldest queued values into PageTotals and running
		/// GrandTotals; other totals keep their queues.
		/// </summary>
		public void UnQueuePageTotals(int queueRemoveCount)
		{
			if(Totals == null)
				return;
			int i,c;
			SummaryTotal total;
			c = Totals.Count;
			for(i = 0; i < c;i++)
			{
				total = Totals[i];
				if((total.GetSMType() == SummaryType.PageTotal ||
					(total.GetSMType() == SummaryType.GrandTotal && total.GetSMRunning() != SummaryRunning.None)))
				{
					total.UnQueueVal(queueRemoveCount);
				}
			}
		}

		/// <summary>
		/// Only Totals is emptied; TotalsForGlobalStored still holds the objects.
		/// </summary>
		public void Clear()
		{
			if(Totals != null)
			{
				Totals.Clear();
			}
		}


		/// <summary>
		/// The same instance goes into both lists, so an update through one list shows in the
		/// other.
		/// </summary>
		private void AddItemToTotals(SummaryTotal tItem)
		{
		    Totals.Add(tItem);
            TotalsForGlobalStored.Add(tItem);
		}
		private void ClearItemFromTotals()
		{
		    if (Totals != null)
		    {
		        Totals.Clear();
		    }

		    if (TotalsForGlobalStored != null)
		    {
		        TotalsForGlobalStored.Clear();
		    }
		}

		/// <summary>
		/// One accumulator: plain and distinct sums, squares, counts, min and max, plus queues of
		/// values waiting to be folded in.
		/// </summary>
		internal class SummaryTotal
		{
		    public int sectionIndex;
            public TextBox m_pField;
            public ReportInfo m_reportInfo;
            public SummaryType m_smType;
            public SummaryRunning m_smRunning;
            public int groupIndex;
            public int level;
            public bool bDistinct;
            public bool bWasNewHashEntry;
            public double sqTotal;
            public double total;
            public double count;
            public double min;
            /// <summary>
            /// prevmin and prevmax keep one step of history so UndoAddNew can restore the last min
            /// and max.
            /// </summary>
            public double prevmin;
            public double max;
            public double prevmax;
            /// <summary>
            /// The distinct counterparts grow only when DAddNew sees a key not yet in m_pHash.
            /// </summary>
            public double dsqTotal;
            public double dtotal;
            public double dcount;
            /// <summary>
            /// Keys of the values already counted by the distinct accumulators.
            /// </summary>
            private StringDictionary m_pHash;
            private bool bFirstUpdate;
            /// <summary>
            /// m_queue holds pending values and m_dqueue their distinct keys at the same indices.
            /// </summary>
            private ArrayList m_queue;
            private ArrayList m_dqueue;
            public ARControl Control;
            public bool isDate;

            public SummaryTotal()
			{
				Reset();
			}


			/// <summary>
			/// Unlike ResetCounters, also empties both queues.
			/// </summary>
			public void Reset()
			{
				bFirstUpdate = true;
				sqTotal = 0;
				total = 0;
				count = 0;
				min = 0;
				max = 0;
				if (m_pHash != null)
				{
					m_pHash.Clear();
				}
				
				dsqTotal = 0;
				dtotal = 0;
				dcount = 0;
				if (m_queue != null)
				{
					m_queue.Clear();
				}
				if (m_dqueue != null)
				{
					m_dqueue.Clear();
				}
				
			}

// sqTotal is the sum of x^2, total is the sum of x
			public void ResetCounters()
			{
				bFirstUpdate = true;
				sqTotal = 0;
				total = 0;
				count = 0;
				min = 0;
				max = 0;
				if (m_pHash != null)
				{
					m_pHash.Clear();
				}

				dsqTotal=0;
				dtotal=0;
				dcount=0;
			}

            
			/// <summary>
			/// The first value sets every accumulator and zeroes prevmin and prevmax; e.g. 5 then 3
			/// leaves min 3, prevmin 5, max 5.
			/// </summary>
			public void AddNew(double val)
			{
				if (bFirstUpdate)
				{
					sqTotal = val * val;
					total = val;
					count = 1;
					prevmin = 0.0;
					min = val;
					prevmax = 0.0;
					max = val;
					bFirstUpdate = false;
				}
				else
				{
					sqTotal += val * val;
					total += val;
					count += 1;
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
			}
			
			/// <summary>
			/// Only one step of min/max can be restored; undoing the first value sets min and max
			/// to 0.0.
			/// </summary>
			public void UndoAddNew(double val)
			{
				sqTotal -= val*val;
				total -= val;
				count -= 1;
				min = prevmin;
				max = prevmax;
			}

			public void QueueVal(double val)
			{
				if (m_queue == null)
				{
					m_queue = new ArrayList();
				}
				m_queue.Add(val);
			}

			/// <summary>
			/// The bFirstUpdate test runs before AddNew clears it; the non-distinct accumulators
			/// are always updated, while the distinct ones change only for a new key.
			/// </summary>
			public void DAddNew(double val, string s)
			{
				if (bFirstUpdate)
				{
					if (m_pHash == null)
					{
						m_pHash = new StringDictionary();
					}
					m_pHash.Add(s, null);
					dsqTotal = val * val;
					dtotal = val;
					dcount = 1;
					bWasNewHashEntry = true;
				}
				else
				{
					if (m_pHash != null)
					{
						if (!m_pHash.ContainsKey(s))
						{
							m_pHash.Add(s, null);
							bWasNewHashEntry = true;
							dsqTotal += val * val;
							dtotal += val;
							dcount += 1;
						}
						else
						{
							bWasNewHashEntry = false;
						}
					}
				}
				AddNew(val);
			}

			/// <summary>
			/// Relies on bWasNewHashEntry from the latest DAddNew, so only the most recent call can
			/// be undone.
			/// </summary>
			public void UndoDAddNew(double val, string s)
			{
				if (bWasNewHashEntry)
				{
					dsqTotal = dsqTotal - val * val;
					dtotal = dtotal - val;
					dcount = dcount - 1;
					m_pHash.Remove(s);
				}
				UndoAddNew(val);
			}

			/// <summary>
			/// The count is clamped to the queue length, so asking for 5 with 3 queued folds 3;
			/// folded values are then removed from the front.
			/// </summary>
			public void UnQueueVal(int queueRemoveCount)
			{
				if (m_queue == null || m_queue.Count == 0)
				{
					return;
				}

				if (queueRemoveCount > m_queue.Count)
				{
					queueRemoveCount = m_queue.Count;
				}

				if (bDistinct && m_dqueue != null)
				{
					for (int zz = 0; zz < queueRemoveCount; zz++)
						DAddNew(Convert.ToDouble(m_queue[zz]), (string) m_dqueue[zz]);
					m_queue.RemoveRange(0, queueRemoveCount);
					m_dqueue.RemoveRange(0, queueRemoveCount);
				}
				else
				{
					for (int zz = 0; zz < queueRemoveCount; zz++)
						AddNew(Convert.ToDouble(m_queue[zz]));
					m_queue.RemoveRange(0, queueRemoveCount);
				}

			}
			// for handling doc.Pages.Clear in AfterSection event
			public void UndoQueueVal(double f)
			{
				// Removes the newest queued value and expects a non-empty queue.
				m_queue.RemoveAt(m_queue.Count-1);
			}
			/// <summary>
			/// Adds the key before the value so both queues stay aligned by index.
			/// </summary>
			public void DQueueVal(double val, string dstring)
			{
				if (m_dqueue == null)
				{
					m_dqueue = new ArrayList();
				}
				m_dqueue.Add(dstring);
				QueueVal(val);
			}
			public void UndoDQueueVal(double val, string dstring)
			{
				m_dqueue.RemoveAt(m_dqueue.Count-1);
				UndoQueueVal(val);
			}

			public bool GetCountNullValuesCR11787()
			{
				return m_pField != null && m_pField.CountNullValues;
			}

			/// <summary>
			/// True for a TextBox counting with Count or DCount and no DataField.
			/// </summary>
			public bool IsCountWithoutDataField()
			{
				return m_pField != null && (m_pField.SummaryFunc == SummaryFunc.Count || m_pField.SummaryFunc == SummaryFunc.DCount) && string.IsNullOrEmpty(m_pField.DataField);
			}

			public GrapeCity.ActiveReports.SectionReportModel.SummaryType GetSMType()
			{
				return m_smType;
			}

			public GrapeCity.ActiveReports.SectionReportModel.SummaryRunning GetSMRunning()
			{
				return m_smRunning;
			}

			/// <summary>
			/// Counters are copied by value, while the hash, the queues and the control are shared
			/// by reference.
			/// </summary>
			public SummaryTotal Clone()
			{
				SummaryTotal tItem = new SummaryTotal();
				tItem.sectionIndex = sectionIndex;
				tItem.m_pField = m_pField;
				tItem.m_reportInfo = m_reportInfo;
				tItem.m_smType = m_smType;
				tItem.m_smRunning = m_smRunning;
				tItem.groupIndex = groupIndex;
				tItem.level = level;
				tItem.bDistinct = bDistinct;
				tItem.bWasNewHashEntry = bWasNewHashEntry;
				tItem.sqTotal = sqTotal;
				tItem.total = total;
				tItem.count = count;
				tItem.min = min;
				tItem.prevmin = prevmin;
				tItem.max = max;
				tItem.prevmax = prevmax;
				tItem.dsqTotal = dsqTotal;
				tItem.dtotal = dtotal;
				tItem.dcount = dcount;
				tItem.m_pHash = m_pHash;
				tItem.bFirstUpdate = bFirstUpdate;
				tItem.m_queue = m_queue;
				tItem.m_dqueue = m_dqueue;
				tItem.Control = Control;
                tItem.isDate = isDate;
				return tItem;
			}
		}
	}
}
