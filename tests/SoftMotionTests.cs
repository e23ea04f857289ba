/*
 * Tests that open the SoftMotion axis editor on a fresh project, type into the pages' controls,
 * and check both the stored host parameters and the error texts the pages show. Open builds a new
 * project with one axis, and Show opens the editor on the axis's first connector. Together they
 * leave _connector, _editor and _window set, and the indexer, Set, Page, Find and Error helpers
 * all read from those fields. Set writes a parameter directly and bypasses the pages, so tests
 * call _editor.Reload afterwards when the pages must show the new value.
 */
using System;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.Core.Views;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceEditorSoftMotion;
using _3S.ElreVia.DeviceObject;
using ExampleHost;
using Xunit;

namespace Tests
{
    /// <summary>The SoftMotion axis editor, opened the host's way and shown in the example's window; edits are
    /// made in the pages' controls as a user makes them.</summary>
    public class SoftMotionTests : IDisposable
    {
        /// <summary>
        /// Editor of the axis opened last; replaced by every call to Show.
        /// </summary>
        private IConnectorEditor _editor;
        /// <summary>
        /// The axis connector whose host parameters the indexer and Set read and write.
        /// </summary>
        private IConnector _connector;
        /// <summary>
        /// The window that holds the editor; disposed before the next one is created and again when
        /// the test ends.
        /// </summary>
        private Form _window;
        /// <summary>
        /// Project of the current test; tests that need the controller or the application guid take
        /// them from here.
        /// </summary>
        private SoftMotionProject _project;

        /// <summary>
        /// Starts the program, adds an axis of the given module type to a new project and shows its
        /// editor; any parameters passed replace the defaults for that type.
        /// </summary>
        private void Open(int moduleType, params Parameter[] parameters)
        {
            Program.Start();
            _project = new SoftMotionProject();
            // The axis's object is cast to IDeviceObject here, so the project's axis must be a
            // device object.
            Show((IDeviceObject)_project.AddAxis("Axis", moduleType, parameters).Object);
        }

        /// <summary>
        /// Shows an editor for the axis; a test that calls Open twice gets a new window in place of
        /// the old one.
        /// </summary>
        private void Show(IDeviceObject axis)
        {
            // The earlier window is disposed first so that only the newest editor stays on screen.
            _window?.Dispose();
            // Only the first connector is edited, and every parameter read and written by the
            // helpers belongs to it.
            _connector = axis.Connectors[0];
            _editor = EditorCommand.OpenEditor(axis, _connector);
            _window = EditorCommand.CreateWindow("Axis", _editor);
            // The window is shown so that the pages get real handles and Visible reports what a
            // user would see.
            _window.Show();
        }

        /// <summary>
        /// xUnit makes a new instance for each test and calls Dispose afterwards, so every test
        /// closes its own window.
        /// </summary>
        public void Dispose() { _window?.Dispose(); }

        /// <summary>A frame that cannot lock the device for editing, as when another editor holds it.</summary>
        private class ReadOnlyFrame : IConnectorEditorFrame
        {
            /// <summary>
            /// The real frame; read requests are passed through to it unchanged.
            /// </summary>
            private readonly IConnectorEditorFrame _frame;
            public ReadOnlyFrame(IConnectorEditorFrame frame) { _frame = frame; }
            /// <summary>
            /// A write request gets null, which the page receives as a failed lock, while reads
            /// still reach the real frame.
            /// </summary>
            public IConnector GetConnector(int connectorId, bool forWriting) { return forWriting ? null : _frame.GetConnector(connectorId, false); }
            /// <summary>
            /// The forWriting flag is dropped and false is always passed on, so the device object
            /// is only ever requested for reading.
            /// </summary>
            public IDeviceObject GetAssociatedDeviceObject(bool forWriting) { return _frame.GetAssociatedDeviceObject(false); }
            /// <summary>
            /// Handlers are accepted and then dropped, so nothing subscribed here is ever called.
            /// </summary>
            public event ParameterChangedEventHandler ParameterChanged { add { } remove { } }
            public IEditor Editor => _frame.Editor;
        }

        /// <summary>
        /// Single throws if the editor has no page of type T or more than one, so this also checks
        /// which pages were built.
        /// </summary>
        private T Page<T>() { return _editor.Pages.OfType<T>().Single(); }

        /// <summary>
        /// The search is recursive, so controls inside group boxes are found too; a missing or
        /// repeated name makes Single throw.
        /// </summary>
        private static T Find<T>(Control page, string name) where T : Control { return (T)page.Controls.Find(name, true).Single(); }

        /// <summary>Types the text into the page's text box; the page reacts to TextChanged.</summary>
        private static void Type(Control page, string box, string text) { Find<TextBox>(page, box).Text = text; }

        /// <summary>The error text the page's error provider shows at the box.</summary>
        private static string Error(Control page, string provider, string box)
        {
            // The provider is a private instance field of the page, read by reflection, so the
            // provider argument must match the field's name exactly.
            ErrorProvider errors = (ErrorProvider)page.GetType().GetField(provider, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
            // GetError returns an empty string for a box without an error, which the tests use as
            // "accepted".
            return errors.GetError(Find<Control>(page, box));
        }

        /// <summary>
        /// Looks up the expected message by resource id, so the asserts compare against the text in
        /// the resource table.
        /// </summary>
        private static string Text(string id)
        {
            // The Strings type is found in the same assembly as BasicPage, which is where the
            // pages take their messages from.
            return SystemInstances.Engine.ResourceManager.GetString(typeof(BasicPage).Assembly.GetType("_3S.ElreVia.DeviceEditorSoftMotion.Strings"), id);
        }

        /// <summary>
        /// Reads the stored value of a host parameter of the edited connector; the tests compare
        /// these raw strings.
        /// </summary>
        private string this[uint id] => _connector.HostParameterSet.GetParameter(id).Value;

        /// <summary>
        /// Writes the host parameter directly, without going through a page; pages see the change
        /// only after _editor.Reload.
        /// </summary>
        private void Set(uint id, string value) { _connector.HostParameterSet.GetParameter(id).Value = value; }

        [Fact]
        public void Factory_MatchesTheChildModuleTypesAndTheEditorBuildsThePagesOfItsType()
        {
            Program.Start();
            // The factory is created from its component guid, and the same instance answers both
            // GetMatch and Create.
            IConnectorEditorFactory factory = (IConnectorEditorFactory)ComponentManager.Singleton.CreateInstance(new Guid("{B58CDD58-C0B7-4530-BC80-F16A7E7E73B6}"));
            int[] types = { 1024, 1025, 1026, 1027, 1029, 1152, 1153, 1154, 1155, 1248 };
            // Every listed module type on a child connector matches with 100.
            Assert.All(types, t => Assert.Equal(100, factory.GetMatch(null, new Connector(1, ConnectorRole.Child, "SM", t))));
            // The same types on a parent connector give -1, meaning no match.
            Assert.All(types, t => Assert.Equal(-1, factory.GetMatch(null, new Connector(1, ConnectorRole.Parent, "SM", t))));
            // A child connector of the Sercos III drive type is not matched either.
            Assert.Equal(-1, factory.GetMatch(null, new Connector(1, ConnectorRole.Child, "SM", DeviceSoftMotionConstants.SM_DRIVE_SERCOSIII)));
            // For a parent connector Create returns null instead of an editor.
            Assert.Null(factory.Create(null, new Connector(1, ConnectorRole.Parent, "SM", 1025), null));

            Open(DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL);
            // A position-control drive gets three pages, checked here by their display names.
            Assert.Equal(new[] { "Basic", "Scaling/Mapping", "Position Control" }, _editor.Pages.Select(p => ((IEditorPageAppearance)p).PageName));
            Open(DeviceSoftMotionConstants.SM_DRIVE_GENERAL);
            // Each type gets its own set of pages: a general drive only the basic page, a CAN
            // drive also scaling and mapping, while encoders and logic axes get a single page of
            // their own.
            Assert.Equal(new[] { "SM_Basic" }, _editor.Pages.Select(p => p.PageIdentifier));
            Open(DeviceSoftMotionConstants.SM_DRIVE_CAN);
            Assert.Equal(new[] { "SM_Basic", "SM_ScalingMappingPage" }, _editor.Pages.Select(p => p.PageIdentifier));
            Open(DeviceSoftMotionConstants.SM_ENCODER);
            Assert.Equal(new[] { "SM_EncoderPage" }, _editor.Pages.Select(p => p.PageIdentifier));
            Open(DeviceSoftMotionConstants.SM_DRIVE_LOGIC);
            Assert.Equal(new[] { "SM_LogicPage" }, _editor.Pages.Select(p => p.PageIdentifier));
        }

        [Fact]
        public void BasicPage_WritesEachEditAndMarksWrongInput()
        {
            Open(DeviceSoftMotionConstants.SM_DRIVE_GENERAL);
            BasicPage page = Page<BasicPage>();
            // The position period box shows 360 as soon as the page opens.
            Assert.Equal("360", Find<TextBox>(page, "tbPositionPeriod").Text);
            // An unreadable ramp type fails the check instead of throwing.
            IStaticSoftMotionEditor2 checks = (IStaticSoftMotionEditor2)ComponentManager.Singleton.InstanceFactory.GetSystemInstance("PELTELOR.ElreVia.DeviceEditorSoftMotion.IStaticSoftMotionEditor2");
            // Before the edit the controller's values pass the check.
            Assert.True(checks.ValuesCorrect((IDeviceObject3)_project.Controller.Object));
            // The ramp type is set to text that cannot be read as a number, so the check must
            // fail.
            Set(DeviceParameter.RAMPTYPE, "x");
            Assert.False(checks.ValuesCorrect((IDeviceObject3)_project.Controller.Object));

            // Both limits are written as typed; -10 below 5 gives no error at either box.
            Type(page, "tbSWLimitNeg", "-10");
            Type(page, "tbSWLimitPos", "5");
            Assert.Equal(("-10", "5"), (this[DeviceParameter.SWLIMITNEGATIVE], this[DeviceParameter.SWLIMITPOSITIVE]));
            Assert.Equal(("", ""), (Error(page, "epSWLimitNeg", "tbSWLimitNeg"), Error(page, "epSWLimitPos", "tbSWLimitPos")));
            // A negative limit of 20 above the positive limit of 5 is still stored, but both boxes
            // are marked.
            Type(page, "tbSWLimitNeg", "20");
            Assert.Equal("20", this[DeviceParameter.SWLIMITNEGATIVE]);
            Assert.Equal(Text("NegativeValueLessPositive"), Error(page, "epSWLimitNeg", "tbSWLimitNeg"));
            Assert.Equal(Text("NegativeValueLessPositive"), Error(page, "epSWLimitPos", "tbSWLimitPos"));

            // Text that is not a LREAL, a negative period and a valid 2.5 each show a different
            // result at the same box.
            Type(page, "tbPositionPeriod", "abc");
            Assert.Equal(Text("NotCorrectLREALValue"), Error(page, "epPositionPeriod", "tbPositionPeriod"));
            Type(page, "tbPositionPeriod", "-10");
            Assert.Equal(Text("ValueMustNotBeNegative"), Error(page, "epPositionPeriod", "tbPositionPeriod"));
            Type(page, "tbPositionPeriod", "2.5");
            Assert.Equal("", Error(page, "epPositionPeriod", "tbPositionPeriod"));

            // The name allows at most 15 characters: 16 is marked, 15 clears the mark.
            Type(page, "tbName", "SixteenCharsLong");
            Assert.Equal(Text("MaxChars15"), Error(page, "epName", "tbName"));
            Type(page, "tbName", "FifteenCharLong");
            Assert.Equal("", Error(page, "epName", "tbName"));

            // Checking the radio button stores movement type 1 and shows the linear settings
            // group.
            Find<RadioButton>(page, "rbLinear").Checked = true;
            Assert.Equal("1", this[DeviceParameter.MOVEMENTTYPE]);
            Assert.True(Find<GroupBox>(page, "gbLinearSettings").Visible);
        }

        [Fact]
        public void BasicPage_AllNeededParamsPresentAddsAMissingParameter()
        {
            // The axis is created without the jerk parameter.
            Open(DeviceSoftMotionConstants.SM_DRIVE_GENERAL,
                SoftMotionProject.AxisParameters(DeviceSoftMotionConstants.SM_DRIVE_GENERAL).Where(p => p.Id != DeviceParameter.RAMPJERK).ToArray());
            // The velocity box is empty, even though that parameter is present, because the jerk
            // parameter is missing.
            Assert.Equal("", Find<TextBox>(Page<BasicPage>(), "tbSWMaxVelocity").Text);

            // The call returns true after adding the missing jerk parameter, which gets the value
            // 0.0, type LREAL and unrestricted access.
            Assert.True(Page<BasicPage>().AllNeededParamsPresent());
            IParameter jerk = _connector.HostParameterSet.GetParameter(DeviceParameter.RAMPJERK);
            Assert.Equal(("0.0", "LREAL", AccessRight.Unrestricted), (jerk.Value, jerk.GetTypeString(), jerk.GetAccessRight(false)));
            // After a reload the page fills its boxes again, and the velocity box shows 1000.
            _editor.Reload();
            Assert.Equal("1000", Find<TextBox>(Page<BasicPage>(), "tbSWMaxVelocity").Text);
        }

        [Fact]
        public void PosControlPage_ShowsThePilotShareInPercentAndChecksIntegers()
        {
            Open(DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL);
            // A pilot share of 0.35 is stored as a fraction; after the reload the scroll bar shows
            // it in percent as 35.
            Set(DeviceParameter.PARTVELOCITYPILOTCONTROL, "0.35");
            _editor.Reload();
            PosControlPage page = Page<PosControlPage>();
            Assert.Equal(35, Find<VScrollBar>(page, "sbPartVelocityPilotControl").Value);

            // Typing Kp writes only Kp, and the pilot share keeps its value of 0.35.
            Type(page, "tbKp", "20");
            Assert.Equal(("20", "0.35"), (this[DeviceParameter.KP], this[DeviceParameter.PARTVELOCITYPILOTCONTROL]));
            // Moving the bar to 50 writes 50 / 100 = 0.5.
            Find<VScrollBar>(page, "sbPartVelocityPilotControl").Value = 50;
            Assert.Equal("0.5", this[DeviceParameter.PARTVELOCITYPILOTCONTROL]);

            // The INT box rejects 1.5 with its own message.
            Type(page, "tbMaxOutVelInt", "1.5");
            Assert.Equal(Text("NoCoorectINT"), Error(page, "epMaxOutVelInt", "tbMaxOutVelInt"));
            // A literal in the IEC 16# form is accepted and stored exactly as typed.
            Type(page, "tbMaxOutVelInt", "16#7FFF");
            Assert.Equal("", Error(page, "epMaxOutVelInt", "tbMaxOutVelInt"));
            Assert.Equal("16#7FFF", this[DeviceParameter.MAXIMUMOUTPUTVELOCITYINT]);

            // 0.29 * 100 is 28.999...: the bar rounds it to 29.
            Set(DeviceParameter.PARTVELOCITYPILOTCONTROL, "0.29");
            _editor.Reload();
            page = Page<PosControlPage>();
            Assert.Equal(29, Find<VScrollBar>(page, "sbPartVelocityPilotControl").Value);
            // An edit that cannot be written is undone: the page shows the stored value again.
            _editor.ConnectorEditorFrame = new ReadOnlyFrame(_editor.ConnectorEditorFrame);
            // Typing 77 cannot be written, so the parameter stays at 20 and the box shows 20
            // again.
            Type(page, "tbKp", "77");
            Assert.Equal(("20", "20"), (this[DeviceParameter.KP], Find<TextBox>(page, "tbKp").Text));
        }

        [Fact]
        public void EncoderPage_StoresTheScalingRatioAndRebuildsTheFieldsFromAForeignRatio()
        {
            Open(DeviceSoftMotionConstants.SM_ENCODER);
            EncoderPage page = Page<EncoderPage>();
            // With only the increments changed to 1000 the stored ratio is 9/25, which is 360/1000
            // in lowest terms.
            Type(page, "tbInc", "1000");
            Assert.Equal(("9", "25"), (this[DeviceParameter.RATIOTECHUNITSNUM], this[DeviceParameter.RATIOTECHUNITSDENOM]));
            // With 360 units over one turn and 4096 increments per turn the ratio is 360/4096,
            // which reduces to 45/512.
            Type(page, "tbUnits", "360");
            Type(page, "tbEncoderTurns1", "1");
            Type(page, "tbInc", "4096");
            Type(page, "tbEncoderTurns2", "1");
            Assert.Equal(("45", "512"), (this[DeviceParameter.RATIOTECHUNITSNUM], this[DeviceParameter.RATIOTECHUNITSDENOM]));
            // Inverting the direction stores the ratio's numerator with a minus sign, -45, and
            // sets the flag to TRUE.
            Find<CheckBox>(page, "cbInvertDir").Checked = true;
            Assert.Equal(("-45", "512", "TRUE"), (this[DeviceParameter.RATIOTECHUNITSNUM], this[DeviceParameter.RATIOTECHUNITSDENOM], this[DeviceParameter.INVERTDIRECTION]));

            // Clearing the flag and changing the increments directly leaves the stored ratio of
            // -45/512 in place.
            Set(DeviceParameter.INVERTDIRECTION, "FALSE");
            Set(DeviceParameter.SCALINGINCS, "1000");
            _editor.Reload();
            page = Page<EncoderPage>();
            // After the reload the fields are rebuilt from the ratio, 512 increments to 45 units
            // over one turn each, and not from the changed increments parameter.
            Assert.Equal(new[] { "512", "1", "1", "45" }, new[] { "tbInc", "tbEncoderTurns1", "tbEncoderTurns2", "tbUnits" }.Select(b => Find<TextBox>(page, b).Text));
            // The box is checked because the stored numerator is negative, even though the invert
            // parameter now reads FALSE.
            Assert.True(Find<CheckBox>(page, "cbInvertDir").Checked);

            // Without the optional invert parameter the ratio still matches the fields, and the mapping state is read.
            Parameter[] parameters = SoftMotionProject.AxisParameters(DeviceSoftMotionConstants.SM_ENCODER).Where(p => p.Id != DeviceParameter.INVERTDIRECTION).ToArray();
            // Automatic mapping is switched on in the creation parameters, so the page must read
            // it when it opens.
            parameters.Single(p => p.Id == DeviceParameter.AUTOMATICMAPPING).Value = "TRUE";
            Open(DeviceSoftMotionConstants.SM_ENCODER, parameters);
            Assert.True(Find<CheckBox>(Page<EncoderPage>(), "cbAutoMap").Checked);
        }

        [Fact]
        public void ScalingMappingPage_StoresTheRatioOfTheScalingFieldsAndMarksAZeroGearOutput()
        {
            Open(DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL);
            ScalingMappingPage page = Page<ScalingMappingPage>();
            // Default scaling of a position-control drive: 4096 increments, every turn and gear
            // factor 1, and 360 units.
            Assert.Equal(new[] { "4096", "1", "1", "1", "1", "360" },
                new[] { "tbInc", "tbMotorTurns1", "tbMotorTurns2", "tbGearOutput1", "tbGearOutput2", "tbUnits" }.Select(b => Find<TextBox>(page, b).Text));
            // A gear output of 2 halves 45/512 to 45/1024, and inverting then makes the numerator
            // -45.
            Type(page, "tbGearOutput2", "2");
            Find<CheckBox>(page, "cbInvertDir").Checked = true;
            Assert.Equal(("2", "-45", "1024", "TRUE"), (this[DeviceParameter.SCALINGGEAROUTPUT2], this[DeviceParameter.RATIOTECHUNITSNUM],
                this[DeviceParameter.RATIOTECHUNITSDENOM], this[DeviceParameter.INVERTDIRECTION]));

            // A zero gear output is stored as typed but marked at the box; typing 1 clears the
            // mark.
            Type(page, "tbGearOutput1", "0");
            Assert.Equal("0", this[DeviceParameter.SCALINGGEAROUTPUT1]);
            Assert.Equal(Text("ValueMustBePositive"), Error(page, "epScaling", "tbGearOutput1"));
            Type(page, "tbGearOutput1", "1");
            Assert.Equal("", Error(page, "epScaling", "tbGearOutput1"));

            // 70000 units over 4097 increments, with gear output 2, is 35000/4097, stored with the
            // inverted sign. The ratio is still written even though the box is marked with the
            // invalid-ratio message.
            Type(page, "tbInc", "4097");
            Type(page, "tbUnits", "70000");
            Assert.Equal(("-35000", "4097"), (this[DeviceParameter.RATIOTECHUNITSNUM], this[DeviceParameter.RATIOTECHUNITSDENOM]));
            Assert.Equal(Text("InvalidRatio"), Error(page, "epRatio", "tbInc"));
        }

        [Fact]
        public void ScalingMappingPage_AutomaticMappingTakesAddressAndTypeFromTheCanRemoteDevice()
        {
            Program.Start();
            _project = new SoftMotionProject();
            // Adds a CAN remote device with a single output entry, which holds the object index,
            // subindex, address and type, and no input entries.
            MetaObject drive = _project.AddCanRemoteDevice("Drive", new[] { ("16#6040", "16#00", "%QW3", "UINT") }, new (string, string, string, string)[0]);
            // Output mapping slots start ten ids after the count parameter and lie ten ids apart.
            // Within a slot, +1 holds the object, +2 the offset, +4 the bit length, and +5 and +6
            // the quoted address and type.
            uint slot1 = DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS + 10, slot2 = slot1 + 10;
            // 16#6040 with subindex 0 is object 24640:0.
            Parameter[] parameters = SoftMotionProject.AxisParameters(DeviceSoftMotionConstants.SM_DRIVE_CAN);
            parameters.Single(p => p.Id == slot1 + 1).Value = "24640:0";
            // This axis is added below the remote device, so automatic mapping can look up its
            // entries.
            Show((IDeviceObject)_project.AddAxis(drive, "Axis", DeviceSoftMotionConstants.SM_DRIVE_CAN, parameters).Object);

            ScalingMappingPage page = Page<ScalingMappingPage>();
            // Checking the box stores TRUE and fills the output table from the remote device's
            // matching entry.
            Find<CheckBox>(page, "cbAutoMap").Checked = true;
            Assert.Equal("TRUE", this[DeviceParameter.AUTOMATICMAPPING]);
            DataRow row = ((DataTable)Find<DataGridView>(page, "dgvOutputs").DataSource).Rows[0];
            Assert.Equal(new object[] { "Control word", "24640:0", "'%QW3'", "'UINT'" }, row.ItemArray);
            // The address and type taken from the device give offset 6 and bit length 16 for the
            // slot.
            Assert.Equal(("6", "16"), (this[slot1 + 2], this[slot1 + 4]));
            // 16#607A:0 matches no entry of the remote device, so its address and type are cleared.
            Assert.Equal(("''", "''", "16#FFFFFFFF"), (this[slot2 + 5], this[slot2 + 6], this[slot2 + 2]));
        }

        [Fact]
        public void LogicPage_MarksAFilterDepthOf16WhichFailsValuesCorrect()
        {
            Open(DeviceSoftMotionConstants.SM_DRIVE_LOGIC);
            LogicPage page = Page<LogicPage>();
            IStaticSoftMotionEditor2 checks = (IStaticSoftMotionEditor2)ComponentManager.Singleton.InstanceFactory.GetSystemInstance("PELTELOR.ElreVia.DeviceEditorSoftMotion.IStaticSoftMotionEditor2");
            IDeviceObject3 controller = (IDeviceObject3)_project.Controller.Object;
            Assert.True(checks.ValuesCorrect(controller));

            Type(page, "tbFilterDepthVel", "16");
            Assert.Equal("16", this[DeviceParameter.FILTERDEPTHVEL]);
            Assert.Equal(Text("FilterDepthRange"), Error(page, "epLogic", "tbFilterDepthVel"));
            Assert.False(checks.ValuesCorrect(controller));
            Type(page, "tbFilterDepthVel", "15");
            Assert.Equal("", Error(page, "epLogic", "tbFilterDepthVel"));
            Assert.True(checks.ValuesCorrect(controller));

            Type(page, "tbSWLimitNeg", "2000");
            Assert.Equal(Text("NegativeValueLessPositive"), Error(page, "epLogic", "tbSWLimitPos"));
            Assert.False(checks.ValuesCorrect(controller));
        }

        [Fact]
        public void Online_LoginOfARunningApplicationLocksThePagesAndShowsTheWatchedValues()
        {
            Open(DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL);
            BasicPage page = Page<BasicPage>();
            OnlineManager online = (OnlineManager)SystemInstances.OnlineMgr;
            online.Login(_project.ApplicationGuid, OperatingState.Running);
            Assert.False(Find<GroupBox>(page, "gbAxisType").Enabled);
            Assert.False(Find<GroupBox>(Page<ScalingMappingPage>(), "gbScaling").Enabled);

            online.SetValue(_project.ApplicationGuid, "Axis.fActPosition", 90.0);
            online.SetValue(_project.ApplicationGuid, "Axis.nAxisState", (short)3);
            // The monitor table formats the position with F in the current culture, so the
            // expected text is built the same way.
            Assert.Equal(90.0.ToString("F"), ((DataTable)Find<DataGridView>(page, "dgvMonitor").DataSource).Rows[0][2]);
            // The same watched position drives the rotary drive control.
            Assert.Equal(90.0, Find<RotaryDrive>(page, "pbRotaryDrive").Position);
            // An axis state of 3 is shown as standstill.
            Assert.Equal("standstill", Find<TextBox>(page, "tbAxisState").Text);
            online.SetValue(_project.ApplicationGuid, "Axis.dwErrorID", 17u);
            online.SetValue(_project.ApplicationGuid, "Axis.fbeFBError[0].wID", (ushort)5);
            Assert.Equal(("17", "5"), (Find<TextBox>(page, "tbAxisError").Text, Find<TextBox>(page, "tbFBError").Text));

            // After logout the groups are enabled again.
            online.Logout(_project.ApplicationGuid);
            Assert.True(Find<GroupBox>(page, "gbAxisType").Enabled);
            Assert.True(Find<GroupBox>(Page<ScalingMappingPage>(), "gbScaling").Enabled);
        }

        [Fact]
        public void Mapping_AnAddedAxisAndEachCompileGetTheOffsetsPointerAndBitLengthOfEverySlot()
        {
            Open(DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL);
            // Slot ids are counted from the output and input count parameters, ten ids per slot,
            // as in the CAN test.
            uint out1 = DeviceParameter.NUMBEROFOUTPUTSTANDARDMAPPINGS + 10, out2 = out1 + 10, in1 = DeviceParameter.NUMBEROFINPUTSTANDARDMAPPINGS + 10;
            // Offset, bit offset, bit length and pointer of a slot, in that order.
            string[] Slot(uint slot) => new[] { this[slot + 2], this[slot + 3], this[slot + 4], this[slot + 7] };
            // Worked out when the axis was added: '%QD1' of type 'DINT'.
            Assert.Equal(new[] { "4", "0", "32", "ADR(%QD1)" }, Slot(out2));

            // New addresses and types are written straight into the slots, and the compile works
            // out their values again.
            Set(out1 + 5, "'%QW3'");
            Set(out1 + 6, "'INT'");
            Set(in1 + 5, "'%ID5.3'");
            Set(in1 + 6, "'STRING'");
            Set(out2 + 5, "'%MW2'");
            ((LanguageModelManager)SystemInstances.LanguageModelMgr).Compile(_project.ApplicationGuid);
            // %QW3 of type INT gives offset 6, bit offset 0, 16 bits and a pointer to the address.
            Assert.Equal(new[] { "6", "0", "16", "ADR(%QW3)" }, Slot(out1));
            // %ID5.3 gives offset 20 and bit offset 3, and the STRING type gives 640 bits.
            Assert.Equal(new[] { "20", "3", "640", "ADR(%ID5.3)" }, Slot(in1));
            // A marker address %MW2 gives no output offset: the slot gets 16#FFFFFFFF and a
            // pointer of 0, and its DINT type still gives 32 bits.
            Assert.Equal(new[] { "16#FFFFFFFF", "0", "32", "0" }, Slot(out2));
        }
    }
}
