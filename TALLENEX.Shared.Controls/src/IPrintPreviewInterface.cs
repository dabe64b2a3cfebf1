/*
 * Extends the application interface with showing a given UltraPrintDocument in a print preview.
 */
using Infragistics.Win.Printing;

namespace TALLENEX.Shared.Controls
{
	public interface IPrintPreviewInterface : IApplicationInterface
	{
		void ShowPrintPreview(UltraPrintDocument printDocument);
	}
}
