using GarviRo.CommonUtilities;
using GarviRo.Helpers;
using GarviRo.ViewModels;
using GarviRo.Views;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace GarviRo
{
    public partial class App : Application
    {
        public const string MessageReceived = nameof(MessageReceived);

        public static event EventHandler<bool> OnResumeChanged;

        public App(IDictionary<string, string> notificationParamaters = null)
        {
            InitializeComponent();
            // Init() is evaluated before SplashScreenPage is built, so shared data, client,
            // connectivity and App Center are set up and the startup task is already running when
            // the splash page receives it.
            MainPage = new SplashScreenPage(Init(), notificationParamaters);
            GeneralMethods.SetAppWidthWithProperty(MainPage);
        }

        private (System.Threading.Tasks.Task task, Progress<string> progress) Init()
        {
            CommonData.CreateCommonDataInstance();
            NewClient.Init();
            InternetConnectivity.Init();
            AppCenterMethods.Init();

            GeneralAPIs.FuntionToCallWhenUserLoggedIn(() =>
            {
                // Device registration runs off the calling thread and is discarded, so a slow or
                // failing InsertDeviceDetail never blocks sign-in.
                _ = System.Threading.Tasks.Task.Run(() =>
                  {
                      GeneralAPIs api = new GeneralAPIs();
                      api.InsertDeviceDetail();
                  });
                return;
            }, GeneralAPIs.ActionType.Run);
            // Progress<string> raises its reports on the context captured here, at creation.
            Progress<string> progress = new Progress<string>();
            var initTask = GeneralMethods.Init(progress);
            return (initTask, progress);
        }

        protected override void OnSleep()
        {
            base.OnSleep();
            // Listeners get false on sleep and true on resume.
            OnResumeChanged?.Invoke(this, false);
        }

        protected override void OnResume()
        {
            base.OnResume();
            OnResumeChanged?.Invoke(this, true);
        }
    }
}
