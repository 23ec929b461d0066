/*
 * Holds one code reference as an assembly name and a URL, raises overridable change hooks only
 * when a property receives a different value, and orders references by assembly name without
 * regard to case.
 */
using System;
using System.ComponentModel;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Syntax.CodeCompletion;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class AssemblyReference : ICodeReference, ISerializableNode, IComparable
	{
		protected virtual void OnAssemblyChanged()
		{
		}

		protected virtual void OnUrlChanged()
		{
		}

		private string assembly = string.Empty;

		private string url = string.Empty;

		public virtual string Assembly
		{
			get
			{
				return assembly;
			}
			set
			{
				// Assigning the same value again skips the hook, so overrides of OnAssemblyChanged
				// see only real changes.
				if (assembly != value)
				{
					assembly = value;
					OnAssemblyChanged();
				}
			}
		}

		public virtual string Url
		{
			get
			{
				return url;
			}
			set
			{
				if (url != value)
				{
					url = value;
					OnUrlChanged();
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public ISerializationInfo SerializationInfo
		{
			get
			{
				// Each read builds a new serialization wrapper around this instance; assigning one
				// calls its FixupReferences with this object.
				return new AssemblyReferenceSerializationInfo(this);
			}
			set
			{
				value.FixupReferences(this);
			}
		}

		public virtual int CompareTo(object obj)
		{
			if (obj is ICodeReference)
			{
				// Comparison ignores case, so "System.Data" and "system.data" compare as 0; any
				// argument that is not an ICodeReference, null included, throws ArgumentException.
				return string.Compare(assembly, ((ICodeReference)obj).Assembly, true);
			}
			throw new ArgumentException();
		}
	}
}
