/*
 * Each test makes a small M258Project, adds devices, modules, tasks, POUs or parameters, runs the
 * build and keeps only the messages of one rule. It then checks where each message points (object
 * and, if given, position), its message type, and how its text begins. `_project` is the state the
 * helpers share: `New()` or a direct assignment sets it, and `Messages` builds whatever project it
 * holds at the time of the call. Several tests call `New()` again partway through to start a
 * further case on a project of its own.
 */
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.ApplicationObject;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.TaskConfig;
using ExampleHost;
using Xunit;
using Zallanex.Automation.OEM.BuildConfiguration;
using Zallanex.Automation.OEM.Common;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;

namespace Tests
{
    /// <summary>The build configuration rules, run by the host's build on projects of the example's builders.</summary>
    public class BuildRulesTests
    {
        /// <summary>
        /// The project that `Messages` builds and that `AssertMessage` targets are read from.
        /// Reassigning it switches every later check to the new project.
        /// </summary>
        private M258Project _project;

        /// <summary>
        /// Starts the host program and makes a new project the current one. It returns that project
        /// so a test can chain its first `Add` call onto it.
        /// </summary>
        private M258Project New()
        {
            Program.Start();
            return _project = new M258Project();
        }

        /// <summary>
        /// Runs a full build on every call, so the list reflects the project as it is at that
        /// moment. Checks made after changing the project must call it again.
        /// </summary>
        private List<BuildMessage> Messages(string rule) { return _project.Build().Where(m => m.Rule == rule).ToList(); }

        /// <summary>
        /// Compares object and type as one tuple, so a failure shows both. The text is matched only
        /// as a prefix, so the expected string needs only the message's opening words.
        /// </summary>
        private static void AssertMessage(BuildMessage message, IMetaObject target, CompilerMessage type, string text)
        {
            Assert.Equal((target.ObjectGuid, type), (message.ObjectGuid, message.MessageType));
            Assert.StartsWith(text, message.Text);
        }

        [Fact]
        public void ExampleBreaksEightRulesAndAnExcludedControllerOnlyThePowerRule()
        {
            _project = BuildCommand.Example();
            // `Distinct` keeps the order of first appearance, so this also fixes the order in
            // which the eight rules first report.
            Assert.Equal(new[] { "CANSyncEventsRules", "IOUsedRules", "PowerConsumptionRules", "ProfibusDPRules", "RunStopAlarmRules",
                "SerialLineRules", "SetImmediateOutputRules", "SuccessorRules" }, _project.Build().Select(m => m.Rule).Distinct());
            // A fresh project with nothing added gives no message at all, so every message above
            // comes from the example's content.
            Assert.Empty(New().Build());
            // `Select` without `Distinct` against a single element means exactly one message
            // remains after the controller is excluded.
            M258Project.Exclude((_project = BuildCommand.Example()).Controller);
            // The power consumption rule does not ask whether the controller is excluded.
            Assert.Equal(new[] { "PowerConsumptionRules" }, _project.Build().Select(m => m.Rule));
        }

        [Fact]
        public void ApplicationUniqueness_SecondApplicationUnderThePlcLogicOrAboveTheBuildApplication()
        {
            // Adding a second application yields exactly one error, and it lies on the added
            // application.
            IMetaObject second = New().AddApplication("Application2");
            AssertMessage(Assert.Single(Messages("ApplicationUniquenessRules")), second, CompilerMessage.ErrorMessage,
                "An associated object has been found. Remove the PLC Logic Object.");

            // C# evaluates arguments left to right, so `New()` has already replaced `_project`
            // before `_project.Application` and `_project.Controller` are read for the nested
            // application. The build is then started with the nested object as build application,
            // and the error lands on the application above it.
            IMetaObject nested = Program.Objects.AddObject(New().Handle, _project.Application.ObjectGuid, "Nested", new Application(_project.Controller.ObjectGuid));
            AssertMessage(Assert.Single(BuildHost.Build(typeof(Constants).Assembly, _project.Handle, _project.Controller.ObjectGuid, nested.ObjectGuid),
                m => m.Rule == "ApplicationUniquenessRules"), _project.Application, CompilerMessage.ErrorMessage, "An associated object has been found.");
        }

        [Fact]
        public void CANSync_SyncWithoutTaskIsAnErrorTaskWithoutSyncAWarningOnlyWithADevice()
        {
            // A device on Can0 with sync enabled but no task gives one `Error1` on the device
            // itself.
            IMetaObject device = New().AddCanDevice(_project.Can0, true);
            AssertMessage(Assert.Single(Messages("CANSyncEventsRules")), device, CompilerMessage.Error1, "The CANmotion task must be");

            // A CAN1 device without sync plus an external-event task on `CAN1_SYNC` gives a
            // `Warning1` on the task.
            New().AddCanDevice(_project.Can1, false);
            IMetaObject task = _project.AddTask("CanTask", KindOfTask.ExternalEvent, "CAN1_SYNC");
            AssertMessage(Assert.Single(Messages("CANSyncEventsRules")), task, CompilerMessage.Warning1, "The programming device configuration");

            // The same task on a project with no CAN device is an `Error1` instead of a warning,
            // with the same text.
            task = New().AddTask("CanTask", KindOfTask.ExternalEvent, "CAN1_SYNC");
            AssertMessage(Assert.Single(Messages("CANSyncEventsRules")), task, CompilerMessage.Error1, "The programming device configuration");
        }

        [Fact]
        public void MaxNumberModules_MoreModulesThanTheBusLength()
        {
            New();
            // Seven modules match the limit of 7 named in the message, so they pass; the eighth
            // module triggers the error.
            for (int i = 0; i < 7; i++)
                _project.AddModule("TM5-DI8");
            Assert.Empty(Messages("MaxNumberModulesRules"));
            _project.AddModule("TM5-DO8");
            BuildMessage message = Assert.Single(Messages("MaxNumberModulesRules"));
            AssertMessage(message, _project.Controller, CompilerMessage.Error1, "The hardware configuration defines more than 7 modules.");
            // The message's `Position` carries the bus length parameter id, so the message points
            // at that parameter rather than at a line.
            Assert.Equal(Constants.BusLengthParameterId, message.Position);
        }

        [Fact]
        public void ProfibusDP_FourInputModulesOf64BytesWarnOnceOnTheFourth()
        {
            IMetaObject master = New().AddProfibus("70", "70", "70", "70", "70");
            M258Project.Exclude(_project.Serial);
            _project.AddProfibus("72", "72", "72", "70", "70", "70");
            // `SubObjectGuids[3]` is the fourth module under the first master. The single warning
            // lies there, not on each later module, and reports 256 against the maximum of 244.
            IMetaObject fourth = Program.Objects.GetObjectToRead(_project.Handle, master.SubObjectGuids[3]);
            AssertMessage(Assert.Single(Messages("ProfibusDPRules")), fourth, CompilerMessage.Warning,
                "There are 256 Profibus master PCI modules. You can have a maximum of 244.");
        }

        [Fact]
        public void RunStopAlarm_OutputOnADisabledOrExcludedDM72FModule()
        {
            var dm72f0 = New().AddModule("DM72F0");
            var dm72f1 = _project.AddModule("DM72F1");
            _project.ExpertIOParameter(M258Project.RunStopOutputId).Value = "1";
            _project.ExpertIOParameter(M258Project.AlarmOutputId).Value = "2";
            // With both modules enabled, the outputs set on the expert I/O parameters give no
            // message.
            Assert.Empty(Messages("RunStopAlarmRules"));
            M258Project.Disable(dm72f0);
            // Disabling the DM72F0 module gives exactly one error, and it lies on the expert I/O
            // object, not on the module.
            AssertMessage(Assert.Single(Messages("RunStopAlarmRules")), _project.ExpertIO, CompilerMessage.ErrorMessage,
                "The architecture of the 'Run/Stop output’ IO’ device is not supported by the configuration. Please change the 'Run/Stop output' value to 'DM72F0 Q0'");
            M258Project.Exclude(dm72f1);
            // Indexing `[1]` needs a second message, so excluding DM72F1 adds a message rather
            // than replacing the first.
            Assert.Contains("'DM72F1 Q0'", Messages("RunStopAlarmRules")[1].Text);
        }

        [Fact]
        public void SerialLine_AsciiManagerWithTimeoutAndFrameLength()
        {
            // The expected prefix is compared character for character, including its spacing and
            // quotes.
            IMetaObject ascii = New().AddAsciiManager("FrameLengthReceived", "16", "FrameReceivedTimeout", "100");
            AssertMessage(Assert.Single(Messages("SerialLineRules")), ascii, CompilerMessage.Warning,
                "In'ASCII_Manager': your serial line is in RTU line mode but the stop mode is configured as ''Time gap'.");
        }

        [Fact]
        public void SerialLine_ManagersAreCheckedAgainstTheirLinesBaudRateAndDataBits()
        {
            IMetaObject ascii = New().AddAsciiManager();
            // Only the baud rate of the project's serial line changes, to 38400. That alone gives
            // the ASCII line mode warning.
            _project.SerialLineSettings.SubElements["Bauds"].Value = "38400";
            AssertMessage(Assert.Single(Messages("SerialLineRules")), ascii, CompilerMessage.Warning, "In'ASCII_Manager': your serial line is in ASCII line mode but the baudrate");

            IMetaObject modbus = New().AddModbusManager("0", "3");
            _project.SerialLineSettings.SubElements["DataFormat"].Value = "7";
            // Arguments "0", "3" meet the timing check here (see the next case), so the only
            // warning comes from the data bits set to 7.
            AssertMessage(Assert.Single(Messages("SerialLineRules")), modbus, CompilerMessage.Warning, "The Modbus configuration requires");

            modbus = New().AddModbusManager("0", "2");
            // At the line's 19200 bauds the minimum gap is 3 ms, so "2" fails while the "3" of the
            // previous case passed.
            AssertMessage(Assert.Single(Messages("SerialLineRules")), modbus, CompilerMessage.Warning,
                "In 'Modbus_Manager': the time between frames is 2 ms, at 19200 bauds it must be at least 3 ms.");

            IMetaObject scanner = New().AddIoScanner(_project.AddPciSerialLine("9600", "7"), "'RTU'", "4");
            M258Project.Exclude(_project.Serial);
            List<BuildMessage> messages = Messages("SerialLineRules");
            Assert.Equal(2, messages.Count);
            AssertMessage(messages[0], scanner, CompilerMessage.Warning, "The Modbus configuration requires");
            // Both warnings lie on the scanner on the PCI line, data bits first and timing second.
            // At 9600 bauds the minimum is 5 ms, so the 4 given is too short.
            AssertMessage(messages[1], scanner, CompilerMessage.Warning, "In 'Modbus IOScanner': the time between frames is 4 ms, at 9600 bauds it must be at least 5 ms.");
        }

        [Fact]
        public void Successor_ForbiddenPatternFlagsTheSuccessor()
        {
            New().SetSuccessorRules(BuildCommand.SuccessorRules);
            _project.AddModule("TM5-DI8");
            IMetaObject analog = _project.AddModule("TM5-AI4");
            _project.AddModule("TM5-DI8");
            _project.AddModule("TM5-DO8");
            // In the sequence DI8, AI4, DI8, DO8 only the AI4 that follows a DI8 is flagged, and
            // the message lies on the successor module.
            AssertMessage(Assert.Single(Messages("SuccessorRules")), analog, CompilerMessage.Warning1, "The module TM5-AI4 cannot follow the module TM5-DI8.");
        }

        [Fact]
        public void Successor_AnyAuthorizedPatternAllowsTheSuccessorAndCommentsAreSkipped()
        {
            // The XML comment inside the rules must not be read as a rule. The message template's
            // `{0}` becomes the preceding module and `{1}` the following one, as the expected text
            // shows.
            New().SetSuccessorRules("<se:RulesSuccessor xmlns:se=\"urn:example:successor\"><!-- digital modules first -->" +
                "<se:Module Id=\"TM5-DI8\"><se:Authorized Type=\"Error1\" Message=\"The module {1} cannot follow the module {0}.\">" +
                "<se:Module Id=\"^TM5-DI\"/><se:Module Id=\"^TM5-DO\"/></se:Authorized></se:Module></se:RulesSuccessor>");
            _project.AddModule("TM5-DI8");
            _project.AddModule("TM5-DO8");
            _project.AddModule("TM5-DI8");
            IMetaObject analog = _project.AddModule("TM5-AI4");
            // DO8 and DI8 after a DI8 match an authorized `Id`, so they pass. AI4 matches none and
            // gets the `Error1` named in the `Type` attribute.
            AssertMessage(Assert.Single(Messages("SuccessorRules")), analog, CompilerMessage.Error1, "The module TM5-AI4 cannot follow the module TM5-DI8.");
        }

        [Fact]
        public void TaskName_NoCyclicOrEventTaskNamedExactlyMast()
        {
            New();
            // Removes the project's own Mast task, so the only tasks the rule sees are the ones
            // added below.
            Program.Objects.RemoveObject(_project.Handle, _project.Mast.ObjectGuid);
            _project.AddTask("Mast", KindOfTask.cyclic);
            _project.AddTask("MAST", KindOfTask.ExternalEvent, "CAN0_SYNC");
            // A cyclic task named `Mast` and an event task named `MAST` give one error, and it
            // lies on the task configuration, not on a task.
            AssertMessage(Assert.Single(Messages("TaskNameRules")), _project.TaskConfiguration, CompilerMessage.Error_Visible_2_NoNavigation,
                "Cyclic, Event and Freewheeling tasks must have a name");
            // After an event-based task named `MAST` is added, no `TaskNameRules` message remains,
            // including the earlier one.
            _project.AddTask("MAST", KindOfTask.eventBased);
            Assert.Empty(Messages("TaskNameRules"));
        }

        [Fact]
        public void IOUsed_AChannelGivesItsBitSizeAndWiderAddressesOnlyTheBitFormsAreErrors()
        {
            ListOfEntryUsage usage = new ListOfEntryUsage();
            usage.Add("HSC_Main_1");
            Entries entries = new Entries();
            entries.Add("I5.2", usage);
            // The bit address expands into its bit forms and the word, double word and long word
            // that contain byte 5. Traced: 5/2 = 2, 5/4 = 1, 5/8 = 0.
            Assert.Equal(new[] { "%I?5.2", "%IX5.2", "%IB5", "%IW2", "%ID1", "%IL0" }, entries.Select(e => e.EntryAdress));
            Assert.Equal(new[] { true, true, false, false, false, false }, entries.Select(e => e.IsError));
            // The word form is found for the same usage but is not an error. Another bit of the
            // same byte, `%IX5.3`, is not found at all.
            Assert.True(entries.IsUsed("%IW2", out ListOfEntryUsage found, out bool isError));
            Assert.Equal(("HSC_Main_1", false), (found.ListOfDevice, isError));
            Assert.False(entries.IsUsed("%IX5.3", out found, out isError));

            entries.Clear();
            entries.Add("Q12.10", usage);
            // For byte 12 the containing units are 12/2 = 6, 12/4 = 3 and 12/8 = 1. The bit number
            // 10 is kept as written.
            Assert.Equal(new[] { "%Q?12.10", "%QX12.10", "%QB12", "%QW6", "%QD3", "%QL1" }, entries.Select(e => e.EntryAdress));
        }

        [Fact]
        public void IOUsed_VariablesDeclaredOrMappedOnAChannelAnEnabledFunctionModuleUses()
        {
            var block = New().AddBlock("DM72F1");
            _project.AddFunctionModule(block, "HSC_Main_1", "I1.2", "Q1.0");
            Signature gvl = _project.AddGvl("GVL", new Variable("a", "%IX1.2", 10), new Variable("b", "%IX1.3", 20),
                new Variable("c", "%IB1", 30), new Variable("myvar", null, 40), new Variable("other", null, 50));
            _project.MapChannel("%QX1.0", "Application.GVL.myvar");
            _project.MapChannel("%QX1.0", "Application.OtherGVL.other");
            List<BuildMessage> messages = Messages("IOUsedRules");
            // Word 6 of the text is the quoted variable name. Traced: The(0) 'Address'(1)
            // parameter(2) of(3) the(4) variable(5) 'a'(6). Variable b at `%IX1.3` and variable
            // other, mapped through a GVL name that does not exist, give no message.
            Assert.Equal(new[] { "'a'", "'c'", "'myvar'" }, messages.Select(m => m.Text.Split(' ')[6]));
            // Each message's `Position` is the one given with its variable, so the messages follow
            // declaration order.
            Assert.Equal(new long[] { 10, 30, 40 }, messages.Select(m => m.Position));
            Assert.StartsWith("The 'Address' parameter of the variable 'a'", messages[0].Text);
            Assert.All(messages, m => Assert.Equal((gvl.ObjectGuid, CompilerMessage.Error_Visible_2_NoNavigation), (m.ObjectGuid, m.MessageType)));

            // Listing the function module's channels as authorized addresses clears every message.
            // Emptying that list and disabling the block clears them as well.
            _project.ExpertIOParameter(Variables.AuthorizedAddressParameterId).Value = "I1.2, Q1.0";
            Assert.Empty(Messages("IOUsedRules"));
            _project.ExpertIOParameter(Variables.AuthorizedAddressParameterId).Value = "";
            M258Project.Disable(block);
            Assert.Empty(Messages("IOUsedRules"));
        }

        [Fact]
        public void IOUsed_APouReachedOnlyThroughACallIsChecked()
        {
            _project = New();
            _project.AddFunctionModule(_project.AddBlock("DM72F1"), "PWM_1", "Q1.1");
            Signature called = _project.AddLibraryFunction("Called", new Statement(), new Variable("x", "%QX1.1", 12));
            _project.AddLibraryFunction("NotCalled", new Statement(), new Variable("y", "%QX1.1", 14));
            _project.AddPou("PLC_PRG", Operator.program, new Statement(new OperatorExpression(":=", new NameExpression("z"), new CallExpression("Called", 8))));
            // `NotCalled` declares the same address but no POU calls it, so only `Called`, reached
            // from `PLC_PRG` through a call, is reported.
            BuildMessage message = Assert.Single(Messages("IOUsedRules"));
            // The message lies on the called function's object, and its `Position` is that of its
            // variable x, 12.
            Assert.Equal((called.ObjectGuid, 12L), (message.ObjectGuid, message.Position));
            Assert.Contains("'%QX1.1'", message.Text);
        }

        [Fact]
        public void SetImmediateOutput_CallsOfOneBlockFromTwoTasksAreFlaggedAndTheOutputsMapped()
        {
            New().AddPou("PLC_PRG", Operator.program, new Statement(new CallExpression("DM72F0SetImmediateOutput1", 5), new CallExpression("Outputs", 9)));
            _project.AddLibraryFunction("Outputs", new Statement(new CallExpression("DM72F0SetImmediateOutput2", 7), new CallExpression("DM72F1SetImmediateOutput0", 11)));
            M258Project.Runs(_project.Mast, "PLC_PRG");
            // All calls run under the single Mast task, partly through `Outputs`, so there is no
            // conflict. The parameter value checked next is taken from these calls.
            Assert.Empty(Messages("SetImmediateOutputRules"));
            Assert.Equal("262", _project.ExpertIOParameter(M258Project.ImmediateOutputsId).Value);

            _project.AddPou("Fast_PRG", Operator.program, new Statement(new CallExpression("DM72F0SetImmediateOutput0", 3)));
            M258Project.Runs(_project.AddTask("FAST", KindOfTask.cyclic), "Fast_PRG");
            List<BuildMessage> messages = Messages("SetImmediateOutputRules");
            // Once a DM72F0 output is also called from the FAST task, every DM72F0 call is
            // flagged: first those reached from Mast in call order (5, then 7 through `Outputs`),
            // then the FAST call (3). The DM72F1 call at 11 is not flagged.
            Assert.Equal(new long[] { 5, 7, 3 }, messages.Select(m => m.Position));
            Assert.All(messages, m => Assert.Equal((CompilerMessage.Warning, "The same byte address '%QB0' can only be used once in tasks configuration."), (m.MessageType, m.Text)));
            // The added call of output 0 changes the mapped value from "262" to "263".
            Assert.Equal("263", _project.ExpertIOParameter(M258Project.ImmediateOutputsId).Value);
        }

        [Fact]
        public void PowerConsumption_ASupplyOverloadedWarnsOnItAndMoreThan48WIsOneErrorOnTheApplication()
        {
            New().AddModule("TM5-DI8", 4000);
            _project.AddModule("TM5-AI4", 7000);
            // The two modules' values, 4000 and 7000, add up to the 11 W in the text, above the 10
            // W the manager supplies. The warning lies on the manager.
            AssertMessage(Assert.Single(Messages("PowerConsumptionRules")), _project.Tm5Manager, CompilerMessage.Warning,
                "The modules supplied by 'TM5_Manager' draw 11 W, more than the 10 W it supplies.");

            // The supply set to 60000 covers the module's 50000, so no supply warning appears. The
            // total is still above 48 W, which gives one error on the application.
            New().AddModule("TM5-PS", 0, 60000);
            _project.AddModule("TM5-DO16", 50000);
            AssertMessage(Assert.Single(Messages("PowerConsumptionRules")), _project.Application, CompilerMessage.Error,
                "The hardware configuration defines more than 48W consumption.");
        }
    }
}
