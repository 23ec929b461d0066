using System;
using System.ComponentModel;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GrapeCity.ActiveReports.Internal;

namespace GrapeCity.ActiveReports
{
	/// <summary>
	/// Represents the namespace usage of scripts.
	/// </summary>
	public abstract class ScriptReferences
	{
		private readonly IList<string> _namespaces;

		/// <summary>
		/// Gets the system namespaces used in scripts by default.
		/// </summary>
		[Browsable(false)]
		public abstract IList<string> DefaultNamespaces { get; }

		/// <summary>
		/// Parses the namespace usage in scripts and collect all them in <paramref name="namespaces"/>.
		/// </summary>
		/// <param name="script">Script to parse.</param>
		/// <param name="namespaces">A collection that the namespaces were read from <paramref name="script"/>.</param>
		/// <returns>Returns the parsed script.</returns>
		public abstract string Parse(string script, out StringCollection namespaces);

		/// <summary>
		/// Initializes a new instance of the <see cref="ScriptReferences"/> class.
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
					return new CSharpScriptReferences();
				case "VB.NET":
					return new VisualBasicScriptReferences();

				default:
					throw new ArgumentOutOfRangeException("language");
			}
		}

		/// <summary>
		/// Gets the namespaces used in scripts of the report.
		/// </summary>
		[Browsable(false)]
		public IList<string> CustomNamespaces
		{
			get
			{
				return new ReadOnlyCollection<string>(_namespaces);
			}
		}

		/// <summary>
		/// Adds the specified namespace to custom namespaces of Scripts.
		/// </summary>
		/// <param name="ns">The namespace to add</param>
		internal int Add(string ns)
		{
			if (String.IsNullOrEmpty(ns))
				throw new ArgumentNullException("ns");

			if (!_namespaces.Contains(ns))
				_namespaces.Add(ns);

			return _namespaces.IndexOf(ns);
		}

		/// <summary>
		/// Adds a range of namespaces to custom namespaces.
		/// </summary>
		internal void AddRange(string[] namespaces)
		{
			if (namespaces == null)
				throw new ArgumentNullException("namespaces");

			foreach (string ns in namespaces)
				Add(ns);
		}

		internal void Clear()
		{
			_namespaces.Clear();
		}

		/// <summary>
		/// Removes the first occurrence of a specific namespace
		/// from the custom namespaces.
		/// </summary>
		/// <param name="ds">The namespace to remove form the collection.</param>
		internal void Remove(string ds)
		{
			if (String.IsNullOrEmpty(ds))
				throw new ArgumentException("input string is  null or empty");

			_namespaces.Remove(ds);
		}

		/// <summary>
		/// Removes the namespace at the specified index from the namespaces collection.
		/// </summary>
		/// <param name="index">0 based index indicating which namespace
		/// to remove from the collection</param>
		internal void RemoveAt(int index)
		{
			if (index < 0 || index >= _namespaces.Count)
				throw new System.IndexOutOfRangeException("Index is is either < 0 or >= the collection count");

			_namespaces.RemoveAt(index);
		}

		/// <summary>
		/// Retrieves a count of the number of namespaces in the collection.
		/// <seealso cref="ScriptReferences"/>
		/// </summary>
		internal int Count
		{
			get
			{
				return _namespaces.Count;
			}
		}

		/// <summary>
		/// Provides access to an indivdual item in the collection.
		/// </summary>
		/// <param name="index">Integer representing the Nth item
		/// of the collection (the first item is 0)</param>
		internal string this[int index]
		{
			get
			{
				if (index < 0 || index >= _namespaces.Count)
					throw new System.IndexOutOfRangeException("Index is is either < 0 or >= the collection count");

				return _namespaces[index];
			}
		}

		/// <summary>
		/// Returns a string containing the contents of the collection.
		/// </summary>
		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (string ns in _namespaces)
			{
				sb.Append(ns + "\\r\\n");
			}
			return sb.ToString();
		}
	}
}
