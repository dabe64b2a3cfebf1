/*
 * Plain value records that pair a mark with drawing strings, one for an assembly and one for a
 * single entity.
 */
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls
{
    struct AssemblyDrawing
    {
        public string Mark;
        public string Drawing;
    }

    struct EntityDrawing
    {
        public string Mark;
        public string FabricationDrawing;
        public string ShaftDrawing;
        public string CamFile;
    }
}
