using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Internal
{
    ///<summary>
    /// A simple internal class for handling name-value pairs 
    /// (like headers) in MIME content.
    ///</summary>
    internal class HttpHeader
    {
        private string name;	    // The name of the name-value pair.
        private string value;	    // The value of the name-value pair.

        ///<summary>Default constructor.</summary>
        public HttpHeader(string name, string value)
        {
            this.name = name;
            this.value = value;
        }

        ///<summary>Header name.</summary>
        public string Name
        {
            get { return this.name; }
            set { this.name = value; }
        }

        ///<summary>Header value.</summary>
        public string Value
        {
            get { return this.value; }
            set { this.value = value; }
        }

        ///<summary>Returns name + value in format name: value\r\n</summary>
        public override string ToString()
        {
            // Formats one header line, "Name: Value" ending in CRLF.
            return Name + ": " + Value + "\r\n";
        }
    }

    ///<summary>
    /// A class to hold the a collection of name-value pairs.
    ///</summary>
    internal class HttpHeaderCollection : ICollection
    {
        ///<summary>Underlying declaration for NameValue list property.</summary>
        private ArrayList headers = new ArrayList();

        ///<summary>Default constructor.</summary>
        public HttpHeaderCollection() { }

        /// <summary>
        /// Constructor with initial value.
        /// </summary>
        /// <param name="header">HttpHeader instance.</param>
        public HttpHeaderCollection(HttpHeader header)						
        {
            headers.Add(header);
        }

        /// <summary>
        /// Constructor for collection.
        /// </summary>
        /// <param name="headers">List of NameValue "headers" to be applied.</param>
        public HttpHeaderCollection(HttpHeader[] headers)						
        {
            // Null entries in the array are skipped.
            foreach (HttpHeader header in headers)
            {
                if (header != null)
                {
                    this.headers.Add(header);
                }
            }
        }
        
        /// <summary>
        /// Constructor for collection.
        /// </summary>
        /// <param name="headers">List of NameValue "headers" to be applied.</param>
        public HttpHeaderCollection(HttpHeaderCollection headers)						
        {
            foreach (HttpHeader header in headers)
                if (header != null)
                    this.headers.Add(header);
        }		    

        ///<summary>Clears out the existing HttpHeaderCollection.</summary>
        public void Clear()
        {
            headers.Clear();
        }

        ///<summary>Returns the total number of name-value pairs in the list.</summary>
        public int Count
        {
            get { return headers.Count; }
        }

        ///<summary>Returns a specifiy name-value pair based on the zero-based index number.</summary>
        public HttpHeader this[int index]
        {
            get { return (HttpHeader)headers[index]; }
            set { headers[index] = value; }
        }   
    
        ///<summary>Finds the first instance of name and returns it.</summary>
        public HttpHeader this[string headerName]
        {
            get 
            {
                foreach(HttpHeader header in headers)
                {
                    // Names are matched without regard to case; the first match is returned, or
                    // null.
                    if(string.Compare(header.Name, headerName, true) == 0)
                        return header;
                }
                return null;
            }
        }
        
        ///<summary>Enumerator for the collection.</summary>
        public IEnumerator GetEnumerator()
        {
            return headers.GetEnumerator();
        }

        ///<summary>Adds the specified HttpHeader to the end of the HttpHeaderCollection</summary>
        public int Add(HttpHeader header)
        {
            return headers.Add(header);
        }

        ///<summary>Adds the specified HttpHeaders to the end of the HttpHeaderCollection</summary>
        public int Add(HttpHeader[] headers)
        {
            foreach (HttpHeader header in headers)
            {
                if (header != null)
                {
                    this.headers.Add(header);
                }
            }
            return this.headers.Count;
        }

        ///<summary>Finds the index of a specified HttpHeader.</summary>
        public int IndexOf(HttpHeader header)
        {
            return headers.IndexOf(header);
        }

        ///<summary>Finds the index of a specified HttpHeader.</summary>
        public int IndexOf(string fullHeader, bool ignoreCase)
        {
            // Matches the whole formatted line, "Name: Value" with the trailing CRLF, so a search
            // string without the line end never matches.
            if (fullHeader == null || fullHeader == "" )
            {
                return -1;
            }
            int i = 0;
            foreach(HttpHeader header in this)
            {
                if(string.Compare(fullHeader, header.ToString(), ignoreCase) == 0)
                {
                    return i;
                }
                i++;
            }
            return -1;
        }   

        ///<summary>Removes the specified header from the list.</summary>
        public void Remove(HttpHeader header)
        {
            headers.Remove(header);
        }

        ///<summary>Removes the header name-value pair contained at the specified 
        ///index point from the list.</summary>
        public void RemoveAt(int index)
        {
            // An index out of range is ignored instead of throwing, so Remove with a header that
            // is not found does nothing.
            if (index < 0 || index >= headers.Count)
            {
                return;
            }
            headers.RemoveAt(index);
        }
        
        ///<summary>Determines whether the specified value is in the 
        ///HttpHeaderCollection.</summary>
        public bool Exists(string fullHeader, bool ignoreCase)
        {
            if (fullHeader == null || fullHeader == "" )
            {
                return false;
            }
            foreach(HttpHeader httpHeader in this)
            {
                if(string.Compare(httpHeader.ToString(), fullHeader, ignoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        ///<summary>Determines whether the specified value is in the 
        ///HttpHeaderCollection.</summary>
        public bool Exists(HttpHeader header)
        {
            return headers.Contains(header);
        }
            
        ///<summary>Removes all the specified named headers.</summary>
        public void RemoveAll(string name, bool ignoreCase)
        {
            // Matches are gathered first because the list cannot be changed while it is being
            // enumerated.
            ArrayList toRemove = new ArrayList();
            foreach(HttpHeader header in this)
            {
                if(string.Compare(name, header.Name, ignoreCase) == 0)
                {
                    toRemove.Add(header);
                }
            }
            foreach(HttpHeader header in toRemove)
            {
                headers.Remove(header);												
            }
        }

        ///<summary>Removes the header that matches the full header.</summary>
        public void Remove(string fullHeader, bool ignoreCase)
        {
            RemoveAt(IndexOf(fullHeader, ignoreCase));
        }

        ///<summary>Returns the full header collection string.</summary>
        public override string ToString()
        {
            string retVal = "";
            foreach (HttpHeader header in this)
            {
                retVal += header.ToString();
            }
            return retVal;
        }

        ///<summary>ICollection CopyTo method.</summary>
        public void CopyTo(Array array, int index)
        {
            headers.CopyTo(array, index);
        }

        ///<summary>ICollection IsSynchronized property</summary>
        public bool IsSynchronized
        {
            get { return headers.IsSynchronized; }
        }
        
        ///<summary>ICollection SyncRoot property.</summary>
        public object SyncRoot
        {
            get { return headers.SyncRoot; }
        }
                            
    }
}
