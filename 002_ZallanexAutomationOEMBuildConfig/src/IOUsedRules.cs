/*
 * Finds I/O addresses in a PLC application that clash with addresses reserved on the device's
 * ExpertIO connector, and logs each clash as a visible error after the build. Analyse fills the
 * shared static Entries table, then runs AnalysePous and AnalyseGVLs. AnalysePous seeds the static
 * CalledPous set. Each new name added there runs AcceptPou at once, which analyses that POU and
 * its methods and adds its base and variable types, so the walk spreads through reachable code.
 * Both passes compare located addresses, initial values and ExpertIO channel mappings against
 * Entries.
 */
#define BUILD_71

using System;
using System.Linq;
using System.Collections.Generic;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Objects;
using _3S.ElreVia.DeviceObject;

using _3S.ElreVia.Core.Components;

using Zallanex.Automation.OEM.IOSummary;
using Zallanex.Automation.OEM.Common;
using Zallanex.Automation.OEM.MxxxErrorProviderInterfaces;
using Zallanex.Automation.OEM.M258Common;
using Zallanex.Automation.OEM.BuildConfiguration.Resources;
using System.Text.RegularExpressions;
using Zallanex.Automation.OEM.MSDPOUsAnalyserInterfaces;
using _3S.ElreVia.Core.LanguageModel;

namespace Zallanex.Automation.OEM.BuildConfiguration
{
    /// <summary>
    /// Build analyser rule whose state lives entirely in static fields, so every pass it starts
    /// shares one logger, one reserved-address table and one set of visited POU names.
    /// </summary>
    [TypeGuid("{C0099BDD-35C4-4b22-B181-B55EE545F865}")]
    class IOUsedRules : IBuildAnalyserRule
    {
        /// <summary>
        /// Names of POUs and types already reached, compared case-insensitively; adding a new name
        /// analyses it immediately, and AnalysePous resets the set at its start.
        /// </summary>
        internal static CalledPous calledPous = new CalledPous();
        /// <summary>
        /// Reserved address forms of the ExpertIO connector, rebuilt on each Analyse call and read
        /// by every address check in this class.
        /// </summary>
        internal static Entries entries = new Entries();
        /// <summary>
        /// Segment that mapping strings omit; used to line up a variable's dotted full name with a
        /// mapping path.
        /// </summary>
        private const string Application = "Application";

        /// <summary>
        /// Set by Analyse and used by every error report, so the static passes depend on Analyse
        /// having run first.
        /// </summary>
        private static IBuildMessageLogger buildMessageLogger;
        /// <summary>
        /// Filled from the device on each Analyse call, before the application exclusion check.
        /// </summary>
        public static Dictionary<string, string> VariablesMapping;

        /// <summary>
        /// Null when the language model manager does not implement ILanguageModelManager11.
        /// </summary>
        private static ILanguageModelManager11 LanguageModelManager
        {
            get { return SystemInstances.LanguageModelMgr as ILanguageModelManager11; }
        }
        public void Analyse(IBuildMessageLogger analyser)
        {
            buildMessageLogger = analyser;
            // Stored for the static passes: AnalyseGVLs filters precompile contexts by it, and
            // AnalysePous and AcceptPou look up the current application with it.
            SetImmediateOutputHelper.currentApplicationGuid = analyser.Application;
            IObjectManager objMgr = SystemInstances.ObjectMgr;
            IMetaObject deviceMetaObj = objMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Device);
            if (Tools.IsExcludeFromBuild(deviceMetaObj))
                return;

            VariablesMapping = Tools.GetVariableAndAddressesExpertIO(deviceMetaObj);

            IMetaObject currentApplication = objMgr.GetObjectToRead(analyser.ProjectHandle, analyser.Application);
            if (Tools.IsExcludeFromBuild(currentApplication))
                return;

            // Only the first non-excluded sub-object whose connector has the ExpertIO interface is
            // processed, because the break ends the loop after it; a device without one produces
            // no messages.
            foreach (Guid curGuid in deviceMetaObj.SubObjectGuids)
            {
                IMetaObject connMetaObj = objMgr.GetObjectToRead(analyser.ProjectHandle, curGuid);
                if (Tools.IsExcludeFromBuild(connMetaObj))
                    continue;
                IConnector curConn = connMetaObj.Object as IConnector;
                if (curConn != null)
                {
                    if (curConn.Interface == "Zallanex.M258.ExpertIO")
                    {
                        ExpertIOChecker expertIOChecker = new ExpertIOChecker(curConn as _3S.ElreVia.DeviceObject.IConnector5);

                        // Cleared so reserved addresses from a previous run or device do not leak
                        // into this check.
                        entries.Clear();
                        foreach (var entry in expertIOChecker.Dictionary)
                        {
                            // Keeps only keys with at least one recorded use, and never keeps a
                            // key listed in Variables.AuthorizedAddress.
                            if (entry.Value.Count > 0 && !Variables.AuthorizedAddress.Contains(entry.Key))
                            {
                                entries.Add(entry.Key, entry.Value);
                            }
                        }

                        // Order matters: entries must be complete before AnalysePous, because each
                        // name it adds to calledPous is analysed against entries immediately.
                        AnalysePous();
                        AnalyseGVLs();

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Checks global variable lists of the current application and of contexts with an empty
        /// application guid. Only variables located in input or output memory are compared directly
        /// with entries, but every variable that is not hidden is also passed to
        /// AnalyseMappedVariables. Always returns true.
        /// </summary>
        public static bool AnalyseGVLs()
        {
            IEnumerable<IPreCompileContext> preCompileContexts = LanguageModelManager.AllPreCompileContexts(true, false);
            foreach (IPreCompileContext preCompileContext in preCompileContexts)
            {
                if (preCompileContext.ApplicationGuid != Guid.Empty && preCompileContext.ApplicationGuid != SetImmediateOutputHelper.currentApplicationGuid)
                    continue;
                foreach (ISignature signature in preCompileContext.GVLSignatures)
                {
                    if (signature.OrgName.StartsWith("IoConfig_Globals", StringComparison.OrdinalIgnoreCase))
                    {
                        continue; //we skip IoConfig_Globals (duplicates)
                    }
                    foreach (IVariable variables in signature.All)
                    {
                        // Hidden variables are neither checked nor matched against mappings.
                        if (variables.HasAttribute("hide"))
                        {
                            continue;
                        }
                        if ((variables.Address != null) && (variables.Address.Location == DirectVariableLocation.I || variables.Address.Location == DirectVariableLocation.Q))
                        {
                            ListOfEntryUsage usage;
                            bool isError;
                            // The error names the variable and the devices recorded for the
                            // reserved address.
                            if (entries.IsUsed(variables.Address.ToString(), out usage, out isError))
                                buildMessageLogger.AddMessage(signature.ObjectGuid, variables.SourcePosition.Position, string.Format(M258BuildConfiguration.AddressReserved, variables.OrgName, usage.ListOfDevice), CompilerMessage.Error_Visible_2_NoNavigation, CompilerMessageWhen.AfterBuild);
                        }

                        AnalyseMappedVariables(signature, variables, preCompileContext);

                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Reports the variable when an ExpertIO channel mapping that refers to it sits on a
        /// reserved IEC address. Each access to the variable's name is followed to its owning
        /// object, and only device objects are inspected. For each variable-mapping parameter on an
        /// ExpertIO connector, the mapping string is compared with the variable's dotted full name.
        /// </summary>
        private static void AnalyseMappedVariables(ISignature signature, IVariable variable, IPreCompileContext preCompileContext)
        {

            // Accesses are found by the original name only, so every variable of that name is a
            // candidate until the path comparison below.
            IAccessInfo[] psAccesses = SystemInstances.LanguageModelMgr.GetVariableAccess(variable.OrgName, false);

            foreach (IAccessInfo psAccess in psAccesses)
            {
                // Access positions can name objects that no longer exist; those are skipped, and a
                // stub lookup that still throws InvalidObjectGuidException is skipped too.
                if (!SystemInstances.ObjectMgr.ExistsObject(psAccess.Position.ProjectHandle, psAccess.Position.ObjectGuid))
                    continue;

                IMetaObjectStub psStub;
                try
                {
                    psStub = SystemInstances.ObjectMgr.GetMetaObjectStub(psAccess.Position.ProjectHandle, psAccess.Position.ObjectGuid);
                }
                catch (InvalidObjectGuidException)
                {
                    //OC7D03200
                    //Better handling of  the Visual Studio specific guid when the visual studio project is deleted, since the devices does not exist
                    continue;
                }

                IMetaObject deviceMO = SystemInstances.ObjectMgr.GetObjectToRead(psAccess.Position.ProjectHandle, psStub.ObjectGuid);

                if (!(deviceMO.Object is IDeviceObject))
                    continue;

                foreach (IConnector curConn in (deviceMO.Object as IDeviceObject).Connectors)
                {
                    if (curConn.Interface == "Zallanex.M258.ExpertIO")
                    {
                        foreach (IParameter curParam in curConn.HostParameterSet)
                        {
                            if (curParam.ChannelType == ChannelType.variableMapping)
                            {
                                foreach (IDataElement curDataElem in curParam.SubElements)
                                {
                                    foreach (IVariableMapping currVarMap in curDataElem.IoMapping.VariableMappings)
                                    {
                                        // The full name is built in the primary project, so a
                                        // signature whose object is not there never matches.
                                        if (SystemInstances.ObjectMgr.ExistsObject(SystemInstances.Engine.Projects.PrimaryProject.Handle, signature.ObjectGuid))
                                        {
                                            string fullName = SystemInstances.ObjectMgr.GetDottedFullName(SystemInstances.Engine.Projects.PrimaryProject.Handle, signature.ObjectGuid) + '.' + variable.OrgName;

                                            // Example: for full name A.Application.GVL.myvar the
                                            // right side becomes [GVL, myvar]; a mapping
                                            // Application.GVL.myvar becomes [GVL, myvar] once its
                                            // leading Application segments are skipped, and a bare
                                            // mapping myvar becomes [myvar].
                                            string[] mappedVariables = currVarMap.Variable.Split('.');
                                            var splittedFullName = fullName.Split('.');
                                            bool isMapped = false;

                                            bool containsApplication = splittedFullName.Contains(Application);
                                            //Mapped  with a path = PLC_PRG.myvar or GVL.myvar
                                            //First loop upon those thereotycally mapped variables two one from the fullname (switch case prech) 
                                            var leftMappedVariables = mappedVariables.SkipWhile(x => string.Equals(x, Application)).ToArray();
                                            //Remove the application from fullname, since Application is not taken into account in mapping variables
                                            int index = splittedFullName.ToList().FindIndex(0, EqualsApplication);
                                            // FindIndex returns -1 when no segment is Application,
                                            // so Skip(0) keeps the whole full name.
                                            var rightMappedVariables = splittedFullName.Skip(index + 1).ToArray();

                                            // With two segments, both container and variable name
                                            // must match, e.g. [GVL, myvar] against [GVL, myvar];
                                            // string.Equals here is ordinal and case-sensitive.
                                            if (leftMappedVariables.Length == 2)
                                            {
                                                if (containsApplication)
                                                    isMapped = string.Equals(leftMappedVariables[0], rightMappedVariables[0]) && string.Equals(leftMappedVariables[1], rightMappedVariables[1]);
                                            }
                                            // A single segment is compared only with the second
                                            // segment of the right side, so myvar matches
                                            // A.Application.GVL.myvar whatever the container is.
                                            if (leftMappedVariables.Length == 1)
                                            {
                                                //Mapped = PRG.i 
                                                if (containsApplication)
                                                    isMapped = string.Equals(leftMappedVariables[0], rightMappedVariables[1]);
                                            }
                                            //Mapped without path i.e=PLC_PRG or GVL
                                            if (leftMappedVariables.Length == 2 && !containsApplication)
                                            {
                                                // Without Application in the full name, the right
                                                // side is the whole dotted name, so its first two
                                                // segments are the ones compared.
                                                isMapped = string.Equals(leftMappedVariables[0], rightMappedVariables[0]) && string.Equals(leftMappedVariables[1], rightMappedVariables[1]);
                                            }
                                            if (leftMappedVariables.Length == 1 && !containsApplication)
                                            {
                                                isMapped = string.Equals(leftMappedVariables[0], rightMappedVariables[1]);
                                            }

                                            // A three-segment mapping matches a two-segment
                                            // remainder on its first two segments only; the third
                                            // segment is not compared.
                                            if (leftMappedVariables.Length == 3 && rightMappedVariables.Length == 2)
                                            {
                                                //Mapped with a path on method 
                                                //PLC_PRG.FB.myMethod.myvar or PLC_PRG.FB.myMethod.myInstance.myvar
                                                //=> Apllication.PLC_PRG.FB.myMethod.localvar
                                                if (containsApplication)
                                                    isMapped = string.Equals(leftMappedVariables[0], rightMappedVariables[0]) && string.Equals(leftMappedVariables[1], rightMappedVariables[1]);
                                            }



                                            if (isMapped)
                                            {
                                                // The address checked belongs to the mapped channel,
                                                // not to the variable, but the message still points
                                                // at the variable's declaration.
                                                var errorEntry = entries.IsUsed(curDataElem.IoMapping.IecAddress, out ListOfEntryUsage usage, out bool isError);
                                                if (errorEntry)
                                                    buildMessageLogger.AddMessage(signature.ObjectGuid, variable.SourcePosition.Position, string.Format(M258BuildConfiguration.AddressReserved, variable.OrgName, usage.ListOfDevice), CompilerMessage.Error_Visible_2_NoNavigation, CompilerMessageWhen.AfterBuild);
                                            }
                                        }
                                    }
                                }

                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Predicate for FindIndex; exact, case-sensitive comparison.
        /// </summary>
        private static bool EqualsApplication(string arg)
        {
            return string.Equals(arg, Application);
        }

        /// <summary>
        /// Rebuilds calledPous from two seeds: every signature carrying a bounds, division, pointer
        /// or range check attribute, and every POU the POU analyser yields for the current
        /// application. Because Add analyses each new name, this call performs the whole POU walk.
        /// Returns false if the analyser cannot be created or yields a null item, leaving the walk
        /// partial; otherwise returns true.
        /// </summary>
        public static bool AnalysePous()
        {
            // Clearing first lets each POU be analysed again in this run, since Add skips names
            // already present.
            calledPous.Clear();

            //add function that need intrumentation(bounds, pointer, div0) if compile
            IEnumerable<IPreCompileContext> preCompileContexts = LanguageModelManager.AllPreCompileContexts(true, false);
            foreach (IPreCompileContext preCompileContext in preCompileContexts)
            {
                foreach (ISignature methodSignature in preCompileContext.AllSignatures)
                {
                    if (methodSignature.HasAttribute(CompileAttributes.ATTRIBUTE_CHECK_BOUNDS)
                         || methodSignature.HasAttribute(CompileAttributes.ATTRIBUTE_CHECK_DIV_INT32)
                         || methodSignature.HasAttribute(CompileAttributes.ATTRIBUTE_CHECK_DIV_INT64)
                         || methodSignature.HasAttribute(CompileAttributes.ATTRIBUTE_CHECK_DIV_REAL32)
                         || methodSignature.HasAttribute(CompileAttributes.ATTRIBUTE_CHECK_DIV_REAL64)
                         || methodSignature.HasAttribute(CompileAttributes.ATTRIBUTE_CHECK_POINTER)
                         || methodSignature.HasAttribute(CompileAttributes.ATTRIBUTE_CHECK_RANGE_SIGNED)
                         || methodSignature.HasAttribute(CompileAttributes.ATTRIBUTE_CHECK_RANGE_UNSIGNED))
                    {
                        // Added by Name; a name already reached through an earlier seed triggers
                        // nothing more.
                        calledPous.Add(methodSignature.Name);
                    }
                }
            }

            //Pous accessible from project tree
            IPOUsAnalyserManager pousManager = ComponentManager.Singleton.CreateInstance(Constants.PousAnalyserManagerGuid) as IPOUsAnalyserManager;
            if (pousManager == null)
                return false;
            pousManager.Intialize(SystemInstances.Engine.Projects.PrimaryProject.Handle, SetImmediateOutputHelper.currentApplicationGuid);

            while (pousManager.MoveNextPOU())
            {
                // Returning here stops the seeding, but names already added have already been
                // analysed.
                if (pousManager.Current == null)
                    return false;
                IAnalysingPOU analysingPou = pousManager.Current as IAnalysingPOU;
                calledPous.Add(analysingPou.POUName);
            }
            return true;
        }

        /// <summary>
        /// Analyses a POU by name. It first looks in the current application's context and, if
        /// found, analyses the POU with its methods. Otherwise it analyses each signature of that
        /// name found through the empty-guid context whose own context has no application. If
        /// neither search finds one, nothing is reported.
        /// </summary>
        internal static void AcceptPou(string pouName)
        {
            IPreCompileContext6 preCompileContext6 = SetImmediateOutputHelper.ConvertToType<IPreCompileContext, IPreCompileContext6>(LanguageModelManager.GetPrecompileContext(SetImmediateOutputHelper.currentApplicationGuid));
            if (preCompileContext6 == null)
                return;
            //Get the method from the same project
            ISignature signature = preCompileContext6.GetSignature(pouName);
            if (signature != null)
            {
                AnalyseSignatureAndSub(preCompileContext6, signature);
                return;
            }
            preCompileContext6 = SetImmediateOutputHelper.ConvertToType<IPreCompileContext, IPreCompileContext6>(LanguageModelManager.GetPrecompileContext(Guid.Empty));
            ISignature[] signatures = preCompileContext6.FindSignature(pouName);
            foreach (var sign in signatures)
            {
                // Signatures whose context belongs to a specific application are skipped, so
                // another application's POU of the same name is not analysed.
                if (LanguageModelManager.GetPrecompileContextOfSignature(sign).ApplicationGuid != System.Guid.Empty)
                    continue;
                AnalyseSignatureAndSub(preCompileContext6, sign);
            }
        }

        /// <summary>
        /// Checks one signature's variables against entries: located addresses, address initial
        /// values and address operands of operator initial values, reporting with the address text.
        /// Base types and user-defined variable types are queued through calledPous, which analyses
        /// them recursively. Program and function block variables are also matched against ExpertIO
        /// mappings. Finally, the compiled parse tree, if any, is handed to PouVisitor.
        /// </summary>
        internal static void AnalyseSignature(IPreCompileContext6 preCompileContext, ISignature3 signature)
        {
            //inherits
            if (signature.BaseExpression != null)
            {
                // Adding the base name analyses the inherited POU right away, before this loop
                // continues.
                calledPous.Add(signature.BaseExpression.ToString());
            }

            foreach (IVariable curVar in signature.All)
            {
                // Unlike the GVL pass, any address location is checked here, not only inputs and
                // outputs.
                if (curVar.Address != null)
                {
                    ListOfEntryUsage usage;
                    bool isError;
                    if (entries.IsUsed(curVar.Address.ToString(), out usage, out isError))
                        buildMessageLogger.AddMessage(signature.ObjectGuid, curVar.SourcePosition.Position, string.Format(M258BuildConfiguration.AddressReserved, curVar.Address.ToString(), usage.ListOfDevice), CompilerMessage.Error_Visible_2_NoNavigation, CompilerMessageWhen.AfterBuild);
                }

                if (curVar.Initial != null)
                {
                    if (curVar.Initial is IAddressExpression)
                    {
                        IAddressExpression addressExpression = SetImmediateOutputHelper.ConvertToType<IExpression, IAddressExpression>(curVar.Initial);
                        ListOfEntryUsage usage;
                        bool isError;
                        if (entries.IsUsed(addressExpression.DirectAddress.ToString(), out usage, out isError))
                            buildMessageLogger.AddMessage(signature.ObjectGuid, curVar.SourcePosition.Position, string.Format(M258BuildConfiguration.AddressReserved, addressExpression.DirectAddress.ToString(), usage.ListOfDevice), CompilerMessage.Error_Visible_2_NoNavigation, CompilerMessageWhen.AfterBuild);
                    }
                    if (curVar.Initial is IOperatorExpression)
                    {
                        IOperatorExpression operatorExpression = SetImmediateOutputHelper.ConvertToType<IExpression, IOperatorExpression>(curVar.Initial);
                        // Only operands directly under the operator are examined; address
                        // expressions nested deeper are not reached.
                        foreach (var expr in operatorExpression.Operands)
                        {
                            if (expr != null && expr is IAddressExpression)
                            {
                                IAddressExpression addressExpression = SetImmediateOutputHelper.ConvertToType<IExpression, IAddressExpression>(expr);
                                ListOfEntryUsage usage;
                                bool isError;
                                if (entries.IsUsed(addressExpression.DirectAddress.ToString(), out usage, out isError))
                                    buildMessageLogger.AddMessage(signature.ObjectGuid, curVar.SourcePosition.Position, string.Format(M258BuildConfiguration.AddressReserved, addressExpression.DirectAddress.ToString(), usage.ListOfDevice), CompilerMessage.Error_Visible_2_NoNavigation, CompilerMessageWhen.AfterBuild);
                            }
                        }
                    }
                }

                // Only variables of programs and function blocks are matched against mappings.
                if (signature.POUType == _3S.ElreVia.Core.LanguageModel.Operator.functionBlock || signature.POUType == _3S.ElreVia.Core.LanguageModel.Operator.program)
                {
                    AnalyseMappedVariables(signature, curVar, preCompileContext);
                }
                //Variable type
                var originalType = curVar.OriginalType;
                var userDefinedType = originalType as IUserdefType2;
                // A variable of type MyStruct, for instance, adds MyStruct, so that type's
                // declaration is analysed once per run.
                if (userDefinedType != null)
                    calledPous.Add(userDefinedType.Name.Name);
            }
            ICompiledPOU compilePou = preCompileContext.GetCompiledPOU(signature.ObjectGuid);
            // Without a compiled POU the body is not visited; the declarations have already been
            // checked above.
            if (compilePou == null)
                return;
            IStatement parseTree = compilePou.ParseTree;
            {
                PouVisitor pouVisitor = new PouVisitor();
                parseTree.AcceptVisitor(pouVisitor);
            }
        }
        /// <summary>
        /// Methods are analysed directly rather than through calledPous, so their names are not
        /// recorded as visited.
        /// </summary>
        private static void AnalyseSignatureAndSub(IPreCompileContext6 preCompileContext, ISignature signature0)
        {
            ISignature3 signature = SetImmediateOutputHelper.ConvertToType<ISignature, ISignature3>(signature0);
            AnalyseSignature(preCompileContext, signature);
            foreach (ISignature2 iSignature2 in LanguageModelManager.GetAllMethods(signature))
            {
                AnalyseSignature(preCompileContext, SetImmediateOutputHelper.ConvertToType<ISignature2, ISignature3>(iSignature2));
            }
        }

    }
    /// <summary>
    /// Immutable pairing of one address text with the devices using it; IsError marks the bit-level
    /// forms.
    /// </summary>
    class Entry
    {
        public Entry(string entry, ListOfEntryUsage listOfUsage, bool isError)
        {
            EntryAdress = entry;
            ListOfUsage = listOfUsage;
            IsError = isError;
        }

        public string EntryAdress { get; private set; }
        public ListOfEntryUsage ListOfUsage { get; private set; }
        public bool IsError { get; private set; }
    }

    class Entries : List<Entry>
    {
        /// <summary>
        /// Each reserved key expands into six address texts, so that the bit, byte, word,
        /// double-word and long-word views overlapping it are all found by the exact text match in
        /// IsUsed. The word, double-word and long-word indices come from integer division of the
        /// byte index: Q13.7 gives %QX13.7, %QB13, %QW6, %QD3 and %QL1.
        /// </summary>
        public void Add(string entry, ListOfEntryUsage listOfUsage)
        {

            // The letter is a single character and each index all its digits. For a key such as
            // I5.2 this gives letter I, firstIndex 5, secondIndex 2, and the entries %I?5.2, %IX5.2,
            // %IB5, %IW2, %ID1 and %IL0.
            Regex regex = new Regex(@"(?<letter>.)(?<firstIndex>\d+).(?<secondIndex>\d+)");
            Match match = regex.Match(entry);
            string letter = match.Groups["letter"].Value;
            // A group that fails to parse leaves its index at 0.
            int.TryParse(match.Groups["firstIndex"].Value, out int firstIndex);
            int.TryParse(match.Groups["secondIndex"].Value, out int secondIndex);

            // Only the two bit forms are flagged as errors.
            Add(new Entry($"%{letter}?{firstIndex}.{secondIndex}", listOfUsage, true));
            Add(new Entry($"%{letter}X{firstIndex}.{secondIndex}", listOfUsage, true));

            Add(new Entry($"%{letter}B{firstIndex}", listOfUsage, false));
            Add(new Entry($"%{letter}W{firstIndex / 2}", listOfUsage, false));
            Add(new Entry($"%{letter}D{firstIndex / 4}", listOfUsage, false));
            Add(new Entry($"%{letter}L{firstIndex / 8}", listOfUsage, false));
        }

        /// <summary>
        /// Gathers the usages of every entry whose text equals the argument exactly, including
        /// duplicates produced by several keys, and ORs their error flags; returns whether anything
        /// matched.
        /// </summary>
        public bool IsUsed(string entry, out ListOfEntryUsage listOfUsage, out bool isError)
        {
            listOfUsage = new ListOfEntryUsage();
            isError = false;

            foreach (var item in this)
            {
                if (item.EntryAdress == entry)
                {
                    listOfUsage.Add(item.ListOfUsage);
                    isError |= item.IsError;
                }
            }
            return listOfUsage.Count > 0;
        }
    }

    /// <summary>
    /// Set of names with case-insensitive membership, whose Add also analyses each new name through
    /// IOUsedRules.AcceptPou.
    /// </summary>
    class CalledPous : ICollection<string>
    {
        private List<string> list = new List<string>();

        public void Add(string item)
        {
            if (this.Contains(item) == false)
            {
                // The name is stored before AcceptPou runs, so a recursive Add of the same name,
                // such as a type that refers back to itself, stops here instead of looping.
                list.Add(item);
                IOUsedRules.AcceptPou(item);
            }
        }

        public void Clear()
        {
            list.Clear();
        }

        public bool Contains(string item)
        {
            foreach (var d in list)
            {
                // string.Compare with ignoreCase true treats MyFb and MYFB as one name; each
                // lookup is a linear scan.
                if (string.Compare(item, d, true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        public void CopyTo(string[] array, int arrayIndex)
        {
            list.CopyTo(array, arrayIndex);
        }


        public int Count
        {
            get { return list.Count; }
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(string item)
        {
            return list.Remove(item);
        }


        public IEnumerator<string> GetEnumerator()
        {
            return list.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return list.GetEnumerator();
        }

    }
}
