/*
 * Offers the SoftMotion editor for child connectors whose module type is one of ten drive, encoder
 * or logic types. GetMatch scores a connector and Create builds the editor, and both test the same
 * list of types. SoftMotionEditor.Reload picks its pages from the same types, so a new type must
 * be added in all three places.
 */
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.Engine;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.Core.Views;

using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.DeviceEditor;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	[TypeGuid("{B58CDD58-C0B7-4530-BC80-F16A7E7E73B6}")]
	public class DeviceSMEditorFactory : IConnectorEditorFactory
	{
		#region IConnectorEditorFactory members

		/// <summary>
		/// Returns 100 for a matching child connector and -1 otherwise; for example, an
		/// SM_ENCODER_CAN child scores 100, while the same module type on a parent connector scores
		/// -1.
		/// </summary>
		public int GetMatch(IDeviceObject deviceObject, IConnector connector)
		{
			int iModuleType=connector.ModuleType;
			if(connector.ConnectorRole==ConnectorRole.Child)
			{
				if(iModuleType==DeviceSoftMotionConstants.SM_DRIVE_GENERAL ||
				   iModuleType==DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL ||
					iModuleType == DeviceSoftMotionConstants.SM_DRIVE_CAN ||
                    iModuleType == DeviceSoftMotionConstants.SM_DRIVE_ETHERCAT ||
                    iModuleType == DeviceSoftMotionConstants.SM_DRIVE_SPECIFIC ||
				   iModuleType==DeviceSoftMotionConstants.SM_ENCODER ||
                   iModuleType == DeviceSoftMotionConstants.SM_ENCODER_FIX ||
				   iModuleType==DeviceSoftMotionConstants.SM_ENCODER_CAN ||
                   iModuleType == DeviceSoftMotionConstants.SM_ENCODER_ETHERCAT ||
                   iModuleType == DeviceSoftMotionConstants.SM_DRIVE_LOGIC)
                    return 100;
			}
            return -1;
		}

		/// <summary>
		/// Returns null for any connector that GetMatch would reject; only the module type is
		/// passed to the new editor.
		/// </summary>
		public IConnectorEditor Create(IDeviceObject deviceObject, IConnector connector, HideParameterDelegate paramFilter)
		{
			int iModuleType=connector.ModuleType;
			IConnectorEditor pe=null;
			if(connector.ConnectorRole==ConnectorRole.Child)
			{
				if(iModuleType==DeviceSoftMotionConstants.SM_DRIVE_GENERAL ||
				   iModuleType==DeviceSoftMotionConstants.SM_DRIVE_CAN ||
                   iModuleType == DeviceSoftMotionConstants.SM_DRIVE_ETHERCAT ||
                   iModuleType == DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL ||
                   iModuleType == DeviceSoftMotionConstants.SM_DRIVE_SPECIFIC ||
                   iModuleType == DeviceSoftMotionConstants.SM_ENCODER ||
				   iModuleType==DeviceSoftMotionConstants.SM_ENCODER_FIX ||
				   iModuleType==DeviceSoftMotionConstants.SM_ENCODER_CAN ||
                   iModuleType == DeviceSoftMotionConstants.SM_ENCODER_ETHERCAT ||
                   iModuleType == DeviceSoftMotionConstants.SM_DRIVE_LOGIC)
					pe=new SoftMotionEditor(iModuleType);
			}
            return pe;
		}

		#endregion
	}
}
