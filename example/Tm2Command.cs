// The example's tm2 command: it edits the cells of one TM2 module the way the device editor does.
// Each input line "<parameter id> <field> <value>" (field "-" for the parameter itself) is checked
// with IsEnabled and CheckRules and saved with SaveValue when accepted; "add <module>",
// "remove <module>" and "asi" change the project and show what TM2ModuleService keeps in step.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using _3S.ElreVia.Controls.Controls;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.DeviceEditor;
using _3S.ElreVia.DeviceObject;
using Zallanex.Automation.OEM.MSDDeviceEditorInterfaces;

namespace ExampleHost
{
    public static class Tm2Command
    {
        /// <summary>
        /// Reads commands until the input ends and always returns 0. Only Edit runs inside the try,
        /// so an id that long.Parse cannot read, or a "remove" name that Find cannot match, throws
        /// out of Run. Either one ends the loop.
        /// </summary>
        public static int Run(TextReader input, TextWriter output, string moduleName)
        {
            // The edited module is added first, then a TWDNOI10M3 with two ASi masters. The first
            // print shows both masters with their ModuleNr values.
            Tm2Project project = new Tm2Project();
            project.AddModule(moduleName);
            project.AddAsiCoupler(2);
            PrintProject(project, output);

            // Find searches only the controller's direct children. If the same module is added
            // twice, the first match wins.
            IMetaObject module = Find(project, moduleName);
            IExpansionParameterRules rules = CreateRules(moduleName, (IDeviceObject)module.Object);
            List<string> modified = new List<string>();
            // The rules raise this event whenever they change a parameter field. Each entry has
            // the form "Identifier.field", so the parameter itself (empty field) ends with a bare
            // dot. The list is cleared before every edit, so it reports only what that one line
            // caused.
            rules.parameterModified += (parameter, field) => modified.Add(parameter.Identifier + "." + field);
            // AddModule builds each module with a single connector. Edits and read-backs use that
            // connector's host parameter set.
            IConnector connector = ((IDeviceObject)module.Object).Connectors[0];
            output.WriteLine("editing " + moduleName);

            string line;
            while ((line = input.ReadLine()) != null)
            {
                // With null separators the line splits on any whitespace. RemoveEmptyEntries drops
                // the empty pieces, so a blank or all-space line gives no words and is skipped.
                string[] words = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0)
                    continue;
                if (words[0] == "add" && words.Length == 2)
                    project.AddModule(words[1]);
                else if (words[0] == "remove" && words.Length == 2)
                    Program.Objects.RemoveObject(project.Handle, Find(project, words[1]).ObjectGuid);
                // This also catches "add" or "remove" with the wrong number of words, and "asi" in
                // any form. The project is then printed unchanged, and the line is never treated
                // as an edit.
                if (words[0] == "add" || words[0] == "remove" || words[0] == "asi")
                {
                    PrintProject(project, output);
                    continue;
                }
                if (words.Length != 3)
                {
                    output.WriteLine("expected: <parameter id> <field> <value>");
                    continue;
                }
                // An id with a "0x" prefix is read as hex, any other id as decimal: "0x9440" gives
                // 37952, "1000" gives 1000. A negative or signed hex id is not accepted here.
                long id = words[0].StartsWith("0x") ? long.Parse(words[0].Substring(2), NumberStyles.HexNumber) : long.Parse(words[0]);
                // "-" stands for the parameter itself, which Edit passes to the rules as an empty
                // field and treats as a choice.
                string field = words[1] == "-" ? "" : words[1];
                modified.Clear();
                try
                {
                    output.WriteLine(Edit(rules, id, field, words[2]));
                }
                catch (Exception e)
                {
                    output.WriteLine("error: " + e.GetType().Name + ": " + e.Message);
                }
                // The parameter is read back after the edit whether it was accepted, rejected or
                // threw, so the line shows its current values. An id the set does not hold prints
                // nothing here.
                IParameter parameter = connector.HostParameterSet.GetParameter(id);
                if (parameter != null)
                    output.WriteLine("  " + Describe(parameter));
                if (modified.Count > 0)
                    output.WriteLine("  modified: " + string.Join(", ", modified));
            }
            return 0;
        }

        /// <summary>Creates the module's rules by their TypeGuid and hands them the module's connector.</summary>
        public static IExpansionParameterRules CreateRules(string moduleName, IDeviceObject device)
        {
            // First throws InvalidOperationException when moduleName is not in the Modules table.
            Tm2Module module = Tm2Project.Modules.First(m => m.Name == moduleName);
            // The component is created from the module's RulesGuid. If it does not implement
            // IExpansionParameterRules, the cast throws InvalidCastException.
            IExpansionParameterRules rules = (IExpansionParameterRules)ComponentManager.Singleton.CreateInstance(new Guid(module.RulesGuid));
            // The rules are bound to the module's first connector before Run subscribes to
            // parameterModified.
            rules.Initialize(new ConnectorEditorFrame(device), device.Connectors[0].ConnectorId);
            return rules;
        }

        /// <summary>What the device editor does with an edited cell; a choice field gets a fixed choice.</summary>
        public static string Edit(IExpansionParameterRules rules, long id, string field, string text)
        {
            // The order follows the editor: a disabled cell is never checked, and a value that
            // CheckRules refuses is never saved.
            if (!rules.IsEnabled(id, field))
                return "disabled";
            // The field counts as a choice when it is empty, contains "enum" in any case, or
            // starts with "Type" exactly. "type_enum", "ScopeEnum" and "TypeEnum" give
            // FixedChoiceData. "minValue" and "RValue" give a range cell.
            bool choice = field.Length == 0 || field.IndexOf("enum", StringComparison.OrdinalIgnoreCase) >= 0 || field.StartsWith("Type");
            // The raw text is handed to the cell data unchanged; any conversion of it is left to
            // those classes.
            object value = choice ? (object)new FixedChoiceData(text) : new Range32CellTreeTableViewCellData(text);
            if (!rules.CheckRules(id, field, value))
                return "rejected";
            rules.SaveValue(id, field, value);
            return "accepted";
        }

        private static string Describe(IParameter parameter)
        {
            // A plain parameter prints as "identifier = value". A structured channel prints its
            // data elements as space-separated "identifier=value" pairs in their stored order.
            if (!parameter.HasSubElements)
                return parameter.Identifier + " = " + parameter.Value;
            return parameter.Identifier + ": " + string.Join(" ", parameter.SubElements.Cast<IDataElement>().Select(e => e.Identifier + "=" + e.Value));
        }

        private static IMetaObject Find(Tm2Project project, string name)
        {
            return project.Controller.SubObjectGuids.Select(g => SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, g))
                .First(m => m.Name == name);
        }

        private static void PrintProject(Tm2Project project, TextWriter output)
        {
            // The rack parameter's sub elements are the seven ExpansionNTaskName entries that the
            // controller was built with.
            output.WriteLine("rack: " + Describe(project.RackTaskNames));
            // Each TWDNOI10M3 child of the controller is visited, and every sub object of it is
            // read as a device. Its ModuleNr (ModuleNrId) is then printed from its first
            // connector.
            foreach (IMetaObject coupler in project.Controller.SubObjectGuids.Select(g => SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, g)).Where(m => m.Name == "TWDNOI10M3"))
                foreach (Guid master in coupler.SubObjectGuids)
                    output.WriteLine("ASi master module number: " + ((IDeviceObject)SystemInstances.ObjectMgr.GetObjectToRead(project.Handle, master).Object)
                        .Connectors[0].HostParameterSet.GetParameter(Tm2Project.ModuleNrId).Value);
        }
    }
}
