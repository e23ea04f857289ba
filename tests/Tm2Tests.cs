/*
 * Tests that create the rules object of a TM2 expansion module and edit channel fields through it.
 * Each test starts from its own project and module and checks the result of each edit as accepted,
 * rejected or disabled, along with the field values the rules write back. Open records every field
 * that the rules report as modified in _modified, so tests can check side effects of an edit. The
 * last test checks that rack task names and ASI module numbers are updated when modules and
 * couplers are added or removed.
 */
using System.Collections.Generic;
using System.Linq;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.DeviceObject;
using ExampleHost;
using Xunit;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>The TM2 rules, created by TypeGuid and edited the way the device editor does.</summary>
    public class Tm2Tests
    {
        /// <summary>
        /// Rules of the open module; every edit and filter call goes through this object.
        /// </summary>
        private IExpansionParameterRules _rules;
        private IDeviceObject _device;
        private IParameter _channel;
        /// <summary>
        /// Field names in the order the rules reported them; the list is never cleared, so tests
        /// look at the newest entries.
        /// </summary>
        private readonly List<string> _modified = new List<string>();

        /// <summary>
        /// Creates a project with one module and its rules, and selects the channel parameter whose
        /// sub-elements the indexer reads, which is 1000 unless another id is given.
        /// </summary>
        private void Open(string module, long channel = 1000)
        {
            Program.Start();
            Tm2Project project = new Tm2Project();
            _device = (IDeviceObject)project.AddModule(module).Object;
            _rules = Tm2Command.CreateRules(module, _device);
            // The handler records only the field name; which parameter was changed is ignored.
            _rules.parameterModified += (parameter, field) => _modified.Add(field);
            _channel = Parameter(channel);
        }

        /// <summary>
        /// Edits one field of a parameter; an empty field name edits the parameter's own value, as
        /// the mode tests do with 0x9440.
        /// </summary>
        private string Edit(string field, string value, long id = 1000) { return Tm2Command.Edit(_rules, id, field, value); }

        private IParameter Parameter(long id) { return _device.Connectors[0].HostParameterSet.GetParameter(id); }

        /// <summary>
        /// Reads a sub-element value of the selected channel as a string.
        /// </summary>
        private string this[string field] => _channel.SubElements[field].Value;

        [Fact]
        public void ALM3LT_TypeAndScopeSetTheBoundsFromTheTable()
        {
            Open("TM2ALM3LT");
            // Type 3 with scope 48 takes the bounds 320 to 21920 from the table.
            Assert.Equal("accepted", Edit("type_enum", "3"));
            Assert.Equal("accepted", Edit("scope_enum", "48"));
            Assert.Equal(("320", "21920"), (this["minValue"], this["maxValue"]));
            Edit("type_enum", "5");
            Edit("scope_enum", "48");
            Assert.Equal("-1480", this["minValue"]);
            // Type 2 resets the scope to 0 and the range to 0 to 4095, and min can no longer be
            // edited.
            Edit("type_enum", "2");
            Assert.Equal(("0", "0", "4095"), (this["scope_enum"], this["minValue"], this["maxValue"]));
            Assert.Equal("disabled", Edit("minValue", "10"));
        }

        [Fact]
        public void ALM3LT_OutputPrefixSelectsTheOutputChannelAndFiltersFollowIt()
        {
            Open("TM2ALM3LT");
            // Fields with the Output_ prefix go to the output channel: type 15 gives it scope 240
            // and 0 to 4095, while the input type reads 2.
            Edit("Output_type_enum", "15");
            Assert.Equal(("240", "0", "4095"), (this["Output_scope_enum"], this["Output_minValue"], this["Output_maxValue"]));
            Assert.Equal("2", this["type_enum"]);
            Assert.Equal("disabled", Edit("Output_scope_enum", "0"));
            IList<IFixedChoiceData> scopes = new IFixedChoiceData[] { new FixedChoiceData("0"), new FixedChoiceData("16"), new FixedChoiceData("240") };
            IDeviceParameterFiltering filtering = (IDeviceParameterFiltering)_rules;
            // For the output scope only 240 is offered; for the input scope, 0 and 16.
            Assert.Equal(new[] { "240" }, filtering.FilterChoiceData(1000, "Output_scope_enum", scopes).Select(c => c.Value));
            Assert.Equal(new[] { "0", "16" }, filtering.FilterChoiceData(1000, "scope_enum", scopes).Select(c => c.Value));
            // The type string gets the field's current range added to it.
            Assert.Equal("INT (0...4095)", ((IDeviceParameterFilterStrings)_rules).FilterTypeString(1000, "minValue", "INT"));
        }

        [Fact]
        public void ALM3LT_CustomizedScopeOpensTheFullRangeButMinStaysBelowMax()
        {
            Open("TM2ALM3LT");
            // Scope 16 opens the full INT range of -32768 to 32767 for both bounds.
            Edit("scope_enum", "16");
            Assert.Equal(("-32768", "32767"), (this["minValue"], this["maxValue"]));
            // Setting max also updates min, which shows up as a modified field.
            Assert.Equal("accepted", Edit("maxValue", "100"));
            Assert.Contains("minValue", _modified);
            // Min above max, min below the INT range and an empty max are all rejected.
            Assert.Equal("rejected", Edit("minValue", "101"));
            Assert.Equal("rejected", Edit("minValue", "-32769"));
            Assert.Equal("rejected", Edit("maxValue", ""));
        }

        [Fact]
        public void AMI2LT_TypeSetsScopeAndBounds()
        {
            Open("TM2AMI2LT");
            // Type 3 with scope 32 gives -2000 to 7600.
            Edit("type_enum", "3");
            Edit("scope_enum", "32");
            Assert.Equal(("-2000", "7600"), (this["minValue"], this["maxValue"]));
            Edit("scope_enum", "16");
            // In the customized scope, a max above the INT range and a min that is not a number
            // are rejected.
            Assert.Equal("rejected", Edit("maxValue", "40000"));
            Assert.Equal("rejected", Edit("minValue", "abc"));
            // Type 15 sets scope 240 and the full INT range, and locks the scope.
            Edit("type_enum", "15");
            Assert.Equal(("240", "-32768", "32767"), (this["scope_enum"], this["minValue"], this["maxValue"]));
            Assert.Equal("disabled", Edit("scope_enum", "0"));
        }

        [Fact]
        public void AMI4LT_MinMayEqualMaxAndTemperatureLimitsComeFromTheTable()
        {
            Open("TM2AMI4LT");
            Edit("scope_enum", "16");
            // Here min may equal max: 501 is rejected and 500 is accepted.
            Assert.Equal("accepted", Edit("maxValue", "500"));
            Assert.Equal("rejected", Edit("minValue", "501"));
            Assert.Equal("accepted", Edit("minValue", "500"));
            Assert.Equal("rejected", Edit("maxValue", "5x"));
            Assert.Equal("disabled", Edit("LowerLimitValue", "0"));

            // Setting the mode parameter 0x9440 to 2 resets the channel to type 1, scope 0 and the
            // range 0 to 4095.
            Assert.Equal("accepted", Edit("", "2", 0x9440));
            Assert.Equal(("1", "0", "0", "4095"), (this["type_enum"], this["scope_enum"], this["minValue"], this["maxValue"]));
            Edit("type_enum", "3");
            Edit("scope_enum", "48");
            // The temperature limits follow the table for type 3 and scope 48. The lower limit
            // must stay strictly below the upper one: 6000 is rejected and 5999 accepted.
            Assert.Equal(("-2000", "6000"), (this["LowerLimitValue"], this["UpperLimitValue"]));
            Assert.Equal("rejected", Edit("LowerLimitValue", "6000"));
            Assert.Equal("rejected", Edit("UpperLimitValue", ""));
            Assert.Equal("accepted", Edit("LowerLimitValue", "5999"));
        }

        [Fact]
        public void AMI4LT_FiltersFollowTheMode()
        {
            Open("TM2AMI4LT");
            IList<IFixedChoiceData> types = Enumerable.Range(0, 7).Select(i => (IFixedChoiceData)new FixedChoiceData(i.ToString())).ToList();
            IDeviceParameterFiltering filtering = (IDeviceParameterFiltering)_rules;
            // Before the mode change only types 0 and 1 are offered.
            Assert.Equal(new[] { "0", "1" }, filtering.FilterChoiceData(1000, "type_enum", types).Select(c => c.Value));
            Edit("", "2", 0x9440);
            // After mode 2 the types become 0, 3, 4, 5 and 6.
            Assert.Equal(new[] { "0", "3", "4", "5", "6" }, filtering.FilterChoiceData(1000, "type_enum", types).Select(c => c.Value));
            // Value 6 is at position 4 of the filtered list 0, 3, 4, 5, 6.
            Assert.Equal(4, filtering.FilterChoiceIndex(1000, "type_enum", 6));
        }

        [Fact]
        public void AMI8HT_BoundsAndTypeReset()
        {
            Open("TM2AMI8HT");
            Edit("scope_enum", "16");
            Assert.Equal(("-32768", "32767"), (this["minValue"], this["maxValue"]));
            Edit("maxValue", "100");
            Assert.Equal("rejected", Edit("minValue", "101"));
            Assert.Equal(("rejected", "rejected"), (Edit("minValue", ""), Edit("maxValue", "abc")));
            // CheckRules gives false for this field and value.
            Assert.False(_rules.CheckRules(1000, "minValue", "5"));
            // Parameter 0x9540 is edited by value and then stored as 1.
            Assert.Equal("accepted", Edit("", "1", 0x9540));
            Assert.Equal("1", Parameter(0x9540).Value);
            // Setting the Type_0_10V field resets the scope and range of channel 1000.
            Edit("Type_0_10V", "0", 1000);
            Assert.Equal(("0", "0", "4095"), (this["scope_enum"], this["minValue"], this["maxValue"]));
        }

        [Fact]
        public void AMXNHT_NotUsedTypeAndCustomizedScope()
        {
            Open("TM2AMXNHT");
            Edit("scope_enum", "16");
            // In the customized scope the lower INT bound is accepted as min, and a max below it
            // is rejected.
            Assert.Equal("accepted", Edit("minValue", "-32768"));
            Assert.Equal("rejected", Edit("maxValue", "-32769"));
            Assert.Equal("rejected", Edit("minValue", "abc"));
            // Type 15 sets scope 240 and 0 to 4095, and locks min.
            Edit("type_enum", "15");
            Assert.Equal(("240", "0", "4095"), (this["scope_enum"], this["minValue"], this["maxValue"]));
            Assert.Equal("disabled", Edit("minValue", "1"));
        }

        [Fact]
        public void ARI8HT_NtcBoundsFollowTheBetaEquationAndPtcHasItsOwnRange()
        {
            Open("TM2ARI8HT");
            Edit("scope_enum", "48");
            // Scope 48 gives -365 to 2235, and resistance 0 and a non-numeric temperature are
            // rejected.
            Assert.Equal(("-365", "2235"), (this["minValue"], this["maxValue"]));
            Assert.Equal("rejected", Edit("RValue", "0"));
            Assert.Equal("rejected", Edit("TValue", "abc"));
            // Activation cannot be edited until type 8 is chosen.
            Assert.Equal("disabled", Edit("Activation", "500"));
            // Type 8 sets scope 32 and the range 100 to 10000; an activation of 99, below the
            // lower bound of 100, is rejected and 500 is accepted.
            Edit("type_enum", "8");
            Assert.Equal(("32", "100", "10000"), (this["scope_enum"], this["minValue"], this["maxValue"]));
            Assert.Equal("rejected", Edit("Activation", "99"));
            Assert.Equal("accepted", Edit("Activation", "500"));
        }

        [Fact]
        public void ARI8LRJ_TypeAndScopeSetTheBoundsFromTheTable()
        {
            Open("TM2ARI8LRJ");
            // This module's field names are in camel case; a scope change writes MaxValue and then
            // MinValue.
            Edit("ScopeEnum", "48");
            Assert.Equal(("-2000", "6000"), (this["MinValue"], this["MaxValue"]));
            Assert.Equal(new[] { "MaxValue", "MinValue" }, _modified.Skip(_modified.Count - 2));
            Edit("TypeEnum", "5");
            Edit("ScopeEnum", "64");
            Assert.Equal(("-580", "3920"), (this["MinValue"], this["MaxValue"]));
            // With type 5 and scope 64 MaxValue cannot be edited.
            Assert.Equal("disabled", Edit("MaxValue", "3921"));
            Edit("ScopeEnum", "16");
            Assert.Equal("rejected", Edit("MaxValue", "abc"));
        }

        [Fact]
        public void AVO2HT_SameTypeKeepsTheScopeAndNotUsedResetsTheRange()
        {
            Open("TM2AVO2HT");
            Edit("scope_enum", "16");
            Edit("maxValue", "100");
            Assert.Equal("rejected", Edit("minValue", "abc"));
            // Choosing type 0 again keeps scope 16 and the max of 100.
            Edit("type_enum", "0");
            Assert.Equal(("16", "100"), (this["scope_enum"], this["maxValue"]));
            // Type 15 resets the scope to 240 and the range to 0 to 4095.
            Edit("type_enum", "15");
            Assert.Equal(("240", "0", "4095"), (this["scope_enum"], this["minValue"], this["maxValue"]));
        }

        [Fact]
        public void ModuleService_KeepsRackTaskNamesAndAsiNumbersInStep()
        {
            Program.Start();
            Tm2Project project = new Tm2Project();
            project.AddModule("TM2AMI2LT");
            var second = project.AddModule("TM2AVO2HT");
            // Each module added fills the next rack task name with 'MAST', and the slot after the
            // last module stays empty.
            Assert.Equal(new[] { "'MAST'", "'MAST'", "" }, TaskNames(project).Take(3));
            // Removing the second module shortens the filled names to one.
            Program.Objects.RemoveObject(project.Handle, second.ObjectGuid);
            Assert.Equal(new[] { "'MAST'", "" }, TaskNames(project).Take(2));

            // The two couplers hold three modules, numbered 1, 2 and 3 in coupler order.
            var first = project.AddAsiCoupler(2);
            var other = project.AddAsiCoupler(1);
            Assert.Equal(new[] { "1", "2", "3" }, AsiNumbers(project, first, other));
            // Removing the first coupler's first module renumbers the remaining two as 1 and 2.
            Program.Objects.RemoveObject(project.Handle, first.SubObjectGuids[0]);
            Assert.Equal(new[] { "1", "2" }, AsiNumbers(project, first, other));
        }

        /// <summary>
        /// Values of the rack task name list, in slot order.
        /// </summary>
        private static IEnumerable<string> TaskNames(Tm2Project project)
        {
            return project.RackTaskNames.SubElements.Cast<IDataElement>().Select(e => e.Value);
        }

        /// <summary>
        /// Module numbers of all modules under the given couplers, in coupler order and then in
        /// sub-object order.
        /// </summary>
        private static string[] AsiNumbers(Tm2Project project, params _3S.ElreVia.Core.Components.IMetaObject[] couplers)
        {
            return couplers.SelectMany(c => c.SubObjectGuids)
                .Select(g => ((IDeviceObject)Program.Objects.GetObjectToRead(project.Handle, g).Object).Connectors[0].HostParameterSet.GetParameter(Tm2Project.ModuleNrId).Value)
                .ToArray();
        }
    }
}
