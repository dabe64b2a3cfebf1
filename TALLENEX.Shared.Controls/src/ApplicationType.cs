namespace TALLENEX.Shared.Controls
{
	/// <summary>
	/// The application type enum type provides information about which TALLENEX StruCAD application is the starting 
	/// point of the process.
	/// </summary>
	public enum ApplicationType
	{
		/// <summary>
		/// The type of application is unknown.
		/// </summary>
		UnknownType = 0,

		/// <summary>
		/// The 'dynamic' application is an application that implies general functionality - i.e. there is no
		/// saved context. A good example is the surface generator, it is used to extract section wires 
		/// from a surface - it is a living process.
		/// </summary>
		Dynamic = 1,

		/// <summary>
		/// The 'model' manager preview application is used when previewing a file containing section, surface 
		/// and profile information.
		/// </summary>
		ModelManagerPreview = 2,
		
        /// <summary>
		/// The section manager application to capture part details and other information from wiev(s).
		/// </summary>
		SectionManager = 3,

		/// <summary>
		/// The document manager application to capture full job details.
		/// </summary>
		DocumentManager = 4,

        /// <summary>
        /// The drawing manager application to create schematic drawings.
        /// </summary>
        DrawingManager = 5,

        /// <summary>
        /// The cam viewer, which is an interactive 3D interface.
        /// </summary>
        Cad3DApplication = 6,

        /// <summary>
        /// The data viewer, which is the 2D companion to the Cad3DApplication.
        /// </summary>
        Cad2DApplication = 7,

        /// <summary>
        /// The struwalker, which is the 3D assembly instructions viewer.
        /// </summary>
        StruWalkerApplication = 8,

        /// <summary>
        /// Application kinds are identified by their number, so new kinds must take new values and
        /// never reuse an existing one.
        /// </summary>
        PrintPreview = 9,

        MatListRTF = 10,

        MatListText = 11
	}
}
