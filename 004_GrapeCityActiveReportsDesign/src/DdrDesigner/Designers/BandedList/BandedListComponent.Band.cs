/*
 * Holds one band's layout settings (height, keep-together, grow and shrink flags, background
 * color, visibility and action), plus the report items placed in it, for the enclosing banded list
 * designer. Each property setter stores the value and then calls the owner's
 * UpdateCustomReportItemAndNotify, so the owner sees every change, including values applied while
 * reading XML. WriteXml wraps WriteXmlProperties in an element named after the band and writes
 * only values that differ from the defaults. ReadXml dispatches each child element to
 * ReadXmlProperty until the band's end tag. Report items arrive only as names, so
 * InitializeReportItems must run afterwards to resolve them into ReportItems.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using GrapeCity.ActiveReports.PageReportModel;
using GrapeCity.Enterprise.Data.Expressions;

namespace GrapeCity.ActiveReports.Design.DdrDesigner.Designers.BandedList
{
	partial class BandedListComponent
	{
		/// <summary>
		/// Subclasses supply the XML element name through the constructor and may extend
		/// WriteXmlProperties and ReadXmlProperty to handle extra elements.
		/// </summary>
		internal abstract class Band : IInteractiveReportItem
		{
			private Length _height;
			private Boolean _keepTogether;
			private Boolean _canGrow;
			private Boolean _canShrink;
			private String _name;
			private Style _style;
			/// <summary>
			/// Items resolved by InitializeReportItems; WriteXmlProperties serializes only their
			/// names.
			/// </summary>
			private readonly ReportItemCollection _reportItems;
			/// <summary>
			/// Names collected by ReadReportItems and held until InitializeReportItems resolves
			/// them and clears the list.
			/// </summary>
			private readonly List<String> _reportItemNames;
			private readonly BandedListComponent _bandedList;
			private readonly String _bandName;

			private static readonly Length DefaultHeight = Length.Zero;
			private Action _action;
			/// <summary>
			/// Starts as the constant "False" expression, which IsDefaultHidden treats as default,
			/// so a new band writes no Visibility element.
			/// </summary>
			private ExpressionInfo _hidden = ExpressionInfo.FromString(Boolean.FalseString);
			private String _toggleItem = String.Empty;

			/// <summary>
			/// These starting values (CanGrow and KeepTogether true, CanShrink false) are the
			/// defaults that WriteXmlProperties leaves out, so a freshly built band writes none of
			/// those three flags.
			/// </summary>
			protected Band(BandedListComponent bandedList, String bandName)
			{
				_bandedList = bandedList;
				_bandName = bandName;
				_height = DefaultHeight;
				_canGrow = true;
				_keepTogether = true;
				_reportItems = new ReportItemCollection();
				_reportItemNames = new List<String>();
				_style = new Style();
				_action = new Action();
			}

			public Action Action
			{
				get => _action;
				set
				{
					_action = value;
					_bandedList.UpdateCustomReportItemAndNotify();
				}
			}


			internal String ToggleItem
			{
				get => _toggleItem;
				set
				{
					_toggleItem = value;
					_bandedList.UpdateCustomReportItemAndNotify();
				}
			}

			internal ExpressionInfo Hidden
			{
				get => _hidden;
				set
				{
					_hidden = value;
					_bandedList.UpdateCustomReportItemAndNotify();
				}
			}

			/// <summary>
			/// Goes through SetHeight and then notifies the owner; callers that must not trigger a
			/// notification use SetHeight directly.
			/// </summary>
			internal Length Height
			{
				get => _height;
				set
				{
					SetHeight(value);
					_bandedList.UpdateCustomReportItemAndNotify();
				}
			}

			/// <summary>
			/// Stores the height without calling the owner's update, unlike the Height setter.
			/// </summary>
			internal void SetHeight(Length height) => _height = height;

			internal Boolean KeepTogether
			{
				get => _keepTogether;
				set
				{
					_keepTogether = value;
					_bandedList.UpdateCustomReportItemAndNotify();
				}
			}

			internal Boolean CanGrow
			{
				get => _canGrow;
				set
				{
					_canGrow = value;
					_bandedList.UpdateCustomReportItemAndNotify();
				}
			}

			internal Boolean CanShrink
			{
				get => _canShrink;
				set
				{
					_canShrink = value;
					_bandedList.UpdateCustomReportItemAndNotify();
				}
			}

			internal String Name => _name;

			/// <summary>
			/// Sets the name without notifying the owner; Name is not part of the band's XML.
			/// </summary>
			internal void SetName(String name) => _name = name;

			internal ReportItemCollection ReportItems => _reportItems;

			public Style Style
			{
				get => _style;
				set
				{
					_style = value;
					_bandedList.UpdateCustomReportItemAndNotify();
				}
			}

			/// <summary>
			/// Writes children in a fixed order: Height, the three flags, ReportItems, Style,
			/// Visibility, Action. Height is written only when it is defined and valid. Each flag
			/// is written only when it differs from the constructor default: KeepTogether or
			/// CanGrow when false, CanShrink when true.
			/// </summary>
			protected virtual void WriteXmlProperties(XmlWriter writer)
			{
				if (!Height.IsUndefined)
				{
					if (Height.IsValid)
					{
						writer.WriteElementString("Height", Height.ToString());
					}
				}

				if (!KeepTogether)
				{
					writer.WriteElementString("KeepTogether", XmlConvert.ToString(KeepTogether));
				}

				if (!CanGrow)
				{
					writer.WriteElementString("CanGrow", XmlConvert.ToString(CanGrow));
				}

				if (CanShrink)
				{
					writer.WriteElementString("CanShrink", XmlConvert.ToString(CanShrink));
				}

				// Items are written as name references only; on reading, ReadReportItems collects
				// these names for InitializeReportItems.
				if (ReportItems != null && ReportItems.Count > 0)
				{
					writer.WriteStartElement("ReportItems");
					foreach (var reportItem in ReportItems)
					{
						writer.WriteStartElement("ReportItemReference");
						writer.WriteAttributeString("Name", reportItem.Name);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}
				// Style carries only BackgroundColor here, and ReadStyle reads back only that
				// value.
				if (Style != null)
				{
					writer.WriteStartElement("Style");
					writer.WriteElementString("BackgroundColor", Style.BackgroundColor);
					writer.WriteEndElement();
				}
				// The Visibility element appears only when at least one child is non-default. For
				// example, with Hidden left as constant "False" and ToggleItem set to "TextBox1",
				// it holds just a ToggleItem child.
				if (!IsDefaultHidden || !IsDefaultToggleItem)
				{
					writer.WriteStartElement("Visibility");
					if (!IsDefaultHidden)
					{
						writer.WriteStartElement("Hidden");
						writer.WriteString(Hidden.ToString());
						writer.WriteEndElement();
					}
					if (!IsDefaultToggleItem)
					{
						writer.WriteStartElement("ToggleItem");
						writer.WriteString(ToggleItem);
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}

				// The same five tests guard each child inside WriteXmlAction, so an Action element
				// is written only when it will contain at least one child.
				if (!String.IsNullOrEmpty(Action.BookmarkLink) || !String.IsNullOrEmpty(Action.Hyperlink) || !String.IsNullOrEmpty(Action.Drillthrough.ReportName) ||
						(Action.Slice?.Slicers?.Count ?? 0) != 0 || (Action.ApplyParameters?.Parameters?.Count ?? 0) != 0)
				{
					WriteXmlAction(writer, Action);
				}
			}

			/// <summary>
			/// Child order is BookmarkLink, Drillthrough, Hyperlink, Slice, then ApplyParameters.
			/// Each part is written only when set; a slice or parameter list counts as set only
			/// when it is non-null and non-empty.
			/// </summary>
			protected void WriteXmlAction(XmlWriter writer, Action action)
			{
				writer.WriteStartElement("Action");
				if (!String.IsNullOrEmpty(action.BookmarkLink))
				{
					writer.WriteElementString("BookmarkLink", action.BookmarkLink);
				}

				if (!String.IsNullOrEmpty(action.Drillthrough.ReportName))
				{
					WriteXmlDrillthrough(writer, action.Drillthrough);
				}

				if (!String.IsNullOrEmpty(action.Hyperlink))
				{
					writer.WriteElementString("Hyperlink", action.Hyperlink);
				}

				if ((action.Slice?.Slicers?.Count ?? 0) != 0)
				{
					WriteXmlSlice(writer, action.Slice);
				}
				if ((action.ApplyParameters?.Parameters?.Count ?? 0) != 0)
				{
					WriteXmlApplyParameters(writer, action.ApplyParameters);
				}
				writer.WriteEndElement();
			}

			/// <summary>
			/// Value is left out when it equals ExpressionInfo.EmptyString. Type is left out when
			/// it is Expression, which is also the value ReadApplyParameter falls back to, so a
			/// parameter with neither element reads back with the same Type.
			/// </summary>
			protected void WriteXmlApplyParameters(XmlWriter writer, ApplyParametersAction action)
			{
				writer.WriteStartElement("ApplyParameters");
				writer.WriteStartElement("Parameters");
				foreach (ApplyParameter parameter in action.Parameters)
				{
					writer.WriteStartElement("Parameter");
					writer.WriteAttributeString("Name", parameter.Name);
					//Only write non-default values
					if (parameter.Value != ExpressionInfo.EmptyString)
						writer.WriteElementString("Value", parameter.Value);
					if (parameter.Type != ApplyParameterType.Expression)
						writer.WriteElementString("Type", parameter.Type.ToString());
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}

			protected void WriteXmlDrillthrough(XmlWriter writer, Drillthrough drillthrough)
			{
				writer.WriteStartElement("Drillthrough");
				//Parameters are optional, do not write empty elements.
				if (drillthrough.Parameters != null && drillthrough.Parameters.Count > 0 && drillthrough.Parameters[0].Name.Length != 0)
				{
					writer.WriteStartElement("Parameters");
					foreach (Parameter parameter in drillthrough.Parameters)
					{
						writer.WriteStartElement("Parameter");
						writer.WriteAttributeString("Name", parameter.Name);
						// Omit is written only when it is non-empty and not "False" in any letter
						// case, so "false" and "FALSE" are both omitted.
						if (parameter.Omit.Expression.Length > 0
							&& !string.Equals(parameter.Omit.Expression, Boolean.FalseString, StringComparison.InvariantCultureIgnoreCase))
							writer.WriteElementString("Omit", parameter.Omit);
						// Unlike Omit, Value is always written, with empty text when the value
						// equals ExpressionInfo.EmptyString.
						writer.WriteElementString("Value", parameter.Value != ExpressionInfo.EmptyString ? (string)parameter.Value : "");
						writer.WriteEndElement();
					}
					writer.WriteEndElement();
				}

				// ReportName is always written last, because WriteXmlAction calls this method only
				// when the report name is non-empty.
				writer.WriteElementString("ReportName", drillthrough.ReportName);
				writer.WriteEndElement();
			}

			/// <summary>
			/// Type is left out when it is Table, which is also ReadSlicer's fallback, so an
			/// unwritten type reads back as Table.
			/// </summary>
			protected void WriteXmlSlice(XmlWriter writer, SliceAction slice)
			{
				writer.WriteStartElement("Slice");
				writer.WriteStartElement("Slicers");
				foreach (Slicer slicer in slice.Slicers)
				{
					writer.WriteStartElement("Slicer");
					writer.WriteAttributeString("Name", slicer.Name);
					if (slicer.Value != ExpressionInfo.EmptyString)
						writer.WriteElementString("Value", slicer.Value);
					if (slicer.Type != SliceType.Table)
						writer.WriteElementString("Type", slicer.Type.ToString());
					writer.WriteEndElement();
				}
				writer.WriteEndElement();
				writer.WriteEndElement();
			}

			/// <summary>
			/// True only when Hidden is a constant whose text equals "False" in any letter case,
			/// for example "false". A non-constant expression is never treated as the default.
			/// </summary>
			private bool IsDefaultHidden
			{
				get
				{
					var hiddenExpressionInfo = Hidden;
					if (!hiddenExpressionInfo.IsConstant)
						return false;
					if (string.Compare(hiddenExpressionInfo.Expression, bool.FalseString, true) != 0)
						return false;
					return true;
				}
			}

			private bool IsDefaultToggleItem => string.IsNullOrEmpty(ToggleItem);

			/// <summary>
			/// The element name comes from the constructor's band name; ReadXml uses the same name
			/// to find the band's closing tag.
			/// </summary>
			internal void WriteXml(XmlWriter writer)
			{
				writer.WriteStartElement(_bandName);
				WriteXmlProperties(writer);
				writer.WriteEndElement();
			}

			/// <summary>
			/// Called with the reader on a child element. Names are matched against the property
			/// names, except for the literal "Visibility", and unknown elements are ignored. Values
			/// are assigned through the setters, so each one notifies the owner. Convert.ToBoolean
			/// throws a FormatException for text other than "true" or "false".
			/// </summary>
			protected virtual void ReadXmlProperty(XmlReader reader)
			{
				switch (reader.LocalName)
				{
					case nameof(Height):
						Height = new Length(reader.ReadString());
						break;
					case nameof(KeepTogether):
						KeepTogether = Convert.ToBoolean(reader.ReadString());
						break;
					case nameof(CanGrow):
						CanGrow = Convert.ToBoolean(reader.ReadString());
						break;
					case nameof(CanShrink):
						CanShrink = Convert.ToBoolean(reader.ReadString());
						break;
					case nameof(ReportItems):
						ReadReportItems(reader);
						break;
					case nameof(Style):
						Style = ReadStyle(reader);
						break;
					case "Visibility":
						ReadVisibility(reader);
						break;
					case nameof(Action):
						Action = ReadAction(reader);
						break;
				}
			}

			/// <summary>
			/// Expects the reader on the band's start element. A self-closing band returns at once,
			/// leaving every property at its current value. Otherwise the loop stops at the first
			/// end tag whose local name equals the band name.
			/// </summary>
			internal void ReadXml(XmlReader reader)
			{
				if (reader.IsEmptyElement)
					return;
				while (reader.Read())
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							ReadXmlProperty(reader);
							break;
						case XmlNodeType.EndElement:
							if (_bandName == reader.LocalName)
								return;
							break;
					}
				}
			}

			/// <summary>
			/// Returns a new Style holding only BackgroundColor, so any other style values in the
			/// XML are dropped.
			/// </summary>
			protected Style ReadStyle(XmlReader reader)
			{
				var style = new Style();
				var localName = reader.LocalName;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
						break;
					if (reader.NodeType != XmlNodeType.Element)
						continue;
					if (reader.LocalName == "BackgroundColor")
						style.BackgroundColor = reader.ReadString();
				}
				return style;
			}

			/// <summary>
			/// Both values go through their property setters, so each one notifies the owner.
			/// </summary>
			private void ReadVisibility(XmlReader reader)
			{
				var localName = reader.LocalName;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
						break;
					if (reader.NodeType != XmlNodeType.Element)
						continue;

					switch (reader.LocalName)
					{
						case "Hidden":
							Hidden = ExpressionInfo.FromString(reader.ReadString());
							break;
						case "ToggleItem":
							ToggleItem = reader.ReadString();
							break;
					}
				}
			}

			/// <summary>
			/// Builds a new Action and reads its Drillthrough in place on action.Drillthrough,
			/// while Slice and ApplyParameters are replaced by freshly read objects.
			/// </summary>
			protected Action ReadAction(XmlReader reader)
			{
				var action = new Action();
				var localName = reader.LocalName;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
					{
						break;
					}
					if (reader.NodeType != XmlNodeType.Element)
					{
						continue;
					}

					switch (reader.LocalName)
					{
						case "BookmarkLink":
							action.BookmarkLink = ExpressionInfo.FromString(reader.ReadString());
							break;
						case "Drillthrough":
							ReadDrillthrough(reader, action.Drillthrough);
							break;
						case "Hyperlink":
							action.Hyperlink = ExpressionInfo.FromString(reader.ReadString());
							break;
						case "Slice":
							action.Slice = ReadSlice(reader);
							break;
						case "ApplyParameters":
							action.ApplyParameters = ReadApplyParameters(reader);
							break;
					}
				}
				return action;
			}

			protected void ReadDrillthrough(XmlReader reader, Drillthrough drillthrough)
			{
				var localName = reader.LocalName;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
					{
						break;
					}
					if (reader.NodeType != XmlNodeType.Element)
					{
						continue;
					}

					switch (reader.LocalName)
					{
						case "ReportName":
							drillthrough.ReportName = ExpressionInfo.FromString(reader.ReadString());
							break;
						case "Parameters":
							ReadParameters(reader, drillthrough.Parameters);
							break;
					}
				}
			}

			/// <summary>
			/// Only the Parameters child is read; other children are skipped.
			/// </summary>
			private ApplyParametersAction ReadApplyParameters(XmlReader reader)
			{
				var action = new ApplyParametersAction();
				var localName = reader.LocalName;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
					{
						break;
					}

					if (reader.NodeType != XmlNodeType.Element)
					{
						continue;
					}

					if (reader.LocalName == "Parameters")
						ReadParameters(reader, action.Parameters);
				}
				return action;
			}

			/// <summary>
			/// This overload fills an ApplyParametersCollection. The one that follows fills a
			/// drillthrough ParameterCollection with the same loop.
			/// </summary>
			protected void ReadParameters(XmlReader reader, ApplyParametersCollection parameters)
			{
				var localName = reader.LocalName;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
						break;
					if (reader.NodeType != XmlNodeType.Element)
						continue;
					if (reader.LocalName == "Parameter")
						parameters.Add(ReadApplyParameter(reader));
				}
			}

			/// <summary>
			/// The Name attribute is read before the reader moves. A self-closing Parameter returns
			/// at that point, with only its name set.
			/// </summary>
			private ApplyParameter ReadApplyParameter(XmlReader reader)
			{
				var parameter = new ApplyParameter
				{
					Name = reader.GetAttribute("Name")
				};
				var localName = reader.LocalName;
				if (reader.IsEmptyElement)
					return parameter;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
					{
						break;
					}
					if (reader.NodeType != XmlNodeType.Element)
					{
						continue;
					}

					switch (reader.LocalName)
					{
						case "Type":
							// Parsing ignores letter case. Text that does not parse, such as
							// "Foo", falls back to Expression, the value WriteXmlApplyParameters
							// leaves out.
							parameter.Type =
								Enum.TryParse(reader.ReadString(), true, out ApplyParameterType app) ? app :
								ApplyParameterType.Expression;
							break;
						case "Value":
							parameter.Value = ExpressionInfo.FromString(reader.ReadString());
							break;
					}
				}
				return parameter;
			}

			protected SliceAction ReadSlice(XmlReader reader)
			{
				var slice = new SliceAction();
				var localName = reader.LocalName;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
					{
						break;
					}

					if (reader.NodeType != XmlNodeType.Element)
					{
						continue;
					}

					if (reader.LocalName == "Slicers")
						ReadSlicers(reader, slice.Slicers);
				}
				return slice;
			}

			protected void ReadParameters(XmlReader reader, ParameterCollection parameters)
			{
				var localName = reader.LocalName;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
						break;
					if (reader.NodeType != XmlNodeType.Element)
						continue;
					if (reader.LocalName == "Parameter")
						parameters.Add(ReadParameter(reader));
				}
			}

			/// <summary>
			/// Reads Name from the attribute, then fills only Omit and Value; other children are
			/// ignored.
			/// </summary>
			protected Parameter ReadParameter(XmlReader reader)
			{
				var parameter = new Parameter();
				parameter.Name = reader.GetAttribute("Name");
				var localName = reader.LocalName;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
					{
						break;
					}
					if (reader.NodeType != XmlNodeType.Element)
					{
						continue;
					}

					switch (reader.LocalName)
					{
						case nameof(Parameter.Omit):
							parameter.Omit = ExpressionInfo.FromString(reader.ReadString());
							break;
						case nameof(Parameter.Value):
							parameter.Value = ExpressionInfo.FromString(reader.ReadString());
							break;
					}
				}
				return parameter;
			}

			protected void ReadSlicers(XmlReader reader, SlicersCollection slicers)
			{
				var localName = reader.LocalName;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
						break;
					if (reader.NodeType != XmlNodeType.Element)
						continue;
					if (reader.LocalName == "Slicer")
						slicers.Add(ReadSlicer(reader));
				}
			}

			/// <summary>
			/// Like ReadApplyParameter: Name comes from the attribute, a self-closing element
			/// returns with only its name set, and Type parsing ignores letter case and falls back
			/// to Table.
			/// </summary>
			protected Slicer ReadSlicer(XmlReader reader)
			{
				var slicer = new Slicer();
				slicer.Name = reader.GetAttribute("Name");
				var localName = reader.LocalName;
				if (reader.IsEmptyElement)
					return slicer;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
					{
						break;
					}
					if (reader.NodeType != XmlNodeType.Element)
					{
						continue;
					}

					switch (reader.LocalName)
					{
						case nameof(Slicer.Type):
							slicer.Type =
								Enum.TryParse(reader.ReadString(), true, out SliceType st) ? st:
								SliceType.Table;
							break;
						case nameof(Slicer.Value):
							slicer.Value = ExpressionInfo.FromString(reader.ReadString());
							break;
					}
				}
				return slicer;
			}

			/// <summary>
			/// Stores names only, skipping missing or empty Name attributes; the items themselves
			/// are resolved later by InitializeReportItems.
			/// </summary>
			protected void ReadReportItems(XmlReader reader)
			{
				var localName = reader.LocalName;
				while (reader.Read())
				{
					if (reader.NodeType == XmlNodeType.EndElement && reader.LocalName == localName)
						break;
					if (reader.NodeType != XmlNodeType.Element)
						continue;
					if (reader.LocalName == "ReportItemReference")
					{
						var name = reader.GetAttribute("Name");
						if (!String.IsNullOrEmpty(name))
							_reportItemNames.Add(name);
					}
				}
			}

			/// <summary>
			/// Looks up each stored name with the owner's FindReportItem and adds each match to
			/// ReportItems; names with no match are skipped. Clearing the names at the end means a
			/// second call adds nothing more.
			/// </summary>
			internal void InitializeReportItems()
			{
				foreach (var name in _reportItemNames)
				{
					if (name == null)
						continue;

					if (name.Length <= 0)
						continue;

					var item = _bandedList.FindReportItem(name);
					if (item == null)
						continue;

					// An item other than a Line that has no height gets the band height minus its
					// own top. For example, a 1in band with an item at 0.25in gives the item a
					// 0.75in height.
					if (item.Height.IsUndefined && !(item is Line))
						item.Height = Height - item.Top;

					_reportItems.Add(item);
				}
				_reportItemNames.Clear();
			}

			public BandedListComponent BandedListComponent => _bandedList;
		}
	}
}
