/*
 * Four-way classification: unknown (the zero default), outside, inside, or on the boundary.
 */
namespace TALLENEX.Shared.Geometry.Boolean2D
{
    enum Status
    {
        Unknown = 0,
        Outside = 1,
        Inside = 2,
        Boundary = 3
    }
}
