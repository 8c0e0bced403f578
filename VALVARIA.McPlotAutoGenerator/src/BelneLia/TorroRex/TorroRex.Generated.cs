/*
 * Holds assembly and product metadata as compile-time constants, which other code can use in
 * attributes and constant string expressions; nothing here runs at run time.
 */
using System.Reflection;

namespace BelneLia.TorroRex
{
    internal class ValvariaCommonAssemblyInfo
    {
        public const string CompanyName = "Contoso Labs Ltd.";
        public const string LegalTrademark = "Contoso is a registered trademark of Contoso Labs Ltd.";
        public const string LegalCopyright = "Copyright © 2020 Contoso Labs Ltd.";
        public const string ProductName = "Assay Management";    
        public const string AssemblyVersion = "7.0.0.389";
        public const string FileNumberVersion = "7.0.0.389";
        public const string SuiteVersion = "V12";
        
        public const string AssemblyName = "";
        public const string AssemblyTitle = "";
        public const string AssemblyDescription = "";
        /// <summary>
        /// The compiler builds this from the product name, a single space and the suite version, so
        /// changing either of those constants changes this one too.
        /// </summary>
        public const string AssemblyProductWithVersion = ProductName + " " + SuiteVersion;    

        public const short AssemblyCopyrightFrom = 2013;
        public const short AssemblyCopyrightTo = 2020;
        public const string AssemblyCopyrightFrom_string = "2013";
        public const string AssemblyCopyrightTo_string = "2020";
    }
}
