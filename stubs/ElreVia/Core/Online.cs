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

        /// <summary>A watch of the variable; it holds at once the value the controller last reported for it.</summary>
        public IOnlineVarRef CreateWatch(IVarRef varRef)
        {
            OnlineVarRef watch = new OnlineVarRef(varRef);
            _watches.Add(watch);
            object value;
            if (_values.TryGetValue(Tuple.Create(varRef.ApplicationGuid, varRef.Expression), out value))
                watch.SetValue(value);
            return watch;
        }

        private readonly List<OnlineVarRef> _watches = new List<OnlineVarRef>();
        private readonly Dictionary<Tuple<Guid, string>, object> _values = new Dictionary<Tuple<Guid, string>, object>();

        /// <summary>Logs in to the application, which is then in the given operating state.</summary>
        public void Login(Guid applicationGuid, OperatingState state)
        {
            _applications[applicationGuid] = new OnlineApplication { IsLoggedIn = true, OperatingState = state };
            AfterApplicationLogin?.Invoke(this, new OnlineEventArgs(applicationGuid));
        }

        /// <summary>Logs out of the application; its watches end.</summary>
        public void Logout(Guid applicationGuid)
        {
            BeforeApplicationLogout?.Invoke(this, new OnlineCancelEventArgs(applicationGuid));
            _applications.Remove(applicationGuid);
            _watches.RemoveAll(w => w.VarRef.ApplicationGuid == applicationGuid);
        }

        /// <summary>What the controller reports for a variable of the application (e.g. "Axis.fActPosition"): every
        /// watch of it gets the value.</summary>
        public void SetValue(Guid applicationGuid, string expression, object value)
        {
            _values[Tuple.Create(applicationGuid, expression)] = value;
            foreach (OnlineVarRef watch in _watches.FindAll(w => w.VarRef.ApplicationGuid == applicationGuid && w.VarRef.Expression == expression))
                watch.SetValue(value);
        }
    }
}
