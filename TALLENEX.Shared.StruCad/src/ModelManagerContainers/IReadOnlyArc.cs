namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents an arc.
    /// </summary>
    public interface IReadOnlyArc : IReadOnlyEntity
    {
        /// <summary>
        /// The arc centre point.
        /// </summary>
        double[] CentrePoint { get; }

        /// <summary>
        /// The arc radius.
        /// </summary>
        double Radius { get; }

        /// <summary>
        /// The start angle of the arc.
        /// </summary>
        double StartAngle { get; }

        /// <summary>
        /// The end angle of the arc.
        /// </summary>
        double EndAngle { get; }

        /// <summary>
        /// The number of vectors used to draw the arc.
        /// </summary>
        int Vectors { get; }
    }
}
