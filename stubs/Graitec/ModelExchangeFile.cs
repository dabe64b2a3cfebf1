// Stand-in for the Graitec model exchange library: GraitecImport opens a model exchange file
// (.gtcx, .smlx) through it. The library is not available here, so Open refuses every file.
using System;

namespace GraitecModelExchange
{
    public sealed class ModelExchangeFile : IDisposable
    {
        private ModelExchangeFile()
        {
        }

        /// <summary>Always refuses: model exchange files can't be read without Graitec's library.</summary>
        public static ModelExchangeFile Open(string fileName)
        {
            throw new NotSupportedException("The Graitec model exchange file \"" + fileName + "\" can't be opened: the Graitec model exchange library is not available in this build");
        }

        public void Dispose()
        {
        }
    }
}
