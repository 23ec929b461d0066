/*
 * Base for chart objects: it tracks the owners of each item, spreads a dirty flag upward through
 * them, and converts public properties to and from XML by reflection. AttachParent records an
 * owner and marks the item dirty, which climbs the owners and raises Change at each level. It then
 * runs validity checks, which act only when the root is a graph holder with a control. Destroy and
 * ClearIngoingReferences unlink an item by nulling the owner properties that point at it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Reflection;
using GrapeCity.ActiveReports.Chart.Internal;
using GrapeCity.ActiveReports.Chart.Drawing;
using System.Collections.Generic;
using System.Linq;

namespace GrapeCity.ActiveReports.Chart
{
	[Serializable]
	public abstract class Item : IGraphItem,ICloneable,IGraphXmlSerializable
	{
		/// <summary>
		/// Not serialized, so it is null after binary deserialization, which is why Parent,
		/// AttachParent and DetachParent handle null. The first entry is the primary parent
		/// followed by Parent and Root.
		/// </summary>
		[NonSerialized]
		private ArrayList parents = new ArrayList();
		private bool isDirty;

		private EventHandler changeHandler;

		private bool isAttachable = true;

		public Item()
		{
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool IGraphItem.IsAttachable
		{
			get
			{
				return IsAttachable;
			}
			set
			{
				IsAttachable = value;
			}
		}

		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		protected virtual bool IsAttachable
		{
			get
			{
				return isAttachable;
			}
			set
			{
				isAttachable = value;
			}
		}

		/// <summary>
		/// With descrease true and a ChartAreasCollection as primary parent, the collection is
		/// first asked to shrink its grid layout. Then owner properties pointing at this item are
		/// cleared.
		/// </summary>
		public void Destroy(bool descrease)
		{
			if (Parent is ChartAreasCollection && descrease)
			{
				(Parent as ChartAreasCollection).TryToDecreaseGridLayout();
			}
			ClearIngoingReferences();
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public event EventHandler Change
		{
			add
			{
				changeHandler = (EventHandler)Delegate.Combine(changeHandler, value);
			}
			remove
			{
				changeHandler = (EventHandler)Delegate.Remove(changeHandler, value);
			}
		}

		public ArrayList InternalGetParents()
		{
			ArrayList arrayList = new ArrayList();
			for (IGraphItem graphItem = ((IGraphItem)this).Parent; graphItem != null; graphItem = graphItem.Parent)
			{
				arrayList.Add(graphItem);
			}
			return arrayList;
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		IGraphItem IGraphItem.Parent
		{
			get
			{
				return Parent;
			}
		}


		internal IGraphItem[] Parents
		{
			get
			{
				return (IGraphItem[])parents.ToArray(typeof(IGraphItem));
			}
		}

		internal virtual IGraphItem Parent
		{
			get
			{
				if (parents == null || parents.Count == 0)
				{
					return null;
				}
				return (IGraphItem)parents[0];
			}
		}

		void IGraphItem.AttachParent(IGraphItem parent)
		{
			AttachParent(parent);
		}

		/// <summary>
		/// An item that is not attachable ignores the call entirely, with no dirty marking and no
		/// validity check. A null parent detaches the item from all its parents.
		/// </summary>
		internal virtual void AttachParent(IGraphItem parent)
		{
			if (!isAttachable)
			{
				return;
			}
			if (parents == null)
			{
				parents = new ArrayList();
			}
			if (parent == null)
			{
				((IGraphItem)this).IsDirty = true;
				parents.Clear();
			}
			else
			{
				if (!parents.Contains(parent))
				{
					// Only AxisBase, Series, Backdrop, ChartArea and Legend may have several
					// owners. Any other item that already has a parent throws when given a second,
					// different one, while attaching the same parent again is accepted.
					if (!(this is AxisBase) && !(this is Series) && !(this is Graphics.Backdrop) && !(this is ChartArea) && !(this is Legend) && parents.Count >= 1)
					{
						throw new Exception("It is not intended to have more then 1 parent for objects except AxisBase or Series or BackdropInfo or ChartArea or Legend");
					}
					parents.Add(parent);
				}
				IsDirty = false;
				IsDirty = true;
			}
			CheckPropertiesValidity();
		}

		internal void DetachParent(IGraphItem parent)
		{
			parents?.Remove(parent);
		}

		/// <summary>
		/// Climbs to the root through primary parents. The subclass check runs only when that root
		/// is a SharpGraphPropertyHolder with a control and no suppressed initialization.
		/// </summary>
		public void CheckPropertiesValidity()
		{
			IGraphItem graphItem;
			for (graphItem = this; graphItem.Parent != null; graphItem = graphItem.Parent)
			{
			}
			ISharpGraph sharpGraph;
			if (graphItem is SharpGraphPropertyHolder sharpGraphPropertyHolder && (sharpGraph = sharpGraphPropertyHolder.control) != null && !sharpGraphPropertyHolder.IsSupressInitialize)
			{
				CheckPropertiesValidityImpl(sharpGraph);
			}
		}

		protected virtual void CheckPropertiesValidityImpl(ISharpGraph control)
		{
		}


		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		bool IGraphItem.IsDirty
		{
			get
			{
				return IsDirty;
			}
			set
			{
				IsDirty = value;
			}
		}

		protected virtual bool IsDirty
		{
			get
			{
				return isDirty;
			}
			// Setting false on a clean item does nothing, and clearing never notifies parents.
			// Setting true propagates even when the item is already dirty, so each call marks
			// every parent again and raises Change.
			set
			{
				if (!value && value == IsDirty)
				{
					return;
				}
				isDirty = value;
				if (isDirty)
				{
					if (parents != null)
					{
						foreach (IGraphItem item in parents)
						{
							item.IsDirty = true;
						}
					}
					if (this.changeHandler != null)
					{
						this.changeHandler(this, EventArgs.Empty);
					}
				}
			}
		}

		/// <summary>
		/// An IGraphItem value gets this item as its parent, which marks the child dirty and, when
		/// the child accepts a parent, this item too. Any other value, including null, marks this
		/// item dirty directly.
		/// </summary>
		protected virtual void NotifyOnAnyPropertyChange(object newValue)
		{
			if (newValue == null || !(newValue is IGraphItem))
			{
				((IGraphItem)this).IsDirty = true;
			}
			else
			{
				((IGraphItem)newValue).AttachParent(this);
			}
		}

		/// <summary>
		/// Writes the field directly, bypassing the setter, so no parent is notified and Change is
		/// not raised.
		/// </summary>
		internal void SetAlreadyConverted()
		{
			isDirty = false;
		}

		/// <summary>
		/// The root element is named after the full type name, so a type Foo in namespace A.B gives
		/// an element named A.B.Foo.
		/// </summary>
		public string ToXmlString()
		{
			System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
			System.Xml.XmlNode xml = this.ToXml(GetType().Namespace + "." + GetType().Name, new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.ToXml, xmlDocument, includeData: true, useComponentReferences: false));
			xmlDocument.AppendChild(xml);
			return xmlDocument.InnerXml;
		}

		System.Xml.XmlNode IGraphXmlSerializable.ToXml(string nodeName, GraphXmlSerializationContext context)
		{
			return ToXml(nodeName, context);
		}

		internal virtual System.Xml.XmlNode ToXml(string nodeName, GraphXmlSerializationContext context)
		{
			return ToXml(nodeName, context, null);
		}

		protected System.Xml.XmlNode ToXml(string nodeName, GraphXmlSerializationContext context, params string[] skipped)
		{
			System.Xml.XmlElement xmlElement = context.Doc.CreateElement(nodeName);
			foreach (PropertyInfo item in GetPropertiesForXmlSerialization(context))
			{
				if (skipped != null && skipped.Contains(item.Name))
				{
					continue;
				}
				if (item.Name != "Xml")
				{
					try
					{
						System.Xml.XmlNode newChild = ChartSerializer.ToXml(item.GetValue(this, null), item.Name, context);
						xmlElement.AppendChild(newChild);
					}
					catch (TargetInvocationException ex)
					{
						// A getter that throws ArgumentException arrives here wrapped by
						// reflection, and that property is left out of the output. Other failures
						// are rethrown.
						if (!(ex.InnerException is ArgumentException))
						{
							throw ex;
						}
					}
				}
			}
			return xmlElement;
		}

		internal virtual PropertyInfo[] GetPropertiesForXmlSerialization(GraphXmlSerializationContext context)
		{
			return GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public).Where((p) =>
			{
				return Attribute.GetCustomAttribute(p, typeof(GraphXmlNonSerializableAttribute)) == null;
			}).ToArray();
		}

		void IGraphXmlSerializable.FromXml(System.Xml.XmlNode node, GraphXmlSerializationContext context)
		{
			FromXml(node, context);
		}

		/// <summary>
		/// Parses with DTDs prohibited and no resolver for external resources. A null context is
		/// replaced by a FromXml context without a component registry.
		/// </summary>
		internal virtual void FromXml(string xml, GraphXmlSerializationContext context)
		{
			System.Xml.XmlDocument xmlDocument = new System.Xml.XmlDocument();
			var settings = new System.Xml.XmlReaderSettings
			{
				DtdProcessing = System.Xml.DtdProcessing.Prohibit,
				XmlResolver = null
			};
			using (System.Xml.XmlReader reader = System.Xml.XmlReader.Create(new System.IO.StringReader(xml), settings))
			{
				xmlDocument.Load(reader);
			}
			FromXml(xmlDocument.DocumentElement, context ?? new GraphXmlSerializationContext(GraphXmlSerializationContext.DirectionType.FromXml, xmlDocument, includeData: true, useComponentReferences: false));
		}

		internal virtual void FromXml(System.Xml.XmlNode node, GraphXmlSerializationContext context)
		{
			foreach (PropertyInfo item in GetPropertiesForXmlSerialization(context))
			{
				if (!(node.SelectSingleNode(item.Name) is System.Xml.XmlNode newNode))
				{
					continue;
				}
				try
				{
					object value = item.GetValue(this, null);
					object obj = value;
					// The current value is passed by reference so the serializer can fill it or
					// replace it. Its runtime type is used, with the declared type taking over
					// when the value is null.
					ChartSerializer.FromXml(ref obj, newNode, value?.GetType() ?? item.PropertyType, context, item.PropertyType != typeof(string));
					// The result is assigned back only for writable properties, and never when it
					// is an IList that is not an array.
					if (item.CanWrite && (!(obj is IList) || obj.GetType().IsArray))
					{
						item.SetValue(this, obj, null);
					}
				}
				catch (Exception ex)
				{
					if (context.StrictImport)
					{
						throw ex;
					}
				}
			}
		}

		public virtual object Clone()
		{
			// The copy is shallow and keeps the same Change subscribers; only the parents list is
			// replaced, so the clone starts without a parent.
			Item item = (Item)MemberwiseClone();
			item.parents = new ArrayList();
			return item;
		}

		/// <summary>
		/// For each direct parent, every public, non-indexed, writable property holding this very
		/// instance is set to null.
		/// </summary>
		internal virtual void ClearIngoingReferences()
		{
			if (Parent == null)
			{
				return;
			}
			IGraphItem[] parents = Parents;
			foreach (IGraphItem graphItem in parents)
			{
				PropertyInfo[] properties = graphItem.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public);
				foreach (PropertyInfo propertyInfo in properties)
				{
					if (propertyInfo.GetIndexParameters().Length == 0 && propertyInfo.CanWrite && propertyInfo.GetValue(graphItem, null) == this)
					{
						propertyInfo.SetValue(graphItem, null, null);
					}
				}
			}
		}

		[GraphXmlNonSerializable]
		[Browsable(false)]
		internal IGraphItem Root
		{
			get
			{
				IGraphItem graphItem;
				for (graphItem = this; graphItem.Parent != null; graphItem = graphItem.Parent)
				{
				}
				return graphItem;
			}
		}
	}
}
