// The code's "using Microsoft.Practices.Unity;" lines name the old Unity namespace. The real
// Unity package (namespace Unity) serves the types; this empty namespace keeps those usings valid.
namespace Microsoft.Practices.Unity
{
}
