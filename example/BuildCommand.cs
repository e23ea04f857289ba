// The example's build command: it builds one controller project that breaks several build rules
// and meets the others, runs every rule of the build configuration assembly through the host's
// build and prints each message: severity, object name, text.
using System;
using System.IO;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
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
        /// disabled DM72F0, an analog module after a digital input module, variables on the
        /// channels that DM72F1's counter and PWM use (declared, mapped, in a called library
        /// function), DM72F1's immediate outputs set from two tasks and TM5 modules that draw
        /// 10.5 W of the manager's 10 W break rules; one application with its MAST task, three TM5
        /// modules of seven allowed and an IO scanner that suits its PCI serial line meet the others.
        /// </summary>
        public static M258Project Example()
        {
            M258Project project = new M258Project();
            var can1Task = project.AddTask("CAN1_Task", KindOfTask.ExternalEvent, "CAN1_SYNC");
            project.AddCanDevice(project.Can0, true);
            project.AddCanDevice(project.Can1, true);
            project.AddAsciiManager("FrameLengthReceived", "16", "FrameReceivedTimeout", "100");
            project.AddIoScanner(project.AddPciSerialLine("19200", "8"), "'RTU'", "5");
            project.AddProfibus("70", "70", "70", "70");
            var dm72f0 = project.AddBlock("DM72F0");
            M258Project.Disable(dm72f0);
            var dm72f1 = project.AddBlock("DM72F1");
            project.AddFunctionModule(dm72f0, "HSC_Main_0", "I0.0", "I0.1");
            project.AddFunctionModule(dm72f1, "HSC_Main_1", "I1.0", "I1.1");
            project.AddFunctionModule(dm72f1, "PWM_1", "Q1.0");
            project.AddModule("TM5-DI8", 1500);
            project.AddModule("TM5-AI4", 2000);
            project.AddModule("TM5-DO8", 7000);
            project.SetSuccessorRules(SuccessorRules);
            project.ExpertIOParameter(M258Project.RunStopOutputId).Value = "1";

            project.AddGvl("GVL", new Variable("counterA", "%IX1.0", 24), new Variable("startButton", "%IX0.0", 56), new Variable("pulse", null, 88));
            project.MapChannel("%QX1.0", "Application.GVL.pulse");
            project.AddLibraryFunction("ReadRawInputs", new Statement(), new Variable("rawInputs", "%IB1", 40));
            project.AddPou("PLC_PRG", Operator.program, new Statement(
                new CallExpression("ReadRawInputs", 10),
                new CallExpression("DM72F0SetImmediateOutput1", 30),
                new CallExpression("DM72F1SetImmediateOutput0", 62)));
            project.AddPou("Fast_PRG", Operator.program, new Statement(new CallExpression("DM72F1SetImmediateOutput1", 12)));
            M258Project.Runs(project.Mast, "PLC_PRG");
            M258Project.Runs(can1Task, "Fast_PRG");
            return project;
        }

        public static int Run(TextWriter output)
        {
            M258Project project = Example();
            PrintTree(project, project.Controller, "", output);
            output.WriteLine();
            foreach (BuildMessage message in project.Build())
                output.WriteLine("{0,-28} {1,-16} {2}", message.MessageType, project.NameOf(message.ObjectGuid), message.Text);
            output.WriteLine();
            output.WriteLine("ExpertIO immediate outputs mapping (parameter {0}): {1}", M258Project.ImmediateOutputsId,
                project.ExpertIOParameter(M258Project.ImmediateOutputsId).Value);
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
