/*
 * Describes one database connection for the setup: its engine, names, data source and login, last
 * backup time, assigned scale numbers and several per-database flags. SlpSerialize reads and
 * writes it through an SlpArchive, with later fields gated by archive version. Copy takes over
 * another definition's values. ProdDbName and STranDbName derive two companion database names from
 * m_sDbName. CheckScaleAssignments drops scale numbers that the global scale settings no longer
 * know.
 */
using System;
using System.Windows.Forms;
using System.Management;
using Teltavik.Slp.Resource;

namespace Teltavik.Slp.Setup
{
	#region SlpDbDef

	/// <summary>
	/// DBÌwèðiZbgAbvÆÜßÄj­\¦·é
	/// ÊMÌZeB[ÈÇ022504(SERVER)
	/// </summary>
	[Serializable]
	public class SlpDbDef : ISlpSetupItem
	{
		/// <summary>
		/// Üß½ñ
		/// </summary>
		public int m_nId;
		/// <summary>
		/// Üß½ñ
		/// </summary>
		public SlpDbEngine m_nDbEngine;
		/// <summary>
		/// Üß½ñ
		/// </summary>
		public string m_sName="";
		/// <summary>
		/// Üß½ñ
		/// </summary>
		public string m_sDbName="";
		/// <summary>
		/// Üß½ñ
		/// </summary>
		public string m_sDataSource="";
		/// <summary>
		/// Üß½ñ
		/// </summary>
		public string m_sUserName="";
		/// <summary>
		/// Üß½ñ
		/// </summary>
		public string m_sPassword="";
		/// <summary>
		/// Üß½ñ
		/// </summary>
		public DateTime m_dtLastBackupDate = DateTime.MinValue;
		/// <summary>
		/// Üß½ñ
		/// </summary>
		public SlpArrayList m_aScales;
		/// <summary>
		/// Üß½ñ
		/// </summary>
		public int m_nLabelFormatNo;

		/// <summary>
		/// data³ÚfiS·ßğÚp
		/// </summary>
		public bool m_bMainDbNeedsCompact;
		/// <summary>
		/// data³ÚfiS·ßğÚp
		/// </summary>
		public bool m_bProdDbNeedsCompact;
		/// <summary>
		/// data³ÚfiS·ßğÚp
		/// </summary>
		public bool m_bIsProdDb;
		/// <summary>
		/// data³ÚfiS·ßğÚp
		/// </summary>
		public bool m_bSTranDbNeedsCompact;
		/// <summary>
		/// data³ÚfiS·ßğÚp
		/// </summary>
		public bool m_bIsSTranDb;
		/// <summary>
		/// data³ÚfiS·ßğÚp
		/// </summary>
		public bool m_bIsBatchDb;
		/// <summary>
		/// data³ÚfiS·ßğÚp
		/// </summary>
		public int m_nDeptNet4;

		#region public function
		
		/// <summary>
		/// Passed to CheckVersion, whose returned number gates the later fields: 101 adds the
		/// backup date, 102 the label format number and 103 the DeptNet4 value, so older archives
		/// still load.
		/// </summary>
		private const int SERIAL_VERSION = 103;
		/// <summary>
		/// SlpArchiveNXÌInXgðn¶·ö\Bf[^
		/// ÆÌVAChÈÇÉgp³êéB
		/// </summary>
		/// <param name="ar">SlpArchiveNXÌInXg</param>
		public void SlpSerialize(SlpArchive ar)
		{
			// versionÇÝo·
			int nVersion = ar.CheckVersion( SERIAL_VERSION );
			int nTemp;

			// The order of these calls is the archive layout; loading reads in the same sequence
			// as saving, so a new field must go after the existing ones behind its own version
			// check.
			ar.SerializeInt32(ref m_nId);
			// The enum goes through an int so one call both writes the current value and, when
			// loading, brings the read value back into m_nDbEngine.
			nTemp = (int)m_nDbEngine;
			ar.SerializeInt32(ref nTemp);
			m_nDbEngine = (SlpDbEngine)nTemp;
			ar.SerializeString(ref m_sName);
			ar.SerializeString(ref m_sDbName);
			ar.SerializeString(ref m_sDataSource);
			ar.SerializeString(ref m_sUserName);
			ar.SerializeString(ref m_sPassword);
			if( nVersion >= 101 )
			{
				ar.SerializeDate(ref m_dtLastBackupDate);
			}

			if( nVersion >= 103 )
			{
				ar.SerializeInt32(ref m_nDeptNet4);
			}

			// When saving, a true flag marks a null scale list and no list data follows; when
			// loading, the flag is read from the archive and replaces this value.
			bool bTemp = (m_aScales==null);
			if(ar.IsLoading())
			{
				ar.SerializeBoolean(ref bTemp);
				if(!bTemp)
				{
					m_aScales = new SlpArrayList();
					m_aScales.SlpSerialize(ar);
				}
			}
			else
			{
				ar.SerializeBoolean(ref bTemp);
				if(!bTemp) m_aScales.SlpSerialize(ar);
			}
			// The label format number is stored after the scale list even though its version
			// number is lower than DeptNet4's, because each field's position in the stream is
			// fixed.
			if( nVersion >= 102 )
			{
				ar.SerializeInt32(ref m_nLabelFormatNo);
			}
		}

		/// <summary>
		/// DBNXÌReB[ðs¤xbh
		/// </summary>
		/// <param name="src">RsÉgpµNX</param>
		public void Copy(SlpDbDef src)
		{
			// A null source leaves this instance unchanged.
			if (src == null)
			{
				return;
			}
			
			this.m_nId = src.m_nId;
			this.m_nDbEngine = src.m_nDbEngine;
			this.m_sName = src.m_sName;
			this.m_sDbName = src.m_sDbName;
			this.m_sDataSource = src.m_sDataSource;
			this.m_sUserName = src.m_sUserName;
			this.m_sPassword = src.m_sPassword;
			this.m_dtLastBackupDate = src.m_dtLastBackupDate;
			// The NeedsCompact flags are not taken from src and keep this instance's values.
			this.m_bIsProdDb = src.m_bIsProdDb;
			this.m_bIsSTranDb = src.m_bIsSTranDb;
			this.m_bIsBatchDb = src.m_bIsBatchDb;
			this.m_nDeptNet4 = src.m_nDeptNet4;
			this.m_nLabelFormatNo = src.m_nLabelFormatNo;


			if (src.m_aScales != null)
			{
				// This instance gets its own list object, so a later RemoveAt on one list, as in
				// CheckScaleAssignments, does not shrink the other.
				this.m_aScales = new SlpArrayList(src.m_aScales);
			}
			else
			{
				this.m_aScales = null;
			}
	
		}

		/// <summary>
		/// z»DBÌvDB¼ÌæŸ
		/// </summary>
		public string ProdDbName
		{
			get
			{
				if (this.m_nDbEngine == SlpDbEngine.Jet)
				{
					//sm_sDbNameªpXt«Irqvfiqsz¶ªéÜÜæÁÄÜ·vÆfiqsz©êêú
					string sDbBaseName;
					// Strips the text after the last dot: "C:\Data\Shop.mdb" gives
					// "C:\Data\ShopProd.MDB". A name with no dot, or with its only dot at index 0,
					// is used whole.
					int nPos = this.m_sDbName.LastIndexOf(".");
					if (nPos > 0)
					{
						sDbBaseName = this.m_sDbName.Substring(0, nPos);
					}
					else
					{
						sDbBaseName = this.m_sDbName;
					}
					return sDbBaseName + "Prod.MDB";
				}
				else
				{
					// For other engines the suffix is appended as is: "Shop" gives "ShopProd".
					return this.m_sDbName + "Prod";
				}
			}
		}

		/// <summary>
		/// z»DBÌXgbNDB¼ÌæŸ
		/// </summary>
		public string STranDbName
		{
			get
			{
				// Same derivation as ProdDbName with the "STran" suffix: "Shop.mdb" gives
				// "ShopSTran.MDB" for Jet, "Shop" gives "ShopSTran" otherwise.
				if (this.m_nDbEngine == SlpDbEngine.Jet)
				{				
					//sm_sDbNameªpXt«Irqvfiqsz¶ªéÜÜæÁÄÜ·vÆfiqsz©êêú
					string sDbBaseName;
					int nPos = this.m_sDbName.LastIndexOf(".");
					if (nPos > 0)
					{
						sDbBaseName = this.m_sDbName.Substring(0, nPos);
					}
					else
					{
						sDbBaseName = this.m_sDbName;
					}
					return sDbBaseName + "STran.MDB";
				}
				else
				{
					return this.m_sDbName + "STran";
				}
			}
		}

		/// <summary>
		/// Ýè³êÄ¢éfX©çSCótÄÄ¢éÆoÏ·éB
		/// 
		/// DBìÅíœµ½SCÌÝíèfó¾¯í¹éAŒ¥ª½ß
		/// </summary>
		public void CheckScaleAssignments()
		{
			// ÝèÈµÌê
			if (this.m_aScales == null)
			{
				return;
			}

			// Scale à¶©Ää¢É
			for (int i = 0; i < this.m_aScales.Count; i++)
			{
				// Each entry is cast to int and looked up in the application's scale settings; a
				// null result means that scale number is no longer defined.
				if (SlpApp.theApp.theSetup.m_ScaleSettings.GetScaleDef((int)(this.m_aScales[i])) == null)
				{
					this.m_aScales.RemoveAt(i);
					// RemoveAt shifts the next entry into index i, so stepping back keeps it from
					// being skipped: with {1, 5, 7} and 5 unknown, 7 moves to index 1 and is still
					// checked.
					i--;
				}
			}
		}

		#endregion
	}

	
	#endregion //SlpDbDef

}
