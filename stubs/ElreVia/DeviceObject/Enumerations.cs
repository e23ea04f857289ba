// Stand-in for the host's enumeration types of device parameters: each value of an enumeration
// has the value stored in the parameter, an identifier and the name shown to the user.
namespace _3S.ElreVia.DeviceObject
{
    public interface IEnumerationValue
    {
        string Identifier { get; }
        string VisibleName { get; }
    }

    public class EnumerationValue : IEnumerationValue
    {
        public EnumerationValue(string value, string identifier, string visibleName)
        {
            Value = value;
            Identifier = identifier;
            VisibleName = visibleName;
        }

        public string Value { get; }
        public string Identifier { get; }
        public string VisibleName { get; }
    }
}
