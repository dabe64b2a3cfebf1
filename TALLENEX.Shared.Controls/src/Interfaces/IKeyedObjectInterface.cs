/*
 * Exposes a read-only string Key, so implementers need only a getter.
 */
namespace TALLENEX.Shared.Controls.Interfaces
{
    public interface IKeyedObjectInterface
    {
      string Key { get; }
    }
}
