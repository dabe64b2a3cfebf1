/*
 * Exposes named images as static, read-only properties, each of which fetches one object by a
 * string key through ResourceManager.GetObject with resourceCulture and casts it to Bitmap or, for
 * eight of them, Icon. No getter here caches or stores anything. Every read repeats the lookup,
 * reading resourceCulture again each time. Callers need no instance and make no setup call in this
 * code; they just read a property. The string literal passed to GetObject, not the property name,
 * decides what is fetched. If GetObject hands back null the cast passes null to the caller, while
 * an object of another type throws InvalidCastException at the cast.
 */
using System.Drawing;
using System.Windows.Forms;
namespace TALLENEX.Shared.StruCad
{
	public partial class StruCadImages
	{
        #region Class Properties
        
		/// <summary>
		/// There is only a getter, so callers can read the image but cannot replace it; assigning
		/// to the property is a compile error. The same two-step body, lookup then cast, repeats in
		/// every property below, and the only differences are the key and the target type.
		/// </summary>
		public static Bitmap BLUEEXPANDED16
		{
			get
			{
				// The key is the literal "BLUEEXPANDED16". It matches the property name exactly,
				// and that match is what lets a maintainer find a resource from its property and
				// back. Renaming the property alone changes nothing fetched, while editing only
				// the string changes which entry is requested.
				object obj = ResourceManager.GetObject("BLUEEXPANDED16", resourceCulture);
				// The cast is checked at run time. A stored Bitmap is returned as it is and null
				// is returned as null. Any other type, for instance an Icon kept under this key,
				// throws InvalidCastException here inside the getter, not later where the caller
				// draws it.
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// BLUEPATTERN and BLUEPATTERNSMALL are two separate keys with separate lookups. One name
		/// being a prefix of the other gives no link between the two entries.
		/// </summary>
		public static Bitmap BLUEPATTERN
		{
			get
			{
				object obj = ResourceManager.GetObject("BLUEPATTERN", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BLUEPATTERNSMALL
		{
			get
			{
				object obj = ResourceManager.GetObject("BLUEPATTERNSMALL", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// Unlike its uppercase neighbours, this key is all lowercase, and the property keeps that
		/// exact spelling. Any change of case has to be made to the string and the property name
		/// together so the two stay identical.
		/// </summary>
		public static Bitmap bluesoftwarebannercombined
		{
			get
			{
				object obj = ResourceManager.GetObject("bluesoftwarebannercombined", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BLUETHEMEBANNER
		{
			get
			{
				object obj = ResourceManager.GetObject("BLUETHEMEBANNER", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BLUETHEMECIRCLE24
		{
			get
			{
				object obj = ResourceManager.GetObject("BLUETHEMECIRCLE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BLUEWITHLOGOSMALL
		{
			get
			{
				object obj = ResourceManager.GetObject("BLUEWITHLOGOSMALL", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// The underscore belongs to the key as much as to the name. "body_bg" is passed to
		/// GetObject character for character.
		/// </summary>
		public static Bitmap body_bg
		{
			get
			{
				object obj = ResourceManager.GetObject("body_bg", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BOLDCLASHGREY22
		{
			get
			{
				object obj = ResourceManager.GetObject("BOLDCLASHGREY22", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BOLTS16
		{
			get
			{
				object obj = ResourceManager.GetObject("BOLTS16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BOLTS24
		{
			get
			{
				object obj = ResourceManager.GetObject("BOLTS24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// The three border_ properties follow the same lowercase-with-underscore form as body_bg.
		/// Each does its own independent lookup.
		/// </summary>
		public static Bitmap border_black
		{
			get
			{
				object obj = ResourceManager.GetObject("border_black", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap border_blue
		{
			get
			{
				object obj = ResourceManager.GetObject("border_blue", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap border_silver
		{
			get
			{
				object obj = ResourceManager.GetObject("border_silver", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BOTTOMCOLOR16
		{
			get
			{
				object obj = ResourceManager.GetObject("BOTTOMCOLOR16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BOTTOMCOLOR24
		{
			get
			{
				object obj = ResourceManager.GetObject("BOTTOMCOLOR24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BOX16
		{
			get
			{
				object obj = ResourceManager.GetObject("BOX16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BOX24
		{
			get
			{
				object obj = ResourceManager.GetObject("BOX24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BOXU16
		{
			get
			{
				object obj = ResourceManager.GetObject("BOXU16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BOXU24
		{
			get
			{
				object obj = ResourceManager.GetObject("BOXU24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BRACING24
		{
			get
			{
				object obj = ResourceManager.GetObject("BRACING24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BRANCH16
		{
			get
			{
				object obj = ResourceManager.GetObject("BRANCH16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BRANCH24
		{
			get
			{
				object obj = ResourceManager.GetObject("BRANCH24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BREAK24
		{
			get
			{
				object obj = ResourceManager.GetObject("BREAK24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BREAKSYMBOLE16
		{
			get
			{
				object obj = ResourceManager.GetObject("BREAKSYMBOLE16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BREAKSYMBOLE24
		{
			get
			{
				object obj = ResourceManager.GetObject("BREAKSYMBOLE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BRICECAM24
		{
			get
			{
				object obj = ResourceManager.GetObject("BRICECAM24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BRIDGELOGOBLUE
		{
			get
			{
				object obj = ResourceManager.GetObject("BRIDGELOGOBLUE", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BRIDGELOGOSILVER
		{
			get
			{
				object obj = ResourceManager.GetObject("BRIDGELOGOSILVER", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// Returns Icon, unlike BUILDING16, BUILDING24, BUILDING32 and BUILDINGSMALL, which return
		/// Bitmap. The bare key and the suffixed keys are distinct entries of different types, so
		/// code that needs a Bitmap picks one of the suffixed properties.
		/// </summary>
		public static Icon BUILDING
		{
			get
			{
				object obj = ResourceManager.GetObject("BUILDING", resourceCulture);
				// Icon does not derive from Image in System.Drawing, so Icon and Bitmap cannot be
				// cast to each other. This cast succeeds only when the stored object really is an
				// Icon or null.
				return ((Icon)(obj));
			}
		}
        
		public static Bitmap BUILDING16
		{
			get
			{
				object obj = ResourceManager.GetObject("BUILDING16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BUILDING24
		{
			get
			{
				object obj = ResourceManager.GetObject("BUILDING24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BUILDING32
		{
			get
			{
				object obj = ResourceManager.GetObject("BUILDING32", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BUILDINGSMALL
		{
			get
			{
				object obj = ResourceManager.GetObject("BUILDINGSMALL", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BUILM16
		{
			get
			{
				object obj = ResourceManager.GetObject("BUILM16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BUILM24
		{
			get
			{
				object obj = ResourceManager.GetObject("BUILM24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BUILTUP24
		{
			get
			{
				object obj = ResourceManager.GetObject("BUILTUP24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BUILU16
		{
			get
			{
				object obj = ResourceManager.GetObject("BUILU16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BUILU24
		{
			get
			{
				object obj = ResourceManager.GetObject("BUILU24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BUSINESSMAN16
		{
			get
			{
				object obj = ResourceManager.GetObject("BUSINESSMAN16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap BUTRFLY24
		{
			get
			{
				object obj = ResourceManager.GetObject("BUTRFLY24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// Same split as BUILDING. The bare CAD2D key is read as an Icon, while CAD2D16, CAD2D24,
		/// CAD2D32 and CAD2DROUND48 are read as Bitmap.
		/// </summary>
		public static Icon CAD2D
		{
			get
			{
				object obj = ResourceManager.GetObject("CAD2D", resourceCulture);
				return ((Icon)(obj));
			}
		}
        
		public static Bitmap CAD2D16
		{
			get
			{
				object obj = ResourceManager.GetObject("CAD2D16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CAD2D24
		{
			get
			{
				object obj = ResourceManager.GetObject("CAD2D24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CAD2D32
		{
			get
			{
				object obj = ResourceManager.GetObject("CAD2D32", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CAD2DROUND48
		{
			get
			{
				object obj = ResourceManager.GetObject("CAD2DROUND48", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// CAD3D repeats the pattern of an Icon under the bare key. CAD3D16, CAD3D24 and
		/// CAD3DROUND48 are Bitmap entries.
		/// </summary>
		public static Icon CAD3D
		{
			get
			{
				object obj = ResourceManager.GetObject("CAD3D", resourceCulture);
				return ((Icon)(obj));
			}
		}
        
		public static Bitmap CAD3D16
		{
			get
			{
				object obj = ResourceManager.GetObject("CAD3D16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CAD3D24
		{
			get
			{
				object obj = ResourceManager.GetObject("CAD3D24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CAD3DROUND48
		{
			get
			{
				object obj = ResourceManager.GetObject("CAD3DROUND48", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CADMODES24
		{
			get
			{
				object obj = ResourceManager.GetObject("CADMODES24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CALCMAN24
		{
			get
			{
				object obj = ResourceManager.GetObject("CALCMAN24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CALCRISE24
		{
			get
			{
				object obj = ResourceManager.GetObject("CALCRISE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CALCULATE24
		{
			get
			{
				object obj = ResourceManager.GetObject("CALCULATE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CALCULATOR24
		{
			get
			{
				object obj = ResourceManager.GetObject("CALCULATOR24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CAMEM16
		{
			get
			{
				object obj = ResourceManager.GetObject("CAMEM16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CAMEM24
		{
			get
			{
				object obj = ResourceManager.GetObject("CAMEM24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CAMERA16
		{
			get
			{
				object obj = ResourceManager.GetObject("CAMERA16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CAMERA24
		{
			get
			{
				object obj = ResourceManager.GetObject("CAMERA24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CARDS16
		{
			get
			{
				object obj = ResourceManager.GetObject("CARDS16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CARDS24
		{
			get
			{
				object obj = ResourceManager.GetObject("CARDS24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CASTBEAM24
		{
			get
			{
				object obj = ResourceManager.GetObject("CASTBEAM24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CATACOMP24
		{
			get
			{
				object obj = ResourceManager.GetObject("CATACOMP24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CATALOG24
		{
			get
			{
				object obj = ResourceManager.GetObject("CATALOG24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CATEGORY16
		{
			get
			{
				object obj = ResourceManager.GetObject("CATEGORY16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CATEGORY24
		{
			get
			{
				object obj = ResourceManager.GetObject("CATEGORY24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// CBCOPY24, CBCUT24 and CBPASTE24 exist only with the 24 suffix. None of them has a 16
		/// counterpart among these properties.
		/// </summary>
		public static Bitmap CBCOPY24
		{
			get
			{
				object obj = ResourceManager.GetObject("CBCOPY24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CBCUT24
		{
			get
			{
				object obj = ResourceManager.GetObject("CBCUT24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CBPASTE24
		{
			get
			{
				object obj = ResourceManager.GetObject("CBPASTE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CD16
		{
			get
			{
				object obj = ResourceManager.GetObject("CD16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CD24
		{
			get
			{
				object obj = ResourceManager.GetObject("CD24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CDIST24
		{
			get
			{
				object obj = ResourceManager.GetObject("CDIST24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CELLBEAM24
		{
			get
			{
				object obj = ResourceManager.GetObject("CELLBEAM24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CENTER16
		{
			get
			{
				object obj = ResourceManager.GetObject("CENTER16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CENTER24
		{
			get
			{
				object obj = ResourceManager.GetObject("CENTER24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_DELETE16
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_DELETE16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_DELETE24
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_DELETE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// Only a 16 property exists for this key; there is no CERTIFICATE_ERROR24. A caller that
		/// switches between 16 and 24 variants of the CERTIFICATE_ set has nothing to read here for
		/// 24, and the same holds for CERTIFICATE_WARNING16.
		/// </summary>
		public static Bitmap CERTIFICATE_ERROR16
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_ERROR16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_INFORMATION16
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_INFORMATION16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_INFORMATION24
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_INFORMATION24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_MONITOR16
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_MONITOR16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_MONITOR24
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_MONITOR24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_NEW16
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_NEW16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_NEW24
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_NEW24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_OK16
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_OK16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_OK24
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_OK24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_REFRESH16
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_REFRESH16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_REFRESH24
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_REFRESH24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_REPLACE16
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_REPLACE16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_REPLACE24
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_REPLACE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_VIEW16
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_VIEW16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_VIEW24
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_VIEW24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE_WARNING16
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE_WARNING16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// The properties run in key order with case ignored, and an underscore sorts ahead of
		/// digits and letters. That is why every CERTIFICATE_ entry, up to CERTIFICATE_WARNING16,
		/// comes before CERTIFICATE16, and why CLIENT_NETWORK_DISCONNECTED16 comes before
		/// CLIENT_NETWORK24. A new property fits in by the same rule.
		/// </summary>
		public static Bitmap CERTIFICATE16
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE24
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CERTIFICATE32
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATE32", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// This is the first of five CERTIFICATE…_ICON properties, and all five return Icon.
		/// CERTIFICATE_INFORMATION16 and CERTIFICATE_INFORMATION24, with the underscore placed
		/// before INFORMATION, are different keys that return Bitmap. Where the underscore sits
		/// therefore decides both which entry is fetched and which type comes back.
		/// </summary>
		public static Icon CERTIFICATEINFORMATION_ICON
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATEINFORMATION_ICON", resourceCulture);
				return ((Icon)(obj));
			}
		}
        
		public static Icon CERTIFICATENEW_ICON
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATENEW_ICON", resourceCulture);
				return ((Icon)(obj));
			}
		}
        
		public static Icon CERTIFICATEOK_ICON
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATEOK_ICON", resourceCulture);
				return ((Icon)(obj));
			}
		}
        
		/// <summary>
		/// Unlike the other four _ICON properties, this one has no similarly named Bitmap property
		/// here. It can only be read as an Icon.
		/// </summary>
		public static Icon CERTIFICATEPREFERENCES_ICON
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATEPREFERENCES_ICON", resourceCulture);
				return ((Icon)(obj));
			}
		}
        
		public static Icon CERTIFICATEVIEW_ICON
		{
			get
			{
				object obj = ResourceManager.GetObject("CERTIFICATEVIEW_ICON", resourceCulture);
				return ((Icon)(obj));
			}
		}
        
		public static Bitmap CHAMPFER24
		{
			get
			{
				object obj = ResourceManager.GetObject("CHAMPFER24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CHECK16
		{
			get
			{
				object obj = ResourceManager.GetObject("CHECK16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CHECK24
		{
			get
			{
				object obj = ResourceManager.GetObject("CHECK24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CHECKIN16
		{
			get
			{
				object obj = ResourceManager.GetObject("CHECKIN16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CHECKIN24
		{
			get
			{
				object obj = ResourceManager.GetObject("CHECKIN24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CHECKOUT16
		{
			get
			{
				object obj = ResourceManager.GetObject("CHECKOUT16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CHECKOUT24
		{
			get
			{
				object obj = ResourceManager.GetObject("CHECKOUT24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// This bare key is a separate entry from CHECKOUTONBEHALF24. Unlike BUILDING, CAD2D and
		/// CAD3D, it returns Bitmap, so a missing suffix does not by itself mean Icon here.
		/// </summary>
		public static Bitmap CHECKOUTONBEHALF
		{
			get
			{
				object obj = ResourceManager.GetObject("CHECKOUTONBEHALF", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CHECKOUTONBEHALF24
		{
			get
			{
				object obj = ResourceManager.GetObject("CHECKOUTONBEHALF24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CHECKWELDS16
		{
			get
			{
				object obj = ResourceManager.GetObject("CHECKWELDS16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CHECKWELDS24
		{
			get
			{
				object obj = ResourceManager.GetObject("CHECKWELDS24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CHEVETRE24
		{
			get
			{
				object obj = ResourceManager.GetObject("CHEVETRE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CHKCOMP24
		{
			get
			{
				object obj = ResourceManager.GetObject("CHKCOMP24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CHKOUTDRW24
		{
			get
			{
				object obj = ResourceManager.GetObject("CHKOUTDRW24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CIMSTEEL24
		{
			get
			{
				object obj = ResourceManager.GetObject("CIMSTEEL24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
        /// <summary>
        /// Laid out differently from its neighbours but identical in behaviour. It looks up the
        /// whole key "CIRCLE", which is a separate entry from CIRCLE24.
        /// </summary>
        public static Bitmap CIRCLE 
        {
            get {
                object obj = ResourceManager.GetObject("CIRCLE", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CIRCLE24 {
			get
			{
				object obj = ResourceManager.GetObject("CIRCLE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CIRCULAR16
		{
			get
			{
				object obj = ResourceManager.GetObject("CIRCULAR16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CIRCULAR24
		{
			get
			{
				object obj = ResourceManager.GetObject("CIRCULAR24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASH16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASH16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASH24
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASH24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHANNOTATION16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHANNOTATION16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHANNOTATION24
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHANNOTATION24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHFLY16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHFLY16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		/// <summary>
		/// CLASHGREY22 and BOLDCLASHGREY22 are the only properties with the 22 suffix. They differ
		/// only by the BOLD prefix, yet they are two keys fetched independently.
		/// </summary>
		public static Bitmap CLASHGREY22
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHGREY22", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHISOLATE16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHISOLATE16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHJOBADD16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHJOBADD16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHJOBREMOVE16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHJOBREMOVE16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHONTOP16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHONTOP16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHONTOP24
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHONTOP24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHSYMBOLHIDE16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHSYMBOLHIDE16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHSYMBOLSHOW16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHSYMBOLSHOW16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHSYMBOLSHOWALL16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHSYMBOLSHOWALL16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHUPDATE16
		{
			get
			{
				// resourceCulture is read each time this getter runs rather than captured once.
				// Two reads of the same property bracketing a change to that field therefore pass
				// different cultures to GetObject.
				object obj = ResourceManager.GetObject("CLASHUPDATE16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLASHUPDATE24
		{
			get
			{
				object obj = ResourceManager.GetObject("CLASHUPDATE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLDISABLE24
		{
			get
			{
				object obj = ResourceManager.GetObject("CLDISABLE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLEARALLISSUES16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLEARALLISSUES16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLEARALLISSUES24
		{
			get
			{
				object obj = ResourceManager.GetObject("CLEARALLISSUES24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLEARLASTISSUE16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLEARLASTISSUE16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLEARLASTISSUE24
		{
			get
			{
				object obj = ResourceManager.GetObject("CLEARLASTISSUE24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLEAT16
		{
			get
			{
				object obj = ResourceManager.GetObject("CLEAT16", resourceCulture);
				return ((Bitmap)(obj));
			}
		}
        
		public static Bitmap CLEAT24
		{
			get
			{
				object obj = ResourceManager.GetObject("CLEAT24", resourceCulture);
				return ((Bitmap)(obj));
			}
		}

        public static Bitmap CLENABLE24
        {
            get
            {
                object obj = ResourceManager.GetObject("CLENABLE24", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CLHILIGHT24
        {
            get
            {
                object obj = ResourceManager.GetObject("CLHILIGHT24", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        /// <summary>
        /// CLIENT_NETWORK is a Bitmap under the bare key, next to CLIENT_NETWORK24,
        /// CLIENT_NETWORK32, CLIENT_NETWORK48 and CLIENT_NETWORK_DISCONNECTED16. All five are
        /// separate entries, each cast to Bitmap.
        /// </summary>
        public static Bitmap CLIENT_NETWORK
        {
            get
            {
                object obj = ResourceManager.GetObject("CLIENT_NETWORK", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        /// <summary>
        /// The DISCONNECTED variant exists only with the 16 suffix. None of the 24, 32 or 48 sizes
        /// of CLIENT_NETWORK has a disconnected counterpart here.
        /// </summary>
        public static Bitmap CLIENT_NETWORK_DISCONNECTED16
        {
            get
            {
                object obj = ResourceManager.GetObject("CLIENT_NETWORK_DISCONNECTED16", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CLIENT_NETWORK24
        {
            get
            {
                object obj = ResourceManager.GetObject("CLIENT_NETWORK24", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CLIENT_NETWORK32
        {
            get
            {
                object obj = ResourceManager.GetObject("CLIENT_NETWORK32", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CLIENT_NETWORK48
        {
            get
            {
                object obj = ResourceManager.GetObject("CLIENT_NETWORK48", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CLIPBOARD16
        {
            get
            {
                object obj = ResourceManager.GetObject("CLIPBOARD16", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CLIPBOARD24
        {
            get
            {
                object obj = ResourceManager.GetObject("CLIPBOARD24", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CLIPVIEW16
        {
            get
            {
                object obj = ResourceManager.GetObject("CLIPVIEW16", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CLIPVIEW24
        {
            get
            {
                object obj = ResourceManager.GetObject("CLIPVIEW24", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CLIST24
        {
            get
            {
                object obj = ResourceManager.GetObject("CLIST24", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CLLIST24
        {
            get
            {
                object obj = ResourceManager.GetObject("CLLIST24", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CLLOAD24
        {
            get
            {
                object obj = ResourceManager.GetObject("CLLOAD24", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        /// <summary>
        /// CLONE24 and CLONEDIM24 are distinct keys even though one begins with the other. Each
        /// getter asks for its own full string.
        /// </summary>
        public static Bitmap CLONE24
        {
            get
            {
                object obj = ResourceManager.GetObject("CLONE24", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        public static Bitmap CLONEDIM24
        {
            get
            {
                // As in every getter above, nothing is kept after returning. A caller that uses
                // the same image several times can hold the returned reference rather than reading
                // the property again, which avoids repeating the lookup and the cast.
                object obj = ResourceManager.GetObject("CLONEDIM24", resourceCulture);
                return ((Bitmap)(obj));
            }
        }

        #endregion //Class Properties
	}
}
