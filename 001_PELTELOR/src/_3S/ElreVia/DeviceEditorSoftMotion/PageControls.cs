using System.ComponentModel;
using System.Windows.Forms;
using _3S.ElreVia.DeviceObject;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	/// <summary>
	/// What the Scaling/Mapping and Logic pages share: their controls are laid out from the page's
	/// resources, and their text boxes each show one parameter of the connector.
	/// </summary>
	internal static class PageControls
	{
		/// <summary>
		/// Names the control, applies its Location, Size, Text and TabIndex from the resources and
		/// adds it to the parent.
		/// </summary>
		public static void Place(ComponentResourceManager resources, Control parent, Control control, string name)
		{
			control.Name = name;
			resources.ApplyResources(control, name);
			parent.Controls.Add(control);
		}

		/// <summary>
		/// Shows each parameter in its box; the box of a missing parameter is emptied.
		/// </summary>
		public static void Read(IParameterSet ps, TextBox[] boxes, uint[] ids)
		{
			for (int i = 0; i < boxes.Length; i++)
				boxes[i].Text = ps.Contains(ids[i]) ? ps.GetParameter(ids[i]).Value : "";
		}

		/// <summary>
		/// Writes each box to its parameter, where the connector has it.
		/// </summary>
		public static void Write(IParameterSet ps, TextBox[] boxes, uint[] ids)
		{
			for (int i = 0; i < boxes.Length; i++)
				if (ps.Contains(ids[i]))
					ps.GetParameter(ids[i]).Value = boxes[i].Text;
		}
	}
}
