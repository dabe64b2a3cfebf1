/*
 * Supplies host services to the Teigha drawing engine: a password request succeeds with an empty
 * password, and the product name is fixed.
 */
using Teigha.TD;

namespace TALLENEX.Applications.StruWalker.Controls
{
    internal sealed class BIMReviewHostAppServices : ExHostAppServices
    {
        public override bool getPassword(string dwgName, bool isXref, ref string password)
        {
            password = string.Empty;
            return true;
        }

        public override string product()
        {
            return string.Format("BIMReview evolution");
        }
    }
}
