#pragma warning disable 1591

namespace TALLENEX.Shared.StruCad {
    
    
    public partial class StruCadImages {

        public static System.Drawing.Bitmap EARTH24 {
            get {
                object obj = ResourceManager.GetObject("EARTH24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EARTHNETWORK16 {
            get {
                object obj = ResourceManager.GetObject("EARTHNETWORK16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ECCENT24 {
            get {
                object obj = ResourceManager.GetObject("ECCENT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ED1DASS24 {
            get {
                object obj = ResourceManager.GetObject("ED1DASS24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDBOLT24 {
            get {
                object obj = ResourceManager.GetObject("EDBOLT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDCLEAT24 {
            get {
                object obj = ResourceManager.GetObject("EDCLEAT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDCURVE24 {
            get {
                object obj = ResourceManager.GetObject("EDCURVE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDCUT24 {
            get {
                object obj = ResourceManager.GetObject("EDCUT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDEST24 {
            get {
                object obj = ResourceManager.GetObject("EDEST24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDGETRANSPARENCY16 {
            get {
                object obj = ResourceManager.GetObject("EDGETRANSPARENCY16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDGETRANSPARENCY24 {
            get {
                object obj = ResourceManager.GetObject("EDGETRANSPARENCY24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDGRID24 {
            get {
                object obj = ResourceManager.GetObject("EDGRID24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDIT16 {
            get {
                object obj = ResourceManager.GetObject("EDIT16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDIT24 {
            get {
                object obj = ResourceManager.GetObject("EDIT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon EDITATTRIBUTE {
            get {
                object obj = ResourceManager.GetObject("EDITATTRIBUTE", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Icon EDITCERTIFICATE_ICON {
            get {
                object obj = ResourceManager.GetObject("EDITCERTIFICATE_ICON", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Bitmap EDITCERTIFICATE16 {
            get {
                object obj = ResourceManager.GetObject("EDITCERTIFICATE16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDITCERTIFICATE24 {
            get {
                object obj = ResourceManager.GetObject("EDITCERTIFICATE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDITEXT24 {
            get {
                object obj = ResourceManager.GetObject("EDITEXT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDITFILE16 {
            get {
                object obj = ResourceManager.GetObject("EDITFILE16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDITFILE24 {
            get {
                object obj = ResourceManager.GetObject("EDITFILE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDITMODEL16 {
            get {
                object obj = ResourceManager.GetObject("EDITMODEL16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDITMODEL24 {
            get {
                object obj = ResourceManager.GetObject("EDITMODEL24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDITUSER24 {
            get {
                object obj = ResourceManager.GetObject("EDITUSER24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDLAY24 {
            get {
                object obj = ResourceManager.GetObject("EDLAY24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDLEVEL24 {
            get {
                object obj = ResourceManager.GetObject("EDLEVEL24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDLOAD24 {
            get {
                object obj = ResourceManager.GetObject("EDLOAD24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDMARK24 {
            get {
                object obj = ResourceManager.GetObject("EDMARK24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDMEM24 {
            get {
                object obj = ResourceManager.GetObject("EDMEM24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDMORE24 {
            get {
                object obj = ResourceManager.GetObject("EDMORE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDNEST24 {
            get {
                object obj = ResourceManager.GetObject("EDNEST24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDNOTE24 {
            get {
                object obj = ResourceManager.GetObject("EDNOTE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDPLATE24 {
            get {
                object obj = ResourceManager.GetObject("EDPLATE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDPOINT24 {
            get {
                object obj = ResourceManager.GetObject("EDPOINT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDPROP24 {
            get {
                object obj = ResourceManager.GetObject("EDPROP24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDSTATE24 {
            get {
                object obj = ResourceManager.GetObject("EDSTATE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDTEXT24 {
            get {
                object obj = ResourceManager.GetObject("EDTEXT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDUSR24 {
            get {
                object obj = ResourceManager.GetObject("EDUSR24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EDWELD24 {
            get {
                object obj = ResourceManager.GetObject("EDWELD24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EJE24 {
            get {
                object obj = ResourceManager.GetObject("EJE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTCOLOUR16 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTCOLOUR16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTCOLOUR24 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTCOLOUR24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTFIND16 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTFIND16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTFIND24 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTFIND24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTPAUSE16 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTPAUSE16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTPAUSE24 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTPAUSE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTPREFERENCES16 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTPREFERENCES16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTPREFERENCES24 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTPREFERENCES24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTRUN16 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTRUN16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTRUN24 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTRUN24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTS1 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTS1", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTS1SMALL {
            get {
                object obj = ResourceManager.GetObject("ELEMENTS1SMALL", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTS2 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTS2", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTS2SMALL {
            get {
                object obj = ResourceManager.GetObject("ELEMENTS2SMALL", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTSELECTION16 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTSELECTION16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELEMENTSELECTION24 {
            get {
                object obj = ResourceManager.GetObject("ELEMENTSELECTION24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ELLIPSE24 {
            get {
                object obj = ResourceManager.GetObject("ELLIPSE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon EMAILHISTORY_ICON {
            get {
                object obj = ResourceManager.GetObject("EMAILHISTORY_ICON", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Bitmap EMAILHISTORY16 {
            get {
                object obj = ResourceManager.GetObject("EMAILHISTORY16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EMAILHISTORY24 {
            get {
                object obj = ResourceManager.GetObject("EMAILHISTORY24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EMAILHISTORY32 {
            get {
                object obj = ResourceManager.GetObject("EMAILHISTORY32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EMAILNOTIFICATIONS {
            get {
                object obj = ResourceManager.GetObject("EMAILNOTIFICATIONS", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EMAILNOTIFICATIONS24 {
            get {
                object obj = ResourceManager.GetObject("EMAILNOTIFICATIONS24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap END16 {
            get {
                object obj = ResourceManager.GetObject("END16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap END24 {
            get {
                object obj = ResourceManager.GetObject("END24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENDADJST24 {
            get {
                object obj = ResourceManager.GetObject("ENDADJST24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENDCOPY24 {
            get {
                object obj = ResourceManager.GetObject("ENDCOPY24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENDFLIP24 {
            get {
                object obj = ResourceManager.GetObject("ENDFLIP24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENDLOAD24 {
            get {
                object obj = ResourceManager.GetObject("ENDLOAD24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENDPARAM24 {
            get {
                object obj = ResourceManager.GetObject("ENDPARAM24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENDSTAT24 {
            get {
                object obj = ResourceManager.GetObject("ENDSTAT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENDTYPE24 {
            get {
                object obj = ResourceManager.GetObject("ENDTYPE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENQUIRE16 {
            get {
                object obj = ResourceManager.GetObject("ENQUIRE16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENQUIRE24 {
            get {
                object obj = ResourceManager.GetObject("ENQUIRE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENQUIREELEMENT16 {
            get {
                object obj = ResourceManager.GetObject("ENQUIREELEMENT16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENQUIREELEMENT24 {
            get {
                object obj = ResourceManager.GetObject("ENQUIREELEMENT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENTITYMODE16 {
            get {
                object obj = ResourceManager.GetObject("ENTITYMODE16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENTITYMODE24 {
            get {
                object obj = ResourceManager.GetObject("ENTITYMODE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENTITYMODE32 {
            get {
                object obj = ResourceManager.GetObject("ENTITYMODE32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENVIRONMENT {
            get {
                object obj = ResourceManager.GetObject("ENVIRONMENT", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ENVIRONMENT32 {
            get {
                object obj = ResourceManager.GetObject("ENVIRONMENT32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ERASE24 {
            get {
                object obj = ResourceManager.GetObject("ERASE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap ESTIMAT24 {
            get {
                object obj = ResourceManager.GetObject("ESTIMAT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EVAL24 {
            get {
                object obj = ResourceManager.GetObject("EVAL24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EXIT24 {
            get {
                object obj = ResourceManager.GetObject("EXIT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EXPFACES24 {
            get {
                object obj = ResourceManager.GetObject("EXPFACES24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EXPLODE24 {
            get {
                object obj = ResourceManager.GetObject("EXPLODE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EXPLORE24 {
            get {
                object obj = ResourceManager.GetObject("EXPLORE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EXPORT16 {
            get {
                object obj = ResourceManager.GetObject("EXPORT16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EXPORT24 {
            get {
                object obj = ResourceManager.GetObject("EXPORT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EXPORTEXCEL16 {
            get {
                object obj = ResourceManager.GetObject("EXPORTEXCEL16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EXPORTEXCEL24 {
            get {
                object obj = ResourceManager.GetObject("EXPORTEXCEL24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EXPORTWELDS16 {
            get {
                object obj = ResourceManager.GetObject("EXPORTWELDS16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EXPORTWELDS24 {
            get {
                object obj = ResourceManager.GetObject("EXPORTWELDS24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EXTEND16 {
            get {
                object obj = ResourceManager.GetObject("EXTEND16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap EXTEND24 {
            get {
                object obj = ResourceManager.GetObject("EXTEND24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FABASS24 {
            get {
                object obj = ResourceManager.GetObject("FABASS24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FABDRAW16 {
            get {
                object obj = ResourceManager.GetObject("FABDRAW16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FABDRAW24 {
            get {
                object obj = ResourceManager.GetObject("FABDRAW24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FABMEM24 {
            get {
                object obj = ResourceManager.GetObject("FABMEM24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon FABMOD {
            get {
                object obj = ResourceManager.GetObject("FABMOD", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Bitmap FABMOD16 {
            get {
                object obj = ResourceManager.GetObject("FABMOD16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FABMOD24 {
            get {
                object obj = ResourceManager.GetObject("FABMOD24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FABSEC24 {
            get {
                object obj = ResourceManager.GetObject("FABSEC24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FAMILY24 {
            get {
                object obj = ResourceManager.GetObject("FAMILY24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FILBIAIS24 {
            get {
                object obj = ResourceManager.GetObject("FILBIAIS24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FILEATTACHMENT16 {
            get {
                object obj = ResourceManager.GetObject("FILEATTACHMENT16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FILEATTACHMENT24 {
            get {
                object obj = ResourceManager.GetObject("FILEATTACHMENT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FILL24 {
            get {
                object obj = ResourceManager.GetObject("FILL24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FILLET24 {
            get {
                object obj = ResourceManager.GetObject("FILLET24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FIND16 {
            get {
                object obj = ResourceManager.GetObject("FIND16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FIND24 {
            get {
                object obj = ResourceManager.GetObject("FIND24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FINDEND24 {
            get {
                object obj = ResourceManager.GetObject("FINDEND24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FIT16 {
            get {
                object obj = ResourceManager.GetObject("FIT16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FIT24 {
            get {
                object obj = ResourceManager.GetObject("FIT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FITDRAW16 {
            get {
                object obj = ResourceManager.GetObject("FITDRAW16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FITDRAW24 {
            get {
                object obj = ResourceManager.GetObject("FITDRAW24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FITMEM24 {
            get {
                object obj = ResourceManager.GetObject("FITMEM24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FLAG_RED_16 {
            get {
                object obj = ResourceManager.GetObject("FLAG_RED_16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FLAG16 {
            get {
                object obj = ResourceManager.GetObject("FLAG16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FLAG24 {
            get {
                object obj = ResourceManager.GetObject("FLAG24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FLAGRED16 {
            get {
                object obj = ResourceManager.GetObject("FLAGRED16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FLAGRED24 {
            get {
                object obj = ResourceManager.GetObject("FLAGRED24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FLASH16 {
            get {
                object obj = ResourceManager.GetObject("FLASH16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FLASH24 {
            get {
                object obj = ResourceManager.GetObject("FLASH24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FLIP24 {
            get {
                object obj = ResourceManager.GetObject("FLIP24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FLIPHORZ24 {
            get {
                object obj = ResourceManager.GetObject("FLIPHORZ24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FLIPVERT24 {
            get {
                object obj = ResourceManager.GetObject("FLIPVERT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FlyingFitting24 {
            get {
                object obj = ResourceManager.GetObject("FlyingFitting24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FlyingFitting32 {
            get {
                object obj = ResourceManager.GetObject("FlyingFitting32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FLYTHROUGH16 {
            get {
                object obj = ResourceManager.GetObject("FLYTHROUGH16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FLYTHROUGH24 {
            get {
                object obj = ResourceManager.GetObject("FLYTHROUGH24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Icon FOLDER {
            get {
                object obj = ResourceManager.GetObject("FOLDER", resourceCulture);
                return ((System.Drawing.Icon)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDER16 {
            get {
                object obj = ResourceManager.GetObject("FOLDER16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDER24 {
            get {
                object obj = ResourceManager.GetObject("FOLDER24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDER32 {
            get {
                object obj = ResourceManager.GetObject("FOLDER32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERBLUE16 {
            get {
                object obj = ResourceManager.GetObject("FOLDERBLUE16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERBLUE24 {
            get {
                object obj = ResourceManager.GetObject("FOLDERBLUE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERCLOSED16 {
            get {
                object obj = ResourceManager.GetObject("FOLDERCLOSED16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERCLOSED24 {
            get {
                object obj = ResourceManager.GetObject("FOLDERCLOSED24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERCLOSED32 {
            get {
                object obj = ResourceManager.GetObject("FOLDERCLOSED32", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERGEAR16 {
            get {
                object obj = ResourceManager.GetObject("FOLDERGEAR16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERGEAR24 {
            get {
                object obj = ResourceManager.GetObject("FOLDERGEAR24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERINTO16 {
            get {
                object obj = ResourceManager.GetObject("FOLDERINTO16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERINTO24 {
            get {
                object obj = ResourceManager.GetObject("FOLDERINTO24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDEROPENBLUE16 {
            get {
                object obj = ResourceManager.GetObject("FOLDEROPENBLUE16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDEROPENBLUE24 {
            get {
                object obj = ResourceManager.GetObject("FOLDEROPENBLUE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDEROPTIONS16 {
            get {
                object obj = ResourceManager.GetObject("FOLDEROPTIONS16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDEROPTIONS24 {
            get {
                object obj = ResourceManager.GetObject("FOLDEROPTIONS24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERS16 {
            get {
                object obj = ResourceManager.GetObject("FOLDERS16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERS24 {
            get {
                object obj = ResourceManager.GetObject("FOLDERS24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERSEARCH16 {
            get {
                object obj = ResourceManager.GetObject("FOLDERSEARCH16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FOLDERSEARCH24 {
            get {
                object obj = ResourceManager.GetObject("FOLDERSEARCH24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FONT16 {
            get {
                object obj = ResourceManager.GetObject("FONT16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FONT24 {
            get {
                object obj = ResourceManager.GetObject("FONT24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FONTSIZE16 {
            get {
                object obj = ResourceManager.GetObject("FONTSIZE16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FONTSIZE24 {
            get {
                object obj = ResourceManager.GetObject("FONTSIZE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FORBIDDEN24 {
            get {
                object obj = ResourceManager.GetObject("FORBIDDEN24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FREE16 {
            get {
                object obj = ResourceManager.GetObject("FREE16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FREE24 {
            get {
                object obj = ResourceManager.GetObject("FREE24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FREEHAND {
            get {
                object obj = ResourceManager.GetObject("FREEHAND", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        public static System.Drawing.Bitmap FREEZE16 {
            get {
                object obj = ResourceManager.GetObject("FREEZE16", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}

#pragma warning restore 1591
