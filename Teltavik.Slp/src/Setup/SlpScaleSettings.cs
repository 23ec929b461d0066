// Written for the build: the scale settings setup object (the list of scale definitions) that the
// first commit uses through SlpSetup.m_ScaleSettings but does not hold. Only the members that
// this project's files use.
using System;
using System.Collections;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// The scale definitions (SlpScaleDef and its derived kinds) of the server.
	/// </summary>
	[Serializable]
	public class SlpScaleSettings : ISlpSetupItem
	{
		public SlpArrayList m_aScaleDefs = new SlpArrayList();
		public SlpArrayList m_aScaleGroupDefs = new SlpArrayList();		// SlpScaleGroupDef

		public void SlpSerialize(SlpArchive ar)
		{
			int nVersion = ar.CheckVersion(101);
			m_aScaleDefs.SlpSerialize(ar);
			if (nVersion >= 101)
				m_aScaleGroupDefs.SlpSerialize(ar);
		}

		/// <summary>
		/// Adds a scale definition under the next free id (one above the highest) and returns
		/// that id.
		/// </summary>
		public int AddScaleDef(SlpScaleDef scaleDef)
		{
			int nId = 0;
			foreach (SlpScaleDef def in m_aScaleDefs)
			{
				if (def.m_nId >= nId)
					nId = def.m_nId + 1;
			}
			scaleDef.m_nId = nId;
			m_aScaleDefs.Add(scaleDef);
			return nId;
		}

		/// <summary>The definition of the scale with this id, or null.</summary>
		public SlpScaleDef GetScaleDef(int nScaleId)
		{
			foreach (SlpScaleDef scaleDef in m_aScaleDefs)
			{
				if (scaleDef.m_nId == nScaleId)
					return scaleDef;
			}
			return null;
		}

		/// <summary>
		/// True when every scale of aScales (scale ids) is defined and supports the operation on
		/// the table.
		/// </summary>
		public bool IsScaleOpSupported(SlpScaleOp nScaleOp, SlpDataTableId nTableId, ArrayList aScales)
		{
			foreach (int nScaleId in aScales)
			{
				SlpScaleDef scaleDef = GetScaleDef(nScaleId);
				if (scaleDef == null || !scaleDef.IsScaleOpSupported(nScaleOp, nTableId))
					return false;
			}
			return true;
		}

		/// <summary>True when at least one scale of this model is defined.</summary>
		public bool SysTypeExist(SlpScaleModel nModel)
		{
			foreach (SlpScaleDef scaleDef in m_aScaleDefs)
			{
				if (scaleDef.m_nModel == nModel)
					return true;
			}
			return false;
		}

		/// <summary>True when scales are defined and all of them are of this model.</summary>
		public bool SysTypeOnlyExist(SlpScaleModel nModel)
		{
			if (m_aScaleDefs.Count == 0)
				return false;
			foreach (SlpScaleDef scaleDef in m_aScaleDefs)
			{
				if (scaleDef.m_nModel != nModel)
					return false;
			}
			return true;
		}

		/// <summary>True when an IZ7000 scale of this specification is defined.</summary>
		public bool SysTypeIzScaleSpecificationExist(ScaleSpecification nSpec)
		{
			foreach (SlpScaleDef scaleDef in m_aScaleDefs)
			{
				SlpIz7000ScaleDef izDef = scaleDef as SlpIz7000ScaleDef;
				if (izDef != null && izDef.m_nScaleSpecification == nSpec)
					return true;
			}
			return false;
		}

		/// <summary>True when IZ7000 scales are defined and all of them have this specification.</summary>
		public bool SysTypeIzScaleSpecificationOnlyExist(ScaleSpecification nSpec)
		{
			bool bFound = false;
			foreach (SlpScaleDef scaleDef in m_aScaleDefs)
			{
				SlpIz7000ScaleDef izDef = scaleDef as SlpIz7000ScaleDef;
				if (izDef == null)
					continue;
				if (izDef.m_nScaleSpecification != nSpec)
					return false;
				bFound = true;
			}
			return bFound;
		}

		/// <summary>
		/// Keeps the file information that the server holds for each scale (last backup, file
		/// names) when new settings replace the current ones: it is taken from the current
		/// definitions with the same id.
		/// </summary>
		public void SetFileScaleInfo(ArrayList aCurrentScaleDefs)
		{
			foreach (SlpScaleDef oldDef in aCurrentScaleDefs)
			{
				SlpScaleDef newDef = GetScaleDef(oldDef.m_nId);
				if (newDef == null)
					continue;
				newDef.m_sLastBackup = oldDef.m_sLastBackup;
				newDef.m_sFileName = oldDef.m_sFileName;
				newDef.m_sSelectedRestoreFile = oldDef.m_sSelectedRestoreFile;
			}
		}
	}
}
