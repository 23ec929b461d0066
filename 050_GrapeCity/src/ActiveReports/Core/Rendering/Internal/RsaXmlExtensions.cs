/*
 * Loads RSA key parameters from an XML document whose root is RSAKeyValue. Each known child
 * element is read as Base64, and the whole set is imported into the given key only after parsing
 * finishes.
 */
namespace GrapeCity.ActiveReports.Core.Rendering.Internal
{
    using System;
    using System.IO;
    using System.Security.Cryptography;
    using System.Xml;

    internal static class RsaXmlExtensions
    {
        public static void FromXmlStringFallback(this RSA rsa, string xmlString) // see S4437
        {
            RSAParameters parameters = new RSAParameters();

            XmlDocument xmlDoc = new XmlDocument();

            // Prohibiting DTDs and clearing the resolver stops the parser from processing document
            // type declarations or fetching external resources while it loads the key text.
            XmlReaderSettings xmlReaderSettings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null };

            using (XmlReader xmlReader = XmlReader.Create(new StringReader(xmlString), xmlReaderSettings)) // see S3886
                xmlDoc.Load(xmlReader);

            // The root name check is case-sensitive, so any other root, including one that differs
            // only in case, ends in the exception below.
            if (xmlDoc.DocumentElement.Name.Equals("RSAKeyValue"))
            {
                // Only direct children of the root are read, and unknown names, comments and
                // whitespace nodes fall through the switch. An element missing from the document
                // leaves its field null.
                foreach (XmlNode node in xmlDoc.DocumentElement.ChildNodes)
                {
                    switch (node.Name)
                    {
                        case "Modulus":
                            // An empty element yields null rather than an empty array. Malformed
                            // Base64 makes FromBase64String throw a FormatException before any key
                            // material is imported.
                            parameters.Modulus = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        case "Exponent":
                            parameters.Exponent = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        case "P":
                            parameters.P = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        case "Q":
                            parameters.Q = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        case "DP":
                            parameters.DP = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        case "DQ":
                            parameters.DQ = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        case "InverseQ":
                            parameters.InverseQ = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                        case "D":
                            parameters.D = string.IsNullOrEmpty(node.InnerText) ? null : Convert.FromBase64String(node.InnerText);
                            break;
                    }
                }
            }
            else
            {
                throw new Exception("Invalid XML RSA key.");
            }
            
            rsa.ImportParameters(parameters);
        }
    }
}
