// Stand-in for the host's I/O mapping of a device channel: its IEC address and the variables
// mapped on it.
namespace _3S.ElreVia.DeviceObject
{
    public interface IVariableMapping
    {
        string Variable { get; }
    }

    public interface IIoMapping
    {
        string IecAddress { get; }
        IVariableMapping[] VariableMappings { get; }
    }

    public class VariableMapping : IVariableMapping
    {
        public VariableMapping(string variable) { Variable = variable; }
        public string Variable { get; }
    }

    public class IoMapping : IIoMapping
    {
        public IoMapping(string iecAddress, params string[] variables)
        {
            IecAddress = iecAddress;
            VariableMappings = System.Array.ConvertAll(variables, v => (IVariableMapping)new VariableMapping(v));
        }

        public string IecAddress { get; }
        public IVariableMapping[] VariableMappings { get; }
    }
}
