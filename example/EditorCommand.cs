// The example's editor command: it opens the device editor of a SoftMotion axis the way the host
// does (the best match of the registered connector editor factories creates the editor, which gets
// its frame and connector and is reloaded) and shows each of its pages in a tab of one window.
using System;
using System.Drawing;
using System.Windows.Forms;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceEditorSoftMotion;
using _3S.ElreVia.DeviceObject;

namespace ExampleHost
{
    public static class EditorCommand
    {
        /// <summary>Shows a position controlled drive, or an encoder for "encoder", until the window is closed.</summary>
        public static int Run(string kind)
        {
            bool encoder = kind == "encoder";
            SoftMotionProject project = new SoftMotionProject();
            IDeviceObject axis = (IDeviceObject)project.AddAxis(encoder ? "Encoder" : "Axis",
                encoder ? DeviceSoftMotionConstants.SM_ENCODER : DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL).Object;
            IConnectorEditor editor = OpenEditor(axis, axis.Connectors[0]);
            if (editor == null)
            {
                Console.Error.WriteLine("no editor for the axis");
                return 1;
            }
            Application.Run(CreateWindow(editor, axis.DeviceInfo.Name));
            return 0;
        }

        /// <summary>Asks every registered factory for its match; the best one (a match of 0 or more) creates the editor.</summary>
        public static IConnectorEditor OpenEditor(IDeviceObject device, IConnector connector)
        {
            ComponentManager components = ComponentManager.Singleton;
            IConnectorEditorFactory best = null;
            int bestMatch = -1;
            foreach (Guid guid in components.GetTypeGuids(typeof(IConnectorEditorFactory)))
            {
                IConnectorEditorFactory factory = (IConnectorEditorFactory)components.CreateInstance(guid);
                int match = factory.GetMatch(device, connector);
                if (match > bestMatch)
                {
                    best = factory;
                    bestMatch = match;
                }
            }
            IConnectorEditor editor = best?.Create(device, connector, null);
            if (editor == null)
                return null;
            editor.ConnectorEditorFrame = new ConnectorEditorFrame(device);
            editor.ConnectorId = connector.ConnectorId;
            editor.Reload();
            return editor;
        }

        /// <summary>One tab a page, the window large enough for the largest page.</summary>
        public static Form CreateWindow(IConnectorEditor editor, string title)
        {
            Form window = new Form { Text = title };
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            Size largest = new Size(400, 300);
            foreach (IEditorPage page in editor.Pages)
            {
                IEditorPageAppearance appearance = (IEditorPageAppearance)page;
                TabPage tab = new TabPage(appearance.PageName) { AutoScroll = true };
                tab.Controls.Add(appearance.Control);
                tabs.TabPages.Add(tab);
                largest = new Size(Math.Max(largest.Width, appearance.Control.Width), Math.Max(largest.Height, appearance.Control.Height));
            }
            window.Controls.Add(tabs);
            window.ClientSize = new Size(largest.Width + 16, largest.Height + 40);
            return window;
        }
    }
}
