namespace TALLENEX.Shared.Utility
{
    /// <summary>
    /// Two values kept together. A value type, so an unset pair holds two default values rather
    /// than being null.
    /// </summary>
    public struct Pair<T1, T2>
    {
        public T1 First;
        public T2 Second;

        public Pair(T1 first, T2 second)
        {
            First = first;
            Second = second;
        }
    }
}
