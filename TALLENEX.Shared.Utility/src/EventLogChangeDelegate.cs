/*
 * Callback signature that receives only the new log name and returns nothing.
 */
namespace TALLENEX.Shared.Utility
{
    public delegate void EventLogChangeDelegate(string newLogName);
} // namespace TALLENEX.Shared.Utility
