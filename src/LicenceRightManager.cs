/*
 * Decides which application functions are available and whether a demo period is still running. At
 * first use, a lazily created single instance loads a per-mode table from an embedded JSON matrix
 * of function names. In Light mode it also loads the first launch date. GetFunctionMode looks up a
 * right under the application mode current at call time. The static demo helpers work from the
 * first launch date, which GetAppFirstLaunchDate stores encrypted in the Settings table and writes
 * on the first call that finds none.
 */
namespace Gartetix.GartetixX.Data
{
    using Gartetix.GartetixX.Crypto;
    using System;
    using System.Collections.Generic;
    using System.Data.Entity;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Newtonsoft.Json.Linq;

    public sealed class LicenceRightManager
    {
        private const int _liteDemoPeriodInDays = 30;
        /// <summary>
        /// Maps application mode to function name to mode. It is filled once in the constructor and
        /// only read afterwards.
        /// </summary>
        private Dictionary<ApplicationMode, Dictionary<string, FunctionMode>> _applicationFunctions = new Dictionary<ApplicationMode, Dictionary<string, FunctionMode>>();
        /// <summary>
        /// Stays at the instance's creation time unless the application was in Light mode when the
        /// instance was built.
        /// </summary>
        private DateTime _liteStartDate = DateTime.Now;
        private static volatile LicenceRightManager _instance;
        private static object _syncRoot = new object();


        private LicenceRightManager()
        {
            // Runs before the Light check, so the function table exists in every mode.
            AddApplicationFunctions();

            if (CurrentState.ApplicationMode == ApplicationMode.Light)
            {
                // The context is disposed straight away; GetAppFirstLaunchDate may save a new
                // launch setting through it before that.
                using (Entities lContext = CurrentState.GetDefaultEntities(false))
                {
                    _liteStartDate = LicenceRightManager.GetAppFirstLaunchDate(lContext);
                }
            }
        }

        private void AddApplicationFunctions()
        {
            dynamic jsonData = null;

            using (Stream lStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("Gartetix.GartetixX.Data.Resources.FunctionAndLicenceMatrix.json"))
            {
                using (StreamReader lReader = new StreamReader(lStream))
                {
                    jsonData = JObject.Parse(lReader.ReadToEnd());
                }
            }

            // Only Light, Premium and Custom get a table, so GetFunctionMode indexes a missing key
            // for any other mode.
            _applicationFunctions[ApplicationMode.Light] = new Dictionary<string, FunctionMode>();
            _applicationFunctions[ApplicationMode.Premium] = new Dictionary<string, FunctionMode>();
            _applicationFunctions[ApplicationMode.Custom] = new Dictionary<string, FunctionMode>();


            // The JSON is read dynamically, so a missing LicenceRights or ApplicationModes
            // property fails at runtime rather than at compile time.
            foreach (var licenceRight in jsonData.LicenceRights)
            {
                // Any value other than the exact text "Enabled", including a missing one, becomes
                // Disabled; Disallowed is never produced here.
                FunctionMode lightFunctionModeKey = licenceRight.ApplicationModes.Light == "Enabled" ? FunctionMode.Enabled : FunctionMode.Disabled;
                FunctionMode premimumFunctionModeKey = licenceRight.ApplicationModes.Premium == "Enabled" ? FunctionMode.Enabled : FunctionMode.Disabled;
                FunctionMode customFunctionModeKey = licenceRight.ApplicationModes.Custom == "Enabled" ? FunctionMode.Enabled : FunctionMode.Disabled;

                // If the JSON lists the same function name twice, the later entry overwrites the
                // earlier one.
                _applicationFunctions[ApplicationMode.Light][licenceRight.FunctionName.ToString()] = lightFunctionModeKey;
                _applicationFunctions[ApplicationMode.Premium][licenceRight.FunctionName.ToString()] = premimumFunctionModeKey;
                _applicationFunctions[ApplicationMode.Custom][licenceRight.FunctionName.ToString()] = customFunctionModeKey;
            }


        }
        public static LicenceRightManager Instance
        {
            get
            {
                // Double-checked locking: the volatile field lets later calls skip the lock, and
                // the second check stops two threads that both saw null from each building an
                // instance.
                if (_instance == null)
                {
                    lock (_syncRoot)
                    {
                        if (_instance == null)
                        {
                            _instance = new LicenceRightManager();
                        }
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Indicates whether the 30 days period is not over 
        /// </summary>
        public bool IsLiteDemoPeriod
        {
            // Whole elapsed days are compared with 31, so days 0 to 30 count as demo. Started 30
            // days and 5 hours ago gives Days = 30, which is true; after 31 days it turns false.
            get { return (DateTime.Now - _liteStartDate).Days < _liteDemoPeriodInDays + 1; }
        }

        public static bool IsDemoPeriodOver(int aDaysForDemo, Entities aContext)
        {
            bool lResult = false;

            // A non-positive demo length never ends the demo.
            if (aDaysForDemo > 0)
            {
                DateTime progmanXFirstLaunchDate = LicenceRightManager.GetAppFirstLaunchDate(aContext);
                // GetAppFirstLaunchDate returns MinValue when the stored value cannot be decrypted
                // and parsed. Treating that as now gives zero elapsed days.
                if (progmanXFirstLaunchDate == DateTime.MinValue)
                {
                    progmanXFirstLaunchDate = DateTime.Now;
                }

                // With aDaysForDemo = 30, the result is over only when Days is 32 or more.
                lResult = (DateTime.Now - progmanXFirstLaunchDate).Days > aDaysForDemo + 1;

            }

            return lResult;
        }
        /// <summary>
        /// Returns a value indicating the number of days remaining.
        /// </summary>
        /// <param name="aDaysForDemo">The number of days fort the demo</param>
        /// <param name="aFirstAppLaunchDate">The date corresponding to the first time the appliction was run</param>
        public static int DemoDaysRemaining(int aDaysForDemo, DateTime aFirstAppLaunchDate)
        {
            int lResult;
            int lDaysWithProgman = (DateTime.Now - aFirstAppLaunchDate).Days;

            // Not clamped: with 30 demo days and a start 12 days ago this gives 18, and past the
            // end it goes negative.
            lResult = aDaysForDemo - lDaysWithProgman;

            return lResult;
        }

        public FunctionMode GetFunctionMode(LicenceRights aLicenceRight)
        {
            // Matches on the enum member's name, which must equal a FunctionName in the JSON;
            // unknown names give Disallowed.
            if (_applicationFunctions[CurrentState.ApplicationMode].ContainsKey(aLicenceRight.ToString()))
            {
                return _applicationFunctions[CurrentState.ApplicationMode][aLicenceRight.ToString()];
            }

            return FunctionMode.Disallowed;
        }

        public static DateTime GetAppFirstLaunchDate(Entities aContext)
        {
            string lFirstLaunchDate = null;
            DateTime lAppFirstLaunchDate = DateTime.MinValue;

            // A row that exists with a null or blank Value is handled like a missing one and gets
            // rewritten below.
            Setting lSetting = aContext.Settings.FirstOrDefault(s => s.SettingCategory == "Security" && s.SettingGroup == "General" && s.SettingName == "LaunchValue");

            if (lSetting != null && lSetting.Value != null)
            {
                lFirstLaunchDate = lSetting.Value.ToString();
            }

            // If first value is not found, this is maybe the first time the application is run. Collect launch value, set it and encrypt it
            if (string.IsNullOrWhiteSpace(lFirstLaunchDate))
            {
                Setting lLightVersionStartDate = aContext.Settings.FirstOrDefault(s => s.SettingCategory == "Security" && s.SettingGroup == "General" && s.SettingName == "LightVersionStartedAt");

                // The fallback value must be exactly eight digits in year, month, day order;
                // otherwise the current time is used.
                if (lLightVersionStartDate != null && lLightVersionStartDate.Value != null && DateTime.TryParseExact(lLightVersionStartDate.Value.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime lStartDate))
                {
                    lAppFirstLaunchDate = lStartDate;
                }

                if (lAppFirstLaunchDate == DateTime.MinValue)
                {
                    lAppFirstLaunchDate = DateTime.Now;
                }

                Setting lSettingForUpdate = new Setting()
                {
                    SettingType = SettingType.CheckBox,
                    SettingCategory = "Security",
                    SettingGroup = "General",
                    SettingName = "LaunchValue",
                    isVisible = false,
                    CreationDate = DateTime.Now,
                    LastModifiedDate = DateTime.Now
                };

                // ToShortDateString drops the time and uses the current culture, so only the date
                // survives. Reading it back relies on TryParse under the same culture.
                lFirstLaunchDate = StringCipher.Encrypt(lAppFirstLaunchDate.ToShortDateString(), CryptoTools.GetAppStartDatePassPhrase());
                lSettingForUpdate.Value = lFirstLaunchDate;

                if (lSettingForUpdate.SettingID > 0)
                {
                    Setting lSettingContext = aContext.Settings.Find(lSettingForUpdate.SettingID);

                    if (lSettingContext != null)
                    {
                        lSettingContext.IsDeleted = lSettingForUpdate.IsDeleted;
                        lSettingContext.isVisible = lSettingForUpdate.isVisible;
                        lSettingContext.SettingCategory = lSettingForUpdate.SettingCategory;
                        lSettingContext.SettingGroup = lSettingForUpdate.SettingGroup;
                        lSettingContext.SettingName = lSettingForUpdate.SettingName;
                        lSettingContext.SettingType = lSettingForUpdate.SettingType;
                        lSettingContext.Value = lSettingForUpdate.Value;
                        lSettingContext.BinaryValue = lSettingForUpdate.BinaryValue;

                        aContext.Settings.Attach(lSettingContext);
                        aContext.Entry(lSettingContext).State = EntityState.Modified;
                    }

                }
                else
                {
                    // Matching on the three keys finds the blank row found earlier, if there was
                    // one, so it is updated instead of duplicated.
                    Setting lSettingContext = aContext.Settings.FirstOrDefault(x => x.SettingCategory == lSettingForUpdate.SettingCategory && x.SettingGroup == lSettingForUpdate.SettingGroup && x.SettingName == lSettingForUpdate.SettingName);
                    if (lSettingContext != null)
                    {
                        lSettingContext.IsDeleted = lSettingForUpdate.IsDeleted;
                        lSettingContext.isVisible = lSettingForUpdate.isVisible;
                        lSettingContext.SettingType = lSettingForUpdate.SettingType;
                        lSettingContext.Value = lSettingForUpdate.Value;
                        lSettingContext.BinaryValue = lSettingForUpdate.BinaryValue;

                        // Marking the entry Modified makes SaveChanges write all of its columns.
                        aContext.Settings.Attach(lSettingContext);
                        aContext.Entry(lSettingContext).State = EntityState.Modified;
                    }
                    else
                    {
                        aContext.Settings.Add(lSettingForUpdate);
                    }
                }

                // The only save point; it persists the new or updated launch setting so that later
                // calls decrypt it instead of creating it again.
                aContext.SaveChanges();
            }
            else
            {
                // The TryParse result is ignored. If decryption output does not parse, the out
                // value is DateTime.MinValue and that is what gets returned.
                DateTime.TryParse(StringCipher.Decrypt(lFirstLaunchDate, CryptoTools.GetAppStartDatePassPhrase()), out lAppFirstLaunchDate);
            }

            return lAppFirstLaunchDate;
        }
    }
}
