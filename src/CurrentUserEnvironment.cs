/*
 * Holds per-session user state, such as the current and default user, mode flags, version, licence
 * usage, mandate, logger and display settings. Where no local value was set, it falls back to
 * static RightsManager values. The user getters return the injected user when there is one, else
 * the RightsManager one. Several setters write both RightsManager and a local field. IsCollabMode
 * and CurrentVersion are fetched on first read and then cached. Log routes to the injected
 * ErrorLogger, or to ErrorLogger.StaticLogger when none was given.
 */
using Gartetix.GartetixX.Controls;
using Gartetix.GartetixX.Log;
using Gartetix.GartetixX.Tools;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Gartetix.GartetixX.Data
{
    public class CurrentUserEnvironment
    {
        /// <summary>
        /// Null means CurrentUser and CurrentUserId fall back to RightsManager.CurrentUser; the
        /// same pattern applies to _defaultUser with RightsManager.DefaultUser.
        /// </summary>
        private User _currentUser = null;
        private User _defaultUser = null;
        /// <summary>
        /// Null until IsCollabMode first asks RightsManager; the answer is then kept for the
        /// lifetime of this instance.
        /// </summary>
        private bool? _isCollab;
        /// <summary>
        /// Filled lazily by CurrentVersion or directly by SetPhenixVersion; IsPhenixVersionEmpty
        /// reports whether it is still null.
        /// </summary>
        private Tuple<string, Version> _currentVersion;
        private bool _isHostingUser;
        private bool _useDirectXDrawing;
        private LicenceUsage _licenceUsage = new LicenceUsage();
        private String _connectedMandate = String.Empty;
        private ImageQualitySetting _imageQuality = ImageQualitySetting.Low;
        public CurrentUserEnvironment(User aCurrentUser = null, User aDefaultUser = null, ErrorLogger aLogger = null)
        {
            this._currentUser = aCurrentUser;
            this._defaultUser = aDefaultUser;
            this.Logger = aLogger;
        }

        public User CurrentUser
        {
            get
            {
                if (this._currentUser == null)
                    return RightsManager.CurrentUser;
                else
                    return this._currentUser;
            }
            set
            {
                this._currentUser = value;
            }
        }

        public int CurrentUserId
        {
            get
            {
                if (this._currentUser == null)
                    return RightsManager.CurrentUser.UserID;
                else
                    return this._currentUser.UserID;
            }
        }

        public User DefaultUser
        {
            get
            {
                if (this._defaultUser == null)
                    return RightsManager.DefaultUser;
                else
                    return this._defaultUser;
            }
            set
            {
                this._defaultUser = value;
            }
        }

        public int DefaultUserId
        {
            get
            {
                if (this._defaultUser == null)
                    return RightsManager.DefaultUser.UserID;
                else
                    return this._defaultUser.UserID;
            }
        }

        public bool IsCollabMode
        {
            get
            {
                if (this._isCollab == null)
                    this._isCollab = RightsManager.GetCurrentCentralRight(this, CentralRight.IsCollab);

                return this._isCollab.Value;
            }
        }

        public bool OfflineModeAvailable
        {
            get
            {
                // Starts false, so a null CurrentUser yields false.
                bool lResult = false;

                if (CurrentUser != null)
                {
                    // A per-user setting wins; otherwise the application-wide default applies. For
                    // example, a user value of null with a default of true gives true.
                    if (CurrentUser.OfflineModeAvailable.HasValue)
                        lResult = CurrentUser.OfflineModeAvailable.Value;
                    else
                        lResult = RightsManager.OfflineModeDefault;

                    // Collab mode, or an application without offline mode, overrides both the user
                    // value and the default, forcing false.
                    if (IsCollabMode == true || RightsManager.ApplicationOfflineModeAvailable == false)
                        lResult = false;
                }

                return lResult;
            }
        }

        public Tuple<String, Version> CurrentVersion
        {
            get
            {
                if (this._currentVersion == null)
                    this._currentVersion = SystemTools.GetRunningVersionAndName();

                return this._currentVersion;
            }
        }

        public LicenceUsage LicenceUsage
        {
            get { return this._licenceUsage; }
            set { this._licenceUsage = value; }
        }

        public bool IsPhenixVersionEmpty
        {
            get { return this._currentVersion == null; }
        }

        /// <summary>
        /// Used in Phenix cleanup and Update Tasks
        /// </summary>
        public void SetPhenixVersion(string aVersionString)
        { 
            // The name part is left empty, and new Version throws on a string that is not a valid
            // version, such as one with no dot.
            this._currentVersion = new Tuple<string, Version>("", new Version(aVersionString));
        }

        public String ConnectedMandate
        {
            get { return this._connectedMandate; }
            set { this._connectedMandate = value; }
        }

        public ErrorLogger Logger
        {
            get; set;
        }

        /// <summary>
        /// Log your Information
        /// </summary>
        /// <param name="aLoggingControl"><see cref="object"/> that allows the logger to search for an Error Logger (can be null)</param>
        /// <param name="aMessage">Log Message</param>
        /// <param name="anExceptionInfo">If applicable exception information</param>
        /// <param name="aLogLevel">Special handling of the log <see cref="ErrorLogLevel"/></param>
        public void Log(ErrorLogLevel aLogLevel, object aLoggingControl, object aMessage, Exception anExceptionInfo = null)
        {
            if (this.Logger != null)
                this.Logger.Log(aLogLevel, aLoggingControl, aMessage, anExceptionInfo);
            else
            {
                // For the online family, the mandate and user ID are prefixed to the control's
                // text. For example, mandate M1 and user 7 give "[M1](7) § " followed by the
                // control's string; a null user or control leaves that part empty.
                if (RightsManager.CurrentApplicationFamily == GartetixApplicationFamily.GartetixXOnline)
                    ErrorLogger.StaticLogger.Log(aLogLevel, $"[{this.ConnectedMandate}]({this.CurrentUser?.UserID}) § " +  aLoggingControl?.ToString(), aMessage, anExceptionInfo);
                else
                    ErrorLogger.StaticLogger.Log(aLogLevel, aLoggingControl, aMessage, anExceptionInfo);
            }
        }

        public bool IsHostingUser
        {
            get
            {
                // The getter always reads RightsManager, so a value assigned there directly is
                // also seen here.
                return RightsManager.IsHostingUser;
            }
            set
            {
                RightsManager.IsHostingUser = value;
                this._isHostingUser = value;
            }
        }

        public bool UseDirectXDrawing
        {
            get
            {
                // DirectX drawing is reported only for non-hosting users. The hosting check runs
                // both when the value is stored and when it is read, so a user who becomes hosting
                // later reads false.
                return (RightsManager.IsHostingUser == false && this._useDirectXDrawing);
            }
            set
            {
                this._useDirectXDrawing = (RightsManager.IsHostingUser == false && value);
            }
        }

        public ImageQualitySetting ImageQuality
        {
            get { return this._imageQuality; }
            set { this._imageQuality = value; }
        }

        private float _userProtocollViewZoomFactor = 0;
        /// <summary>
        /// The online family always gets 1. Otherwise a stored 0 (unset) also maps to 1, while 1.5,
        /// for example, is returned as is.
        /// </summary>
        public float UserProtocollViewZoomFactor
        {
            get
            {
                //0 and 1 result into a perfectly fine rendering, avoid edge cases.
                if (RightsManager.CurrentApplicationFamily == GartetixApplicationFamily.GartetixXOnline || this._userProtocollViewZoomFactor == 0)
                    return 1;
                else
                    return this._userProtocollViewZoomFactor;
            }
            set
            {
                this._userProtocollViewZoomFactor = value;
            }
        }

        private bool? _isInOfflineMode;
        public bool IsInOfflineMode
        {
            get
            {
                // The online family never reports offline mode, even after the setter stored true.
                if (RightsManager.CurrentApplicationFamily == GartetixApplicationFamily.GartetixXOnline)
                    return false;

                // A value set on this instance takes precedence; before any set, RightsManager
                // decides.
                if (this._isInOfflineMode.HasValue)
                    return this._isInOfflineMode.Value;
                else
                    return RightsManager.IsInOfflineMode;
            }
            set
            {
                RightsManager.IsInOfflineMode = value;
                this._isInOfflineMode = value;
            }
        }

        /// <summary>
        /// Nullable backing value; null means SupportMasterAccountInUse defers to RightsManager.
        /// </summary>
        public bool? _supportMasterAccountInUse { get; set; } = null;
        public bool SupportMasterAccountInUse 
        {
            get 
            {
                if (_supportMasterAccountInUse.HasValue)
                    return _supportMasterAccountInUse.Value;
                else 
                    return RightsManager.SupportMasterAccountInUse;
            }
            set
            {
                // Writes both RightsManager and the local value, so this instance and the static
                // state agree after a set.
                RightsManager.SupportMasterAccountInUse = value; 
                this._supportMasterAccountInUse = value;
            }

        }

        private bool _hideWaitFormMotD = false;
        public bool HideWaitFormMotD
        {
            get { return this._hideWaitFormMotD; }
            set { this._hideWaitFormMotD = value; }
        }

        public bool? SetMeasurementPoints { get; set; } = null;

        private List<MeasurementPoint> _measurementPoints = new List<MeasurementPoint>();
        public List<MeasurementPoint> MeasurementPoints
        {
            get { return this._measurementPoints; }
            set { this._measurementPoints = value; }
        }

        private Point[] Points { get; set; } = new Point[]
        {
            new Point(0,0),
            new Point(1000,0),
            new Point(0,1000),
            new Point(1000,1000),
            new Point(-1000,0),
            new Point(0,-1000),
            new Point(-1000,-1000)
        };

        private int Iteration = 0;
        /// <summary>
        /// Each read advances Iteration and cycles through the seven points in order; for example,
        /// the eighth read returns (0,0) again.
        /// </summary>
        public Point Point { get { return this.Points[this.Iteration++ % this.Points.Length]; } }
    }
}
