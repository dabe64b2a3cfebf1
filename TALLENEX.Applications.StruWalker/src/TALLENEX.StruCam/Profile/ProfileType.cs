namespace TALLENEX.StruCam.Profile
{
    /// <summary>
    /// The kind of outline a loop was made for.
    /// </summary>
    public enum ProfileType
    {
        Maxi,
        Profile_Rectangular
    }
}
