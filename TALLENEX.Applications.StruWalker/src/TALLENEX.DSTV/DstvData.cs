using System.Collections.Generic;

namespace TALLENEX.DSTV
{
    /// <summary>
    /// The NC data of one piece: its header, outer and inner contours, holes, marking lines and
    /// comment blocks.
    /// </summary>
    public class DstvData
    {
        public DstvHeader Header { get; set; } = new DstvHeader();
        public List<DstvContour> ExternalContours { get; private set; } = new List<DstvContour>();
        public List<DstvContour> InternalContours { get; private set; } = new List<DstvContour>();
        public List<DstvHole> Holes { get; private set; } = new List<DstvHole>();
        public List<DstvScribeContour> MarkContours { get; private set; } = new List<DstvScribeContour>();
        public List<DstvCommentBlock> CommentBlocks { get; private set; } = new List<DstvCommentBlock>();

        /// <summary>
        /// The bend lines (KA block), each as the text of its line.
        /// </summary>
        public List<string> BendLines { get; private set; } = new List<string>();

        public bool HasBendLines
        {
            get { return BendLines.Count > 0; }
        }
    }
}
