using System.Collections.Generic;

namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
    /// Represents a curved object, typically a rebar.
    /// </summary>
    public interface IReadOnlyCurve : IReadOnlyMember
    {
        /// <summary>
        /// Gets the type of the curve.
        /// </summary>
        /// <value>
        /// The type of the curve.
        /// </value>
        int CurveType { get; }

        /// <summary>
        /// The list of curve points.
        /// </summary>
        IList<CurvePoint> Points { get; }
    }
}
