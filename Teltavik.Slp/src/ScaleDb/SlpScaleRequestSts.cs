/*
 * Tracks one scale request across several scales: its status, its error codes and per-scale record
 * counters held in Hashtables keyed by the scale definition. Scale drivers such as SlpIdEnqScale
 * raise the send and receive counts while transferring. Each update locks the object, ignores
 * scales that were never added and logs exceptions instead of throwing them.
 */
using System;
using System.Collections;
using System.Net.NetworkInformation;
using Microsoft.VisualBasic;
using Teltavik.Slp.Setup;
using Teltavik.Slp.Utils;
namespace Teltavik.Slp.ScaleDb
{
	[Serializable]
	public class SlpScaleRequestSts
	{
		public int						m_nRequestId;
		public SlpScaleCmdStatus		m_nStatus;
		public SlpErrCode				m_nErrorCode;
		public int						m_nScaleErrorCode;
		public Hashtable				m_aNumSendRecs = new Hashtable();
		public Hashtable				m_aNumReceiveRecs = new Hashtable();
		public Hashtable				m_aScaleErrorCodes = new Hashtable();
		public Hashtable				m_aNumSendTotal = new Hashtable();

		public DateTime					m_dFinishTime = DateTime.MinValue;
		public SlpScaleRequestSts(int nRequestId)
		{
			m_nRequestId = nRequestId;
			m_nStatus = SlpScaleCmdStatus.Waiting;
		}

		/// <summary>
		/// Each scale must be added once before its counts change; Hashtable.Add throws for a scale
		/// already present.
		/// </summary>
		public void AddScale(SlpScaleDef scaleDef,long nTotalSend)
		{
			m_aNumSendRecs.Add(scaleDef,0);
			m_aNumReceiveRecs.Add(scaleDef,0);
			m_aNumSendTotal.Add(scaleDef,nTotalSend);
			m_aScaleErrorCodes.Add(scaleDef,0);
		}

		public void IncrementSendRecCount(SlpScaleDef scale)
		{
			try
			{
				lock(this)
				{
					if(m_aNumSendRecs.ContainsKey(scale))
					{
						m_aNumSendRecs[scale] = (int)m_aNumSendRecs[scale] + 1;
					}
				}
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
			}
		}

		/// <summary>
		/// Adds nSendSize to the count instead of one, for callers that report several records at
		/// once.
		/// </summary>
		public void IncrementSendRecCount(SlpScaleDef scale,int nSendSize)
		{
			try
			{
				lock(this)
				{
					if(m_aNumSendRecs.ContainsKey(scale))
					{
						m_aNumSendRecs[scale] = (int)m_aNumSendRecs[scale] + nSendSize;
					}
				}
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
			}
		}
		public void ReSetSendTotal(SlpScaleDef scale, int nSendTotal)
		{
			try
			{
				lock(this)
				{
					if(m_aNumSendTotal.ContainsKey(scale))
					{
						m_aNumSendTotal[scale] = nSendTotal;
					}
				}
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
			}
		}
		public void IncrementReceiveRecCount(SlpScaleDef scale)
		{
			try
			{
				lock(this)
				{
					if(m_aNumReceiveRecs.ContainsKey(scale))
					{
						m_aNumReceiveRecs[scale] = (int)m_aNumReceiveRecs[scale] + 1;
					}
				}
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
			}
		}
		public void IncrementReceiveRecCount(SlpScaleDef scale,int nCount)
		{
			try
			{
				lock(this)
				{
					if(m_aNumReceiveRecs.ContainsKey(scale))
					{
						m_aNumReceiveRecs[scale] = (int)m_aNumReceiveRecs[scale] + nCount;
					}
				}
			}
			catch(Exception e)
			{
				SlpApp.theApp.m_EventLog.LogException(e);
			}
		}
	}
}
