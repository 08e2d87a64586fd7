using System.Collections.Generic;
using System.Runtime.Serialization;

namespace BelneLia.TorroRex.UI.Infrastructure.DataType
{
    /// <summary>
    /// The assay template file: the cuts and properties a new assay starts with.
    /// </summary>
    [DataContract]
    public class VALVARIASerializableTable
    {
        /// <summary>
        /// Cuts of the input table.
        /// </summary>
        [DataMember]
        public List<VALVARIASerializableCut> Cuts { get; set; }

        /// <summary>
        /// Properties of the input table.
        /// </summary>
        [DataMember]
        public List<VALVARIASerializablePropertyInstance> PropertyInstances { get; set; }

        [DataMember]
        public List<VALVARIASerializableCut> DistillationCuts { get; set; }

        /// <summary>
        /// Cuts of the pure-component table; each one's Method is its composition basis.
        /// </summary>
        [DataMember]
        public List<VALVARIASerializableCut> ComponentCuts { get; set; }

        [DataMember]
        public List<VALVARIASerializableComponent> Components { get; set; }
    }

    /// <summary>
    /// Temperatures in SI units.
    /// </summary>
    [DataContract]
    public class VALVARIASerializableCut
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public double LT { get; set; }

        [DataMember]
        public double UT { get; set; }

        [DataMember]
        public string Method { get; set; }
    }

    [DataContract]
    public class VALVARIASerializableComponent
    {
        [DataMember]
        public string ComponentName { get; set; }
    }

    [DataContract]
    public class VALVARIASerializablePropertyInstance
    {
        [DataMember]
        public string PropertyName { get; set; }

        [DataMember]
        public string UnitValue { get; set; }

        [DataMember]
        public string DimensionName { get; set; }

        [DataMember]
        public double? ParameterValue { get; set; }

        [DataMember]
        public string ParameterUnitValue { get; set; }

        [DataMember]
        public object ParameterObjectValue { get; set; }
    }
}
