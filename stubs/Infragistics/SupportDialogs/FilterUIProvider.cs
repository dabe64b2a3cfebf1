// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.SupportDialogs.FilterUIProvider):
// the provider of a grid's column filter drop downs. The stand-in grid filters through its own filter row, so the
// provider is a marker that the grid keeps.
namespace Infragistics.Win.SupportDialogs.FilterUIProvider
{
    public class UltraGridFilterUIProvider : System.ComponentModel.Component
    {
    }
}
