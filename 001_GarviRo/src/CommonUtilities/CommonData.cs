using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace GarviRo.CommonUtilities
{

	/// <summary>
	/// common data for application based on singlton pattern
	/// </summary>
	public sealed class CommonData
	{
		private static CommonData _commonData;
        public static string AppVersion;
        /// <summary>
        /// Uri for Service
        /// </summary>
		public static string ServiceURL = "https://api.eltato.example/";
		public static long EventId = 1;
		internal readonly static string AssestFolderFullName =
			System.IO.Path.Combine(
				System.Environment.GetFolderPath(System.Environment.SpecialFolder.LocalApplicationData)
				, "asset");

		static CommonData()
		{
			// Init is empty; calling it forces Config's static constructor to run, and that
			// constructor sets Logger, AppVersion and ServiceURL. The field initializers above
			// have already run by then, so they do not overwrite those values.
			Config.Init();
		}
		private CommonData()
		{
		}

		/// <summary>
		/// Creates the common data instance.
		/// </summary>
		public static void CreateCommonDataInstance()
		{
			// Replaces any earlier instance; references already taken to the old one keep pointing
			// at it.
			_commonData = new CommonData();
		}

		/// <summary>
		/// Gets the common data.
		/// </summary>
		/// <value>The common data.</value>
		public static CommonData commonData
		{
			get
			{
				return _commonData ?? (_commonData = new CommonData());
			}
		}

		public static ILogger Logger { get; set; }

		/// <summary>
		/// Messege if no internet connection available but device is connected to a network
		/// </summary> 
		public string NetworkMessage => "Please Check Network Connectivity";

		/// <summary>
		/// Message if device is not connected to a network
		/// </summary>
		public string NoNetworkMessage => "No Network Connectivity";
        /// <summary>
        /// custom message if not connect to webapi
        /// </summary>
        public string CustomError => "Something went wrong. Please try after sometime.";
    }
    /// <summary>
    /// Every member is a no-op. GetLogFilePath and GetLogFileName both give null.
    /// </summary>
    internal class MockLogManager : ILogger
    {
        public string GetLogFileName { get; }

        public string GetLogFilePath()
        {
            return null;
        }

        public void Write(string message, IDictionary<string, string> keyValuePairs = null)
        {
        }

        public void Write(Exception exception, string message = null, IDictionary<string, string> keyValuePairs = null)
        {
        }
    }

    internal static class Config
    {
        public static ProjectStatusValues ProjectStatus;
        public const string AppCenterConnectionDroid = "<APP_CENTER_ANDROID_SECRET>";
        public const string AppCenterConnectioniOS = "<APP_CENTER_IOS_SECRET>";

        public const string SourceBranchName = "#{Build.SourceBranchName}#";

	    /// <summary>
	    /// FromLocal must stay the first member: a failed parse in the static constructor yields
	    /// the zero value, which is FromLocal.
	    /// </summary>
	    public enum ProjectStatusValues
        {
            FromLocal,
            Development,
            Staging,
            Production
        }
        static Config()
        {
            // Matching is case-sensitive and also accepts numeric text. If the text matches
            // nothing, or is a number outside the values, ProjectStatus is left as FromLocal.
            Enum.TryParse<ProjectStatusValues>(SourceBranchName, out ProjectStatus);
            if (!Enum.IsDefined(typeof(ProjectStatusValues), ProjectStatus))
                ProjectStatus = ProjectStatusValues.FromLocal;
            SetValues();
        }

        public static void Init()
        {
        }

        private static void SetValues()
        {
            // Only Development and FromLocal set AppVersion, so Staging and Production leave it
            // null. Only Development changes ServiceURL.
            switch (ProjectStatus)
            {
                case ProjectStatusValues.Development:
                    CommonData.AppVersion = "Version: " + AppInfo.VersionString + "  " + SourceBranchName + " Build";

                    CommonData.Logger = GetLogger(false);
					CommonData.ServiceURL = "https://api.eltato.example/";
					break;
                case ProjectStatusValues.Staging:

                    CommonData.Logger = GetLogger(false);
                    break;
                case ProjectStatusValues.Production:
                    CommonData.Logger = GetLogger(true);
                    break;
                case ProjectStatusValues.FromLocal:
                    CommonData.AppVersion = "Version: " + AppInfo.VersionString;
					CommonData.Logger = GetLogger(true);
					break;
            }
            // Every case above must assign Logger before these writes run.
            CommonData.Logger.Write("------------Session Started------------");
            CommonData.Logger.Write("Session Started with parameters",
                    new Dictionary<string, string>()
                    {
                    { "ServiceURl",CommonData.ServiceURL },
                    { "ProjectStatus",ProjectStatus.ToString() }
                    });
        }

        /// <summary>
        /// Every stage gets a MockLogManager whatever IsMock is, so these session writes are
        /// discarded.
        /// </summary>
        private static ILogger GetLogger(bool IsMock = false)
        {
            return new MockLogManager();
        }
    }
}
