// Stand-in for the assay engine's case manager (native ABMLdll.dll): the open cases, and a case
// saved to and opened from a simple XML file (unit set, fluid packages, assays with their
// description and distillation cuts).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using BelneLia.TorroRex.Infrastructure;

namespace VALVARIA.EngineStandIn
{
    /// <summary>
    /// Cases are kept in memory: NewCase and OpenCase return a case without adding it to CaseList,
    /// and CloseCase removes a case and clears CurrentCase if that case was current. Saving casts
    /// the case to StandInCase and writes a ValvariaCase root with Id, UnitSet and default fluid
    /// package attributes, then FluidPackage elements with their components, then Assay elements
    /// with their description fields and distillation cuts in SI temperatures. Opening reads fluid
    /// packages first, so each assay can look up its package by name, then the assays, then the
    /// unit set by name. An unknown unit set name creates a new set from SI, and an absent or empty
    /// name gives SI. Any exception while loading or parsing gives null, and IsDirty is cleared
    /// after opening or saving.
    /// </summary>
    public class StandInCaseManager : IValvariaCaseManager
    {
        private readonly IValvariaUnitTable _unitTable;

        public StandInCaseManager(IValvariaUnitTable unitTable)
        {
            _unitTable = unitTable;
            CaseList = new List<IValvariaCase>();
        }

        public List<IValvariaCase> CaseList { get; set; }

        public IValvariaCase CurrentCase { get; set; }

        /// <summary>
        /// The last run mode code the shell gave.
        /// </summary>
        public int RunMode { get; private set; }

        public void SetVALVARIARunMode(int runMode)
        {
            RunMode = runMode;
        }

        /// <summary>
        /// A new empty case in SI units; the caller adds it to CaseList.
        /// </summary>
        public IValvariaCase NewCase()
        {
            var newCase = new StandInCase();
            newCase.CurrentUnits = _unitTable.SISet;
            newCase.IsDirty = false;
            return newCase;
        }

        /// <summary>
        /// The caller adds the case to CaseList. Returns null for a missing or unreadable file.
        /// </summary>
        public IValvariaCase OpenCase(string fileName)
        {
            try
            {
                XElement root = XDocument.Load(fileName).Root;
                if (root.Name != "ValvariaCase")
                {
                    return null;
                }
                var openCase = new StandInCase((Guid)root.Attribute("Id"));
                foreach (XElement packageElement in root.Elements("FluidPackage"))
                {
                    openCase.CreateFluidPackage((string)packageElement.Attribute("Name"), packageElement.Elements("Component").Select(ReadComponent).ToList());
                }
                openCase.DefaultRefsysFP = (string)root.Attribute("DefaultFluidPackage") ?? string.Empty;
                foreach (XElement assayElement in root.Elements("Assay"))
                {
                    openCase.AddAssay(ReadAssay(assayElement, openCase), -1);
                }
                string unitSetName = (string)root.Attribute("UnitSet");
                IValvariaUnitSet unitSet = _unitTable.UnitSets.FirstOrDefault(s => s.Name == unitSetName);
                if (unitSet == null && !string.IsNullOrEmpty(unitSetName))
                {
                    unitSet = _unitTable.CreateUnitSet(unitSetName, _unitTable.SISet);
                }
                openCase.CurrentUnits = unitSet ?? _unitTable.SISet;
                openCase.IsDirty = false;
                return openCase;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The file version is only written down; every version is saved the same way.
        /// </summary>
        public void SaveCaseAs(IValvariaCase valvariaCase, string fileName, string fileVersion = null)
        {
            var saveCase = (StandInCase)valvariaCase;
            var root = new XElement("ValvariaCase",
                new XAttribute("Version", string.IsNullOrEmpty(fileVersion) ? "V12" : fileVersion),
                new XAttribute("Id", saveCase.uuid),
                new XAttribute("UnitSet", saveCase.CurrentUnits == null ? string.Empty : saveCase.CurrentUnits.Name),
                new XAttribute("DefaultFluidPackage", saveCase.DefaultRefsysFP ?? string.Empty));
            foreach (StandInFluidPackage package in saveCase.FluidPackages)
            {
                root.Add(new XElement("FluidPackage",
                    new XAttribute("Name", package.Name),
                    package.Components.Select(WriteComponent)));
            }
            foreach (IValvariaAssay assay in saveCase.Assays)
            {
                root.Add(WriteAssay(assay));
            }
            new XDocument(root).Save(fileName);
            saveCase.IsDirty = false;
        }

        public void CloseCase(IValvariaCase valvariaCase)
        {
            CaseList.Remove(valvariaCase);
            if (CurrentCase == valvariaCase)
            {
                CurrentCase = null;
            }
        }

        private static XElement WriteAssay(IValvariaAssay assay)
        {
            var fluidPackage = assay.RefsysFluidPkg as StandInFluidPackage;
            return new XElement("Assay",
                new XAttribute("Id", assay.uuid),
                new XAttribute("Name", assay.Name),
                new XAttribute("Type", assay.AssayType),
                new XAttribute("Status", assay.Description.Status),
                new XAttribute("Source", assay.Description.FromSource ?? string.Empty),
                new XAttribute("Profile", assay.Description.ProfileName ?? string.Empty),
                new XAttribute("BackBlend", assay.IsBackBlend),
                new XAttribute("FluidPackage", fluidPackage == null ? string.Empty : fluidPackage.Name),
                assay.DistillationData.Cuts.Cuts.Select(c => new XElement("Cut",
                    new XAttribute("Name", c.Name ?? string.Empty),
                    new XAttribute("LT", c.LowerTemperature.ValueSI),
                    new XAttribute("UT", c.UpperTemperature.ValueSI))));
        }

        private static StandInAssay ReadAssay(XElement element, StandInCase openCase)
        {
            var assay = new StandInAssay((string)element.Attribute("Name"), (Guid)element.Attribute("Id"));
            assay.AssayType = (ValvariaAssayType)Enum.Parse(typeof(ValvariaAssayType), (string)element.Attribute("Type"));
            var description = (StandInAssayDescription)assay.Description;
            description.Status = (ValvariaAssayStatus)Enum.Parse(typeof(ValvariaAssayStatus), (string)element.Attribute("Status"));
            description.FromSource = (string)element.Attribute("Source");
            description.ProfileName = (string)element.Attribute("Profile");
            assay.IsBackBlend = (bool)element.Attribute("BackBlend");
            assay.RefsysFluidPkg = openCase.FindFluidPackage((string)element.Attribute("FluidPackage"));
            foreach (XElement cutElement in element.Elements("Cut"))
            {
                IValvariaCutDescription cut = assay.DistillationData.Cuts.CreateCut();
                cut.Name = (string)cutElement.Attribute("Name");
                cut.LowerTemperature.ValueSI = (double)cutElement.Attribute("LT");
                cut.UpperTemperature.ValueSI = (double)cutElement.Attribute("UT");
            }
            return assay;
        }

        private static XElement WriteComponent(VALVARIAComponentFormat component)
        {
            return new XElement("Component",
                new XAttribute("Name", component.Name ?? string.Empty),
                new XAttribute("IsHypo", component.IsHypo),
                new XAttribute("MolecularWeight", component.MolecularWeight),
                new XAttribute("BoilingPoint", component.BoilingPoint),
                new XAttribute("Density", component.Density),
                new XAttribute("LowTemperature", component.LowTemperature),
                new XAttribute("HighTemperature", component.HighTemperature));
        }

        private static VALVARIAComponentFormat ReadComponent(XElement element)
        {
            return new VALVARIAComponentFormat
            {
                Name = (string)element.Attribute("Name"),
                IsHypo = (bool)element.Attribute("IsHypo"),
                MolecularWeight = (double)element.Attribute("MolecularWeight"),
                BoilingPoint = (double)element.Attribute("BoilingPoint"),
                Density = (double)element.Attribute("Density"),
                LowTemperature = (double)element.Attribute("LowTemperature"),
                HighTemperature = (double)element.Attribute("HighTemperature")
            };
        }
    }
}
