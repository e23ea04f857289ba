// Stand-in for the host's device parameters: data elements with a value, a default value and named
// sub elements; parameters add an id and channel kind; a parameter set holds them by id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace _3S.ElreVia.DeviceObject
{
    public enum ChannelType { None, Input, Output, Unspecified, variableMapping }

    public enum DiagType { None, Diag }

    public interface IDataElement
    {
        string Identifier { get; }
        string Value { get; set; }
        string DefaultValue { get; }
        bool HasSubElements { get; }
        IDataElementCollection SubElements { get; }
        IIoMapping IoMapping { get; }
    }

    public interface IDataElementCollection : IEnumerable
    {
        int Count { get; }
        IDataElement this[int index] { get; }
        IDataElement this[string identifier] { get; }
    }

    public interface IParameter : IDataElement
    {
        long Id { get; }
        ChannelType ChannelType { get; }
        AccessRight GetAccessRight(bool online);
        IList<ICustomItem> CustomItems { get; }
        string VisibleName { get; }
        string GetTypeString();
        IEnumerationValue EnumerationValue { get; }
    }

    public interface IParameter2 : IParameter
    {
        DiagType DiagType { get; }
    }

    public interface IParameterSet : IEnumerable
    {
        int Count { get; }
        IParameter GetParameter(long id);
        IParameter AddParameter(long id, string name, AccessRight onlineAccess, AccessRight offlineAccess, ChannelType channelType, string type);
        bool Contains(long id);
    }

    public class DataElement : IDataElement, IDataElementCollection
    {
        private readonly List<DataElement> _subElements = new List<DataElement>();

        public DataElement(string identifier, string value = "")
        {
            Identifier = identifier;
            Value = value;
            DefaultValue = value;
        }

        public string Identifier { get; }
        public string Value { get; set; }
        public string DefaultValue { get; set; }
        public bool HasSubElements => _subElements.Count > 0;
        public IDataElementCollection SubElements => this;

        public void Add(DataElement subElement) { _subElements.Add(subElement); }

        int IDataElementCollection.Count => _subElements.Count;
        IDataElement IDataElementCollection.this[int index] => _subElements[index];
        IDataElement IDataElementCollection.this[string identifier] =>
            _subElements.FirstOrDefault(s => s.Identifier == identifier)
            ?? throw new ArgumentException("No sub element " + identifier + " in " + Identifier);

        public IEnumerator GetEnumerator() { return _subElements.GetEnumerator(); }

        /// <summary>The I/O channel's address and the variables mapped to it.</summary>
        public IoMapping IoMapping { get; } = new IoMapping();
        IIoMapping IDataElement.IoMapping => IoMapping;
    }

    public class Parameter : DataElement, IParameter2
    {
        public Parameter(long id, string identifier, string value = "", ChannelType channelType = ChannelType.None, DiagType diagType = DiagType.None)
            : base(identifier, value)
        {
            Id = id;
            ChannelType = channelType;
            DiagType = diagType;
        }

        public long Id { get; }
        public ChannelType ChannelType { get; }
        public DiagType DiagType { get; }

        public AccessRight OnlineAccess { get; set; } = AccessRight.ReadWrite;
        public AccessRight OfflineAccess { get; set; } = AccessRight.ReadWrite;
        public AccessRight GetAccessRight(bool online) { return online ? OnlineAccess : OfflineAccess; }

        public IList<ICustomItem> CustomItems { get; } = new List<ICustomItem>();

        private string _visibleName;
        /// <summary>The name shown to the user; the identifier unless set.</summary>
        public string VisibleName { get { return _visibleName ?? Identifier; } set { _visibleName = value; } }

        /// <summary>Data type as the device description writes it, e.g. "std:INT".</summary>
        public string Type { get; set; } = "";

        /// <summary>The IEC type name, without the "std:" namespace of the device description.</summary>
        public string GetTypeString() { return Type.StartsWith("std:") ? Type.Substring(4) : Type; }

        /// <summary>The values an enumeration parameter can take.</summary>
        public List<EnumerationValue> Enumeration { get; } = new List<EnumerationValue>();

        /// <summary>The enumeration value the parameter's value selects, null when none does.</summary>
        public IEnumerationValue EnumerationValue => Enumeration.FirstOrDefault(e => e.Value == Value);
    }

    public class ParameterSet : IParameterSet
    {
        private readonly List<IParameter> _parameters = new List<IParameter>();

        public int Count => _parameters.Count;

        public IParameter GetParameter(long id) { return _parameters.FirstOrDefault(p => p.Id == id); }

        public void Add(IParameter parameter) { _parameters.Add(parameter); }

        public bool Contains(long id) { return GetParameter(id) != null; }

        /// <summary>Adds a parameter holding the default value of its type; null when the id is taken.</summary>
        public IParameter AddParameter(long id, string name, AccessRight onlineAccess, AccessRight offlineAccess, ChannelType channelType, string type)
        {
            if (Contains(id))
                return null;
            Parameter parameter = new Parameter(id, name, DefaultValue(type), channelType)
            {
                OnlineAccess = onlineAccess,
                OfflineAccess = offlineAccess,
                Type = type
            };
            _parameters.Add(parameter);
            return parameter;
        }

        private static string DefaultValue(string type)
        {
            switch (type.StartsWith("std:") ? type.Substring(4) : type)
            {
                case "BOOL": return "FALSE";
                case "STRING": case "WSTRING": return "''";
                case "REAL": case "LREAL": return "0.0";
                default: return "0";
            }
        }

        public IEnumerator GetEnumerator() { return _parameters.GetEnumerator(); }
    }
}
