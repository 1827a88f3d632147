using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("[[ASSEMBLY-TITLE]]")]
[assembly: AssemblyDescription("[[ASSEMBLY-DESCRIPTION]]")]
[assembly: AssemblyCompany("[[ASSEMBLY-COMPANY]]")]
[assembly: AssemblyProduct("[[ASSEMBLY-PRODUCT]]")]
[assembly: AssemblyCopyright("[[PLUGIN-COPYRIGHT]]")]
[assembly: AssemblyVersion("[[ASSEMBLY-VERSION]]")]
[assembly: AssemblyFileVersion("[[ASSEMBLY-FILEVERSION]]")]
[assembly: AssemblyInformationalVersion("[[ASSEMBLY-SEMANTIC-VERSION]]")]
[assembly: Guid("[[ASSEMBLY-UUID]]")]
[assembly: ComVisible(false)]

[assembly: AssemblyMetadata("Address", "[[DESCRIPTION-ADDRESS]]")]
[assembly: AssemblyMetadata("Country", "[[DESCRIPTION-COUNTRY]]")]
[assembly: AssemblyMetadata("Email", "[[DESCRIPTION-EMAIL]]")]
[assembly: AssemblyMetadata("Phone", "[[DESCRIPTION-PHONE]]")]
[assembly: AssemblyMetadata("Organization", "[[DESCRIPTION-ORG]]")]
[assembly: AssemblyMetadata("WebSite", "[[DESCRIPTION-WEBSITE]]")]
[assembly: AssemblyMetadata("UpdateUrl", "[[PLUGIN-UPDATE-URL]]")]
