namespace MivoVia
{
	/// <summary>
	/// One property group of a CSS declaration: the aural values (written from the
	/// declaration's and the parser's calls). A struct held by value in the declaration, so a new
	/// declaration starts with every value unset (unit Null); the copy constructor copies the values.
	/// </summary>
	public struct CSSAural
	{
		public CSSAural(CSSAural a)
		{
			this = a;
		}

		/// <summary>Every value back to the Null unit, every chain to one empty entry.</summary>
		public void Reset()
		{
			this = new CSSAural();
		}

		public CSSValue m_vAzimuth;
		public CSSValue m_vCueAfter;
		public CSSValue m_vCueBefore;
		public CSSValue m_vElevation;
		public CSSValue m_vPauseAfter;
		public CSSValue m_vPauseBefore;
		public CSSValue m_vPitch;
		public CSSValue m_vPitchRange;
		public CSSValue m_vPlayDuring;
		public CSSValue m_vPlayDuringFlags;
		public CSSValue m_vRichness;
		public CSSValue m_vSpeak;
		public CSSValue m_vSpeakHeader;
		public CSSValue m_vSpeakNumeral;
		public CSSValue m_vSpeakPunctuation;
		public CSSValue m_vSpeechRate;
		public CSSValue m_vStress;
		public CSSValue m_vVoiceFamily;
		public CSSValue m_vVolume;
	}
}
