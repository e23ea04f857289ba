// The example's build command: it builds one controller project that breaks several build rules
// and meets the others, runs every rule of the build configuration assembly through the host's
// build and prints each message: severity, object name, text.
using System;
using System.IO;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.TaskConfig;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;

namespace ExampleHost
{
    public static class BuildCommand
    {
        /// <summary>A TM5 analog input module may not follow a digital input module.</summary>
        public const string SuccessorRules =
            "<se:RulesSuccessor xmlns:se=\"urn:example:successor\">" +
            "<se:Module Id=\"TM5-DI8\"><se:Forbidden Type=\"Warning1\" Message=\"The module {1} cannot follow the module {0}.\">" +
            "<se:Module Id=\"^TM5-AI\"/></se:Forbidden></se:Module></se:RulesSuccessor>";

        /// <summary>
        /// CAN0 sync on without a CAN0_SYNC task, an ASCII manager with both a timeout and a frame
        /// length, four 64-byte Profibus input modules in one slot, the Run/Stop output on the
        /// disabled DM72F0 and an analog module after a digital input module break rules; one
        /// application with its MAST task, five TM5 modules of seven allowed and an IO scanner
        /// that suits its PCI serial line meet the others.
        /// </summary>
        public static M258Project Example()
        {
            M258Project project = new M258Project();
            project.AddTask("CAN1_Task", KindOfTask.ExternalEvent, "CAN1_SYNC");
            project.AddCanDevice(project.Can0, true);
            project.AddCanDevice(project.Can1, true);
            project.AddAsciiManager("FrameLengthReceived", "16", "FrameReceivedTimeout", "100");
            project.AddIoScanner(project.AddPciSerialLine("19200", "8"), "'RTU'", "5");
            project.AddProfibus("70", "70", "70", "70");
            M258Project.Disable(project.AddModule("DM72F0"));
            project.AddModule("DM72F1");
            project.AddModule("TM5-DI8");
            project.AddModule("TM5-AI4");
            project.AddModule("TM5-DO8");
            project.SetSuccessorRules(SuccessorRules);
            project.ExpertIOParameter(M258Project.RunStopOutputId).Value = "1";
            return project;
        }

        public static int Run(TextWriter output)
        {
            M258Project project = Example();
            PrintTree(project, project.Controller, "", output);
            output.WriteLine();
            foreach (BuildMessage message in project.Build())
                output.WriteLine("{0,-12} {1,-16} {2}", message.MessageType, project.NameOf(message.ObjectGuid), message.Text);
            return 0;
        }

        private static void PrintTree(M258Project project, IMetaObject meta, string indent, TextWriter output)
        {
            output.WriteLine(indent + meta.Name);
            foreach (Guid sub in meta.SubObjectGuids)
                PrintTree(project, Program.Objects.GetObjectToRead(project.Handle, sub), indent + "  ", output);
        }
    }
}
