namespace StruMacFile
{
    /// <summary>
    /// One record of a connection file, named by its keyword.
    /// </summary>
    public interface IStruCntRecord
    {
        string KeyWord { get; }
    }

    /// <summary>
    /// Base of the connection file records. A record is present unless the file says otherwise.
    /// </summary>
    public class StruCntRecord : IStruCntRecord
    {
        public StruCntRecord()
        {
            Present = true;
        }

        public string KeyWord { get; internal set; }

        public bool Present { get; set; }
    }
}
