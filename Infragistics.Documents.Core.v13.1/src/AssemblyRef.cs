/*
 * Collects constant strings naming the assembly, its product, its description and its resource
 * base, composing several from one prefix and from AssemblyVersion constants so a version change
 * reaches them at compile time.
 */
using System.Diagnostics.CodeAnalysis;
using Infragistics.Shared;

internal class AssemblyRef {
	public const string BaseResourceName = "Infragistics.Documents.Core.strings";
	internal const string AssemblyPrefix = "Infragistics"; 
	/// <summary>
	/// Built from prefix and MajorMinor, giving "Infragistics.Documents.Core.v13.1"; the version changes
	/// with AssemblyVersion.
	/// </summary>
	internal const string AssemblyName = AssemblyPrefix + ".Documents.Core.v" + AssemblyVersion.MajorMinor;
	internal const string AssemblyProduct = AssemblyPrefix + ".Documents.Core";
	internal const string AssemblyDescriptionBase = "Infragistics Document Core class library";
	/// <summary>
	/// Takes the build configuration from AssemblyVersion so the two always agree.
	/// </summary>
	internal const string Configuration = AssemblyVersion.Configuration;
	internal const string ProductTitleSuffix = "";

}
