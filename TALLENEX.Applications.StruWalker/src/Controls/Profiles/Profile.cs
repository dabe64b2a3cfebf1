/*
 * Builds and stores the cross-section of a part. The abstract base holds the section's name and
 * its kind, and GetEntityProfile turns the header of a part's NC data into one of the concrete
 * sections. Each concrete class reports its kind through Shape and adds its own dimensions to the
 * stream after the base's.
 */
using System.IO;
using TALLENEX.DSTV;
using TALLENEX.Applications.StruWalker.Controls.LayoutMarking;

namespace TALLENEX.Applications.StruWalker.Controls.Profiles
{
    /// <summary>
    /// The cross-section of a part, as the weld calculations need it.
    /// </summary>
    public abstract class Profile
    {
        /// <summary>
        /// Serialize writes these members as int values, so reordering them or inserting one before
        /// the end changes how saved data is read back.
        /// </summary>
        public enum ShapeEnum
        {
            I,
            U,
            T,
            CHS,
            L,
            RHS
        }

        protected Profile(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }

        public abstract ShapeEnum Shape { get; }

        /// <summary>
        /// Subclasses call this first and then write their own dimensions, so the stream holds the
        /// shape code, then the name, then the subclass's values. A null name is written as an
        /// empty string.
        /// </summary>
        internal virtual void Serialize(BinaryWriter writer)
        {
            writer.Write((int)Shape);
            writer.Write(Name ?? string.Empty);
        }

        /// <summary>
        /// The part's section, read from the header of its NC data; null when the part has none
        /// or its section is of another kind.
        /// </summary>
        public static Profile GetEntityProfile(Entity entity)
        {
            DstvData data = entity.GetDstvDataForEntity();
            if (data == null)
            {
                return null;
            }
            DstvHeader header = data.Header;
            // I, UC and UB headers give an IProfile, Channel gives a UProfile, T gives a TProfile
            // and Tube gives a CHSProfile. Every other header shape gives null, so this method
            // never builds an L or RHS section.
            switch (header.Shape)
            {
                case DstvUtility.Shape.I:
                case DstvUtility.Shape.UC:
                case DstvUtility.Shape.UB:
                    return new IProfile(header.Profile)
                    {
                        Depth = header.ProfileHeight,
                        Width = header.FlangeWidth,
                        WebThickness = header.WebThickness,
                        FlangeThickness = header.FlangeThickness,
                        FilletRadius = header.Radius
                    };
                case DstvUtility.Shape.Channel:
                    return new UProfile(header.Profile)
                    {
                        Depth = header.ProfileHeight,
                        FlangeWidth = header.FlangeWidth,
                        WebThickness = header.WebThickness,
                        FlangeThickness = header.FlangeThickness,
                        FilletRadius = header.Radius
                    };
                case DstvUtility.Shape.T:
                    return new TProfile(header.Profile)
                    {
                        Depth = header.ProfileHeight,
                        FlangeWidth = header.FlangeWidth,
                        WebThickness = header.WebThickness,
                        FlangeThickness = header.FlangeThickness,
                        FilletRadius = header.Radius
                    };
                // The profile height is taken as the tube's outside diameter and halved for the
                // radius, so 168.3 gives 84.15. The web thickness is used as the wall thickness.
                case DstvUtility.Shape.Tube:
                    return new CHSProfile(header.Profile)
                    {
                        OuterRadius = 0.5 * header.ProfileHeight,
                        Thickness = header.WebThickness
                    };
                default:
                    return null;
            }
        }
    }
}
