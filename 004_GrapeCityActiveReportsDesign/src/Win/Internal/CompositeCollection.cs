/*
 * Keeps an editable list that stands in for a wrapped collection property of an owner, and writes
 * every edit back to that owner. Each insert, remove, set or clear is handled in one of two ways.
 * Outside an update batch it commits at once, through one of the abstract Commit methods that
 * derived classes supply, and then calls UpdateProperty. Inside an open BeginUpdate batch it only
 * marks the list as having pending changes. UpdateProperty hands the list itself to the owner.
 */
using System;
using System.Collections;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms;
using System.ComponentModel.Design;
using System.Reflection;
using GrapeCity.ActiveReports.Design.DdrDesigner.Tools;
using GrapeCity.ActiveReports.Design.DdrDesigner.Designers;
using CommonResources = GrapeCity.ActiveReports.Design.Resources.CommonResources;

namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal abstract class CompositeCollection : CollectionBase, ICompositeProperty
	{
		public CompositeCollection(object wrappedCollection, string propertyName, object owner)
			: this()
		{
			if (wrappedCollection == null)
				throw new ArgumentNullException(nameof(wrappedCollection));
			if (propertyName == null)
				throw new ArgumentNullException(nameof(propertyName));
			if (owner == null)
				throw new ArgumentNullException(nameof(owner));
			this.wrappedInstance = wrappedCollection;
			this.name = propertyName;
			this.owner = owner;
			// The descriptor is looked up first on the owner's own type. If that fails and the
			// owner is a composite, it is looked up on the type of the object the owner wraps. If
			// neither has a property of this name the constructor throws, so a constructed
			// instance always holds a non-null descriptor.
			PropertyDescriptorCollection props = TypeDescriptor.GetProperties(owner.GetType());
			if (props != null && props.Count > 0 && (this.propertyDescriptor = props[propertyName]) != null)
				return;
			props = null;
			ICompositeProperty composite = owner as ICompositeProperty;
			if (composite != null)
				props = TypeDescriptor.GetProperties(composite.WrappedInstance.GetType());
			if (props == null || props.Count == 0 || (this.propertyDescriptor = props[propertyName]) == null)
				throw new InvalidOperationException("Invalid chart object");
		}

		protected PropertyDescriptor PropertyDescriptor
		{
			get { return propertyDescriptor; }
		}

		string ICompositeProperty.Name
		{
			get { return name; }
		}

		object ICompositeProperty.WrappedInstance
		{
			get { return wrappedInstance; }
		}

		object ICompositeProperty.Owner
		{
			get { return owner; }
		}

		/// <summary>
		/// Calls nest, and edits are committed only when the outermost EndUpdate brings the level
		/// back to zero.
		/// </summary>
		public void BeginUpdate()
		{
			transactionLevel++;
		}

		public void EndUpdate()
		{
			// Clamping at zero keeps an unmatched EndUpdate from driving the level negative, where
			// AutoCommitChanges could never be true again. Example: BeginUpdate twice, three
			// inserts, then EndUpdate twice gives a single CommitAll and a single UpdateProperty,
			// on the second call.
			transactionLevel--;
			if (transactionLevel < 0)
				transactionLevel = 0;
			if (transactionLevel == 0 && HasPendingChanges)
			{
				CommitAll();
				UpdateProperty();
				HasPendingChanges = false;
			}
		}

		#region ICompositeProperty

		object ICompositeProperty.GetValue(string name)
		{
			return null;
		}

		/// <summary>
		/// Child composites call this when one of their values changes. The name and value are not
		/// used: the list republishes itself to its owner, or defers that until the outermost
		/// EndUpdate.
		/// </summary>
		void ICompositeProperty.SetValue(string name, object value)
		{
			if (AutoCommitChanges)
			{
				UpdateProperty();
				HasPendingChanges = false;
			}
			else
			{
				HasPendingChanges = true;
			}
		}

		#endregion

		private bool AutoCommitChanges
		{
			get { return (transactionLevel == 0); }
		}

		protected bool HasPendingChanges
		{
			get { return pendingChanges; }
			set { pendingChanges = value; }
		}

		#region CollectionBase overrides

		/// <summary>
		/// Inside a batch the per-item commit is skipped, because the CommitAll in EndUpdate covers
		/// every change made during the batch.
		/// </summary>
		protected override void OnInsertComplete(int index, object value)
		{
			base.OnInsertComplete(index, value);
			if (AutoCommitChanges)
			{
				CommitInsert(index);
				UpdateProperty();
				HasPendingChanges = false;
			}
			else
				pendingChanges = true;
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			base.OnRemoveComplete(index, value);
			if (AutoCommitChanges)
			{
				CommitRemove(value);
				UpdateProperty();
				HasPendingChanges = false;
			}
			else
			{
				HasPendingChanges = true;
			}
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			base.OnSetComplete(index, oldValue, newValue);
			if (AutoCommitChanges)
			{
				CommitSet(index);
				UpdateProperty();
				HasPendingChanges = false;
			}
			else
				HasPendingChanges = true;
		}

		protected override void OnClearComplete()
		{
			base.OnClearComplete();
			if (AutoCommitChanges)
			{
				CommitAll();
				UpdateProperty();
				HasPendingChanges = false;
			}
			else
				HasPendingChanges = true;
		}
		#endregion

		/// <summary>
		/// The owner receives this list, not the wrapped collection. A CompositeProperty parent is
		/// called with forceUpdate true, so its reference check does not drop a repeated assignment
		/// of the same list.
		/// </summary>
		protected virtual void UpdateProperty()
		{
			if (owner is ICompositeProperty)
			{
				ICompositeProperty compositeProperty = owner as ICompositeProperty;
				if (compositeProperty is CompositeProperty)
					((CompositeProperty)compositeProperty).SetValue(name, this, true);
				else
					compositeProperty.SetValue(name, this);
			}
			else
			{
				propertyDescriptor.SetValue(owner, this);
			}
		}

		private CompositeCollection()
		{
			pendingChanges = false;
			transactionLevel = 0;
		}

		protected abstract void CommitAll();
		protected abstract void CommitInsert(int index);
		protected abstract void CommitRemove(object value);
		protected abstract void CommitSet(int index);

		private readonly PropertyDescriptor propertyDescriptor;

		private readonly string name;
		private readonly object wrappedInstance;
		private readonly object owner;

		// We only do updates when transactionLevel = 0.
		private int transactionLevel;
		private bool pendingChanges;
	}
}
