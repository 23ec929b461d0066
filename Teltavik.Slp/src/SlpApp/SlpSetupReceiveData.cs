/*
 * Holds the parameters of a scheduled receive-scale-data operation, a scale id and a data type,
 * and stores them through an SlpArchive after a version check. The Copy pair lets a caller that
 * has only the ISlpScheduleOperation interface copy values between two instances of this type.
 */
using System;

using Teltavik.Slp.Setup;

namespace Teltavik.Slp.SlpApp
{
  [Serializable]
  public class SlpSetupReceiveData : ISlpScheduleOperation
  {
    //+++++++++++++++++++++++++++++++
    // MEMBERS

    public int           m_nScaleId;
    public int           m_nDataType;

    //+++++++++++++++++++++++++++++++
    // CONSTRUCTION / DESTRUCTION

    public SlpSetupReceiveData()
    {} //SlpSetupReceiveData()

    //+++++++++++++++++++++++++++++++
    // METHODS

    public ScheduleOpType OpType
    {
      get { return (ScheduleOpType.ReceiveScaleData); }
    }

    //************************************************************
    // SERIALIZATION
    //************************************************************

    public void SlpSerialize(SlpArchive ar)
    {
      // The version is checked first, then both integers follow in this fixed order. Reading and
      // writing share this method, so reordering or adding fields changes the stored layout.
      ar.CheckVersion(100);

      ar.SerializeInt32(ref m_nScaleId);
      ar.SerializeInt32(ref m_nDataType);
    }  //SlpSerialize()

    public void Copy(ISlpScheduleOperation src)
    {
      if ((src) is SlpSetupReceiveData)
      {
        Copy((SlpSetupReceiveData)src);
      }
      else
      {
        throw(new Exception("SlpSetupImport exception : Attempted " +
          "to copy a ISlpScheduleOperation object that use not " + 
          "a SlpSetupReceiveData"));
      }
    }

    public void Copy(SlpSetupReceiveData src)
    {
      m_nScaleId = src.m_nScaleId;
      m_nDataType = src.m_nDataType;
    }
  } //SlpSetupReceiveData : ISlpScheduleOperation
} //namespace Teltavik.Slp.SlpApp
