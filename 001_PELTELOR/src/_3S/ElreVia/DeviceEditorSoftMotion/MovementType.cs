namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	/// <summary>
	/// Axis type as stored in MOVEMENTTYPE: 0 rotary (modulo axis), 1 linear.
	/// </summary>
	public enum MovementType
	{
		ROTARY = 0,
		LINEAR = 1
	}
}
