using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Text;
using System.Linq;
// ReSharper disable once CheckNamespace
namespace GrapeCity.ActiveReports
{
    /// <summary>
    /// Class to hold script references info.
    /// </summary>
    public abstract class ScriptReferences
    {
        private readonly IList<string> _namespaces;

        /// <summary>
        /// Implementations must return a list of all default namespaces
        /// </summary>
        [Browsable(false)]
        public abstract IList<string> DefaultNamespaces { get; }

        /// <summary>
        /// Returns script without namespaces, using declarations and extracts namespaces, using declarations
        /// </summary>
        /// <param name="script">Script to parse.</param>
        /// <param name="namespaces">Out parameter containing extracted namespaces and using declarations</param>
        /// <returns>Script without namespaces and using declarations</returns>
        public abstract string Parse(string script, out StringCollection namespaces);

        /// <summary>
        /// Default constructor
        /// </summary>
        protected ScriptReferences()
        {
            _namespaces = new List<string>();
        }

        internal static ScriptReferences Create(string language)
        {
            switch (language)
            {
                case "C#":
                    return new Internal.CSharpScriptReferences();
                case "VB.NET":
                    return new Internal.VisualBasicScriptReferences();
            }

            throw new ArgumentOutOfRangeException("language");
        }

        #region CustomNamespaces
        /// <summary>
        /// Gets a collection of custom namespaces
        /// </summary>
        [Browsable(false)]
        public IList<string> CustomNamespaces => new ReadOnlyCollection<string>(_namespaces);

        internal int Add(string ns)
        {
            if (string.IsNullOrEmpty(ns))
                throw new ArgumentNullException(nameof(ns));

            if (!_namespaces.Contains(ns))
                _namespaces.Add(ns);
            return _namespaces.IndexOf(ns);
        }

        internal void AddRange(string[] namespaces)
        {
            if (namespaces == null)
                throw new ArgumentNullException(nameof(namespaces));
            foreach (string nameSpace in namespaces)
                Add(nameSpace);
        }

        internal void Clear() => _namespaces.Clear();

        internal void Remove(string nameSpace)
        {
            if (string.IsNullOrEmpty(nameSpace))
                throw new ArgumentException("input string is  null or empty");
            _namespaces.Remove(nameSpace);
        }

        internal void RemoveAt(int index)
        {
            if (index < 0 || index >= _namespaces.Count)
                throw new IndexOutOfRangeException("Index is is either < 0 or >= the collection count");
            _namespaces.RemoveAt(index);
        }

        internal int Count => _namespaces.Count;

        internal string this[int index]
        {
            get
            {
                if (index < 0 || index >= _namespaces.Count)
                    throw new IndexOutOfRangeException("Index is is either < 0 or >= the collection count");
                return _namespaces[index];
            }
        }
        #endregion
        /// <summary>
        /// Generates text-based content that reflects namespaces
        /// used during runtime script executions
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var sb = new StringBuilder();
            foreach (string nameSpace in _namespaces)
            {
                sb.Append(nameSpace + "\\r\\n");
            }
            return sb.ToString();
        }
    }
}
