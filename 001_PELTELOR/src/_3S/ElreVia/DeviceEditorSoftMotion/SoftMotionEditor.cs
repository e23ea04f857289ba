/*
 * Connector editor for SoftMotion drives and encoders that builds its tab pages from the module
 * type and keeps them in step with parameter changes. Setting ConnectorEditorFrame detaches from
 * any old frame, subscribes to the new frame's ParameterChanged event and fetches the device
 * controller that IsConnected queries. Reload creates the pages for the module type and has each
 * page read its parameters. The parameter-changed handler repeats that read on every page created
 * so far. The login and logout handlers forward to the same pages, and two helpers set a
 * parameter's I/O mapping and read an ObjectID from its custom items.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using _3S.ElreVia.Core.Online;
using _3S.ElreVia.Core;
using _3S.ElreVia.Core.Engine;
using _3S.ElreVia.Core.Components;
using _3S.ElreVia.Core.LanguageModel;

using _3S.ElreVia.DeviceObject;
using _3S.ElreVia.DeviceEditor;

namespace _3S.ElreVia.DeviceEditorSoftMotion
{
	public class SoftMotionEditor : IConnectorEditor, IBaseDeviceEditor
	{
		/// <summary>
		/// Set once in the constructor; it decides which pages Reload creates.
		/// </summary>
		protected int _iModuleType;
		protected HideParameterDelegate _paramFilter;
        protected int _iConnectorId;
        protected IConnectorEditorFrame _parentFrame = null;
        protected UserControl _control = null;
		/// <summary>
		/// Null until Reload runs, so Pages returns null before the first Reload.
		/// </summary>
		protected IEditorPage[] _pages=null;
        protected BasicPage _pageBasic;
        protected LogicPage _pageLogic;
        protected ScalingMappingPage _pageScaleMap;
		protected PosControlPage _pagePosControl;
        protected EncoderPage _pageEncoder;
		/// <summary>
		/// Resolved in AttachEventHandlers, so it stays null until a frame has been set.
		/// </summary>
		protected IDeviceController _dc;
		protected DeviceConnectionState _dcs;
		#region routines

		public SoftMotionEditor(int iModuleType)
		{
			_iModuleType = iModuleType;
			_pageBasic=null;
			_pageScaleMap=null;
			_pagePosControl=null;
          _pageEncoder = null;

         _pageLogic = null;

		}

        /// <summary>
        /// Takes the project handle and object guid from the frame's editor, and the connector id
        /// from this editor. A frame must be set first, because both the editor and the device
        /// controller depend on it. The module status is discarded, and only the call's boolean
        /// result is returned.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                ModuleStatus status;
		        return _dc.GetModuleStatus(ConnectorEditorFrame.Editor.ProjectHandle, ConnectorEditorFrame.Editor.ObjectGuid, this._iConnectorId, out status);
            }
        }

		public void AttachParameterChangedEventHandler()
		{
			if (_parentFrame != null)
			{
				_parentFrame.ParameterChanged += new ParameterChangedEventHandler(this._ehParameterChanged);
			}
		}

		protected void AttachEventHandlers()
		{
			AttachParameterChangedEventHandler();
			_dc = (IDeviceController)_3S.ElreVia.Core.Components.ComponentManager.Singleton.InstanceFactory.GetSystemInstance(typeof(_3S.ElreVia.DeviceObject.IDeviceController).FullName);
		}

		public void DetachParameterChangedEventHandler()
		{
			if (_parentFrame != null)
			{
				_parentFrame.ParameterChanged -= new ParameterChangedEventHandler(this._ehParameterChanged);
			}
		}

		protected void DetachEventHandlers()
		{
			DetachParameterChangedEventHandler();
		}
		#endregion

		#region IConnectorEditor Members

		public IConnectorEditorFrame ConnectorEditorFrame
		{
			get	{	return _parentFrame;	}
			// The detach acts on the old frame, because _parentFrame still holds it at that point.
			set
			{
				if (_parentFrame != null)
				{
					DetachEventHandlers();
				}
				_parentFrame = value;	
				// A new frame gets the handler; the old one, if any, was detached above.
				if (value != null)
				{
					AttachEventHandlers();
				}
			}
		}

        public HideParameterDelegate GetParameterFilter()
		{
            return this._paramFilter;
		}

        public int ConnectorId
        {
            get { return this._iConnectorId; }
            set { this._iConnectorId = value; }
        }

        #region IEditorPages members

        public virtual IEditorPage[] Pages
        {
			get{	return this._pages;	}
		}
		#endregion

        public virtual bool HideGenericEditor
        {
            get { return true; }
        }

		/// <summary>
		/// Pages per module type: a general drive gets Basic; CAN, EtherCAT and specific drives add
		/// ScalingMapping; position-control drives also add PosControl, for three pages; the four
		/// encoder types get Encoder; the logic drive gets Logic. Any other module type leaves
		/// _pages unchanged.
		/// </summary>
		public void Reload()
		{
            if (_iModuleType == DeviceSoftMotionConstants.SM_DRIVE_GENERAL)
            {
                _pageBasic = new BasicPage(this);
                this._pages = new IEditorPage[1] { _pageBasic };
            }
            else if (_iModuleType == DeviceSoftMotionConstants.SM_DRIVE_CAN ||
                _iModuleType == DeviceSoftMotionConstants.SM_DRIVE_ETHERCAT ||
                _iModuleType == DeviceSoftMotionConstants.SM_DRIVE_SPECIFIC)
            {
                _pageBasic = new BasicPage(this);
                _pageScaleMap = new ScalingMappingPage(this);
                this._pages = new IEditorPage[2] { _pageBasic, _pageScaleMap };
            }
            else if (_iModuleType == DeviceSoftMotionConstants.SM_DRIVE_POSCONTROL)
            {
                _pageBasic = new BasicPage(this);
                _pageScaleMap = new ScalingMappingPage(this);
                _pagePosControl = new PosControlPage(this);
                this._pages = new IEditorPage[3] { _pageBasic, _pageScaleMap, _pagePosControl };
            }
            else if (_iModuleType == DeviceSoftMotionConstants.SM_ENCODER ||
               _iModuleType == DeviceSoftMotionConstants.SM_ENCODER_FIX ||
                _iModuleType == DeviceSoftMotionConstants.SM_ENCODER_CAN ||
                _iModuleType == DeviceSoftMotionConstants.SM_ENCODER_ETHERCAT)
            {
                _pageEncoder = new EncoderPage(this);
                this._pages = new IEditorPage[1] { _pageEncoder };
            }
            else if (_iModuleType == DeviceSoftMotionConstants.SM_DRIVE_LOGIC)
            {
                _pageLogic = new LogicPage(this);
                this._pages = new IEditorPage[1] { this._pageLogic };
            }


			// Parameters are read only after all pages exist; page fields that are still null for
			// this module type are skipped.
			if (_pageBasic!=null) _pageBasic.ReadParams();
			if (_pageScaleMap!=null) _pageScaleMap.ReadParams();
			if (_pagePosControl!=null) _pagePosControl.ReadParams();
            if (_pageEncoder != null) _pageEncoder.ReadParams();

            if (_pageLogic != null) _pageLogic.ReadParams();
		}

		public void Save(bool bCommit)
		{
		}

		#endregion

		#region event handlers

		/// <summary>
		/// Rereads every page created so far, so the pages show parameters that were changed
		/// through the frame.
		/// </summary>
		private void _ehParameterChanged(object sender, ParameterChangedEventArgs e)
		{
			if (_pageBasic!=null) _pageBasic.ReadParams();
			if (_pageScaleMap!=null) _pageScaleMap.ReadParams();
			if (_pagePosControl!=null) _pagePosControl.ReadParams();
            if (_pageEncoder != null) _pageEncoder.ReadParams();

            if (_pageLogic != null) _pageLogic.ReadParams();
		}

		private void _ehBeforeLogin(object sender, OnlineCancelEventArgs e)
		{
			if (_pageBasic!=null) _pageBasic.BeforeLogin();
			if (_pageScaleMap!=null) _pageScaleMap.BeforeLogin();
			if (_pagePosControl!=null) _pagePosControl.BeforeLogin();
            if (_pageEncoder != null) _pageEncoder.BeforeLogin();

            if (_pageLogic != null) _pageLogic.BeforeLogin();
		}

		private void _ehAfterLogin(object sender, OnlineEventArgs e)
		{
			if (_pageBasic != null) _pageBasic.AfterLogin();
			if (_pageScaleMap != null) _pageScaleMap.AfterLogin();
			if (_pagePosControl != null) _pagePosControl.AfterLogin();
            if (_pageEncoder != null) _pageEncoder.AfterLogin();

            if (_pageLogic != null) _pageLogic.AfterLogin();
		}

		private void _ehBeforeLogout(object sender, OnlineCancelEventArgs e)
		{
			if (_pageBasic!=null) _pageBasic.BeforeLogout();
			if (_pageScaleMap!=null) _pageScaleMap.BeforeLogout();
			if (_pagePosControl!=null) _pagePosControl.BeforeLogout();
            if (_pageEncoder != null) _pageEncoder.BeforeLogout();
            if (_pageLogic != null) _pageLogic.BeforeLogout();
		}
		#endregion

        /// <summary>
        /// Reuses the mapping with id -1 if it exists and sets CreateVariable to false on it;
        /// otherwise it adds a mapping, passing false as the second argument.
        /// </summary>
        private void SetMappingTo(IParameter paramDrive, string sVariable)
        {
            IVariableMapping mapping;
            mapping = paramDrive.IoMapping.VariableMappings.GetById(-1);

            if (mapping != null)
            {
                mapping.Variable = sVariable;
                mapping.CreateVariable = false;
            }
            else
            {
                paramDrive.IoMapping.VariableMappings.AddMapping(sVariable, false);
            }
        }

        /// <summary>
        /// Scans each custom item's XML for the first element named exactly cs:ObjectID, prefix
        /// included, and returns the text node after it; for example,
        /// &lt;cs:ObjectID&gt;42&lt;/cs:ObjectID&gt; yields "42" and true. Without a match,
        /// sObjectID stays empty and the result is false.
        /// </summary>
        private bool GetObjectIDFromCustomParams(IParameter paramDrive, out string sObjectID)
        {
            sObjectID = "";
            StringReader sread;
            XmlReader xmlRead;
            if (paramDrive != null)
            {
                foreach (ICustomItem citem in paramDrive.CustomItems)
                {
                    string sItem = citem.Data;
                    sread = new StringReader(sItem);
                    // A null XmlResolver stops the reader from loading external resources that the
                    // item's XML refers to.
                    xmlRead = new XmlTextReader(sread) { XmlResolver = null };
                    do
                    {
                        xmlRead.Read();
                        if (xmlRead.NodeType == XmlNodeType.Element && xmlRead.Name.Equals("cs:ObjectID"))
                        {
                            // This Read moves past the start tag to its content, whose Value is
                            // returned as the ID.
                            xmlRead.Read();
                            sObjectID = xmlRead.Value;
                            return true;
                        }
                    }
                    while (xmlRead.EOF == false);
                    xmlRead.Close();
                    sread.Close();
                }
            }
            return false;
        }

    }

}
