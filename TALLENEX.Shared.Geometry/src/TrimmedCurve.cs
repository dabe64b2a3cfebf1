/*
 * A bounded 3D curve segment with its ends, midpoint and length, distance and direction at given
 * positions, and sub-segments or transformed copies returned as new curves.
 */
namespace TALLENEX.Shared.Geometry
{
    public interface TrimmedCurve
    {
        Vector3 StartPoint { get; } 
        Vector3 EndPoint { get; } 
        Vector3 MidPoint { get; } 
        double Length { get; } 
        double DistanceFromStart(Vector3 position);
        Vector3 GetDirection(Vector3 position);
        TrimmedCurve GetTrimmedCurve(Vector3 startPosition, Vector3 endPosition);

        TrimmedCurve GetTransformedCopy(Matrix4 transform);
    }
}
