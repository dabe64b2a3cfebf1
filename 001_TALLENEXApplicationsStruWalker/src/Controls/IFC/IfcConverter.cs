using System.Collections.Generic;
using System.Linq;
using StruMIS.BIMReview.Interop.IFC;
using System.ComponentModel;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.ModelObjects;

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
    }
}
