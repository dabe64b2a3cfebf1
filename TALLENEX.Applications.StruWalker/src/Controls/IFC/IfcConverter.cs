using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using StruMIS.BIMReview.Interop.IFC;
using System.ComponentModel;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Applications.StruWalker.Controls.IFC
{
    /// <summary>
    /// This is an abstract class that implements the common aspects of all IFC conversion classes. All IFC conversion classes should inherit from this one.
    /// </summary>
    public abstract class IfcConverter
    {
        protected StruWalkerModel mModel;               // assign a StruWalkerModel model to this converter

        protected double mLengthFactor;                 // factor for converting IFC length measure to StruWalker default length (mm)
        protected double mAreaFactor;                   // factor for converting IFC area measure to StruWalker default area (mm^2)
        protected double mVolumeFactor;                 // factor for converting IFC volume measure to StruWalker default volume (mm^3)
        protected double mPlaneAngleFactor;             // factor for converting IFC plane angle measure to StruWalker default plane angle (degree)
        protected double mMassFactor;                   // factor for converting IFC mass measure to StruWalker default mass (kg)

        protected string mRepresentationType;           // to store information about what representation type is used by an element
        protected string mProfileDefName;               // to store information about what profile definition name is used by an element

        protected List<string> mMessages;               // a list to store conversion messages such as no lengthUnit in file

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">The model that this converter will fill.</param>
        public IfcConverter(StruWalkerModel model)
        {
            mModel = model;

            mLengthFactor = 1d;
            mAreaFactor = 1d;
            mVolumeFactor = 1d;         
            mPlaneAngleFactor = 1d;
            mMassFactor = 1d;

            mRepresentationType = string.Empty;
            mProfileDefName = string.Empty;

            mMessages = new List<string>();
        }

        /// <summary>
        /// A progress event that can be subscribed to so that progress can be monitored on a long conversion.
        /// </summary>
        public abstract event ProgressChangedEventHandler ProgressEvent;

        /// <summary>
        /// The main conversion method. 
        /// </summary>
        /// <param name="entityList">The entity list of parsed IFC data obtained from the reader.</param>
        /// <param name="elementCount">The number of elements in the IFC file to be converted.</param>
        public abstract void ConvertIfcList(List<StepEntity> entityList, ref int elementCount);

        /// <summary>
        /// Decodes an IFC GlobalId, 22 characters of 6 bits each from the alphabet
        /// 0-9, A-Z, a-z, _ and $, into the GUID it compresses. The first two characters give the
        /// first byte and each following group of four gives three bytes.
        /// </summary>
        /// <param name="globalId">The IfcGloballyUniqueId value.</param>
        protected Guid ToGuid(string globalId)
        {
            const string digits = "0123456789ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz_$";
            if (globalId == null || globalId.Length != 22)
                throw new FormatException(string.Format("\"{0}\" is not an IFC GlobalId", globalId));
            byte[] bytes = new byte[16];
            for (int group = 0; group < 6; group++)
            {
                int start = group == 0 ? 0 : 4 * group - 2;
                int length = group == 0 ? 2 : 4;
                int value = 0;
                for (int i = start; i < start + length; i++)
                {
                    int digit = digits.IndexOf(globalId[i]);
                    if (digit < 0)
                        throw new FormatException(string.Format("\"{0}\" is not an IFC GlobalId", globalId));
                    value = value * 64 + digit;
                }
                if (group == 0)
                    bytes[0] = (byte)value;
                else
                {
                    bytes[3 * group - 2] = (byte)(value >> 16);
                    bytes[3 * group - 1] = (byte)(value >> 8);
                    bytes[3 * group] = (byte)value;
                }
            }
            // The bytes run in the order of the GUID's text form, so the first three fields are
            // read big-endian.
            return new Guid((bytes[0] << 24) | (bytes[1] << 16) | (bytes[2] << 8) | bytes[3],
                (short)((bytes[4] << 8) | bytes[5]), (short)((bytes[6] << 8) | bytes[7]),
                bytes[8], bytes[9], bytes[10], bytes[11], bytes[12], bytes[13], bytes[14], bytes[15]);
        }

        /// <summary>
        /// The colour of an element that no style colours, chosen by its IFC type name with the
        /// importers' default solid colours: plates, bolts, welds, cleats and members; anything
        /// else is light grey.
        /// </summary>
        /// <param name="typeName">The name of the element's IFC type, e.g. "IfcBeam".</param>
        protected Color ColorByType(string typeName)
        {
            switch (typeName)
            {
                case "IfcPlate":
                case "IfcPlateStandardCase":
                    return BaseImport.PlateColor;
                case "IfcMechanicalFastener":
                    return BaseImport.BoltColor;
                case "IfcFastener":
                    return BaseImport.WeldColor;
                case "IfcDiscreteAccessory":
                    return BaseImport.CleatColor;
                case "IfcBeam":
                case "IfcBeamStandardCase":
                case "IfcColumn":
                case "IfcColumnStandardCase":
                case "IfcMember":
                case "IfcMemberStandardCase":
                    return BaseImport.MemberColor;
            }
            return Color.LightGray;
        }
    }
}
