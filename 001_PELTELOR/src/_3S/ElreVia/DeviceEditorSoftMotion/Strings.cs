/*
 * Looks up localized text by id through the engine's resource manager, keyed to this type.
 */
namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	abstract class Strings
	{
		public static string GetString(string id)
		{
            return _3S.ElreVia.Core.SystemInstances.Engine.ResourceManager.GetString(typeof(Strings), id);
		}
	}
}
