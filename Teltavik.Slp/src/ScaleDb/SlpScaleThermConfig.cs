/*
 * A plain container of thermal printer and label settings that has no logic of its own. Every
 * field starts at zero, because the empty constructor sets nothing.
 */
namespace Teltavik.Slp.ScaleDb
{
    /// <summary>
    /// Marked serializable so that .NET serialization can store or copy all of these public fields
    /// together as one object.
    /// </summary>
    [System.Serializable]
    public class SlpScaleThermConfig
    {
        public int m_nHeadResistance;
        public int m_nHeadDist;
        public int m_nFeedLength;
        public int m_nPrevFeedLength;
        public byte m_nHeadType;
        public byte m_nGapDetectStep;
        public byte m_nGapDetectLevel;
        public int m_nEdgeCount;
        public int m_nHeadResist_Ad;
        public byte m_nNmiFlag;
        public int m_nHeadErr;
        public byte m_nCheckSum;
        public byte m_nPrintConditionNo;
        public byte m_nOption;
        public byte m_nBackFeed;
        public int m_nBackFeedLen;
        public byte m_nDensity;
        public byte m_nSensorType;
        public byte m_nPrintSpeed;
        public byte m_nPrintDirection;
        public int m_nLabelLen;
        public int m_nGapLen;
        public int m_nPeelSensorDist;
        public int m_nLabelSensorDist;
        public int m_nMarkSensorDist;
        public int m_nCutterDist;
        public int m_nActualFeedLen;
        public int m_nLwd;

        public SlpScaleThermConfig()
        {

        }
    }
}
