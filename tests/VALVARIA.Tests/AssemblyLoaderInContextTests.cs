/*
 * Checks that AssemblyLoaderInContext can be created inside a second AppDomain and load a DLL by
 * path there, returning the assembly for a real file and null for a missing one.
 */
using System;
using System.IO;
using VALVARIA.ShellComponent;
using Xunit;

namespace VALVARIA.Tests
{
    public class AssemblyLoaderInContextTests
    {
        [Fact]
        public void LoadsTheAssemblyInAnotherDomainAndGivesNullForAMissingFile()
        {
            // The new domain takes the current setup, so it probes the same base directory as the
            // tests.
            AppDomain domain = AppDomain.CreateDomain("LoaderTest", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                var loader = (AssemblyLoaderInContext)domain.CreateInstanceAndUnwrap(
                    typeof(AssemblyLoaderInContext).Assembly.FullName, typeof(AssemblyLoaderInContext).FullName);
                string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "VALVARIA.Tests.AddIn.dll");

                Assert.Equal("VALVARIA.Tests.AddIn", loader.LoadFrom(path).GetName().Name);
                Assert.Null(loader.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Missing.dll")));
            }
            finally
            {
                // Unloading in finally drops the second domain even when an assertion fails.
                AppDomain.Unload(domain);
            }
        }
    }
}
