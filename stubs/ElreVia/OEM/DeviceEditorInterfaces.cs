// Stand-in for the OEM host contracts of the device editor: the rules an expansion module's
// parameters follow while they are edited, and the services the host starts.
using System.Collections.Generic;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceObject;

namespace Zallanex.Automation.OEM.MSDDeviceEditorInterfaces
{
    /// <summary>Raised by a rule for each field whose value or label it changed.</summary>
    public delegate void ParameterModified(IParameter parameter, string fieldName);

    public interface IBaseDeviceParameterRules
    {
        event ParameterModified parameterModified;
        bool CheckRules(long id, string fieldName, object value);
        bool IsEnabled(long parameterId, string fieldName);
        void SaveValue(long parameterId, string fieldName, object value);
    }

    public interface IExpansionParameterRules : IBaseDeviceParameterRules
    {
        void Initialize(IConnectorEditorFrame connectorEditorFrame, int connectorId);
    }

    public interface IDeviceParameterFiltering
    {
        IList<IFixedChoiceData> FilterChoiceData(long parameterId, string fieldName, IList<IFixedChoiceData> initialList);
        int FilterChoiceIndex(long parameterId, string fieldName, int index);
    }

    public interface IDeviceParameterFilterStrings
    {
        string FilterTypeString(long parameterId, string fieldName, string type);
    }
}

namespace Zallanex.Automation.OEM.ServicesInterface
{
    public interface IMXXXServices
    {
        void Init();
        void InitAfterUI();
    }
}
