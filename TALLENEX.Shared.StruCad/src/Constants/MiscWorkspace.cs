namespace TALLENEX.Shared.StruCad.Constants
{
    /// <summary>
    /// Sizes and characters of the binary and text files of a model workspace. The sizes are in
    /// bytes; PositionSize is the number of coordinates in a stored position.
    /// </summary>
    public static class MiscWorkspace
    {
        public const int SizeOfChar = 1;
        public const int SizeOfShort = 2;
        public const int SizeOfInt = 4;
        public const int SizeOfFloat = 4;
        public const int SizeOfDouble = 8;
        public const int PositionSize = 3;

        public const char SpaceCharacter = ' ';
        public const char AsteriskCharacter = '*';

        public const int MaxModelNameLength = 30;
    }

    public static class MiscStruCad
    {
        public const string DefaultLanguagePrefix = "ENG";
    }
}
