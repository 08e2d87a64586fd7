/*
 * Reads an assay XML file and adds each assay it lists, with that assay's cuts, to the current
 * case, which comes from the case manager the container resolves. The static create service makes
 * each assay under a free name. It returns the ids of the assays made. When at least one was made,
 * it publishes two events so listeners and the navigator tree pick up the new assays.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;
using BelneLia.TorroRex.Infrastructure;
using BelneLia.TorroRex.UI.Infrastructure;
using Microsoft.Practices.Composite.Events;
using Unity;

namespace BelneLia.TorroRex.Utility
{
    /// <summary>
    /// Creates assays in the current case from an assay XML file written by Spiral:
    /// &lt;Assays&gt;&lt;Assay Name="..."&gt;&lt;Cut Name="..." LT="..." UT="..."/&gt;...&lt;/Assay&gt;&lt;/Assays&gt;,
    /// temperatures in SI units. Each assay gets a name no assay of the case has yet, and its cuts
    /// become its distillation cuts.
    /// </summary>
    public class HysysRefSpiralXml
    {
        private readonly IUnityContainer _container;
        private readonly IEventAggregator _eventAggregator;

        public HysysRefSpiralXml(IUnityContainer container, IEventAggregator eventAggregator)
        {
            _container = container;
            _eventAggregator = eventAggregator;
        }

        public List<Guid> CreateAssaysFromSpiralXml(string fileName)
        {
            var assayIds = new List<Guid>();
            IValvariaCase valvariaCase = _container.Resolve<IValvariaCaseManager>().CurrentCase;
            // With no open case nothing is read and the empty list is returned.
            if (valvariaCase == null)
            {
                return assayIds;
            }
            foreach (XElement assayElement in XDocument.Load(fileName).Root.Elements("Assay"))
            {
                string name = (string)assayElement.Attribute("Name");
                IValvariaAssay assay = VALVARIACreateAssayService.CreateAssay(valvariaCase, name);
                // A taken name gets a counter appended until a free one is found, e.g. "Brent"
                // taken and "Brent - 1" taken gives "Brent - 2"; an empty name also falls through
                // to " - 1".
                for (int i = 1; assay == null; i++)
                {
                    assay = VALVARIACreateAssayService.CreateAssay(valvariaCase, name + " - " + i);
                }
                foreach (XElement cutElement in assayElement.Elements("Cut"))
                {
                    IValvariaCutDescription cut = assay.DistillationData.Cuts.CreateCut();
                    cut.Name = (string)cutElement.Attribute("Name");
                    // The invariant culture reads "350.5" the same under any user locale; a
                    // missing LT or UT attribute casts to null and double.Parse throws, which ends
                    // the import for the rest of the file.
                    cut.LowerTemperature.ValueSI = double.Parse((string)cutElement.Attribute("LT"), CultureInfo.InvariantCulture);
                    cut.UpperTemperature.ValueSI = double.Parse((string)cutElement.Attribute("UT"), CultureInfo.InvariantCulture);
                }
                assayIds.Add(assay.uuid);
            }
            // Both events go out only when something was created: first the assay change for the
            // case, then the tree refresh.
            if (assayIds.Count > 0)
            {
                _eventAggregator.GetEvent<VALVARIAAssayChangeEvent>().Publish(new VALVARIAAssayChangeEventArgs(VALVARIAAssayChangedType.New, assayIds, valvariaCase.uuid));
                _eventAggregator.GetEvent<VALVARIARefreshTreeEvent>().Publish(new VALVARIARefreshTreeEventArgs { Type = "update" });
            }
            return assayIds;
        }
    }
}
