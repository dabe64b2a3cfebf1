/*
 * Loads bitmaps and icons from the StruCadImages resource manager by key, and images from files
 * embedded under the assembly's Images namespace. GetImage and GetIcon uppercase the key, fall
 * back from a 16 to a 24 key, then fall back to DELETE16. GetPresetImage and GetPresetIcon turn a
 * Preset name into such a key. GetResourceNames lists the keys the resource manager holds.
 * GetEmbeddedDictionaryImage keeps a static cache of loaded embedded images, keyed by file name,
 * which every caller in the process shares.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Drawing;
using System.Collections;
using System.Globalization;
using System.Reflection;

namespace TALLENEX.Shared.StruCad
{
    /// <summary>
    /// The private constructor means the class is only used through its static members.
    /// </summary>
    public class SystemImageHandler
    {
        /// <summary>
        /// Size suffixes at the end of resource keys, compared against the uppercased key; only
        /// SmallImage and MediumImage take part in the size fallback.
        /// </summary>
        public static readonly String SmallImage = "16";
        public static readonly String MediumImage = "24";
        public static readonly String LargeImage = "32";

        /// <summary>
        /// Culture passed to every GetObject call; a null culture makes ResourceManager use the
        /// current UI culture.
        /// </summary>
        private static CultureInfo mCulture = null;
        /// <summary>
        /// Cache for GetEmbeddedDictionaryImage, keyed by the embedded file name exactly as passed,
        /// so lookups are case-sensitive.
        /// </summary>
        private static Dictionary<String, Image> mImageDictionary = new Dictionary<string, Image>();

        private SystemImageHandler()
        {
        }

        /// <summary>
        /// Returns every key in the resource set, images or not, in the set's enumeration order;
        /// the list is empty only if both culture sets are empty.
        /// </summary>
        public static List<String> GetResourceNames()
        {
            List<String> names = new List<string>();

            // Both flags are true, so the set is loaded if needed and parent cultures are tried
            // when the current UI culture has no set of its own.
            IDictionaryEnumerator enumerator = StruCadImages.ResourceManager.GetResourceSet(CultureInfo.CurrentUICulture, true, true).GetEnumerator();
            while (enumerator.MoveNext())
            {
                names.Add(enumerator.Key.ToString());
            }
            // Only when the current culture produced no keys is the en-GB set read, so names from
            // the two sets are never mixed.
            if (names.Count == 0)
            {
                enumerator = StruCadImages.ResourceManager.GetResourceSet(CultureInfo.GetCultureInfo("en-GB"), true, true).GetEnumerator();
                while (enumerator.MoveNext())
                {
                    names.Add(enumerator.Key.ToString());
                }
            }
            return names;
        }

        /// <summary>
        /// Null key throws a NullReferenceException to the caller, because ToUpper runs before the
        /// try; any failure inside the try is swallowed and returns whatever image was found so
        /// far, possibly null.
        /// </summary>
        public static Image GetImage(String key)
        {
            // Keys are uppercased, so a match needs the resource name stored in upper case, e.g.
            // "Folder16" is looked up as "FOLDER16".
            key = key.ToUpper();
            Image image = null;
            try
            {
                // "as Image" yields null for a resource that exists but is not an Image, such as
                // an Icon, which sends it down the fallback path.
                image = StruCadImages.ResourceManager.GetObject(key, mCulture) as Image;
                if (image == null)
                {
                    // Only a 16 key tries the 24 size: "FOLDER16" has length 8, Substring(0, 6)
                    // gives "FOLDER", then "FOLDER24" is tried. Keys ending in 24, 32 or with no
                    // size go straight to DELETE16.
                    if (key.EndsWith(SystemImageHandler.SmallImage))
                    {
                        String newKey = key.Substring(0, key.Length - SystemImageHandler.SmallImage.Length);
                        newKey += SystemImageHandler.MediumImage;
                        image = StruCadImages.ResourceManager.GetObject(newKey, mCulture) as Image;
                    }
                    if (image == null)
                    {
                        // Last resort, so a missing key normally shows a delete glyph rather than
                        // null.
                        image = StruCadImages.ResourceManager.GetObject("DELETE16", mCulture) as Image;
                    }
                }
            }
            catch (Exception)
            {
            }
            return image;
        }

        /// <summary>
        /// Same lookup and fallback chain as GetImage, but it casts to Icon, so an Image resource
        /// under the key counts as missing.
        /// </summary>
        public static Icon GetIcon(String key)
        {
            key = key.ToUpper();
            Icon icon = null;
            try
            {
                icon = StruCadImages.ResourceManager.GetObject(key, mCulture) as Icon;
                if (icon == null)
                {
                    if (key.EndsWith(SystemImageHandler.SmallImage))
                    {
                        String newKey = key.Substring(0, key.Length - SystemImageHandler.SmallImage.Length);
                        newKey += SystemImageHandler.MediumImage;
                        icon = StruCadImages.ResourceManager.GetObject(newKey, mCulture) as Icon;
                    }
                    if (icon == null)
                    {
                        // This fallback gives a result only if DELETE16 is stored as an Icon;
                        // otherwise the method returns null.
                        icon = StruCadImages.ResourceManager.GetObject("DELETE16", mCulture) as Icon;
                    }
                }
            }
            catch (Exception)
            {
            }
            return icon;
        }

        /// <summary>
        /// The enum name becomes the key, e.g. Preset.Navigate_Icon becomes "NAVIGATE_ICON" inside
        /// GetIcon.
        /// </summary>
        public static Icon GetPresetIcon(Preset preset)
        {
            return GetIcon(preset.ToString());
        }

        public static Image GetPresetImage(Preset preset)
        {
            return GetImage(preset.ToString());
        }

        /// <summary>
        /// Each name is a resource key before uppercasing; names without a 16 suffix get no 24
        /// fallback.
        /// </summary>
        public enum Preset
        {
            StruCad16,
            StruCad24,
            SectionManager16,
            SectionManager24,
            Document16,
            Document24,
            Document32,
            Document_Icon,
            DocumentInterface16,
            DocumentInterface24,
            DocumentInterface32,
            DocumentInterface_Icon,
            DocumentCategory16,
            DocumentCategory24,
            DocumentCategory32,
            DocumentCategory_Icon,
            DocumentRevisionCode16,
            DocumentRevisionCode24,
            DocumentDistributionList16,
            DocumentDistributionList24,
            DocumentDistributionList32,
            DocumentDistributionList_Icon,
            DocumentStatus16,
            DocumentStatus24,
            DocumentStatus32,
            DocumentStatus_Icon,
            DocumentManager16,
            DocumentManager24,
            DocumentPackage16,
            DocumentPackage24,
            DocumentPackage32,
            DocumentPackage_Icon,
            DocumentRFI16,
            DocumentRFI24,
            DocumentRFI32,
            DocumenrRFI_Icon,
            DocumentRFIWizard16,
            DocumentRFIWizard24,
            DocumentRFIWizard32,
            DocumentRFIWizard_Icon,
            DocumentTransmittalReason16,
            DocumentTransmittalReason24,
            DocumentTransmittalReason32,
            DocumentTransmittalReason_Icon,
            AllCategories16,
            AllCategories24,
            Category16,
            Category24,
            Contact16,
            Contact24,
            Contact32,
            Contact_Icon,
            EmailHistory16,
            EmailHistory24,
            EmailHistory32,
            EmailHistory_Icon,
            Folder16,
            Folder24,
            Folder32,
            Folderclosed16,
            Folderclosed24,
            Folders16,
            Folders24,
            FolderOptions16,
            FolderOptions24,
            Building16,
            Building24,
            Mubuilding16,
            Mubuilding24,
            RemoteMubuilding16,
            RemoteMubuilding24,
            Cd16,
            Cd24,
            Check16,
            Check24,
            Flag16,
            Flag24,
            BridgeLogoBlue,
            BridgeLogoSilver,
            OptionsEnvironment32,
            Office2007SilverGlow,
            HelpInfo16,
            OnlyServerWarning16,
            OnlyServerWarning24,
            OnlyLocalWarning16,
            OnlyLocalWarning24,
            Warning16,
            Delete16,
            Delete24,
            CopyModel16,
            CopyModel24,
            MoveModel16,
            MoveModel24,
            EditModel16,
            EditModel24,
            Rename16,
            Rename24,
            BluePatternSmall,
            BlackPatternSmall,
            SilverPatternSmall,
            BlueBackgroundSmall,
            BlackBackgroundSmall,
            SilverBackgroundSmall,
            BlueWithLogoSmall,
            BlackWithLogoSmall,
            SilverWithLogoSmall,
            SystemAdministrator16,
            SystemAdministrator24,
            ModelManager24,
            ModelManager32,
            User16,
            User24,
            DocumentType16,
            DocumentType32,
            DocumentType_Icon,
            DocumentTypeFolder,
            TabPreview16,
            TabPreview24,
            Office2007SilverGlowFade,
            Office2007GlowFade,
            Office2007Glow,
            DifferenceMode24,
            StatusMode24,
            EntityMode24,
            DifferenceMode32,
            StatusMode32,
            EntityMode32,
            Building32,
            Print16,
            Print24,
            Print32,
            Print_Icon,
            Report16,
            Report24,
            Report32,
            Report_Icon,
            ReportExecute16,
            ReportExecute24,
            ReportExecute32,
            ReportExecute_Icon,
            Navigate16,
            Navigate24,
            Navigate32,
            Navigate_Icon,
            Sidebar16,
            Sidebar24,
            Sidebar32,
            Environment32,
            Mail32,
            Sidebar_Icon,
            Server,
            Information_32,
            AboutBluePanel,
            AboutBluePanelLogo,
            AboutSilverPanel,
            AboutSilverPanelLogo,
            AboutBlackPanel,
            AboutBlackPanelLogo,
            AquaMarble,
            Black,
            AquaRightPanel,
            BlueRightPanel,
            SilverRightPanel,
            BlueGradientBanner,
            SilverGradientBanner,
            BlackGradientBanner,
            ResizeOptionGrid,
        }

        /// <summary>
        /// Reads a file embedded under the TALLENEX.Shared.StruCad.Images namespace and caches it
        /// by name. Later calls return the same Image instance, so callers must not dispose it. On
        /// any failure it returns a new, uncached delete16.png image.
        /// </summary>
        public static Image GetEmbeddedDictionaryImage(String imageFile)
        {
            // A failed load is not stored, so a missing file is retried on every call.
            try
            {
                Image image = null;
                // The cached instance is handed back as is, so every caller shares one Image
                // object per file name.
                if (mImageDictionary.ContainsKey(imageFile))
                {
                    image = mImageDictionary[imageFile];
                }
                else
                {
                    // The name must include the extension, e.g. "folder.png" becomes
                    // "TALLENEX.Shared.StruCad.Images.folder.png". A missing resource gives a null
                    // stream, which makes Image.FromStream throw and reaches the catch. The stream
                    // is left open, which Image.FromStream needs for the image's lifetime.
                    image = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("TALLENEX.Shared.StruCad.Images." + imageFile));  
                    mImageDictionary.Add(imageFile, image);
                }
                return image;
            }
            catch
            {
                // Runs outside the try, so if delete16.png is also missing the exception reaches
                // the caller.
                return Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("TALLENEX.Shared.StruCad.Images.delete16.png"));
            }
        }
    }
}
