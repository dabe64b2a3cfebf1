using System;

namespace StruMIS.BIMReview.Interop.IFC
{
    /// <summary>
    /// Base of every entity read from a STEP file.
    /// </summary>
    public abstract class StepEntity
    {
        /// <summary>
        /// The instance number of the entity in its file (#n).
        /// </summary>
        public int Number { get; set; }
    }

    /// <summary>
    /// Marks the property that receives the attribute at the given position of an entity
    /// instance, counted over the whole supertype chain from 0.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public sealed class StepParameterAttribute : Attribute
    {
        public StepParameterAttribute(int index)
        {
            Index = index;
        }

        public int Index { get; private set; }
    }
}
