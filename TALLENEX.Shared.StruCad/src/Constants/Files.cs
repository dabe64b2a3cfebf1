/*
 * Holds the model file version, file and folder names, the registry key paths and value names the
 * application looks up, and the default database command timeout. Each member is a compile-time
 * constant except StruCadPath, which is read from the current application domain once, when
 * Directories is first used.
 */
using System;
using System.IO;

namespace TALLENEX.Shared.StruCad.Constants
{
    public static class Version
    {
        /// <summary>
        /// The version written to and expected in the cad3d model file header.
        /// </summary>
        public const double CadFileVersion = 7.0;

        public const int MSOutlookEarlyVersion = 11;
        public const int MSOutlookLatestVersion = 16;

        /// <summary>
        /// Fields of a version shown as major.minor.
        /// </summary>
        public const int MajorMinorFieldCount = 2;

        public const string StruCadCurrentRegistryVersion = @"SOFTWARE\TALLENEX\StruCad\Current";
        public const string SQLInstallationRegistryVersion = "100";
    }

    public static class Files
    {
        public const string CadFile = "cad3d.cad";
        public const string UserCatFile = "usercat.usr";
        public const string PPLateNumFile = "usrpplatenumber.txt";
        /// <summary>
        /// A relative path; the verbatim string keeps the backslash literal, so it names a file in
        /// a config subfolder of whatever folder it is combined with.
        /// </summary>
        public const string LanguageConfigFile = @"config\languages.cfg";
        public const string StruCadHelpFile = "StruCad.chm";
        /// <summary>
        /// Includes the leading dot, so it can be appended straight to a file name.
        /// </summary>
        public const string DatabaseBackupFileExtension = ".bak";
        public const string OutlookExecutable = "OUTLOOK.EXE";
        public const string SystemInformationExe = "msinfo32.exe";
    }

    /// <summary>
    /// Names of single folders, not full paths, apart from StruCadPath.
    /// </summary>
    public static class Directories
    {
        /// <summary>
        /// The folder the program was installed in, which holds its config and help files.
        /// </summary>
        public static readonly string StruCadPath = AppDomain.CurrentDomain.BaseDirectory;

        public const string Cad3dDirectory = "cad3d";
        public const string InstalledLayoutFiles = "Layouts";
        public const string ToolBarLayouts = "ToolBarLayouts";
        public const string SQLBinnDirectory = "Binn";
    }

    public static class StruCadRegistry
    {
        public const string LanguageRegistryKey = "Language";
        public const string MSOfficeRootRegistryKey = @"SOFTWARE\Microsoft\Office";
        /// <summary>
        /// Unlike the keys with a SOFTWARE root, this and SQLToolsRegistryKey are subkey paths
        /// relative to another key, not paths from a hive.
        /// </summary>
        public const string MSOutlookInstallRegistryKey = @"Outlook\InstallRoot";
        public const string MSSystemInfoRegistryKey = @"SOFTWARE\Microsoft\Shared Tools\MSInfo";
        public const string SQLRootRegistryKey = @"SOFTWARE\Microsoft\Microsoft SQL Server";
        public const string SQLToolsRegistryKey = @"Tools\ClientSetup";
    }

    /// <summary>
    /// Names of values read inside registry keys, not key paths.
    /// </summary>
    public static class StruCadRegistryValueKey
    {
        public const string LanguageDLLValueKey = "LanguageDLL";
        public const string MSInfoPathValueKey = "Path";
        public const string SQLInstallPathValueKey = "SQLPath";
    }

    public static class Database
    {
        /// <summary>
        /// Seconds a command may run before it times out.
        /// </summary>
        public const int DefaultCommandTimeout = 30;
    }
}
