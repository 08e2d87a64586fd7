// Stand-in for the sibling import modules: the Excel workbook reader (with ExcelDataReader), the
// builder of assays from the read tables, and the CRU text file reader. Plain: names, units and
// cuts are taken over, nothing is calculated.
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using ExcelDataReader;
using Microsoft.Practices.Composite.Events;

namespace VALVARIA.EngineStandIn
{
    /// <summary>
    /// Reads each worksheet into a DataTable named after the sheet, one row per sheet row, cells
    /// as read (DBNull when empty). The key is the sheet's index in the workbook.
    /// </summary>
    public class StandInExcelReader : IValvariaGetAssaysFromExcel
    {
        public Dictionary<int, List<DataTable>> GetAssaysFromExcel(string fileName, List<string> sheetNames, VALVARIADownloadLog logFile)
        {
            var assays = new Dictionary<int, List<DataTable>>();
            using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read))
            using (IExcelDataReader reader = ExcelReaderFactory.CreateReader(stream))
            {
                int sheetIndex = 0;
                do
                {
                    if (sheetNames == null || sheetNames.Count == 0 || sheetNames.Contains(reader.Name))
                    {
                        var table = new DataTable(reader.Name);
                        while (reader.Read())
                        {
                            while (table.Columns.Count < reader.FieldCount)
                            {
                                table.Columns.Add("Column" + table.Columns.Count, typeof(object));
                            }
                            DataRow row = table.NewRow();
                            for (int i = 0; i < reader.FieldCount; i++)
                            {
                                row[i] = reader.GetValue(i) ?? DBNull.Value;
                            }
                            table.Rows.Add(row);
                        }
                        assays.Add(sheetIndex, new List<DataTable> { table });
                        if (logFile != null)
                        {
                            logFile.AddLine("Read sheet " + reader.Name + ": " + table.Rows.Count + " rows.");
                        }
                    }
                    sheetIndex++;
                }
                while (reader.NextResult());
            }
            return assays;
        }
    }

    /// <summary>
    /// One assay per key, named after its first table (made unique in the case). The table's rows
    /// from index 4 on become the properties of the assay's "Input" table: column 0 the property
    /// name, column 1 its unit.
    /// </summary>
    public class StandInDataSetBuilder : IValvariaBuildAssaysFromDataSet
    {
        public List<Guid> BuildAssaysFromDataSet(IValvariaCase valvariaCase, IValvariaUnitTable unitTable, Dictionary<int, List<DataTable>> dataSetAssays, VALVARIADownloadLog logFile)
        {
            var ids = new List<Guid>();
            foreach (var pair in dataSetAssays.OrderBy(p => p.Key))
            {
                DataTable table = pair.Value == null ? null : pair.Value.FirstOrDefault();
                if (table == null)
                {
                    continue;
                }
                string name = string.IsNullOrEmpty(table.TableName) ? "Assay" : table.TableName;
                IValvariaAssay assay = valvariaCase.CreateAssay(StandInNames.UniqueAssayName(valvariaCase, name));
                assay.Description.FromSource = "Excel";
                IValvariaPropertiesForCutsTable input = assay.CreateRawDataTable("Input");
                for (int rowIndex = 4; rowIndex < table.Rows.Count; rowIndex++)
                {
                    string propertyName = Text(table.Rows[rowIndex], 0);
                    if (string.IsNullOrEmpty(propertyName))
                    {
                        continue;
                    }
                    IValvariaPropertyInstance property = input.Properties.CreatePropertyInstance(propertyName);
                    IValvariaUnitValue unit = property.UnitDimension.FindValue(Text(table.Rows[rowIndex], 1));
                    if (unit != null)
                    {
                        property.UnitValue = unit;
                    }
                }
                ids.Add(assay.uuid);
                if (logFile != null)
                {
                    logFile.AddLine("Created assay " + assay.Name + ".");
                }
            }
            return ids;
        }

        private static string Text(DataRow row, int column)
        {
            if (column >= row.Table.Columns.Count || row[column] == DBNull.Value || row[column] == null)
            {
                return null;
            }
            return Convert.ToString(row[column], CultureInfo.InvariantCulture).Trim();
        }
    }

    /// <summary>
    /// A CRU file gives one assay, named after the file, with one distillation cut per non-empty
    /// line "name,LT,UT" (temperatures in C); lines that do not read so are skipped.
    /// </summary>
    public class StandInCruReader : IValvariaGetAssayFromCRUFile
    {
        private readonly IEventAggregator _eventAggregator;

        public StandInCruReader(IEventAggregator eventAggregator)
        {
            _eventAggregator = eventAggregator;
        }

        public void GetAssaysFromCRU(IValvariaCase valvariaCase, string fileName)
        {
            string name = StandInNames.UniqueAssayName(valvariaCase, Path.GetFileNameWithoutExtension(fileName));
            IValvariaAssay assay = valvariaCase.CreateAssay(name);
            assay.Description.FromSource = "CRU file";
            foreach (string line in File.ReadAllLines(fileName))
            {
                string[] parts = line.Split(',');
                double lower;
                double upper;
                if (parts.Length >= 3
                    && !string.IsNullOrWhiteSpace(parts[0])
                    && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out lower)
                    && double.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out upper))
                {
                    IValvariaCutDescription cut = assay.DistillationData.Cuts.CreateCut();
                    cut.Name = parts[0].Trim();
                    cut.LowerTemperature.ValueSI = lower;
                    cut.UpperTemperature.ValueSI = upper;
                }
            }
            _eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(
                new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.New, new List<Guid> { assay.uuid }, valvariaCase.uuid));
            _eventAggregator.GetEvent<VALVARIARefreshTreeEvent>().Publish(new VALVARIARefreshTreeEventArgs { Type = "update" });
        }
    }

    public static class StandInNames
    {
        /// <summary>
        /// The name when no assay of the case has it, else the first free "name - n" (n from 1).
        /// </summary>
        public static string UniqueAssayName(IValvariaCase valvariaCase, string name)
        {
            string baseName = string.IsNullOrEmpty(name) ? "Assay" : name;
            string unique = baseName;
            for (int n = 1; valvariaCase.FindAssay(unique) != null; n++)
            {
                unique = baseName + " - " + n;
            }
            return unique;
        }
    }
}
