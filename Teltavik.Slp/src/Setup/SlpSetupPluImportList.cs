/*
 * Keeps up to nine SlpSetupPluImport definitions in one list, each identified by its m_nNo, and
 * saves them through the list's own serialization. CreatePluImportDef picks the lowest free number
 * but does not add the new object. UpdatePluImportDef adds or replaces it while keeping the
 * numbers in ascending order, which the gap search in CreatePluImportDef depends on. Every method
 * except the property locks the list object while working on it.
 */
using System;
using System.Windows.Forms;
using ICSharpCode.SharpZipLib.Zip;
using ICSharpCode.SharpZipLib.Core;

namespace Teltavik.Slp.Setup
{
    // ==================================================
    // CLASS : SlpSetupPluImportList
    //	PLU Import Setting 最大9つリスト
    // ==================================================
    [Serializable()]
    public class SlpSetupPluImportList : ISlpSetupItem
    {
        public const int    MAX_COUNT = 9;
        private SlpArrayList    m_aPluImportDefs     = new SlpArrayList();                        // SlpSetupPluImport オブジェクト配列
        #region "Constructor"
        public SlpSetupPluImportList()
        {
        }
        #endregion
        #region Properties
        /// <summary>
        /// Returns the live list itself, so callers that go through it skip the locking done by the
        /// methods below.
        /// </summary>
        public SlpArrayList  PluImportDefs{ get{ return m_aPluImportDefs; }}                // PLU Import Setting オブジェクト配列
        #endregion

        #region  "Serialization"

        // Archive Version 100
        public void SlpSerialize( SlpArchive ar )
        {
            ar.CheckVersion( 100 );

            // m_aPluImportDefs
            m_aPluImportDefs.SlpSerialize( ar );
        }
        #endregion

        //-----------------------------------------------------
        //	GetPluImportDef
        //		指定されたPLU Import CsvのNOを持つオブジェクトを返す
        //-----------------------------------------------------
        //	Parameters
        //      nNo         : PLU Import CSV No
        //	Return values:
        //		SlpSetupPluImport : 入力の PLU Import No の オブジェクト
        //-----------------------------------------------------
        public SlpSetupPluImport GetPluImportDef(int nNo)
        {
            SlpSetupPluImport Ret = null;
            // Linear search that returns the first definition with that number, or null if none
            // matches.
            lock (m_aPluImportDefs) {
                for (int i = 0; i < m_aPluImportDefs.Count; i++) {
                    SlpSetupPluImport pluImport = (SlpSetupPluImport)m_aPluImportDefs[i];
                    if (pluImport.m_nNo == nNo) {
                        Ret = pluImport;
                        break;
                    }
                }
            }
            return Ret;
        }

        //-----------------------------------------------------
        //	CreatePluImportDef
        //		NOが重複しない PLU Import オブジェクトを
        //      返す
        //-----------------------------------------------------
        //	Return values:
        //		SlpSetupPluImport : 
        //-----------------------------------------------------
        public SlpSetupPluImport CreatePluImportDef()
        {
            int nNewNo = 1;
            SlpSetupPluImport pluImportDef = null;
            lock (m_aPluImportDefs)
            {
                // A full list yields null instead of a new definition.
                if (m_aPluImportDefs.Count == SlpSetupPluImportList.MAX_COUNT) {
                    return null;
                }
                // Scans for the first gap, which relies on the numbers being ascending and unique.
                // Example: numbers 1, 2, 4 stop at 4 and give 3; numbers 1, 2, 3 give 4.
                foreach (SlpSetupPluImport pi in m_aPluImportDefs)
                {
                    if (nNewNo != pi.m_nNo) {
                        break;
                    }
                    nNewNo++;
                }

                if (nNewNo <= SlpSetupPluImportList.MAX_COUNT) {
                    // The new object is not added to the list. The caller has to pass it to
                    // UpdatePluImportDef for it to be kept. The name starts as "", so it becomes
                    // "Custom PLU Import 3" for number 3.
                    pluImportDef = new SlpSetupPluImport();
                    pluImportDef.m_nNo = nNewNo;
                    pluImportDef.m_sName += "Custom PLU Import " + (nNewNo).ToString();
                }
            }
            return pluImportDef;
        }

        public void UpdatePluImportDef(SlpSetupPluImport pluImportDef)
        {
            lock (m_aPluImportDefs) {
                for (int i = 0; i < m_aPluImportDefs.Count; i++) {
                    SlpSetupPluImport pi = (SlpSetupPluImport)m_aPluImportDefs[i];
                    // Replaces the entry with the same number, or inserts before the first larger
                    // number, or else appends. This keeps the list sorted by m_nNo, and MAX_COUNT
                    // is not checked here.
                    if (pi.m_nNo == pluImportDef.m_nNo) {
                        m_aPluImportDefs[i] = pluImportDef;
                        return;
                    }
                    else if (pi.m_nNo > pluImportDef.m_nNo) {
                        m_aPluImportDefs.Insert(i, pluImportDef);
                        return;
                    }
                }
                m_aPluImportDefs.Add(pluImportDef);
            }
        }

        public void RemovePluImportDef(int nNo)
        {
            lock (m_aPluImportDefs) {
                for (int i = 0; i < m_aPluImportDefs.Count; i++) {
                    // Removes only the first entry with that number, and does nothing when none
                    // matches.
                    if (((SlpSetupPluImport)m_aPluImportDefs[i]).m_nNo == nNo) {
                        m_aPluImportDefs.RemoveAt(i);
                        return;
                    }
                }
            }
        }

        public void RemoveAllPluImportDef()
        {
            lock (m_aPluImportDefs) {
                m_aPluImportDefs.Clear();
            }
        }
    }
}
