/*
 * Checks helpers against a host container from TestHost: the static library configuration, assay
 * creation in a new current case, the check that notices a changed PIMS model file, and building
 * assays from a Spiral XML file. Each test gets a fresh container, and cases are made current
 * through the case manager before use. The library list is static, so the test that changes it
 * sets it back to null at the end, which brings back the built-in libraries.
 */
using System;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.ImportExportWZ;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using BelneLia.TorroRex.Utility;
using Microsoft.Practices.Composite.Events;
using Unity;
using Xunit;

namespace VALVARIA.Tests
{
    /// <summary>
    /// The helpers the document's jobs rest on, with the engine stand-in behind them.
    /// </summary>
    public class UtilityTests
    {
        /// <summary>
        /// A new host per test class instance; xUnit makes one instance for each test.
        /// </summary>
        private readonly IUnityContainer _container = TestHost.Create();

        private IValvariaCase NewCurrentCase()
        {
            IValvariaCaseManager caseManager = _container.Resolve<IValvariaCaseManager>();
            // The new case is set as current before it is returned, so helpers that read the
            // current case see it.
            caseManager.CurrentCase = caseManager.NewCase();
            return caseManager.CurrentCase;
        }

        [Fact]
        public void LibraryConfigurationMapsNamesAndStartsAgainAfterBeingCleared()
        {
            // Setting null resets the static list so this test starts from the built-in libraries
            // whatever earlier tests did.
            VALVARIALibraryConfiguration.Libraries = null;
            // Adding right after the null assignment works because the getter recreates the list.
            VALVARIALibraryConfiguration.Libraries.Add(new LibraryConfig { LibraryName = "Mine", UIText = "My library", IsFail = true });
            IValvariaAssayLibraryManager manager = _container.Resolve<IValvariaAssayLibraryManager>();

            Assert.Equal("Mine", VALVARIALibraryConfiguration.GetLibraryNameByUIText("My library"));
            Assert.Equal("My library", VALVARIALibraryConfiguration.GetUITextByLibraryName("Mine"));
            // An unknown library name comes back as its own UI text, while an unknown UI text maps
            // to null.
            Assert.Equal("Unknown", VALVARIALibraryConfiguration.GetUITextByLibraryName("Unknown"));
            Assert.Null(VALVARIALibraryConfiguration.GetLibraryNameByUIText("Unknown"));
            // A library marked IsFail gives no engine object, while a built-in one does.
            Assert.Null(VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(manager, "Mine"));
            Assert.NotNull(VALVARIALibraryConfiguration.GetEngineLibraryObjectByLibraryName(manager, "Assay Library 2012"));

            // The document clears the list and sets it to null; the built-in libraries come back.
            VALVARIALibraryConfiguration.Libraries = null;
            Assert.Equal(new[] { "Assay Library 2012", "Assay Library 2013" }, VALVARIALibraryConfiguration.Libraries.Select(l => l.LibraryName));
        }

        [Fact]
        public void CreateAssayGivesNullForATakenName()
        {
            IValvariaCase valvariaCase = NewCurrentCase();

            Assert.NotNull(VALVARIACreateAssayService.CreateAssay(valvariaCase, "Crude"));
            // A name already in the case, or an empty one, gives null rather than a second assay;
            // copying a null assay also gives null.
            Assert.Null(VALVARIACreateAssayService.CreateAssay(valvariaCase, "Crude"));
            Assert.Null(VALVARIACreateAssayService.CreateAssay(valvariaCase, ""));
            Assert.Null(VALVARIACreateAssayService.CopyAssayToCase(null, "Crude", valvariaCase, "Copy"));
        }

        [Fact]
        public void FileTimeCheckFailsOnceAfterAModelFileChanges()
        {
            IValvariaCase valvariaCase = NewCurrentCase();
            var options = (BelneLia.TorroRex.ShellComponent.VALVARIAOptions)_container.Resolve<IValvariaOptions>();
            options.PimsModelPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(options.PimsModelPath);
            try
            {
                string modelFile = Path.Combine(options.PimsModelPath, "CaseToValvaria.xml");
                File.WriteAllText(modelFile, "<x/>");
                // The first check with true succeeds on an unchanged file.
                Assert.True(VALVARIAUtility.CheckFileTime(valvariaCase, options, true));

                File.SetLastWriteTimeUtc(modelFile, DateTime.UtcNow.AddMinutes(1));
                // Moving the write time forward makes the check fail; passing false does not take
                // in the new time, so the next check with true fails too, and only the one after
                // it passes.
                Assert.False(VALVARIAUtility.CheckFileTime(valvariaCase, options, false));
                Assert.False(VALVARIAUtility.CheckFileTime(valvariaCase, options, true));
                Assert.True(VALVARIAUtility.CheckFileTime(valvariaCase, options, true));
            }
            finally
            {
                Directory.Delete(options.PimsModelPath, true);
            }
        }

        [Fact]
        public void SpiralXmlAssaysGetFreeNamesAndTheirCuts()
        {
            IValvariaCase valvariaCase = NewCurrentCase();
            // A case already holding Arab Light forces the imported assay to take the next free
            // name, Arab Light - 1.
            VALVARIACreateAssayService.CreateAssay(valvariaCase, "Arab Light");
            VALVARIAAssayChangeEventArgs changed = null;
            _container.Resolve<IEventAggregator>().GetEvent<VALVARIAAssayChangeEvent>().Subscribe(e => changed = e);
            string fileName = Path.GetTempFileName();
            File.WriteAllText(fileName, "<Assays><Assay Name=\"Arab Light\"><Cut Name=\"Naphtha\" LT=\"36\" UT=\"180\"/></Assay></Assays>");
            try
            {
                var spiral = new HysysRefSpiralXml(_container, _container.Resolve<IEventAggregator>());
                // One assay in the file gives exactly one new ID.
                Guid id = Assert.Single(spiral.CreateAssaysFromSpiralXml(fileName));

                IValvariaAssay assay = valvariaCase.FindAssay("Arab Light - 1");
                Assert.Equal(id, assay.uuid);
                IValvariaCutDescription cut = Assert.Single(assay.DistillationData.Cuts.Cuts);
                Assert.Equal("Naphtha", cut.Name);
                // The UT attribute becomes the cut's upper temperature, read unchanged as the SI
                // value.
                Assert.Equal(180, cut.UpperTemperature.ValueSI);
                // The import publishes an assay change event carrying the new ID.
                Assert.Equal(new[] { id }, changed.DataIds);
            }
            finally
            {
                File.Delete(fileName);
            }
        }
    }
}
