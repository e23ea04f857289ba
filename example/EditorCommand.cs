// The example's editor command: it opens the device editor of each SoftMotion axis the way the host
// does (the best match of the registered connector editor factories creates the editor, which gets
// its frame and connector and is reloaded) and shows the pages in the tabs of one window. Online, the
// application is compiled, logged in and running, and the controller reports the axis variables once.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceEditorSoftMotion;
using _3S.ElreVia.DeviceObject;

namespace ExampleHost
{
    public static class EditorCommand
    {
        /// <summary>Shows a position controlled drive and a logic axis, or an encoder for "encoder", or a CAN drive
        /// under a CANopen remote device for "can", until the window is closed; "online" logs in.</summary>
        public static int Run(string[] args)
        {
            SoftMotionProject project = new SoftMotionProject();
            List<IDeviceObject> axes = new List<IDeviceObject>();
            if (args.Contains("encoder"))
                axes.Add((IDeviceObject)project.AddAxis("Encoder", DeviceSoftMotionConstants.SM_ENCODER).Object);
            else if (args.Contains("can"))
            {
                var drive = project.AddCanRemoteDevice("Drive",
                    new[] { ("16#6040", "16#00", "%QW10", "UINT"), ("16#607A", "16#00", "%QD6", "DINT") },
                    new[] { ("16#6041", "16#00", "%IW10", "UINT"), ("16#6064", "16#00", "%ID6", "DINT") });
                axes.Add((IDeviceObject)project.AddAxis(drive, "CanAxis", DeviceSoftMotionConstants.SM_DRIVE_CAN).Object);
            }
            else
            {
                axes.Add((IDeviceObject)project.AddAxis("Axis", DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL).Object);
                axes.Add((IDeviceObject)project.AddAxis("LogicAxis", DeviceSoftMotionConstants.SM_DRIVE_LOGIC).Object);
            }
            IConnectorEditor[] editors = axes.Select(a => OpenEditor(a, a.Connectors[0])).ToArray();
            if (editors.Contains(null))
            {
                Console.Error.WriteLine("no editor for the axis");
                return 1;
            }
            Form window = CreateWindow(string.Join(", ", axes.Select(a => a.DeviceInfo.Name)), editors);
            if (args.Contains("online"))
                window.Shown += delegate { GoOnline(project.ApplicationGuid, axes.Select(a => a.DeviceInfo.Name)); };
            Application.Run(window);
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

        /// <summary>One tab a page (named with its axis when there are several), the window large enough for the
        /// largest page.</summary>
        public static Form CreateWindow(string title, params IConnectorEditor[] editors)
        {
            Form window = new Form { Text = title };
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            Size largest = new Size(400, 300);
            foreach (IConnectorEditor editor in editors)
                foreach (IEditorPage page in editor.Pages)
                {
                    IEditorPageAppearance appearance = (IEditorPageAppearance)page;
                    string axis = editor.ConnectorEditorFrame.GetAssociatedDeviceObject(false).DeviceInfo.Name;
                    TabPage tab = new TabPage(editors.Length > 1 ? axis + ": " + appearance.PageName : appearance.PageName) { AutoScroll = true };
                    tab.Controls.Add(appearance.Control);
                    tabs.TabPages.Add(tab);
                    largest = new Size(Math.Max(largest.Width, appearance.Control.Width), Math.Max(largest.Height, appearance.Control.Height));
                }
            window.Controls.Add(tabs);
            window.ClientSize = new Size(largest.Width + 16, largest.Height + 40);
            return window;
        }

        /// <summary>What the controller reports for each axis once the application runs.</summary>
        private static readonly (string, object)[] AxisValues =
        {
            ("fSetPosition", 90.0), ("fActPosition", 87.5), ("fSetVelocity", 30.0), ("fActVelocity", 29.6),
            ("fSetAcceleration", 0.0), ("fActAcceleration", 0.0), ("fSetTorque", 1.2), ("fActTorque", 1.15),
            ("nAxisState", (short)4), ("wCommunicationState", (ushort)100), ("bError", false), ("dwErrorID", (uint)0),
            ("fbeFBError[0].wID", (ushort)0),
        };

        /// <summary>Compiles the application, logs in with the application running and reports the axis variables
        /// (<c>&lt;axis&gt;.&lt;variable&gt;</c>) once.</summary>
        public static void GoOnline(Guid application, IEnumerable<string> axes)
        {
            ((LanguageModelManager)SystemInstances.LanguageModelMgr).Compile(application);
            OnlineManager online = (OnlineManager)SystemInstances.OnlineMgr;
            online.Login(application, OperatingState.Running);
            foreach (string axis in axes)
                foreach ((string variable, object value) in AxisValues)
                    online.SetValue(application, axis + "." + variable, value);
            Console.WriteLine("logged in, application running");
        }
    }
}
