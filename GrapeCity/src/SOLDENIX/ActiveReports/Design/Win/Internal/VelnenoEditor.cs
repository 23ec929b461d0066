/*
 * Holds tree-line event data, whose collapse and expand flags start as true, and a macro list that
 * binds each entry's dotted name to a matching delegate field on a container by reflection. After
 * binding, each entry's parameter string is parsed into a typed value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using VelneNo.Common;
using VelneNo.Editor;
namespace GrapeCity.ActiveReports.Design.Win.Internal
{
	internal class TreeLineEventArgs : EventArgs
	{
		public TreeLineEventArgs(int line)
		{
			this.Line = line;
			this.CanCollapse = true;
			this.CanExpand = true;
		}

		public bool CanCollapse;

		public bool CanExpand;

		public int Line;
	}

	internal class MacroList : List<MacroEntry>, IMacroList
	{
		/// <summary>
		/// Returns source itself when its runtime type name equals typeName; otherwise returns the
		/// value of the first public instance property typed as typeName or "I" + typeName, else
		/// null.
		/// </summary>
		private object FindTarget(object source, string typeName)
		{
			if (source != null)
			{
				if (source.GetType().Name == typeName)
				{
					return source;
				}
				foreach (PropertyInfo propertyInfo in source.GetType().GetProperties(BindingFlags.Instance | BindingFlags.Public))
				{
					if (propertyInfo.PropertyType.Name == typeName || propertyInfo.PropertyType.Name == "I" + typeName)
					{
						return propertyInfo.GetValue(source, null);
					}
				}
			}
			return null;
		}

		public void LinkMacros(object target, MacroContainer container)
		{
			foreach (MacroEntry macro in this)
			{
				if (macro.FullName != null && macro.FullName != string.Empty)
				{
					// Cleared first so that an entry with no match keeps no earlier binding.
					macro.Action = null;
					macro.ActionEx = null;
					// The split is at the last dot: "Editor.Undo" gives target type "Editor" and
					// method "Undo".
					int num = macro.FullName.LastIndexOf('.');
					if (num >= 0)
					{
						object obj = this.FindTarget(target, macro.FullName.Substring(0, num));
						if (obj != null)
						{
							string text = macro.FullName.Substring(num + 1);
							FieldInfo[] fields = container.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public);
							int i = 0;
							// The first public field whose delegate has the same target object and
							// method name wins; break ends the scan.
							while (i < fields.Length)
							{
								object value = fields[i].GetValue(container);
								if (value is MacroAction)
								{
									MacroAction action = (MacroAction)value;
									if (action.Target == obj && action.Method.Name == text)
									{
										macro.Action = action;
										break;
									}
								}
								if (value is MacroActionEx)
								{
									MacroActionEx actionEx = (MacroActionEx)value;
									if (actionEx.Target == obj && actionEx.Method.Name == text)
									{
										macro.ActionEx = actionEx;
										break;
									}
								}
								i++;
							}
						}
					}
				}
				// Parameters are parsed even when FullName is empty, and int.Parse throws on
				// non-numeric text.
				if (macro.ParamType != KeyEventType.NoParam && macro.ParamStr != string.Empty)
				{
					switch (macro.ParamType)
					{
					case KeyEventType.IntParam:
						macro.Param = int.Parse(macro.ParamStr);
						break;
					case KeyEventType.CharParam:
						// The string holds a character code, so "65" becomes 'A'.
						macro.Param = (char)int.Parse(macro.ParamStr);
						break;
					case KeyEventType.SelectionParam:
						// The match ignores case, and any unrecognized text becomes
						// SelectionType.None.
						if (string.Compare(macro.ParamStr, SelectionType.Block.ToString(), true) == 0)
						{
							macro.Param = SelectionType.Block;
						}
						else if (string.Compare(macro.ParamStr, SelectionType.Stream.ToString(), true) == 0)
						{
							macro.Param = SelectionType.Stream;
						}
						else
						{
							macro.Param = SelectionType.None;
						}
						break;
					}
				}
			}
		}

		[Browsable(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public virtual ISerializationInfo SerializationInfo
		{
			get
			{
				// Each read builds a new serializer over this list.
				return new MacroListSerializer(this);
			}
			set
			{
				value.FixupReferences(this);
			}
		}
	}
}
