/*
 * Turns the DSTV NC data of one piece into an XmlDocument. The data comes either from reading a
 * file through the DSTV reader or from a DstvData handed in directly. CreateDSTVXML reads mData,
 * so one of the two loaders must run first. Each call to CreateDSTVXML replaces XML with a new
 * document. Header values go on as attributes of a single workpiece root. Then outer contours,
 * inner contours, holes and, optionally, marks are appended in that order, using shared helpers
 * that format numbers the same way in every culture.
 */
using System.Globalization;
using System.Xml;
using TALLENEX.DSTV;
using TALLENEX.StruCam;

namespace DSTVXML
{
    /// <summary>
    /// Writes the NC data of one piece as an XML document: a workpiece element holding the
    /// header values as attributes and the contours, holes and marking lines as children.
    /// </summary>
    public class DSTVXML
    {
        /// <summary>
        /// Set only by LoadFile or LoadDstvData; a later load replaces an earlier one.
        /// </summary>
        private DstvData mData;

        /// <summary>
        /// The document made by CreateDSTVXML; null before.
        /// </summary>
        public XmlDocument XML { get; private set; }

        public void LoadFile(string fileName)
        {
            var reader = new TALLENEX.DstvReader.Reader();
            reader.Read(fileName);
            // ProcessAsDstvFile runs on the same reader instance after Read, so the file must
            // already be read at this point.
            mData = reader.ProcessAsDstvFile();
        }

        public void LoadDstvData(DstvData data)
        {
            mData = data;
        }

        /// <summary>
        /// Builds XML from the loaded data. The marking lines are written only when
        /// includeMarks is set.
        /// </summary>
        public void CreateDSTVXML(bool includeMarks)
        {
            // The private helpers below create their elements through XML, so they must only run
            // after this line has made the new document.
            XML = new XmlDocument();
            XmlElement workpiece = XML.CreateElement("workpiece");
            XML.AppendChild(workpiece);

            DstvHeader header = mData.Header;
            SetAttribute(workpiece, "order", header.Order);
            SetAttribute(workpiece, "drawing", header.Drawing);
            SetAttribute(workpiece, "phase", header.Phase);
            SetAttribute(workpiece, "piece", header.Piece);
            SetAttribute(workpiece, "grade", header.SteelQuality);
            // Quantity is turned into text here with the invariant culture rather than through the
            // double overload.
            SetAttribute(workpiece, "count", header.Quantity.ToString(CultureInfo.InvariantCulture));
            SetAttribute(workpiece, "profile", header.Profile);
            SetAttribute(workpiece, "code", header.ProfileCode);
            SetAttribute(workpiece, "length", header.Length);
            SetAttribute(workpiece, "height", header.ProfileHeight);
            SetAttribute(workpiece, "width", header.FlangeWidth);
            SetAttribute(workpiece, "flange-thickness", header.FlangeThickness);
            SetAttribute(workpiece, "web-thickness", header.WebThickness);
            SetAttribute(workpiece, "radius", header.Radius);

            // All outer contours come before all inner ones, so the order of children follows
            // these loops rather than any grouping by face.
            foreach (DstvContour contour in mData.ExternalContours)
            {
                workpiece.AppendChild(ContourElement(contour, "outer"));
            }
            foreach (DstvContour contour in mData.InternalContours)
            {
                workpiece.AppendChild(ContourElement(contour, "inner"));
            }

            foreach (DstvHole hole in mData.Holes)
            {
                XmlElement holeElement = XML.CreateElement("hole");
                SetAttribute(holeElement, "face", FaceLetters.ToLetter(hole.Face).ToString());
                SetAttribute(holeElement, "x", hole.X);
                SetAttribute(holeElement, "y", hole.Y);
                SetAttribute(holeElement, "diameter", hole.Diameter);
                SetAttribute(holeElement, "depth", hole.Depth);
                // Only slots get the three extra attributes. SlotWidth is written as slot-length
                // and SlotHeight as slot-width.
                if (hole.IsASlot)
                {
                    SetAttribute(holeElement, "slot-length", hole.SlotWidth);
                    SetAttribute(holeElement, "slot-width", hole.SlotHeight);
                    SetAttribute(holeElement, "angle", hole.Angle);
                }
                workpiece.AppendChild(holeElement);
            }

            if (includeMarks)
            {
                foreach (DstvScribeContour mark in mData.MarkContours)
                {
                    XmlElement markElement = XML.CreateElement("mark");
                    SetAttribute(markElement, "face", FaceLetters.ToLetter(mark.Face).ToString());
                    SetAttribute(markElement, "type", mark.TypeOfMark.ToString());
                    foreach (DstvScribePoint point in mark.MarkPoint)
                    {
                        markElement.AppendChild(PointElement(point.X, point.Y, point.Radius));
                    }
                    workpiece.AppendChild(markElement);
                }
            }
        }

        /// <summary>
        /// Builds one contour element with its face letter and the given type, plus one point child
        /// for each contour point in list order. The caller appends it.
        /// </summary>
        private XmlElement ContourElement(DstvContour contour, string type)
        {
            XmlElement element = XML.CreateElement("contour");
            SetAttribute(element, "face", FaceLetters.ToLetter(contour.Face).ToString());
            SetAttribute(element, "type", type);
            foreach (DstvContourPoint point in contour.ContourPoints)
            {
                element.AppendChild(PointElement(point.X, point.Y, point.Radius));
            }
            return element;
        }

        private XmlElement PointElement(double x, double y, double radius)
        {
            XmlElement element = XML.CreateElement("point");
            SetAttribute(element, "x", x);
            SetAttribute(element, "y", y);
            SetAttribute(element, "r", radius);
            return element;
        }

        private void SetAttribute(XmlElement element, string name, string value)
        {
            // A null string becomes an empty attribute, so every attribute written through this
            // overload is present even without a value.
            element.SetAttribute(name, value ?? string.Empty);
        }

        private void SetAttribute(XmlElement element, string name, double value)
        {
            // Keeps up to three decimals, drops trailing zeros and always uses a point: 3.14159
            // gives "3.142", 12.50 gives "12.5", 100.0 gives "100" and 0.0004 gives "0".
            element.SetAttribute(name, value.ToString("0.###", CultureInfo.InvariantCulture));
        }
    }
}
