using System.Drawing;

using Infragistics.Win.UltraWinEditors;

using TALLENEX.Shared.StruCad.Constants;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Picks the cell editor that shows an option of the options grid, from the option's control
    /// type. Control types that need no editor of their own get an editor that sets nothing up.
    /// </summary>
    public static class CellEditorFormatSelector
    {
        public static ICellEditor GetCellEditor(int controlType, Image headerImage, EditorButtonEventHandler editorButtonClick)
        {
            switch ((ControlTypes)controlType)
            {
                case ControlTypes.ComboBox:
                    return new ACUltraCombo();
                default:
                    return new ACUltraComboEditor();
            }
        }
    }
}
