using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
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
        private IConnectorEditor _editor;
        private IConnector _connector;
        private Form _window;

        private void Open(int moduleType, params Parameter[] parameters)
        {
            Program.Start();
            _window?.Dispose();
            IDeviceObject axis = (IDeviceObject)new SoftMotionProject().AddAxis("Axis", moduleType, parameters).Object;
            _connector = axis.Connectors[0];
            _editor = EditorCommand.OpenEditor(axis, _connector);
            _window = EditorCommand.CreateWindow(_editor, "Axis");
            _window.Show();
        }

        public void Dispose() { _window?.Dispose(); }

        private T Page<T>() { return _editor.Pages.OfType<T>().Single(); }

        private static T Find<T>(Control page, string name) where T : Control { return (T)page.Controls.Find(name, true).Single(); }

        /// <summary>Types the text into the page's text box; the page reacts to TextChanged.</summary>
        private static void Type(Control page, string box, string text) { Find<TextBox>(page, box).Text = text; }

        /// <summary>The error text the page's error provider shows at the box.</summary>
        private static string Error(Control page, string provider, string box)
        {
            ErrorProvider errors = (ErrorProvider)page.GetType().GetField(provider, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
            return errors.GetError(Find<Control>(page, box));
        }

        private static string Text(string id)
        {
            return SystemInstances.Engine.ResourceManager.GetString(typeof(BasicPage).Assembly.GetType("_3S.ElreVia.DeviceEditorSoftMotion.Strings"), id);
        }

        private string this[uint id] => _connector.HostParameterSet.GetParameter(id).Value;

        private void Set(uint id, string value) { _connector.HostParameterSet.GetParameter(id).Value = value; }

        [Fact]
        public void Factory_MatchesTheChildModuleTypesAndTheEditorBuildsThePagesOfItsType()
        {
            Program.Start();
            IConnectorEditorFactory factory = (IConnectorEditorFactory)ComponentManager.Singleton.CreateInstance(new Guid("{B58CDD58-C0B7-4530-BC80-F16A7E7E73B6}"));
            int[] types = { 1024, 1025, 1026, 1027, 1029, 1152, 1153, 1154, 1155, 1248 };
            Assert.All(types, t => Assert.Equal(100, factory.GetMatch(null, new Connector(1, ConnectorRole.Child, "SM", t))));
            Assert.All(types, t => Assert.Equal(-1, factory.GetMatch(null, new Connector(1, ConnectorRole.Parent, "SM", t))));
            Assert.Equal(-1, factory.GetMatch(null, new Connector(1, ConnectorRole.Child, "SM", DeviceSoftMotionConstants.SM_DRIVE_SERCOSIII)));
            Assert.Null(factory.Create(null, new Connector(1, ConnectorRole.Parent, "SM", 1025), null));

            Open(DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL);
            Assert.Equal(new[] { "Basic", "Scaling/Mapping", "Position Control" }, _editor.Pages.Select(p => ((IEditorPageAppearance)p).PageName));
            Open(DeviceSoftMotionConstants.SM_DRIVE_GENERAL);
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
            Assert.Equal("360", Find<TextBox>(page, "tbPositionPeriod").Text);

            Type(page, "tbSWLimitNeg", "-10");
            Type(page, "tbSWLimitPos", "5");
            Assert.Equal(("-10", "5"), (this[DeviceParameter.SWLIMITNEGATIVE], this[DeviceParameter.SWLIMITPOSITIVE]));
            Assert.Equal(("", ""), (Error(page, "epSWLimitNeg", "tbSWLimitNeg"), Error(page, "epSWLimitPos", "tbSWLimitPos")));
            Type(page, "tbSWLimitNeg", "20");
            Assert.Equal("20", this[DeviceParameter.SWLIMITNEGATIVE]);
            Assert.Equal(Text("NegativeValueLessPositive"), Error(page, "epSWLimitNeg", "tbSWLimitNeg"));
            Assert.Equal(Text("NegativeValueLessPositive"), Error(page, "epSWLimitPos", "tbSWLimitPos"));

            Type(page, "tbPositionPeriod", "abc");
            Assert.Equal(Text("NotCorrectLREALValue"), Error(page, "epPositionPeriod", "tbPositionPeriod"));
            Type(page, "tbPositionPeriod", "-10");
            Assert.Equal(Text("ValueMustNotBeNegative"), Error(page, "epPositionPeriod", "tbPositionPeriod"));
            Type(page, "tbPositionPeriod", "2.5");
            Assert.Equal("", Error(page, "epPositionPeriod", "tbPositionPeriod"));

            Type(page, "tbName", "SixteenCharsLong");
            Assert.Equal(Text("MaxChars15"), Error(page, "epName", "tbName"));
            Type(page, "tbName", "FifteenCharLong");
            Assert.Equal("", Error(page, "epName", "tbName"));

            Find<RadioButton>(page, "rbLinear").Checked = true;
            Assert.Equal("1", this[DeviceParameter.MOVEMENTTYPE]);
            Assert.True(Find<GroupBox>(page, "gbLinearSettings").Visible);
        }

        [Fact]
        public void BasicPage_AllNeededParamsPresentAddsAMissingParameter()
        {
            Open(DeviceSoftMotionConstants.SM_DRIVE_GENERAL,
                SoftMotionProject.AxisParameters(DeviceSoftMotionConstants.SM_DRIVE_GENERAL).Where(p => p.Id != DeviceParameter.RAMPJERK).ToArray());
            Assert.Equal("", Find<TextBox>(Page<BasicPage>(), "tbSWMaxVelocity").Text);

            Assert.True(Page<BasicPage>().AllNeededParamsPresent());
            IParameter jerk = _connector.HostParameterSet.GetParameter(DeviceParameter.RAMPJERK);
            Assert.Equal(("0.0", "LREAL", AccessRight.Unrestricted), (jerk.Value, jerk.GetTypeString(), jerk.GetAccessRight(false)));
            _editor.Reload();
            Assert.Equal("1000", Find<TextBox>(Page<BasicPage>(), "tbSWMaxVelocity").Text);
        }

        [Fact]
        public void PosControlPage_ShowsThePilotShareInPercentAndChecksIntegers()
        {
            Open(DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL);
            Set(DeviceParameter.PARTVELOCITYPILOTCONTROL, "0.35");
            _editor.Reload();
            PosControlPage page = Page<PosControlPage>();
            Assert.Equal(35, Find<VScrollBar>(page, "sbPartVelocityPilotControl").Value);

            Type(page, "tbKp", "20");
            Assert.Equal(("20", "0.35"), (this[DeviceParameter.KP], this[DeviceParameter.PARTVELOCITYPILOTCONTROL]));
            Find<VScrollBar>(page, "sbPartVelocityPilotControl").Value = 50;
            Assert.Equal("0.5", this[DeviceParameter.PARTVELOCITYPILOTCONTROL]);

            Type(page, "tbMaxOutVelInt", "1.5");
            Assert.Equal(Text("NoCoorectINT"), Error(page, "epMaxOutVelInt", "tbMaxOutVelInt"));
            Type(page, "tbMaxOutVelInt", "16#7FFF");
            Assert.Equal("", Error(page, "epMaxOutVelInt", "tbMaxOutVelInt"));
            Assert.Equal("16#7FFF", this[DeviceParameter.MAXIMUMOUTPUTVELOCITYINT]);
        }

        [Fact]
        public void EncoderPage_StoresTheScalingRatioAndRebuildsTheFieldsFromAForeignRatio()
        {
            Open(DeviceSoftMotionConstants.SM_ENCODER);
            EncoderPage page = Page<EncoderPage>();
            Type(page, "tbInc", "1000");
            Assert.Equal(("9", "25"), (this[DeviceParameter.RATIOTECHUNITSNUM], this[DeviceParameter.RATIOTECHUNITSDENOM]));
            Type(page, "tbUnits", "360");
            Type(page, "tbEncoderTurns1", "1");
            Type(page, "tbInc", "4096");
            Type(page, "tbEncoderTurns2", "1");
            Assert.Equal(("45", "512"), (this[DeviceParameter.RATIOTECHUNITSNUM], this[DeviceParameter.RATIOTECHUNITSDENOM]));
            Find<CheckBox>(page, "cbInvertDir").Checked = true;
            Assert.Equal(("-45", "512", "TRUE"), (this[DeviceParameter.RATIOTECHUNITSNUM], this[DeviceParameter.RATIOTECHUNITSDENOM], this[DeviceParameter.INVERTDIRECTION]));

            Set(DeviceParameter.INVERTDIRECTION, "FALSE");
            Set(DeviceParameter.SCALINGINCS, "1000");
            _editor.Reload();
            page = Page<EncoderPage>();
            Assert.Equal(new[] { "512", "1", "1", "45" }, new[] { "tbInc", "tbEncoderTurns1", "tbEncoderTurns2", "tbUnits" }.Select(b => Find<TextBox>(page, b).Text));
            Assert.True(Find<CheckBox>(page, "cbInvertDir").Checked);
        }
    }
}
