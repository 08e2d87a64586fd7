/*
 * Exercises VALVARIAOptions: backing settings up to a per-user temp folder and restoring them into
 * a second object with the same CurrentId, the time log written to a file, the profile generation
 * log, the PIMS model path and name taken from the ASSAYX path, and the merged crude code list.
 * Each test gets its own options with a random CurrentId, and Dispose removes that temp folder and
 * any files the test listed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Json;
using System.Linq;
using BelneLia.TorroRex.ShellComponent;
using Xunit;

namespace VALVARIA.Tests
{
    public class OptionsTests : IDisposable
    {
        /// <summary>
        /// A random CurrentId gives each test its own TempPath, so backups from different tests do
        /// not meet.
        /// </summary>
        private readonly VALVARIAOptions _options = new VALVARIAOptions { CurrentId = Guid.NewGuid().ToString() };
        private readonly List<string> _filesToDelete = new List<string>();

        public void Dispose()
        {
            // Guarded because tests that never back up leave no temp folder to delete.
            if (Directory.Exists(_options.TempPath))
            {
                Directory.Delete(_options.TempPath, true);
            }
            _filesToDelete.ForEach(File.Delete);
        }

        private VALVARIAOptions SameUser()
        {
            // The same CurrentId gives the same TempPath, so this object reads the files the first
            // one wrote.
            return new VALVARIAOptions { CurrentId = _options.CurrentId };
        }

        [Fact]
        public void BackupAndRestoreCarryTheSettingsOver()
        {
            _options.SetDataObject("FormSetting", "wide");
            _options.SetDataObject("Extra", 42);
            _options.IsShowChevronParser = true;
            _options.BackupSetting();

            VALVARIAOptions restored = SameUser();
            // Clearing Extra first shows the restore puts it back; it comes back as the string
            // "42", not the int.
            restored.SetDataObject("Extra", null);
            restored.RestoreSetting();

            Assert.Equal("wide", restored.GetDataObject("FormSetting"));
            Assert.Equal("42", restored.GetDataObject("Extra"));
            Assert.True(restored.IsShowChevronParser);
            // A key that was never set before the backup stays null after the restore.
            Assert.Null(restored.GetDataObject("AddLibraryAssayFormat"));
        }

        [Fact]
        public void OptionSetIsWrittenLastAndBadJsonKeepsTheFlag()
        {
            _options.SetDataObject("Option", "not JSON");
            _options.BackupSetting();
            // Option.set holds the flag's false value rather than the "not JSON" text stored under
            // Option, so the flag's write is the one that ends up in the file.
            string option = File.ReadAllText(Path.Combine(_options.TempPath, "Option.set"));
            Assert.False((bool)JsonValue.Parse(option)["IsShowChevronParser"]);

            File.WriteAllText(Path.Combine(_options.TempPath, "Option.set"), "{ broken");
            VALVARIAOptions restored = SameUser();
            // Setting the flag true before restoring shows that unreadable JSON leaves it as it
            // was.
            restored.IsShowChevronParser = true;
            restored.RestoreSetting();
            Assert.True(restored.IsShowChevronParser);
        }

        [Fact]
        public void CustomerPathIsKeptWhileTempPathFollowsTheUser()
        {
            var options = new VALVARIAOptions();
            string customerPath = options.CustomerPath;
            string tempPath = options.TempPath;

            options.CurrentId = "user";

            Assert.Equal(customerPath, options.CustomerPath);
            // TempPath gains the id and a backslash: with CurrentId "user" it becomes the old
            // TempPath followed by user\.
            Assert.Equal(tempPath + @"user\", options.TempPath);
        }

        [Fact]
        public void TimingLogWritesTheGapsBetweenRecords()
        {
            string fileName = Guid.NewGuid() + ".log";
            _filesToDelete.Add(Path.GetTempPath() + fileName);
            DateTime start = new DateTime(2026, 1, 1, 10, 0, 0, DateTimeKind.Utc);
            _options.RecordCurrentTime("dropped");
            // Clearing drops the record just made, so it never reaches the file.
            _options.ClearTimeLog();
            // Both records go in at index 0, so "first" (at start) ends up ahead of "second" (1250
            // ms later); each line's cost is the gap from the record before, giving 0 and then
            // 1250.
            _options.InsertTimeLogRecord(start.AddMilliseconds(1250), "second", 0);
            _options.InsertTimeLogRecord(start, "first", 0);

            _options.WriteLogToFile(fileName);

            string[] lines = File.ReadAllLines(Path.GetTempPath() + fileName);
            Assert.Equal(2, lines.Length);
            Assert.EndsWith(" : cost 0    : first", lines[0]);
            Assert.EndsWith(" : cost 1250    : second", lines[1]);
            // Two records are held, so inserting at index 3 is out of range and throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => _options.InsertTimeLogRecord(start, "late", 3));
        }

        [Fact]
        public void ProfileGenerationLogAppendsToTheCaseFolder()
        {
            // casePath is given without a trailing separator; the log file is then created inside
            // that folder.
            _options.casePath = Path.GetTempPath().TrimEnd('/', '\\');
            string logPath = Path.Combine(_options.casePath, "AutoGenerateProfile.log");
            _filesToDelete.Add(logPath);
            // Removing any earlier log first lets the read below see only these two lines.
            File.Delete(logPath);

            _options.AddMessageToProfileGenerateLogFile("first");
            _options.AddMessageToProfileGenerateLogFile("second");

            // Each call appends one line, in call order.
            Assert.Equal(new[] { "first", "second" }, File.ReadAllLines(logPath));
        }

        [Fact]
        public void PimsModelFolderAndNameComeFromTheAssayxPath()
        {
            // Before any ASSAYX path is set the save name is empty.
            Assert.Equal(string.Empty, _options.GetPimsModelSaveCaseName());

            _options.ASSAYXToValvariaXml = @"Crude\CaseToValvaria.xml";
            _options.SetPimsModelPathAndName();

            Assert.Equal("Crude", _options.PimsModelPath);
            // The name is the folder name plus "_Case": folder Crude gives Crude_Case, and the
            // save name is then Crude\Crude_Case.valvaria.
            Assert.Equal("Crude_Case", _options.PimsModelName);
            Assert.Equal(@"Crude\Crude_Case.valvaria", _options.GetPimsModelSaveCaseName());
        }

        [Fact]
        public void APathWithoutFolderLeavesTheModelUnchanged()
        {
            _options.PimsModelName = "Kept";
            _options.ASSAYXToValvariaXml = "CaseToValvaria.xml";

            _options.SetPimsModelPathAndName();

            // With no folder part in the ASSAYX path the model path stays empty, the name set
            // earlier is kept and the save name is empty.
            Assert.Equal(string.Empty, _options.PimsModelPath);
            Assert.Equal("Kept", _options.PimsModelName);
            Assert.Equal(string.Empty, _options.GetPimsModelSaveCaseName());
        }

        [Fact]
        public void ExistingCrudeCodesAreJoinedInFirstSeenOrder()
        {
            _options.ExistingAssaysPIMSCrudeCodeLst = new List<string> { "A", "B", "A" };
            _options.ExistingOtherPIMSCrudeCodeLst = new List<string> { "C", "B" };

            // Duplicates are dropped keeping first appearance: A, B, A followed by C, B gives A,
            // B, C.
            Assert.Equal(new[] { "A", "B", "C" }, _options.GetAllExistingPIMSCrudeCodes().ToArray());
        }
    }
}
