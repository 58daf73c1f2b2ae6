using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("OctaneRender for Rhino")]
[assembly: AssemblyProduct("OctaneRender for Rhino")]

// The host identifies the plug-in by this Guid.
[assembly: Guid("c6b65785-0631-426c-beb9-6b53ff466827")]

[assembly: AssemblyVersion("1.0.0.0")]
// SetupForm shows the file version as the release number.
[assembly: AssemblyFileVersion("1.0.0.0")]
