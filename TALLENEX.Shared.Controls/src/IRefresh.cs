/*
 * Contract with two parameterless refresh operations, one for lookups and one for a combo context.
 */
using System.Windows.Forms;

namespace TALLENEX.Shared.Controls
{
	public interface IRefresh
	{
		void RefreshLookups();
		void LaunchRefreshComboContext();
	}
}
