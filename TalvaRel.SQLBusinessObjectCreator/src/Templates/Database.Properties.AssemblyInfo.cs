using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("{namespace}")]
[assembly: AssemblyDescription("Data access classes generated from a database schema.")]
[assembly: AssemblyConfiguration("")]
[assembly: AssemblyProduct("{namespace}")]
[assembly: ComVisible(false)]
[assembly: Guid("{GUID}")]
[assembly: AssemblyVersion("{version}")]
[assembly: AssemblyFileVersion("{version}")]
