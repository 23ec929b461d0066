/*
 * Walks a report layout XML document and rewrites name attributes that fail ARControl.IsNameValid
 * into corrected, unique names. A recursive first pass separates invalid name attribute nodes from
 * a lowercase list of valid names. The second pass corrects each invalid name against that list,
 * so names stay unique ignoring case, both against every valid name and against earlier
 * corrections.
 */
using System;
using System.Xml;
using System.Collections;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
	internal class ComponentNameValidator
	{
		private static void ProcessComponentsNodeList(XmlNodeList list, ArrayList nodeNames, ref ArrayList namedComponents, ref ArrayList namesList)
		{
			if (list==null||list.Count==0||namedComponents==null||namesList==null)
				return;
			// The first node alone decides whether a sibling list is checked: if its name is not
			// Section, Control, Parameter, Field or Object, no sibling's name is examined, though
			// every sibling is still descended into.
			bool control=!nodeNames.Contains(list[0].Name);
			foreach (XmlNode node in list)
			{
				if (node==null)
					continue;
				if (!control)
				{
					XmlNode nameAttribute=GetNodeNameAttribute(node);
					if (nameAttribute!=null&&nameAttribute.Value!=null)
					{
						if (!ARControl.IsNameValid(nameAttribute.Value))//name is invalid
							namedComponents.Add(nameAttribute);
						else
							namesList.Add(nameAttribute.Value.ToLower());
					}
				}		
				ProcessComponentsNodeList(node.ChildNodes,nodeNames,ref namedComponents,ref namesList);
			}
		}

		private static XmlNode GetNodeNameAttribute(XmlNode node)
		{
			// Looks up "Name", then "name", then "Key", and returns the first one present or null.
			XmlNode nameAttribute=node.Attributes.GetNamedItem("Name");
			if (nameAttribute==null)
			{
				nameAttribute=node.Attributes.GetNamedItem("name");
				if (nameAttribute==null)
				{
					nameAttribute=node.Attributes.GetNamedItem("Key");
				}
			}
			return nameAttribute;
		}

		public static void ValidateAndCorrectComponentNames(XmlDocument layoutDoc)
		{
			ArrayList nodeNames=new ArrayList();
			nodeNames.Add("Section");
			nodeNames.Add("Control");
			nodeNames.Add("Parameter");
			nodeNames.Add("Field");
			nodeNames.Add("Object");
			
			XmlElement root=layoutDoc.DocumentElement;
			ArrayList namesList=new ArrayList();
			ArrayList namedComponents=new ArrayList();
			
			ProcessComponentsNodeList(root.ChildNodes,nodeNames,ref namedComponents,ref namesList);

			if (namedComponents!=null&&namedComponents.Count>0)
			{
				foreach (object namedComponent in namedComponents)
				{
					XmlNode item=namedComponent as XmlNode;
					if (item!=null)
					{
						string value = ARControl.ParseAndCorrectName(item.Value);
						if (namesList.Contains(value.ToLower()))
							value=ARControl.IncrementallyNameItem(value, namesList);
						namesList.Add(value.ToLower());
						item.Value=value;
					}
				}
			}
		}
	}
}
