/*
 * Base for chart items: keeps a list of parents, pushes a dirty flag up through every parent, and
 * offers reflection-driven XML round-tripping and shallow cloning. Parent is the first entry of
 * that list, and RootItem, InternalGetParents and CheckPropertiesValidity walk the first-parent
 * chain upward. AttachParent lets most types have one parent only, marks the item dirty, then asks
 * for validation when the root is an unlocked SharpGraphPropertyHolder with a control. ToXml
 * writes each public instance property not marked GraphXmlNonSerializable, and FromXml reads them
 * back by node name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Xml;

using GrapeCity.ActiveReports.Chart.Internal;

namespace GrapeCity.ActiveReports.Chart
{
	/// <summary>
	/// Base class for all SharpGraph items.
	/// </summary>
	[Serializable]
	public abstract class Item : IGraphItem, ICloneable, IGraphXmlSerializable
	{
		private bool isDirty;
		private EventHandler mChange;

		/// <summary>
		/// Not serialized, so after binary deserialization it can be null. AttachParent,
		/// RemoveParent, Parent and the IsDirty setter handle that, and Clone gives each copy a
		/// fresh empty list.
		/// </summary>
		[NonSerialized] private ArrayList parents = new ArrayList();

		/// <summary>
		/// When false, AttachParent returns at once and leaves parents and the dirty flag
		/// unchanged.
		/// </summary>
		private bool isAttachable = true;

		public Item()
		{
		}

		#region IGraphItem implementation

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool IGraphItem.IsAttachable
		{
			get { return IsAttachable; }
			set { IsAttachable = value; }
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual bool IsAttachable
		{
			get { return isAttachable; }
			set { isAttachable = value; }
		}

		/// <summary>
		/// Explicit Destruction of an item.
		/// All references are destroyed and the item is permanently detached
		/// from the item hierarchy.
		/// </summary>
		public void Destroy(bool descrease)
		{
			// The grid is shrunk only when the parent is a ChartAreasCollection and descrease is
			// true. References to this item are then cleared from its parents in either case.
			if (Parent is ChartAreasCollection && descrease)
				(Parent as ChartAreasCollection).TryToDecreaseGridLayout();
			ClearIngoingReferences();
		}

		#endregion IGraphItem implementation

		#region IDirtyNotify members

		/// <summary>
		/// Fires when item was changed.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event EventHandler Change
		{
			add
			{
				EventHandler currentHandler;
				EventHandler priorHandler;
				do
				{
					currentHandler = mChange;
					EventHandler newHandler = (EventHandler)Delegate.Combine(currentHandler, value);
					priorHandler = Interlocked.CompareExchange(ref mChange, newHandler, currentHandler);
				} while (priorHandler != currentHandler);
			}
			remove
			{
				EventHandler currentHandler;
				EventHandler priorHandler;
				do
				{
					currentHandler = mChange;
					EventHandler newHandler = (EventHandler)Delegate.Remove(currentHandler, value);
					priorHandler = Interlocked.CompareExchange(ref mChange, newHandler, currentHandler);
				} while (priorHandler != currentHandler);
			}
		}
		#endregion IDirtyNotify members

		/// <summary>
		/// Returns a list of all explicit and implicit parents of the object
		/// </summary>
		public ArrayList InternalGetParents()
		{
			ArrayList v = new ArrayList();

			// Follows only the first parent at each level, so the result runs from the direct
			// parent up to the root. Other parents of a multi-parent item are left out.
			for (IGraphItem p = ((IGraphItem)this).Parent; p != null; p = p.Parent)
			{
				v.Add(p);
			}

			return v;
		}

		#region IGraphItem interface
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		IGraphItem IGraphItem.Parent
		{
			get { return Parent; }
		}

		[GraphXmlNonSerializable]
		[Browsable(false)]
		internal IGraphItem RootItem
		{
			get
			{
				IGraphItem p = this;
				while (p.Parent != null)
				{
					p = p.Parent;
				}
				return p;
			}
		}

		internal IGraphItem[] ParentItems
		{
			get { return (IGraphItem[])parents.ToArray(typeof (IGraphItem)); }
		}

		internal virtual IGraphItem Parent
		{
			get
			{
				// The first attached parent counts as the parent; later ones are reached only
				// through ParentItems.
				if (parents != null && parents.Count > 0)
				{
					return (IGraphItem)parents[0];
				}
				return null;
			}
		}

		void IGraphItem.AttachParent(IGraphItem p)
		{
			AttachParent(p);
		}

		internal virtual void AttachParent(IGraphItem p)
		{
			if (!isAttachable)
				return;
			if (parents == null)
			{
				parents = new ArrayList();
			}
			if (p != null)
			{
				// Re-attaching a parent already in the list does not add it twice, but the item is
				// still marked dirty below.
				if (!parents.Contains(p))
				{
					// Throw an exception if an item is added to more than one
					// ugly check for general collections AxisLabels, AxisCollection, etc.
					if (!(this is AxisBase) && !(this is Series) && !(this is GrapeCity.ActiveReports.Chart.Graphics.Backdrop) && !(this is ChartArea) && !(this is Legend) && parents.Count >= 1)
					{
						// Reached only by an item of a type other than axes, series, backdrops,
						// chart areas and legends that already has a parent. The listed types may
						// collect several parents.
						throw new Exception(ResourceStringTable.GetResourceString(24357));
					}
					parents.Add(p);
				}
				// The pair ends with the flag set, which dirties every parent, the new one
				// included, and raises Change.
				IsDirty = false;
				IsDirty = true;
			}
			else
			{
				// A null parent detaches the item from all parents. The flag is set before
				// clearing, so the old parents are still marked dirty.
				IsDirty = true;
				parents.Clear();
			}
			// Runs on every path past the attachability check, detaching included.
			CheckPropertiesValidity();
		}

		internal void RemoveParent(IGraphItem p)
		{
			// Only removes the link from this side; the dirty flag is not touched.
			parents?.Remove(p);
		}

		/// <summary>
		/// Calls CheckPropertiesValidityImpl() with own ISharpGraph.
		/// </summary>
		public void CheckPropertiesValidity()
		{
			// Climbs first parents to the root. An item whose root is not an unlocked
			// SharpGraphPropertyHolder with a control is not validated.
			IGraphItem item = this;
			while (item.Parent != null)
			{
				item = item.Parent;
			}
			var propHolder = item as SharpGraphPropertyHolder;
			if (propHolder != null && propHolder.control != null && !propHolder.isLocked)
			{
				CheckPropertiesValidityImpl(propHolder.control);
			}
		}

		protected virtual void CheckPropertiesValidityImpl(ISharpGraph control) { }

		/// <summary>
		/// Gets or sets wheter item needs to be updated.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool IGraphItem.IsDirty
		{
			get { return IsDirty; }
			set { IsDirty = value; }
		}

		protected virtual bool IsDirty
		{
			get { return isDirty; }
			set
			{
				// True always runs, and false runs only when it changes the flag. Clearing never
				// notifies anyone, while setting true notifies each time, even if already dirty.
				// Example: with chain A parent of B parent of C, dirtying C sets B, whose setter
				// sets A, and each raises its own Change.
				if (value || value != IsDirty)
				{
					isDirty = value;
					if (isDirty)
					{
						foreach (IGraphItem parent in parents ?? new ArrayList())
						{
							parent.IsDirty = true;
						}
						if (mChange != null)
							mChange(this, EventArgs.Empty);
					}
				}
			}
		}
		#endregion

		protected virtual void NotifyOnAnyPropertyChange(object newValue)
		{
			// An attachable item value dirties this item through its own AttachParent. A
			// non-attachable item value returns early and leaves this item unchanged.
			if (newValue is IGraphItem)
			{
				((IGraphItem)newValue).AttachParent(this);
				return;
			}
			((IGraphItem)this).IsDirty = true;
		}

		internal void ClearDirtyFlag()
		{
			// Writes the field directly, skipping the setter, so parents and Change listeners are
			// not told.
			isDirty = false;
		}

		/// <summary>
		/// Serializes item and returns xml code;
		/// </summary>
		public string ToXmlString()
		{
			XmlDocument doc = new XmlDocument();
			// The root element name joins the type's namespace, a resource string and the type
			// name. The context uses no component references, so RegisteredComponents stays null.
			XmlNode res = this.ToXml(this.GetType().Namespace + ResourceStringTable.GetResourceString(24145) + this.GetType().Name, new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, doc, true, false));
			doc.AppendChild(res);
			return doc.InnerXml;
		}

		XmlNode IGraphXmlSerializable.ToXml(string nodeName, GraphXmlSerializationContext context)
		{
			return this.ToXml(nodeName, context);
		}

		internal virtual XmlNode ToXml(string nodeName, GraphXmlSerializationContext context)
		{
			return this.ToXml(nodeName, context, null);
		}

		/// <summary>
		/// Uses properties marked as GraphXmlSerializable to write to xml.
		/// </summary>
		protected XmlNode ToXml(string nodeName, GraphXmlSerializationContext context, string[] skipped)
		{
			XmlElement res = context.Doc.CreateElement(nodeName);

			foreach (PropertyInfo property in this.GetGraphXmlSerializableProperties(context))
			{
				// Skips names the caller lists and one property name taken from the resource
				// table.
				if ((skipped != null && skipped.Contains(property.Name)) || property.Name == ResourceStringTable.GetResourceString(24090))
				{
					continue;
				}
				try
				{
					XmlNode propertyNode = XmlSerializationHelper.SerializeValue(property.GetValue(this, null), property.Name, context);
					res.AppendChild(propertyNode);
				}
				catch (TargetInvocationException e)
				{
					// A TargetInvocationException whose inner exception is an ArgumentException
					// drops only that property; any other one is rethrown.
					if (!(e.InnerException is ArgumentException))
						throw;
				}
			}

			return res;
		}

		internal virtual PropertyInfo[] GetGraphXmlSerializableProperties(GraphXmlSerializationContext context)
		{
			// Filters by attribute only, so read-only properties are written too. Subclasses can
			// narrow the set by overriding.
			return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(x => Attribute.GetCustomAttribute(x, typeof(GraphXmlNonSerializableAttribute)) == null).ToArray();
		}

		void IGraphXmlSerializable.FromXml(XmlNode node, GraphXmlSerializationContext context)
		{
			this.FromXml(node, context);
		}

		internal virtual void FromXml(XmlNode node, GraphXmlSerializationContext context)
		{
			foreach (PropertyInfo prop in GetGraphXmlSerializableProperties(context))
			{
				// A property with no matching child node keeps its current value.
				XmlNode propertyNode = node.SelectSingleNode(prop.Name);
				if (propertyNode == null)
				{
					continue;
				}
				try
				{
					object propertyValue = prop.GetValue(this, null);
					// The current value is passed by reference with its runtime type, falling back
					// to the declared type when it is null. The last argument is false only for
					// string properties.
					XmlSerializationHelper.ReadValueCore(ref propertyValue, propertyNode, propertyValue?.GetType() ?? prop.PropertyType, context, prop.PropertyType != typeof(string));
					// Lists that are not arrays are never assigned back, even when the property is
					// writable.
					if (prop.CanWrite && (!(propertyValue is IList) || propertyValue.GetType().IsArray))
					{
						prop.SetValue(this, propertyValue, null);
					}
				}
				catch (Exception)
				{
					// With StrictImport off, a failure on one property is swallowed and loading
					// moves on to the next.
					if (context.StrictImport)
						throw;
				}
			}
		}

		/// <summary>
		/// Returns a newly created item to which Clone was called.
		/// </summary>
		public virtual object Clone()
		{
			// Shallow copy: fields, event handler fields included, are shared with the source, but
			// the copy starts with no parents.
			Item newItem = (Item)MemberwiseClone();
			newItem.parents = new ArrayList();
			return newItem;
		}

		/// <summary>
		/// Clears all references pointing to the item.
		/// </summary>
		internal virtual void ClearIngoingReferences()
		{
			// For each parent, any writable public property without index parameters that
			// currently holds this very instance is set to null. A parent with two such properties
			// gets both nulled. The parents list itself is not cleared.
			if (Parent == null) return;
			foreach (IGraphItem child in ParentItems)
			{
				foreach (PropertyInfo property in child.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
				{
					if (property.GetIndexParameters().Length == 0 && property.CanWrite && property.GetValue(child, null) == this)
					{
						property.SetValue(child, null, null);
					}
				}
			}
		}
	}
}
