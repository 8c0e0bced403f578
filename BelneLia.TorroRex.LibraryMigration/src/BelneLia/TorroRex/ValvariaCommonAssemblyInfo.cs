using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;

namespace BelneLia.TorroRex
{
    class ValvariaCommonAssemblyInfo
    {
        public const string CompanyName = "Example Software, Inc.";
        public const string LegalTrademark = "ExampleSoft is a registered trademark of Example Software, Inc.";
        public const string LegalCopyright = "Copyright © 2020 Example Software, Inc.";
        public const string ProductName = "Contoso Assay Management";
        public const string AssemblyVersion = "7.0.0.389";
        public const string FileNumberVersion = "7.0.0.389";
        public const string aspenONEVersion = "V12";

        public const string AssemblyName = "";
        public const string AssemblyTitle = "";
        public const string AssemblyDescription = "";
        public const string AssemblyProductWithVersion = ProductName + " " + aspenONEVersion;
        public const string AssemblyCopyrightFrom_string = "2013";
        public const string AssemblyCopyrightTo_string = "2020";
        public const short AssemblyCopyrightFrom = 2013;
        public const short AssemblyCopyrightTo = 2020;
    }
}
