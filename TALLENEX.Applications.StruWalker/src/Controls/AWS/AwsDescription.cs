/*
 * Builds the XML welding file for an automatic welding line from plain data objects. Callers fill
 * a Description with the main part, its connections with their weld lines, and the child parts,
 * then call SaveToFile. SaveToFile builds the whole XmlDocument through ToXml and writes it to
 * disk. ToXml writes the main part first, then every connection, then every child part;
 * WeldlineElement builds each weld line. AwsXml formats numbers with the invariant culture and
 * copies NC documents into the output, so the file does not depend on the machine's locale.
 * Optional objects left null are left out, and most null strings become empty attributes.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;

namespace TALLENEX.Applications.StruWalker.Controls.AWS
{
    /// <summary>
    /// Written into the file by name through ToString, so renaming a member changes the output; the
    /// order of members does not matter to the file.
    /// </summary>
    public enum WeldContour
    {
        None,
        Flush,
        Convex,
        Concave
    }

    /// <summary>
    /// Also written by name, as the Finish attribute, so member names are part of the file format.
    /// </summary>
    public enum WeldFinish
    {
        None,
        Chip,
        Grind,
        Hammer,
        Machine,
        Roll,
        Unspecified,
        SmoothTransition
    }

    /// <summary>
    /// The weld types of the welding file; the names are those of the model's weld types.
    /// </summary>
    public enum WeldType
    {
        /// <summary>
        /// Written by name as the Type attribute, so these names must stay spelled as the welding
        /// file expects.
        /// </summary>
        Undefined,
        Fillet,
        Edge,
        SquareGroove,
        VGroove,
        VGrooveWithBroadRootFace,
        SteepFlankedVGroove,
        UGroove,
        FlareVGroove,
        BevelGroove,
        BevelGrooveWithBroadRootFace,
        SteepFlankedBevelGroove,
        JGroove,
        FlareBevelGroove,
        FlangeEdge,
        FlangeCorner,
        Backing,
        MeltThrough,
        Plug,
        Slot,
        Spot,
        Seam,
        Surfacing,
        Fold,
        Inclined,
        PartialPenetrationBevelGroovePlusFillet,
        PartialPenetrationSquareGroovePlusFillet
    }

    /// <summary>
    /// A frame: its origin and its X and Y axes. Z is their cross product.
    /// </summary>
    public class LocalAxis
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }
        public double Xx { get; set; }
        public double Xy { get; set; }
        public double Xz { get; set; }
        public double Yx { get; set; }
        public double Yy { get; set; }
        public double Yz { get; set; }

        /// <summary>
        /// Writes the nine values as attributes of an element with the given name. The same shape
        /// serves the object spaces of the main part, of connections and of weld lines. Each value
        /// is rounded by AwsXml.SetAttribute, so an axis component of 0.70710678 is written as
        /// "0.707".
        /// </summary>
        internal XmlElement ToXml(XmlDocument document, string name)
        {
            XmlElement element = document.CreateElement(name);
            AwsXml.SetAttribute(element, "X", X);
            AwsXml.SetAttribute(element, "Y", Y);
            AwsXml.SetAttribute(element, "Z", Z);
            AwsXml.SetAttribute(element, "Xx", Xx);
            AwsXml.SetAttribute(element, "Xy", Xy);
            AwsXml.SetAttribute(element, "Xz", Xz);
            AwsXml.SetAttribute(element, "Yx", Yx);
            AwsXml.SetAttribute(element, "Yy", Yy);
            AwsXml.SetAttribute(element, "Yz", Yz);
            return element;
        }
    }

    /// <summary>
    /// Written only as the ApproachVector element of a weld line, with attributes vX, vY and vZ.
    /// </summary>
    public class Vector
    {
        public double vX { get; set; }
        public double vY { get; set; }
        public double vZ { get; set; }
    }

    /// <summary>
    /// Written inside the WeldPoints element; ArcPoint goes out as lowercase "true" or "false", not
    /// as bool.ToString's "True".
    /// </summary>
    public class Point
    {
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        /// <summary>
        /// Set on the points of an arc, and on the point where a straight stretch runs into one.
        /// </summary>
        public bool ArcPoint { get; set; }
    }

    /// <summary>
    /// Length and Pitch are written whether or not StitchWeld is set; a null Standard becomes an
    /// empty attribute.
    /// </summary>
    public class WeldProperties
    {
        public WeldType Type { get; set; }
        public WeldContour Contour { get; set; }
        public WeldFinish Finish { get; set; }
        public double Size { get; set; }
        public double EffectiveThroat { get; set; }
        public double RootFace { get; set; }
        public double RootOpening { get; set; }
        public bool StitchWeld { get; set; }
        public double Length { get; set; }
        public double Pitch { get; set; }
        public string Standard { get; set; }
    }

    /// <summary>
    /// One continuous run of weld on a connection.
    /// </summary>
    public class Weldline
    {
        public string ID { get; set; }
        public WeldProperties WeldProperties { get; set; }
        public LocalAxis ObjectSpace { get; set; }
        public Vector ApproachVector { get; set; }
        /// <summary>
        /// Get-only and created with the object, so never null; points are written in list order,
        /// and the WeldPoints element appears even when the list is empty.
        /// </summary>
        public List<Point> WeldPoints { get; } = new List<Point>();

        /// <summary>
        /// The parts that must be welded before this line.
        /// </summary>
        public List<string> WeldDependency { get; } = new List<string>();
    }

    /// <summary>
    /// A secondary part welded to the main part: where it sits and the weld lines that join it.
    /// </summary>
    public class DescriptionConnection
    {
        /// <summary>
        /// The child part id and NC file name can only be set here, as both setters are private.
        /// </summary>
        public DescriptionConnection(string childPartId, string ncFile)
        {
            ChildPartID = childPartId;
            NCFile = ncFile;
        }

        public string ChildPartID { get; private set; }
        public string NCFile { get; private set; }
        public LocalAxis ObjectSpace { get; set; }
        public List<Weldline> WeldLines { get; } = new List<Weldline>();

        /// <summary>
        /// The parts that must be fitted before this one.
        /// </summary>
        public List<string> ChildDependency { get; set; } = new List<string>();
    }

    public class DescriptionMainPart
    {
        /// <summary>
        /// Get-only and created with the main part, so ToXml writes it without a null check, unlike
        /// the optional object spaces of connections and weld lines.
        /// </summary>
        public LocalAxis ObjectSpace { get; } = new LocalAxis();
        /// <summary>
        /// May be null; NCElement then writes an empty NC element.
        /// </summary>
        public XmlDocument NC { get; set; }
    }

    public class DescriptionChildPart
    {
        public string ID { get; set; }
        public XmlDocument NC { get; set; }
    }

    /// <summary>
    /// The welding file of one assembly for an automatic welding line: the main part's NC data,
    /// each connection with its weld lines, and the NC data of the secondary parts.
    /// </summary>
    public class Description
    {
        /// <summary>
        /// The int goes through the double overload of AwsXml.SetAttribute; a whole number has no
        /// decimals under "0.###", so version 3 is written as "3".
        /// </summary>
        public int AWS_XML_Version { get; set; }
        public int AWS_MRP_Version { get; set; }
        public string Customer { get; set; }
        public string Project { get; set; }
        public string Fase { get; set; }
        public string Drawing { get; set; }
        public string ID { get; set; }
        public DescriptionMainPart MainPart { get; } = new DescriptionMainPart();
        public List<DescriptionConnection> Connections { get; } = new List<DescriptionConnection>();
        public List<DescriptionChildPart> ChildParts { get; } = new List<DescriptionChildPart>();

        /// <summary>
        /// Writes the file. On failure the exception is handed back and false returned.
        /// </summary>
        public bool SaveToFile(string fileName, out Exception exception)
        {
            // Reset first so the caller sees null whenever the method returns true.
            exception = null;
            try
            {
                // The document is built completely before Save, so an exception while building or
                // while writing is caught alike; the caller must check the return value, since
                // nothing is thrown.
                ToXml().Save(fileName);
                return true;
            }
            catch (Exception e)
            {
                exception = e;
                return false;
            }
        }

        private XmlDocument ToXml()
        {
            var document = new XmlDocument();
            // Declares UTF-8 encoding in the XML prolog.
            document.AppendChild(document.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = document.CreateElement("Description");
            document.AppendChild(root);
            AwsXml.SetAttribute(root, "AWS_XML_Version", AWS_XML_Version);
            AwsXml.SetAttribute(root, "AWS_MRP_Version", AWS_MRP_Version);
            // Null header strings become empty attributes, so these attributes are always present.
            root.SetAttribute("Customer", Customer ?? string.Empty);
            root.SetAttribute("Project", Project ?? string.Empty);
            root.SetAttribute("Fase", Fase ?? string.Empty);
            root.SetAttribute("Drawing", Drawing ?? string.Empty);
            root.SetAttribute("ID", ID ?? string.Empty);

            XmlElement mainPart = document.CreateElement("MainPart");
            // The main part holds its object space first, then its NC data.
            mainPart.AppendChild(MainPart.ObjectSpace.ToXml(document, "ObjectSpace"));
            mainPart.AppendChild(AwsXml.NCElement(document, MainPart.NC));
            root.AppendChild(mainPart);

            foreach (DescriptionConnection connection in Connections)
            {
                XmlElement connectionElement = document.CreateElement("Connection");
                connectionElement.SetAttribute("ChildPartID", connection.ChildPartID);
                connectionElement.SetAttribute("NCFile", connection.NCFile ?? string.Empty);
                // A connection without an object space gets no ObjectSpace element at all.
                if (connection.ObjectSpace != null)
                {
                    connectionElement.AppendChild(connection.ObjectSpace.ToXml(document, "ObjectSpace"));
                }
                // Child dependencies are written before the weld lines, one element per part id
                // with the id as its text.
                foreach (string dependency in connection.ChildDependency ?? new List<string>())
                {
                    XmlElement dependencyElement = document.CreateElement("ChildDependency");
                    dependencyElement.InnerText = dependency;
                    connectionElement.AppendChild(dependencyElement);
                }
                foreach (Weldline weldLine in connection.WeldLines)
                {
                    connectionElement.AppendChild(WeldlineElement(document, weldLine));
                }
                root.AppendChild(connectionElement);
            }

            // Child parts follow all connections, each with its id and a copy of its NC document.
            foreach (DescriptionChildPart childPart in ChildParts)
            {
                XmlElement childElement = document.CreateElement("ChildPart");
                childElement.SetAttribute("ID", childPart.ID ?? string.Empty);
                childElement.AppendChild(AwsXml.NCElement(document, childPart.NC));
                root.AppendChild(childElement);
            }
            return document;
        }

        private static XmlElement WeldlineElement(XmlDocument document, Weldline weldLine)
        {
            XmlElement element = document.CreateElement("Weldline");
            element.SetAttribute("ID", weldLine.ID ?? string.Empty);

            WeldProperties properties = weldLine.WeldProperties;
            // Weld properties are optional; a weld line without them has no WeldProperties
            // element.
            if (properties != null)
            {
                XmlElement propertiesElement = document.CreateElement("WeldProperties");
                // Enum values are written as their names, for example WeldType.VGroove as
                // "VGroove".
                propertiesElement.SetAttribute("Type", properties.Type.ToString());
                propertiesElement.SetAttribute("Contour", properties.Contour.ToString());
                propertiesElement.SetAttribute("Finish", properties.Finish.ToString());
                AwsXml.SetAttribute(propertiesElement, "Size", properties.Size);
                AwsXml.SetAttribute(propertiesElement, "EffectiveThroat", properties.EffectiveThroat);
                AwsXml.SetAttribute(propertiesElement, "RootFace", properties.RootFace);
                AwsXml.SetAttribute(propertiesElement, "RootOpening", properties.RootOpening);
                propertiesElement.SetAttribute("StitchWeld", properties.StitchWeld ? "true" : "false");
                AwsXml.SetAttribute(propertiesElement, "Length", properties.Length);
                AwsXml.SetAttribute(propertiesElement, "Pitch", properties.Pitch);
                propertiesElement.SetAttribute("Standard", properties.Standard ?? string.Empty);
                element.AppendChild(propertiesElement);
            }
            if (weldLine.ObjectSpace != null)
            {
                element.AppendChild(weldLine.ObjectSpace.ToXml(document, "ObjectSpace"));
            }
            // The approach vector is optional and left out when null.
            if (weldLine.ApproachVector != null)
            {
                XmlElement approach = document.CreateElement("ApproachVector");
                AwsXml.SetAttribute(approach, "vX", weldLine.ApproachVector.vX);
                AwsXml.SetAttribute(approach, "vY", weldLine.ApproachVector.vY);
                AwsXml.SetAttribute(approach, "vZ", weldLine.ApproachVector.vZ);
                element.AppendChild(approach);
            }
            // The container is always written, even for a weld line with no points.
            XmlElement points = document.CreateElement("WeldPoints");
            foreach (Point point in weldLine.WeldPoints)
            {
                XmlElement pointElement = document.CreateElement("Point");
                AwsXml.SetAttribute(pointElement, "X", point.X);
                AwsXml.SetAttribute(pointElement, "Y", point.Y);
                AwsXml.SetAttribute(pointElement, "Z", point.Z);
                pointElement.SetAttribute("ArcPoint", point.ArcPoint ? "true" : "false");
                points.AppendChild(pointElement);
            }
            element.AppendChild(points);
            foreach (string dependency in weldLine.WeldDependency)
            {
                XmlElement dependencyElement = document.CreateElement("WeldDependency");
                dependencyElement.InnerText = dependency;
                element.AppendChild(dependencyElement);
            }
            return element;
        }
    }

    internal static class AwsXml
    {
        internal static void SetAttribute(XmlElement element, string name, double value)
        {
            // "0.###" keeps at most three decimals and drops trailing zeros, with a dot as
            // separator in every locale: 12.3456 becomes "12.346" and 5.0 becomes "5".
            element.SetAttribute(name, value.ToString("0.###", CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// An NC element holding a copy of the NC document's root, empty when there is none.
        /// </summary>
        internal static XmlElement NCElement(XmlDocument document, XmlDocument nc)
        {
            XmlElement element = document.CreateElement("NC");
            if (nc != null && nc.DocumentElement != null)
            {
                // The root is imported deeply into the output document, because a node from
                // another XmlDocument cannot be appended directly; the source NC document is left
                // as it was.
                element.AppendChild(document.ImportNode(nc.DocumentElement, true));
            }
            return element;
        }
    }
}
