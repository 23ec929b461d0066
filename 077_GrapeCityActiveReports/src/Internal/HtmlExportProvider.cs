/*
 * Models MIME header lines. HeaderField holds one name/value pair, and HeaderCollection keeps an
 * insertion-ordered list of them in an ArrayList. Lookups by name ignore case and return the first
 * match. The text-based IndexOf, Exists and Remove overloads instead match the whole rendered
 * line. MimePart and MimeMultipartDocument keep their headers in this collection and write them in
 * this order.
 */
namespace GrapeCity.ActiveReports.Internal
{
	internal class HeaderField
	{
		private string name;
		private string value;

		public HeaderField(string name, string value)
		{
			this.name = name;
			this.value = value;
		}

		public string Name
		{
			get => name;
			set => name = value;
		}

		public string Value
		{
			get => this.value;
			set => this.value = value;
		}

		/// <summary>
		/// This is the rendered form used when headers are written. For example, Name "Date" and
		/// Value "x" give "Date: x\r\n", and a null Value leaves nothing after the colon.
		/// </summary>
		public override string ToString() => Name + ": " + Value + "\r\n";
	}

	internal class HeaderCollection : System.Collections.IEnumerable, System.Collections.ICollection
	{
		private System.Collections.ArrayList headers = new System.Collections.ArrayList();

		public HeaderCollection()
		{
		}

		public HeaderCollection(HeaderField header)
		{
			headers.Add(header);
		}

		public HeaderCollection(HeaderField[] source)
		{
			foreach (HeaderField header in source)
			{
				if (header != null)
				{
					headers.Add(header);
				}
			}
		}

		/// <summary>
		/// Stores the source's own HeaderField instances and skips nulls, so editing a Value
		/// through either collection shows in both.
		/// </summary>
		public HeaderCollection(HeaderCollection source)
		{
			foreach (HeaderField header in source)
			{
				if (header != null)
				{
					headers.Add(header);
				}
			}
		}

		public void Clear()
		{
			headers.Clear();
		}

		public int Count => headers.Count;

		public HeaderField this[int index]
		{
			get => (HeaderField)headers[index];
			set => headers[index] = value;
		}

		/// <summary>
		/// Returns the first header whose name matches, ignoring case, or null if none does. The
		/// MIME property setters use that null to choose between adding a header and updating one.
		/// </summary>
		public HeaderField this[string headerName]
		{
			get
			{
				foreach (HeaderField header in headers)
				{
					if (string.Compare(header.Name, headerName, true) == 0)
					{
						return header;
					}
				}

				return null;
			}
		}

		public System.Collections.IEnumerator GetEnumerator() => headers.GetEnumerator();

		public int Add(HeaderField header) => headers.Add(header);

		public int Add(HeaderField[] source)
		{
			foreach (HeaderField header in source)
			{
				if (header != null)
				{
					headers.Add(header);
				}
			}

			return headers.Count;
		}

		public int IndexOf(HeaderField header) => headers.IndexOf(header);

		/// <summary>
		/// Compares against each header's full rendered line, trailing CRLF included, so "Date:
		/// x\r\n" matches but "Date" does not. Returns -1 for null, empty or unmatched text.
		/// </summary>
		public int IndexOf(string headerText, bool ignoreCase)
		{
			if (headerText == null || headerText == "")
			{
				return -1;
			}

			int index = 0;
			foreach (HeaderField header in this)
			{
				if (string.Compare(headerText, header.ToString(), ignoreCase) == 0)
				{
					return index;
				}

				index++;
			}

			return -1;
		}

		public void Remove(HeaderField header)
		{
			headers.Remove(header);
		}

		/// <summary>
		/// Ignores out-of-range indexes, including the -1 that IndexOf returns, so Remove(string,
		/// bool) does nothing when no line matches.
		/// </summary>
		public void RemoveAt(int index)
		{
			if (index < 0 || index >= headers.Count)
			{
				return;
			}

			headers.RemoveAt(index);
		}

		public bool Exists(string headerText, bool ignoreCase)
		{
			if (headerText == null || headerText == "")
			{
				return false;
			}

			foreach (object obj in this)
			{
				if (string.Compare(((HeaderField)obj).ToString(), headerText, ignoreCase) == 0)
				{
					return true;
				}
			}

			return false;
		}

		public bool Exists(HeaderField header) => headers.Contains(header);

		/// <summary>
		/// Gathers the matches first and removes them afterwards, because changing the ArrayList
		/// while enumerating it would make the enumerator throw.
		/// </summary>
		public void RemoveAll(string headerName, bool ignoreCase)
		{
			System.Collections.ArrayList arrayList = new System.Collections.ArrayList();
			foreach (HeaderField header in this)
			{
				if (string.Compare(headerName, header.Name, ignoreCase) == 0)
				{
					arrayList.Add(header);
				}
			}

			foreach (HeaderField header in arrayList)
			{
				headers.Remove(header);
			}
		}

		public void Remove(string headerText, bool ignoreCase)
		{
			RemoveAt(IndexOf(headerText, ignoreCase));
		}

		public override string ToString()
		{
			string text = "";
			foreach (HeaderField header in this)
			{
				text += header.ToString();
			}

			return text;
		}

		public void CopyTo(System.Array array, int index)
		{
			headers.CopyTo(array, index);
		}

		public bool IsSynchronized => headers.IsSynchronized;

		public object SyncRoot => headers.SyncRoot;
	}
}
