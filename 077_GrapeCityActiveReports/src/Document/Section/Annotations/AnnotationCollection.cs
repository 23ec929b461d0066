using System;
using System.Collections;
using System.Drawing;
using System.IO;
using GrapeCity.ActiveReports.Core.Document.Drawing.Gdi;
using GrapeCity.ActiveReports.Internal;
using Activator = System.Activator;
using Exception = System.Exception;
using Type = System.Type;

namespace GrapeCity.ActiveReports.Document.Section.Annotations
{
	/// <summary>
	///    Represents a collection of annotations.
	/// </summary>
	public class AnnotationCollection : CollectionBase
	{
		/// <summary>
		/// Loaded type names are rebased onto this namespace, so a stored full name resolves to the
		/// class of the same name here.
		/// </summary>
		private static readonly string AnnotationsNamespace = typeof (AnnotationCollection).Namespace;

		/// <summary>
		///    The method that occurs when the annotation is added.
		/// </summary>
		public event Action<AnnotationCollection, Annotation> AnnotationAdded;

		/// <summary>
		///    The method that occurs when the annotation is removed.
		/// </summary>
		public event Action<AnnotationCollection, Annotation> AnnotationRemoved;

		/// <summary>
		///    The method that occurs when the collection is cleared.
		/// </summary>
		public event Action CollectionCleared;

		/// <summary>
		///    Represents a collection of annotations.
		/// </summary>
		public AnnotationCollection()
		{
		}

		private void RaiseAnnotationAdded(Annotation a)
		{
			if (AnnotationAdded != null)
			{
				AnnotationAdded(this, a);
			}
		}

		private void RaiseAnnotationRemoved(Annotation a)
		{
			if (AnnotationRemoved != null)
			{
				AnnotationRemoved(this, a);
			}
		}

		private void RaiseCollectonCleared()
		{
			if (CollectionCleared != null)
			{
				CollectionCleared();
			}
		}

		/// <summary>
		///    The method that occurs when the annotation is cleared.
		/// </summary>
		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			RaiseCollectonCleared();
		}

		private Color _backColor = Color.White;

		/// <summary>
		///    Gets or sets the background color of the page.
		/// </summary>
		public Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}

		private RectangleF _rcPage = RectangleF.Empty;

		internal RectangleF PageRect
		{
			get { return _rcPage; }
			set
			{
				if (_rcPage != value)
				{
					_rcPage = value;
				}
			}
		}

		/// <summary>
		///    Gets the Annotation at the specified position.
		/// </summary>
		/// <param name="index"> The index.</param>
		/// <returns> Returns the annotation.</returns>
		public Annotation this[int index] => List[index] as Annotation;

		/// <summary>
		///    This method is used to add annotations.
		/// </summary>
		/// <param name="annotation"> The annotation.</param>
		public void Add(Annotation annotation)
		{
			// Adding an annotation that is already present is silently ignored rather than
			// inserted twice.
			if (List.Contains(annotation))
			{
				return;
			}
			List.Add(annotation);
		}


		/// <summary>
		///    Occurs immediately after the specified element is inserted at the specified position in the System.Collections.CollectionBase
		///    instance.
		/// </summary>
		/// <param name="index">The zero-based index at which to insert the value.</param>
		/// <param name="value">The new value of the element at index.</param>
		protected override void OnInsertComplete(int index, object value)
		{
			Annotation annotation = (Annotation)value;

			// The back reference is set before listeners are told, so handlers can already reach
			// PageRectangle and Refresh through the owner.
			annotation._annotations = this;
			RaiseAnnotationAdded(annotation);

			base.OnInsertComplete(index, value);
		}

		/// <summary>
		///    Removes the specified annotation.
		/// </summary>
		/// <param name="annotation">The annotation.</param>
		public void Remove(Annotation annotation)
		{
			List.Remove(annotation);
		}

		/// <summary>
		///    Ocuures immediately after the specified element is removed from the System.Collections.CollectionBase instance.
		/// </summary>
		/// <param name="index">The zero-based index at which value can be found.</param>
		/// <param name="value">The value of the element to remove from index.</param>
		protected override void OnRemoveComplete(int index, object value)
		{
			Annotation annotation = (Annotation)value;

			// The annotation keeps its _annotations back reference after removal; only the event
			// is raised here.
			RaiseAnnotationRemoved(annotation);

			base.OnRemoveComplete(index, value);
		}

		/// <summary>
		///		Refreshes the annotation.
		/// </summary>
		/// <param name="annotation">The annotation will be refreshed.</param>
		public void Refresh(Annotation annotation)
		{
		}

		internal void Save(BinaryWriter writer, short version)
		{
			int count = List.Count;
			// The count is written first so Load knows how many type-name and body pairs follow.
			writer.Write(count);
			foreach (Annotation a in List)
			{
				// The full type name is stored before each body so Load can recreate the same
				// derived class.
				string at = a.GetType().ToString();
				writer.Write(at);
				a.Save(writer, version);
			}
		}

		internal void Load(BinaryReader reader, short version)
		{
			// Loading replaces the contents, so clear-completion listeners fire before any
			// annotation is read.
			List.Clear();
			int count = reader.ReadInt32();
			for (int i = 0; i < count; i++)
			{
				string sAnnType = reader.ReadString();
				// The substring keeps the leading dot, so "A.B.AnnotationText" yields
				// ".AnnotationText", which is then appended to the namespace. A name with no dot
				// would make LastIndexOf return -1 and throw here, outside the try.
				string sType = sAnnType.Substring(sAnnType.LastIndexOf('.'));
				string sNewAnnType = AnnotationsNamespace + sType;

				try
				{
					Annotation a = (Annotation)Activator.CreateInstance(Type.GetType(sNewAnnType));
					a.Load(reader, version);
					// List.Add still runs OnInsertComplete, so each loaded annotation gets its
					// owner set and AnnotationAdded raised.
					List.Add(a);
				}
				catch (Exception)
				{
					// The body length is not stored, so the reader cannot skip to the next record.
					throw;
				}
			}
		}
	}
}
