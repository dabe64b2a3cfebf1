// Stand-in for Bentley's ISM (Integrated Structural Modeling) library, through which ISMImport opens
// an ISM repository (.ism.dgn). The library is not available here: Open refuses every file.
using System;

namespace Bentley.Ism
{
    public sealed class IsmRepository : IDisposable
    {
        private IsmRepository()
        {
        }

        /// <summary>Always refuses: ISM repositories can't be opened without Bentley's library.</summary>
        public static IsmRepository Open(string fileName)
        {
            throw Unavailable.Library("The ISM repository \"" + fileName + "\" can't be opened");
        }

        public void Dispose()
        {
        }
    }
}
