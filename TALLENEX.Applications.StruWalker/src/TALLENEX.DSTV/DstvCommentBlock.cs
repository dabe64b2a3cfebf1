using System;
using System.Collections.Generic;

namespace TALLENEX.DSTV
{
    /// <summary>
    /// A group of items of the NC data that belong together, written as comment lines before
    /// them so that a later reader can tell where they came from.
    /// </summary>
    public class DstvCommentBlock
    {
        public enum BlockType
        {
            General,
            LayoutMarking
        }

        public BlockType TypeOfBlock { get; set; }
        public DstvCommentBlockData BlockData { get; set; }
        public List<object> ItemsInBlock { get; private set; } = new List<object>();
    }

    /// <summary>
    /// What a comment block says about its items.
    /// </summary>
    public abstract class DstvCommentBlockData
    {
        /// <summary>
        /// The text of the comment line.
        /// </summary>
        public abstract string ToCommentText();
    }

    /// <summary>
    /// Layout marks of one secondary part on a main part.
    /// </summary>
    public class DstvCommentLayoutMarkingData : DstvCommentBlockData
    {
        public DstvCommentLayoutMarkingData(Guid mainPartGuid, Guid secondaryPartGuid)
        {
            MainPartGuid = mainPartGuid;
            SecondaryPartGuid = secondaryPartGuid;
        }

        public Guid MainPartGuid { get; private set; }
        public Guid SecondaryPartGuid { get; private set; }

        public override string ToCommentText()
        {
            return "LayoutMarking " + MainPartGuid.ToString("D") + " " + SecondaryPartGuid.ToString("D");
        }
    }
}
