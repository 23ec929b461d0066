// Written for the build: the definition of an IZ7000 scale, which SlpScales and SlpIz7000Scale use
// but the first commit does not hold. Laid out like its neighbours in ScaleDef.cs.
using System;

namespace Teltavik.Slp.Setup
{
	/// <summary>
	/// An IZ7000 scale on a TCP stream, with the specification (weight, counting, blend, eco) it
	/// is set up for.
	/// </summary>
	[Serializable]
	public class SlpIz7000ScaleDef : SlpStreamScaleDef
	{
		public ScaleSpecification m_nScaleSpecification = ScaleSpecification.Weight;

		/// <summary>A new IZ7000 is reached on the FTP port, 21, as Slp4000ScaleDef gives the model.</summary>
		public SlpIz7000ScaleDef()
		{
			m_nModel = SlpScaleModel.IZ7000;
			m_nPortNo = 21;
		}

		public SlpIz7000ScaleDef(SlpIz7000ScaleDef scaleDef)
		{
			Copy(scaleDef);
		}

		public override void SlpSerialize(SlpArchive ar)
		{
			ar.CheckVersion(100);
			base.SlpSerialize(ar);
			int nSpec = (int)m_nScaleSpecification;
			ar.SerializeInt32(ref nSpec);
			m_nScaleSpecification = (ScaleSpecification)nSpec;
		}

		public virtual void Copy(SlpIz7000ScaleDef src)
		{
			base.Copy(src);
			m_nScaleSpecification = src.m_nScaleSpecification;
		}
	}
}
