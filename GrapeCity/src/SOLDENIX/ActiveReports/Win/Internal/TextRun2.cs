/*
 * Represents a non-negative text span with an optional SprmBuffer of modifiers, which can be
 * cloned and compared.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace GrapeCity.ActiveReports.Win.Internal
{
	internal sealed class TextRun2 : ICloneable
	{
		private int _start;
		private int _len;
		public SprmBuffer m_mods;

		public int Start
		{
			get { return _start; }
			set { _start = value; }
		}

		public int Len
		{
			get { return _len; }
			set { _len = value; }
		}

		/// <summary>
		/// Negative start or length throws; zero length is allowed.
		/// </summary>
		internal TextRun2(int start, int len)
		{
			if (start < 0)
			{
				throw new ArgumentException("Positive value expected", "start");
			}
			if (len < 0)
			{
				throw new ArgumentException("Positive value expected", "len");
			}
			_start = start;
			_len = len;
		}

		public object Clone()
		{
			TextRun2 run = new TextRun2(_start, _len);
			// The copy gets the buffer's own Clone result, not the same reference.
			if (m_mods != null)
			{
				run.m_mods = (SprmBuffer)m_mods.Clone();
			}
			return run;
		}

		public bool IsSameFormat(SprmBuffer modList)
		{
			if (modList == null)
			{
				throw new ArgumentNullException("modList");
			}
			// A missing or empty buffer matches only an empty modList.
			if (m_mods == null || m_mods.Length == 0)
			{
				return modList.Length == 0;
			}
			return object.Equals(modList.GetData(), m_mods.GetData());
		}
	}
}
