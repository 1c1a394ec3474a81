using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Xml.Xsl;
using System.IO;
using System.Xml;
using System.Text;

namespace Velrovik.Utility
{
    /// <summary>
    /// A Lib wich help you to compare two document and merging/ integrating them afterwards
    /// </summary>
    public static class XMLHelper
    {
        /// <summary>
        /// Method to merge two XML-Documents
        /// </summary>
        /// <param name="doc1">First document</param>
        /// <param name="doc2">Second Document</param>
        /// <returns>Merged XML-Document</returns>
        public static XDocument MergeDocuments(XDocument doc1, XDocument doc2)
        {
            if (doc1 == null) return null;

            if (doc2 == null) return null;

            XElement newRoot = doMergeElements(doc1.Root, doc2.Root);
            return new XDocument(newRoot);
        }

        public static XElement MergeElements(XElement ele1, XElement ele2)
        {
            if (ele1 == null)
                return null;

            if (ele2 == null)
                return null;

            XElement newRoot = doMergeElements(ele1, ele2);

            //return the xe' that was created in the merge itself
            return newRoot;
        }

        /// <summary>
        /// Merges two XElements
        /// </summary>
        /// <param name="e1">First XElement</param>
        /// <param name="e2">Second XElement</param>
        /// <returns>The XElements united inside of one XElement</returns>
        private static XElement doMergeElements(XElement e1, XElement e2)
        {
            //uses Attributcomparer, defined below
            XAttributeEqualityComparer xAttributeEqualityComparer = new XAttributeEqualityComparer();
            IEnumerable<XAttribute> attributes = e2.Attributes().Union(e1.Attributes(), xAttributeEqualityComparer);

            //uses XNameComparer to compare elements of the same "Rang"/"Level"
            //defined below
            XNameComparer xNameComparer = new XNameComparer();

            //child elements ordered by name
            XElement[] child1nodes = e1.Elements().OrderBy(e => e.Name, xNameComparer).ToArray();
            XElement[] child2nodes = e2.Elements().OrderBy(e => e.Name, xNameComparer).ToArray();

            List<XNode> childNodes = new List<XNode>();

            //recursive calling of the Method doMergeElements() itself
            XElement child;

            int index1 = 0;
            int index2 = 0;
            while (index1 < child1nodes.Length && index2 < child2nodes.Length)
            {
                child = null;
                int comparisonResult = xNameComparer.Compare(child1nodes[index1].Name, child2nodes[index2].Name);
                if (comparisonResult < 0)
                {
                    child = child1nodes[index1];
                    index1++;
                }
                else
                {
                    if (comparisonResult > 0)
                    {
                        child = child2nodes[index2];
                        index2++;
                    }
                    else
                    {
                        child = doMergeElements(child1nodes[index1], child2nodes[index2]);
                        index1++;
                        index2++;
                    }
                }
                //add node to List of XNodes
                childNodes.Add(child);
            }

            //fill the rest of the child-Nodes up on the XNode-List
            while (index1 < child1nodes.Length)
            {
                childNodes.Add(child1nodes[index1]);
                index1++;
            }
            while (index2 < child2nodes.Length)
            {
                childNodes.Add(child2nodes[index2]);
                index2++;
            }

            //if both elements hasnt any childs, check wheter they have values.
            string value = null;
            if (childNodes.Count == 0)
            {
                if (!string.IsNullOrEmpty(e1.Value)) value = e1.Value;
                if (!string.IsNullOrEmpty(e2.Value)) value = e2.Value;
            }

            if (value != null)
            {
                return new XElement(e1.Name, attributes, childNodes, value);
            }
            else
            {
                return new XElement(e1.Name, attributes, childNodes);
            }
        }

        /// <summary>
        /// Method to run a XSLT transformation on files.
        /// </summary>
        /// <param name="transformationFile">The XSLT-defintion file</param>
        /// <param name="fileOld">The XML file which needs to be transformed</param>
        /// <param name="fileNew">The file the result is written to</param>
        /// <returns>Bool wheter the transformation was succesfully or not</returns>
        public static bool ExecuteTransformation(string transformationFile, string fileOld, string fileNew)
        {
            try
            {
                //prepare XSL-Transformation
                XslCompiledTransform xslt = new XslCompiledTransform();
                xslt.Load(transformationFile);

                //run the single XSLT transformation
                xslt.Transform(fileOld, fileNew);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Method to run a XSLT transformation.
        /// Needs Documents as strings not as streaming documents.
        /// </summary>
        /// <param name="transformationFile">The XSLT-defintion document</param>
        /// <param name="ele">The XML(old/before/whatever) which needs to be transformed</param>
        /// <remarks>The XML will be overwritten as a reference</remarks>
        /// <returns>Bool wheter the transformation was succesfully or not</returns>
        public static bool ExecuteTransformation(XDocument transformationFile, ref XElement ele)
        {
            try
            {
                //prepare XSL-Transformation
                //convert from XElement to a stream
                XmlReader oldXML = XmlReader.Create(new StringReader(ele.ToString()));
                XmlReader oldXSL = XmlReader.Create(new StringReader(transformationFile.ToString()));

                //create a stream with propert size ...
                StringBuilder sb = new StringBuilder();
                XmlWriter output = XmlWriter.Create(sb);

                //create the XSLT definition
                XslCompiledTransform xslt = new XslCompiledTransform();
                xslt.Load(oldXSL);

                //ao run the single XSLT transformation
                xslt.Transform(oldXML, output);

                //converting back :-/

                string xmlOut = sb.ToString();

                //fetch result ...
                ele = XElement.Parse(xmlOut);

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }


    /// <summary>
    /// Comparer for XNames
    /// </summary>
    internal class XNameComparer : IComparer<XName>
    {
        public int Compare(XName x, XName y)
        {
            if (x == null | y == null)
                return 0;
            // Order according to namespace
            int res = string.Compare(x.Namespace.NamespaceName, y.Namespace.NamespaceName);
            // If namespaces are equal, order according to local name.
            if (res == 0)
                res = string.Compare(x.LocalName, y.LocalName);
            return res;
        }
    }

    /// <summary>
    /// Comparer for XAttributes
    /// </summary>
    internal class XAttributeEqualityComparer : IEqualityComparer<XAttribute>
    {
        public bool Equals(XAttribute x, XAttribute y)
        {
            //NULL Handling
            if (x == null | y == null)
                return false;
            return x.Name == y.Name;
        }

        public int GetHashCode(XAttribute x)
        {
            //NULL Handling
            if (x != null)
                return x.Name.GetHashCode();
            return 0;
        }
    }
}
