namespace TALLENEX.Shared.StruCad.GenericContainers
{
    /// <summary>
    /// A file held in memory: its name and its contents.
    /// </summary>
    public class ACFileAttribute
    {
        public string FileName { get; set; }
        public byte[] Data { get; set; }
    }
}
