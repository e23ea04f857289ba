namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	/// <summary>
	/// Zählt den Verbindungsstatus der Achse auf:
	/// 0 = noch nicht ermittelt, 1 = verbunden, 2 = nicht verbunden
	/// </summary>
	public enum DeviceConnectionState
	{
		UNKNOWN=0,
		CONNECTED=1,
		NOT_CONNECTED = 2
	}
}
