namespace BelneLia.TorroRex
{
    using System.Reflection;
    class ValvariaCommonAssemblyInfo
    {
        /// <summary>
        /// Define Constants
        /// </summary>
        public const string CompanyName = "Northwind Systems Ltd.";

        public const string LegalTrademark = "Northwind is a registered trademark of Northwind Systems Ltd.";

        public const string LegalCopyright = "Copyright © 2020 Northwind Systems Ltd.";

        public const string ProductName = "Northwind Assay Management";

        public const string AssemblyVersion = "7.0.0.389";

        public const string FileNumberVersion = "7.0.0.389";

        public const string ixreRioVersion = "V12";

        public const string AssemblyName = "";

        public const string AssemblyTitle = "";

        public const string AssemblyDescription = "";

        public const string AssemblyProductWithVersion = ProductName + " " + ixreRioVersion;

        public const short AssemblyCopyrightFrom = 2013;

        public const short AssemblyCopyrightTo = 2020;

        public const string AssemblyCopyrightFrom_string = "2013";

        public const string AssemblyCopyrightTo_string = "2020";

        /// <summary>
        /// Define class ValvariaCommonAssemblyInfo
        /// </summary>
        public ValvariaCommonAssemblyInfo()
        {
        }

    }
}
