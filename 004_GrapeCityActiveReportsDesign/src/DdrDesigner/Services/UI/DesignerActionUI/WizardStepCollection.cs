using System;
using System.Collections;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Services.UI.DesignerActionUI
{
	/// <summary>
	/// Defines a collection of wizard steps.
	/// </summary>
	internal sealed class WizardStepCollection : CollectionBase
	{
		/// <summary>
		/// Represents the method that will handle changes in the WizardStepCollection.
		/// </summary>
		/// <param name="collection">The wizard step collection.</param>
		/// <param name="args">The wizard step collection change args.</param>
		public delegate void WizardStepCollectionHandler(WizardStepCollection collection, WizardStepCollectionArgs args);

		public event WizardStepCollectionHandler OnCollectionChanged;

		/// <summary>
		/// Initializes a new instance of the <see cref="WizardStepCollection"/> class.
		/// </summary>
		public WizardStepCollection()
		{
		}

		/// <summary>
		/// Adds the specified wizard to the collection.
		/// </summary>
		/// <param name="step">The wizard to add.</param>
		/// <returns>The zero-based index of the wizard added to the list.</returns>
		public int Add(WizardStep step)
		{
			return List.Add(step);
		}

		/// <summary>
		/// A replacement is reported as a Delete of the old step followed by an Add of the new one,
		/// so listeners need only handle those two kinds.
		/// </summary>
		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			var old = (WizardStep)oldValue;
			var ns = (WizardStep)newValue;
			if (OnCollectionChanged != null)
			{
				OnCollectionChanged(this, new WizardStepCollectionArgs(old, WizardStepCollectionChangeType.Delete));
				OnCollectionChanged(this, new WizardStepCollectionArgs(ns, WizardStepCollectionChangeType.Add));
			}
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			if (OnCollectionChanged != null)
			{
				OnCollectionChanged(this, new WizardStepCollectionArgs((WizardStep)value, WizardStepCollectionChangeType.Delete));
			}
		}

		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			if (OnCollectionChanged != null)
			{
				OnCollectionChanged(this, new WizardStepCollectionArgs((WizardStep)value, WizardStepCollectionChangeType.Add));
			}
		}

		#region Args

		public class WizardStepCollectionArgs
		{
			public readonly WizardStep Step;
			public readonly WizardStepCollectionChangeType ChangeType;
			public WizardStepCollectionArgs(WizardStep step, WizardStepCollectionChangeType changeType)
			{
				Step = step;
				ChangeType = changeType;
			}
		}

		public enum WizardStepCollectionChangeType
		{
			Add,
			Delete
		}

		#endregion Args

		/// <summary>
		/// Gets the <see cref="WizardStep"/> located at the specified index within the collection.
		/// </summary>
		/// <param name="index">The zero-based index of the wizard to locate in the collection.</param>
		/// <returns>
		/// The <see cref="WizardStep"/> located at the specified index within the collection.
		/// </returns>
		public WizardStep this[int index]
		{
			get
			{
				return ((WizardStep)(List[index]));
			}
		}

		/// <summary>
		/// Determines the index of a specific step in the collection.
		/// </summary>
		/// <param name="step">The step to locate in the collection.</param>
		/// <returns>The index of <paramref name="step"/> if found in the collection; otherwise, -1.</returns>
		public int IndexOf(WizardStep step)
		{
			return List.IndexOf(step);
		}

		/// <summary>
		/// Matches the exact page type only, so a page derived from T does not match. The first
		/// matching step is returned.
		/// </summary>
		public bool TryFindByPageType<T>(out WizardStep step) where T : DesignerActionPage
		{
			var enumerator = List.GetEnumerator();
			while (enumerator.MoveNext())
			{
				step = (WizardStep)enumerator.Current;
				if (step.Page.GetType() == typeof(T))
				{
					return true;
				}
			}
			step = null;
			return false;
		}

		/// <summary>
		/// When implemented in a derived class, performs additional custom processes before validating a value.
		/// </summary>
		/// <param name="value">The object to validate.</param>
		/// <exception cref="T:System.InvalidOperationException">
		/// 	<paramref name="value" /> is not a <see cref="WizardStep"/>.</exception>
		protected override void OnValidate(object value)
		{
			// Rejects null as well as other types, because the is-check is false for null.
			if (!(value is WizardStep))
			{
				throw new InvalidOperationException(string.Format("Expected type '{0}'.", typeof(WizardStep)));
			}
		}
	}
}
