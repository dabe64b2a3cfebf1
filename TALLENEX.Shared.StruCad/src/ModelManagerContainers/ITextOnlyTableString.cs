using System;

namespace TALLENEX.Shared.StruCad.ModelManagerContainers
{
    /// <summary>
	/// Simple interface to return a DataTable containing anything other than a value type like a bit,int,float etc. 
	/// This is for string fields and fixed length char/binary arrays.
	/// </summary>
	public interface ITextOnlyTableString
	{
        /// <summary>
        /// Gets or sets the text.
        /// </summary>
        /// <value>
        /// The text.
        /// </value>
		String Text { get; set; }		
	}
}
