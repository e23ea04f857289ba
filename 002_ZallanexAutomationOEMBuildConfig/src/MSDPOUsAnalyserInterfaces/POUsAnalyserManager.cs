using System;
using System.Collections.Generic;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Pou;
using Zallanex.Automation.OEM.BuildConfiguration;

namespace Zallanex.Automation.OEM.MSDPOUsAnalyserInterfaces
{
    /// <summary>
    /// A POU that the analyser manager hands out.
    /// </summary>
    public interface IAnalysingPOU
    {
        string POUName { get; }
    }

    /// <summary>
    /// Walks the POUs of one application: Intialize, then MoveNextPOU until it returns false,
    /// reading Current after each step.
    /// </summary>
    public interface IPOUsAnalyserManager
    {
        void Intialize(int projectHandle, Guid applicationGuid);
        bool MoveNextPOU();
        IAnalysingPOU Current { get; }
    }

    /// <summary>
    /// The POUs accessible from the project tree: the POU objects below the application, in tree
    /// order. The methods and actions below a POU are not handed out; the analysis reaches them
    /// through their POU.
    /// </summary>
    [TypeGuid(Constants.PousAnalyserManagerTypeGuid)]
    class POUsAnalyserManager : IPOUsAnalyserManager
    {
        private readonly List<IAnalysingPOU> pous = new List<IAnalysingPOU>();
        private int index = -1;

        public void Intialize(int projectHandle, Guid applicationGuid)
        {
            pous.Clear();
            index = -1;
            IMetaObject application = SystemInstances.ObjectMgr.GetObjectToRead(projectHandle, applicationGuid);
            if (application != null)
                Collect(application);
        }

        private void Collect(IMetaObject parent)
        {
            foreach (Guid guid in parent.SubObjectGuids)
            {
                IMetaObject meta = SystemInstances.ObjectMgr.GetObjectToRead(parent.ProjectHandle, guid);
                if (meta == null)
                    continue;
                if (meta.Object is IPOUObject)
                    pous.Add(new AnalysingPOU(meta.Name));
                else
                    Collect(meta);
            }
        }

        public bool MoveNextPOU()
        {
            if (index < pous.Count)
                index++;
            return index < pous.Count;
        }

        public IAnalysingPOU Current
        {
            get { return index >= 0 && index < pous.Count ? pous[index] : null; }
        }

        private class AnalysingPOU : IAnalysingPOU
        {
            public AnalysingPOU(string name) { POUName = name; }
            public string POUName { get; private set; }
        }
    }
}
