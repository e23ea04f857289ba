/*
 * Tracks whether the primary project's active application is both logged in and running, and turns
 * that state into paired StartMonitoring and StopMonitoring events. Start subscribes to the online
 * manager's login, logout, device-logout and operating-state events, then checks the current state
 * at once. Stop removes the same handlers and raises a final stop. If a login happens while the
 * application is not running, only a pending flag is set, and a later change of that application
 * to Running raises the start. The monitoring flag lets each event fire only on a real change, so
 * repeated starts or stops are ignored.
 */
using System;
using System.Windows.Forms;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Engine;
using _3S.ElreVia.Core.Online;

namespace _3S.ElreVia.DeviceEditor.Util
{
	/// <summary>
	/// Beobachtet, ob das System online ist bzw. in den OnlineModus wechselt 
	/// und bietet neben Start() und Stop() zwei Events (StartMonitoring und 
	/// StopMonitoring) an, die speziell auf diese Zustände reagieren.
	/// </summary>
	internal class WatchpointMonitor : IDisposable
	{
		/// <summary>
		/// Both public events use this signature; handlers receive this monitor as sender and
		/// EventArgs.Empty as arguments.
		/// </summary>
		public delegate void MonitoringEventHandler(object sender, EventArgs e);
		
		/// <summary>
		/// These delegates back the public events and stay null while no handler is attached, which
		/// is why they are null-checked before being raised.
		/// </summary>
		private event MonitoringEventHandler StartMonitoringEvent;
		private event MonitoringEventHandler StopMonitoringEvent;

		/// <summary>
		/// True between a raised start and the next raised stop; FireStart and FireStop test and
		/// flip it, so each event fires once per transition.
		/// </summary>
		private bool monitoring = false;
		private IOnlineManager5 onlineManager;
		/// <summary>
		/// Set when the application is logged in but not running, so the start waits for an
		/// operating-state change.
		/// </summary>
		private bool pending = false;
		private OperatingState operatingState;
		
		public event MonitoringEventHandler StartMonitoring
		{
			add 
			{
				StartMonitoringEvent += value;
			}
			remove 
			{
				StartMonitoringEvent -= value;
			}
		}

		public event MonitoringEventHandler StopMonitoring
		{
			add 
			{
				StopMonitoringEvent += value;
			}
			remove 
			{
				StopMonitoringEvent -= value;
			}
		}

		#region IDiosposable Members

		/// <summary>
		/// FireStop runs first and Stop then unsubscribes; the FireStop inside Stop does nothing,
		/// because monitoring is already false. Stop uses onlineManager, so Start must have run
		/// before it.
		/// </summary>
		public void Dispose()
		{
			FireStop();
			Stop();
		}

		#endregion

		private void FireStart()
		{
			if(!monitoring)
			{
				monitoring = true;
				if(StartMonitoringEvent != null)
					StartMonitoringEvent(this, EventArgs.Empty);
			}
		}

		private void FireStop()
		{
			if(monitoring)
			{
				monitoring = false;
				if(StopMonitoringEvent != null)
					StopMonitoringEvent(this, EventArgs.Empty);
			}
		}

		public void Start()
		{
			// The cast yields null if the online manager does not implement IOnlineManager5, and
			// the subscriptions below would then fail.
			this.onlineManager = SystemInstances.OnlineMgr as IOnlineManager5;
			onlineManager.AfterApplicationLogin += new AfterApplicationLoginEventHandler(OnAfterApplicationLogin);
			onlineManager.BeforeApplicationLogout += new BeforeApplicationLogoutEventHandler(OnBeforeApplicationLogout);
			onlineManager.OperatingStateChanged += new OperatingStateChangedEventHandler(OnOperatingStateChanged);
			onlineManager.AfterDeviceLogout +=new AfterDeviceLogoutEventHandler(OnAfterDeviceLogout);

			// Already logged in: the same Running check as on login, which may leave the start
			// pending.
			if(IsOnline())
				OnAfterApplicationLogin(this, null);
		}

		private void OnAfterApplicationLogin(object sender, OnlineEventArgs e)
		{
			IProject project = SystemInstances.Engine.Projects.PrimaryProject;
			Guid applGuid = project.ActiveApplication;
			IOnlineApplication online = SystemInstances.OnlineMgr.GetApplication(applGuid);
			// OperatingState is a set of flags, and any set Running bit counts; for example,
			// Running combined with other bits still starts monitoring.
			if((online.OperatingState & OperatingState.Running) > 0)
			{
				pending = false;
				FireStart();
			}
			else
			{
				pending = true;
			}
		}

		private void OnBeforeApplicationLogout(object sender, OnlineCancelEventArgs e)
		{
			FireStop();
		}

		private void OnAfterDeviceLogout(object sender, OnlineEventArgs e)
		{
			FireStop();
		}

		private void OnOperatingStateChanged(object sender, OnlineEventArgs e)
		{
			// State changes of every application arrive here; the state is stored even when it
			// does not belong to the active application.
			IOnlineApplication online = SystemInstances.OnlineMgr.GetApplication(e.GuidObject);
			if(online != null)
			{
				this.operatingState = online.OperatingState;
				// Only the active application's state change can clear pending.
				if(pending == true && e.GuidObject == SystemInstances.Engine.Projects.PrimaryProject.ActiveApplication && ((this.operatingState & OperatingState.Running) > 0))
				{
					pending = false;
					FireStart();
				}
			}
		}
		/// <summary>
		/// New delegates unsubscribe the earlier ones because delegate equality compares target and
		/// method.
		/// </summary>
		public void Stop()
		{
			onlineManager.AfterApplicationLogin -= new AfterApplicationLoginEventHandler(OnAfterApplicationLogin);
			onlineManager.BeforeApplicationLogout -= new BeforeApplicationLogoutEventHandler(OnBeforeApplicationLogout);
			onlineManager.OperatingStateChanged -= new OperatingStateChangedEventHandler(OnOperatingStateChanged);
			onlineManager.AfterDeviceLogout -= new AfterDeviceLogoutEventHandler(OnAfterDeviceLogout);
			FireStop();
		}

		// Aktuellen Logout-Status bestimmen
		public bool IsOnline()
		{
			// Returns false when there is no primary project or when the active application has no
			// online counterpart.
			IProject project = SystemInstances.Engine.Projects.PrimaryProject;
			if(project != null)
			{
				Guid applGuid = project.ActiveApplication;
				IOnlineApplication online = SystemInstances.OnlineMgr.GetApplication(applGuid);
				if (online != null)
					return online.IsLoggedIn;
			}
			
			return false;
		}
	}
} // namespace _3S.ElreVia.DeviceEditor.Util
