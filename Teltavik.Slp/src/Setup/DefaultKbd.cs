/*
 * Holds default keyboard layouts, one DefaultKbd per scale model and type, and reads or writes
 * them through SlpArchive. DefaultKbdList keeps the entries in one list. The one-argument lookup
 * and setter match only entries whose type is the enum default, while the two-argument forms match
 * an explicit type. After loading, the models listed in DefaultKbd.SlpSerialize get their key list
 * extended when it has exactly 241 entries.
 */
using System;

using Teltavik.Slp;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// Summary description for DfltKbd.
	/// </summary>
	[Serializable]
	public class DefaultKbd : ISlpSetupItem
	{
		public DefaultKbd()
		{
		}

		public void SlpSerialize(SlpArchive ar)
		{
			// The type field is read or written only when the version CheckVersion returns is
			// above 100, so older archives leave m_nType at its default.
			int nver = ar.CheckVersion(101);

			int nt = (int)m_nModel;
			ar.SerializeInt32(ref nt);			
			m_nModel = (SlpScaleModel)nt;
			if (nver > 100)
			{
				int nk = (int)m_nType;
				ar.SerializeInt32(ref nk);
				m_nType = (SlpUni3Type)nk;
			}			
			m_aKbdKeys.SlpSerialize(ar);

			if (ar.IsLoading() == true)
			{
				if ((m_nModel == SlpScaleModel.AC3000) ||
					(m_nModel == SlpScaleModel.slpScaleAuto) ||
					(m_nModel == SlpScaleModel.AC4000XT) ||
					(m_nModel == SlpScaleModel.AstraXT) ||
					(m_nModel == SlpScaleModel.BC4000))
				{
					// A loaded list of exactly 241 entries gets a new list built from entry 240
					// appended, with its element 1 set to 241, giving 242 entries; lists of other
					// lengths are left unchanged.
					if (m_aKbdKeys.Count == 241)
					{
						SlpArrayList list0 = new SlpArrayList((System.Collections.ArrayList)m_aKbdKeys[240]);
						list0[1] = 241;
						m_aKbdKeys.Add(list0);
					}
				}
			}
		}

		public SlpScaleModel	m_nModel;
		public SlpUni3Type		m_nType;			// new for Uni3
		public SlpArrayList		m_aKbdKeys = new SlpArrayList();
	}

	[Serializable]
	public class DefaultKbdList : ISlpSetupItem
	{
		public SlpArrayList m_aDefaultKbds = new SlpArrayList();

		public DefaultKbdList()
		{
		}

		public void SlpSerialize(SlpArchive ar)
		{
			ar.CheckVersion(100);
			m_aDefaultKbds.SlpSerialize(ar);
		}

		public DefaultKbd GetDefaultKbd(SlpScaleModel nModel)
		{
			// AC4000XT has no entry of its own here and is looked up as AC4000.
			if (nModel == SlpScaleModel.AC4000XT)
				nModel = SlpScaleModel.AC4000;

			foreach (DefaultKbd kbd in m_aDefaultKbds)
			{
				if (kbd.m_nModel == nModel && kbd.m_nType == default(SlpUni3Type))
					return kbd;
			}
			return null;
		}

		public DefaultKbd GetDefaultKbd(SlpScaleModel nModel, SlpUni3Type m_nType)
		{
			foreach (DefaultKbd kbd in m_aDefaultKbds)
			{
				if (kbd.m_nModel == nModel && kbd.m_nType == m_nType)
					return kbd;
			}
			return null;
		}

		public void SetDefaultKbd(DefaultKbd newKbd)
		{
			for (int i = 0; i < m_aDefaultKbds.Count; i++)
			{
				DefaultKbd kbd = (DefaultKbd)m_aDefaultKbds[i];
				// Only default-type entries match, so a typed entry for the same model is never
				// replaced here; with no match the entry is appended.
				if (kbd.m_nModel == newKbd.m_nModel && kbd.m_nType == default(SlpUni3Type))
				{
					m_aDefaultKbds[i] = newKbd;
					return;
				}
			}
			m_aDefaultKbds.Add(newKbd);
		}

		public void SetDefaultKbd(DefaultKbd newKbd, SlpUni3Type m_nType)
		{
			for (int i = 0; i < m_aDefaultKbds.Count; i++)
			{
				DefaultKbd kbd = (DefaultKbd)m_aDefaultKbds[i];
				if (kbd.m_nModel == newKbd.m_nModel && kbd.m_nType == m_nType)
				{
					m_aDefaultKbds[i] = newKbd;
					return;
				}
			}
			m_aDefaultKbds.Add(newKbd);
		}
	}
}
