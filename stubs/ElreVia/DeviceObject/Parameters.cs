// Stand-in for the host's device parameters: data elements with a value, a default value and named
// sub elements; parameters add an id and channel kind; a parameter set holds them by id.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace _3S.ElreVia.DeviceObject
{
    public enum ChannelType { None, Input, Output }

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
        string VisibleName { get; }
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

        /// <summary>The I/O channel's address and mapped variables; null for an element that is no channel.</summary>
        public IIoMapping IoMapping { get; set; }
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

        private string _visibleName;

        /// <summary>The name the device description shows; the identifier when it gives none.</summary>
        public string VisibleName
        {
            get { return _visibleName ?? Identifier; }
            set { _visibleName = value; }
        }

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

        public IEnumerator GetEnumerator() { return _parameters.GetEnumerator(); }
    }
}
