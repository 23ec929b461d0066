using System.Xml;
using System.Collections;
using GrapeCity.ActiveReports.SectionReportModel;

namespace GrapeCity.ActiveReports.Internal
{
    class ComponentNameValidator
    {
        /// <summary>
        /// Collects nodes with invalid names and the lower-cased valid names of the component nodes.
        /// </summary>
        private static void ProcessComponentsNodeList(XmlNodeList nodes, ArrayList componentTypes,
            ref ArrayList invalidNodes, ref ArrayList existingNames)
        {
            if (nodes == null || nodes.Count == 0 || invalidNodes == null || existingNames == null)
                return;

            bool bMissingComponentType = !componentTypes.Contains(nodes[0].Name);

            foreach (XmlNode curNode in nodes)
            {
                if (curNode != null)
                {
                    if (bMissingComponentType == false)
                    {
                        XmlNode compName = GetNodeNameAttribute(curNode);
                        if (compName != null && compName.Value != null)
                        {
                            if (ARControl.IsNameValid(compName.Value) == false)
                            {
                                invalidNodes.Add(compName);
                            }
                            else // could be valid name but need to avoid duplicates
                            {
                                existingNames.Add(compName.Value.ToLower());
                            }
                        }
                    }
                    ProcessComponentsNodeList(curNode.ChildNodes, componentTypes, ref invalidNodes, ref existingNames);
                }
            }
        }

        /// <summary>
        /// Gets the name attribute of a node, trying Name first, then name, then Key.
        /// </summary>
        private static XmlNode GetNodeNameAttribute(XmlNode node)
        {
            XmlNode name = node.Attributes.GetNamedItem("Name"); //this is common for auto-generated names (EG"label1")
            if (name == null)
            {
                name = node.Attributes.GetNamedItem("name"); //lower-case name="" works as well (EG "parameter1")
                if (name == null)
                {
                    name = node.Attributes.GetNamedItem("Key");
                }
            }

            return name;
        }

        /// <summary>
        /// Validates the component names in the document and corrects invalid ones.
        /// </summary>
        public static void ValidateAndCorrectComponentNames(XmlDocument doc)
        {
            var names = new ArrayList();
            names.Add("Section");
            names.Add("Control"); //work with derived GrapeCity.ActiveReports.SectionReportModel.ARControl classes as well
            names.Add("Parameter");
            names.Add("Field"); //datasources
            names.Add("Object"); //images will be in <Objects> collection

            XmlElement root = doc.DocumentElement;

            var allExistingNames = new ArrayList();
            var invalidnodes = new ArrayList();
            ProcessComponentsNodeList(root.ChildNodes, names, ref invalidnodes, ref allExistingNames);

            // Fix any invalid names
            if (invalidnodes != null && invalidnodes.Count > 0)
            {
                foreach (object o in invalidnodes)
                {
                    XmlNode originalNode = o as XmlNode;
                    if (originalNode != null)
                    {
                        string newName = ARControl.ParseAndCorrectName(originalNode.Value);
                        //check for dupes with the collected names
                        if (allExistingNames.Contains(newName.ToLower()))
                        {
                            newName = ARControl.IncrementallyNameItem(newName, allExistingNames);
                        }
                        allExistingNames.Add(newName.ToLower());

                        // Attributes collection carries an attribute itself
                        originalNode.Value = newName;
                    }
                }
            }
        }
    }
}
