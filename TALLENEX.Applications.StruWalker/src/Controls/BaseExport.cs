/*
 * Base for exporters; the default ExportDocument does nothing and returns false.
 */
namespace TALLENEX.Applications.StruWalker.Controls
{
	public abstract class BaseExport
	{
		public BaseExport()
		{
		}

		public virtual bool ExportDocument()
		{
			return false;
		}
	}
}
