using System;
using _3S.ElreVia.DeviceObject;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	/// <summary>
	/// The system interface of StaticSoftMotionEditor: the checks and mapping updates the host
	/// runs over the SoftMotion axes of a device.
	/// </summary>
	public interface IStaticSoftMotionEditor2
	{
		bool ValuesCorrect(IDeviceObject3 doPlc);
		void UpdateMapping(Guid ApplicationGuid);
	}
}
