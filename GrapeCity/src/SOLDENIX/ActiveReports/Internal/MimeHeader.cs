/*
 * Holds MIME header lines as name/value pairs in an ordered, list-backed collection. MimeHeader
 * renders one header, and the collection's ToString joins those lines in insertion order to form a
 * header block. Name lookups return the first match. The string indexer always ignores case, while
 * the other lookups let the caller choose. Lookup and removal helpers return null, -1 or false, or
 * do nothing, rather than throwing when nothing matches.
 */
using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Internal
{
	internal class MimeHeader
	{
		private string	name;
		private string	value;

		public MimeHeader(string name, string value)
		{
			this.name  = name;
			this.value = value;
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Value
		{
			get { return value; }
			set { this.value = value; }
		}

		/// <summary>
		/// Produces one CRLF-terminated header line; for example, name "Content-Type" and value
		/// "text/html" give "Content-Type: text/html\r\n".
		/// </summary>
		public override string ToString()
		{
			return Name + ": " + Value + "\r\n";
		}
	}

	internal class MimeHeaderCollection : ICollection
	{
		private ArrayList	headers = new ArrayList();

		public MimeHeaderCollection()
		{
		}

		public MimeHeaderCollection(MimeHeader header)
		{
			headers.Add(header);
		}

		/// <summary>
		/// Null entries in the array are skipped, so Count can end up smaller than the array
		/// length.
		/// </summary>
		public MimeHeaderCollection(MimeHeader[] headers)
		{
			foreach (MimeHeader header in headers)
			{
				if (header != null)
					this.headers.Add(header);
			}
		}

		public MimeHeaderCollection(MimeHeaderCollection headers)
		{
			foreach (MimeHeader header in headers)
			{
				if (header == null)
					continue;
				this.headers.Add(header);
			}
		}

		public void Clear()
		{
			headers.Clear();
		}

		public int Count
		{
			get { return headers.Count; }
		}

		public MimeHeader this[int index]
		{
			get { return (MimeHeader)headers[index]; }
			set { headers[index] = value; }
		}

		/// <summary>
		/// Compares names ignoring case and returns the first matching header, or null if none
		/// matches.
		/// </summary>
		public MimeHeader this[string headerName]
		{
			get
			{
				foreach (MimeHeader header in headers)
				{
					if (String.Compare(header.Name, headerName, true) == 0)
						return header;
				}
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return headers.GetEnumerator();
		}

		public int Add(MimeHeader header)
		{
			return headers.Add(header);
		}

		/// <summary>
		/// Skips null entries and returns the collection's total Count after adding, not the index
		/// of any added header.
		/// </summary>
		public int Add(MimeHeader[] headers)
		{
			foreach (MimeHeader header in headers)
			{
				if (header != null)
					this.headers.Add(header);
			}
			return this.headers.Count;
		}

		public int IndexOf(MimeHeader header)
		{
			return headers.IndexOf(header);
		}

		public int IndexOf(string header, bool ignoreCase)
		{
			if ((header == null) || (header == ""))
				return -1;

			int index = 0;
			foreach (MimeHeader currHeader in this)
			{
				if (string.Compare(header, currHeader.Name, ignoreCase) == 0)
					return index;
				index++;
			}
			return -1;
		}

		public void Remove(MimeHeader header)
		{
			headers.Remove(header);
		}

		/// <summary>
		/// Out-of-range indexes, including the -1 that IndexOf returns on no match, are ignored
		/// silently.
		/// </summary>
		public void RemoveAt(int index)
		{
			if ((index < 0) || (index >= headers.Count))
				return;

			headers.RemoveAt(index);
		}

		public bool Exists(string header, bool ignoreCase)
		{
			if ((header == null) || (header == ""))
				return false;

			foreach (MimeHeader currHeader in this)
			{
				if (string.Compare(currHeader.Name, header, ignoreCase) == 0)
					return true;
			}
			return false;
		}

		public bool Exists(MimeHeader header)
		{
			return headers.Contains(header);
		}

		/// <summary>
		/// Matches are gathered first and removed in a second pass, because changing the ArrayList
		/// while enumerating it would throw.
		/// </summary>
		public void RemoveAll(string header, bool ignoreCase)
		{
			ArrayList itemsToRemove = new ArrayList();
			foreach (MimeHeader currHeader in this)
			{
				if (string.Compare(header, currHeader.Name, ignoreCase) == 0)
					itemsToRemove.Add(currHeader);
			}

			foreach (MimeHeader currHeader in itemsToRemove)
			{
				this.headers.Remove(currHeader);
			}
		}

		/// <summary>
		/// Removes only the first match; when none matches, IndexOf gives -1 and RemoveAt does
		/// nothing.
		/// </summary>
		public void Remove(string header, bool ignore_case)
		{
			RemoveAt(IndexOf(header,ignore_case));
		}

		/// <summary>
		/// Headers A=1 then B=2 give "A: 1\r\nB: 2\r\n"; an empty collection gives an empty string.
		/// </summary>
		public override string ToString()
		{
			string h = "";

			foreach (MimeHeader head in this)
			{
				h += head.ToString();
			}
			return h;
		}

		public void CopyTo(Array array, int index)
		{
			headers.CopyTo(array, index);
		}

		public bool IsSynchronized
		{
			get { return headers.IsSynchronized; }
		}

		public object SyncRoot
		{
			get { return headers.SyncRoot; }
		}
	}

}
