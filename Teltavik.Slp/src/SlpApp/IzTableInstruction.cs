using System;
using Teltavik.Slp.ScaleDb;

namespace Teltavik.Slp.SlpApp
{
	/// <summary>
	/// IZ instruction table (SlpDataTableId.IzInstruction, fields IZ_INSTRUCTION_FIELDS). The text
	/// export also uses an instance to hold the merged field list of an instruction with its
	/// nutrition and line rows.
	/// </summary>
	[Serializable]
	public class IzTableInstruction : SlpDbTable
	{
		public IzTableInstruction()
		{
		}

		public override int FieldCnt
		{
			get { return (int)IZ_INSTRUCTION_FIELDS.FIELDS_END; }
		}

		public override long MaxRecNo
		{
			get { return Int32.MaxValue; }
		}

		public override void AddTableFields()
		{
			AddField("No", dbType.dbInteger, (int)IZ_INSTRUCTION_FIELDS.NO);
		}
	}
}
