// Stand-in for the host's online manager: the applications logged in on a controller with their
// operating state, the login and logout events, and watches on variables whose values the
// controller reports. With no application logged in, the host is offline.
using System;
using System.Collections.Generic;
using _3S.ElreVia.Core.LanguageModel;

namespace _3S.ElreVia.Core.Online
{
    [Flags]
    public enum OperatingState { None = 0, Running = 1 }

    public enum VarRefState { NotAccessible, Accessible }

    public class OnlineEventArgs : EventArgs
    {
        public OnlineEventArgs(Guid guidObject) { GuidObject = guidObject; }
        public Guid GuidObject { get; }
    }

    public class OnlineCancelEventArgs : OnlineEventArgs
    {
        public OnlineCancelEventArgs(Guid guidObject) : base(guidObject) { }
    }

    public delegate void AfterApplicationLoginEventHandler(object sender, OnlineEventArgs e);
    public delegate void BeforeApplicationLogoutEventHandler(object sender, OnlineCancelEventArgs e);
    public delegate void OperatingStateChangedEventHandler(object sender, OnlineEventArgs e);
    public delegate void AfterDeviceLogoutEventHandler(object sender, OnlineEventArgs e);
    public delegate void OnlineVarRefEventHandler(IOnlineVarRef varRef);

    public interface IOnlineApplication
    {
        bool IsLoggedIn { get; }
        OperatingState OperatingState { get; }
    }

    /// <summary>A watched variable; Changed fires when the controller reports a new value.</summary>
    public interface IOnlineVarRef
    {
        event OnlineVarRefEventHandler Changed;
        VarRefState State { get; }
        object Value { get; }
    }

    public interface IOnlineManager
    {
        /// <summary>The online state of an application, null while it is not logged in.</summary>
        IOnlineApplication GetApplication(Guid applicationGuid);
        IOnlineVarRef CreateWatch(IVarRef varRef);
    }

    public interface IOnlineManager5 : IOnlineManager
    {
        event AfterApplicationLoginEventHandler AfterApplicationLogin;
        event BeforeApplicationLogoutEventHandler BeforeApplicationLogout;
        event OperatingStateChangedEventHandler OperatingStateChanged;
        event AfterDeviceLogoutEventHandler AfterDeviceLogout;
    }

    public class OnlineApplication : IOnlineApplication
    {
        public bool IsLoggedIn { get; set; }
        public OperatingState OperatingState { get; set; }
    }

    public class OnlineVarRef : IOnlineVarRef
    {
        public OnlineVarRef(IVarRef varRef) { VarRef = varRef; }

        public IVarRef VarRef { get; }
        public event OnlineVarRefEventHandler Changed;
        public VarRefState State { get; private set; }
        public object Value { get; private set; }

        /// <summary>What the controller reports for the variable.</summary>
        public void SetValue(object value)
        {
            Value = value;
            State = VarRefState.Accessible;
            Changed?.Invoke(this);
        }
    }

    public class OnlineManager : IOnlineManager5
    {
        private readonly Dictionary<Guid, OnlineApplication> _applications = new Dictionary<Guid, OnlineApplication>();

        public event AfterApplicationLoginEventHandler AfterApplicationLogin;
        public event BeforeApplicationLogoutEventHandler BeforeApplicationLogout;
        public event OperatingStateChangedEventHandler OperatingStateChanged;
        public event AfterDeviceLogoutEventHandler AfterDeviceLogout;

        public IOnlineApplication GetApplication(Guid applicationGuid)
        {
            OnlineApplication application;
            return _applications.TryGetValue(applicationGuid, out application) ? application : null;
        }

        public IOnlineVarRef CreateWatch(IVarRef varRef)
        {
            return new OnlineVarRef(varRef);
        }
    }
}
