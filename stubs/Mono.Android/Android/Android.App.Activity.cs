// Stand-in for Android.App.Activity and Application (part of the Mono.Android stand-in). The phone
// (Android.StandIn) creates activities and calls their lifecycle methods as Android does.
using System;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.StandIn;

namespace Android.App
{
    public class Activity : Context
    {
        private ScreenOrientation requestedOrientation = ScreenOrientation.Unspecified;

        public virtual Intent Intent { get; set; }

        public bool IsFinishing { get; private set; }

        internal bool IsResumed { get; private set; }

        internal bool IsCreating { get; private set; }

        internal bool IsDestroyed { get; private set; }

        /// <summary>The orientation the activity asks for; a change turns the phone's screen.</summary>
        public virtual ScreenOrientation RequestedOrientation
        {
            get => requestedOrientation;
            set
            {
                if (requestedOrientation == value)
                    return;
                requestedOrientation = value;
                Phone.Show("orientation", value.ToString());
            }
        }

        protected virtual void OnCreate(Bundle savedInstanceState)
        {
        }

        protected virtual void OnNewIntent(Intent intent)
        {
        }

        protected virtual void OnResume()
        {
        }

        protected virtual void OnPause()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        public virtual void OnBackPressed() => Finish();

        public virtual void Finish()
        {
            if (IsFinishing)
                return;
            IsFinishing = true;
            Phone.Finished(this);
        }

        /// <summary>Finishes this activity and every activity below it in the task.</summary>
        public virtual void FinishAffinity() => Phone.FinishAll();

        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [Android.Runtime.GeneratedEnum] Permission[] grantResults)
        {
        }

        /// <summary>The phone's permission prompt: the answer (Phone.GrantPermissions) comes back through OnRequestPermissionsResult.</summary>
        public void RequestPermissions(string[] permissions, int requestCode) => Phone.RequestPermissions(this, permissions, requestCode);

        internal void PerformCreate(Bundle savedInstanceState, ScreenOrientation orientation)
        {
            requestedOrientation = orientation;
            IsCreating = true;
            try
            {
                OnCreate(savedInstanceState);
            }
            finally
            {
                IsCreating = false;
            }
        }

        internal void PerformNewIntent(Intent intent) => OnNewIntent(intent);

        internal void PerformResume()
        {
            if (IsResumed || IsDestroyed)
                return;
            IsResumed = true;
            OnResume();
        }

        internal void PerformPause()
        {
            if (!IsResumed)
                return;
            IsResumed = false;
            OnPause();
        }

        internal void PerformDestroy()
        {
            if (IsDestroyed)
                return;
            IsDestroyed = true;
            OnDestroy();
        }
    }

    public class Application : Context
    {
        public Application()
        {
        }

        protected Application(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer)
        {
        }

        /// <summary>The running application (its context), set when the phone starts the app's process.</summary>
        public static Context Context { get; internal set; }

        public virtual void OnCreate()
        {
        }
    }
}

namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
    }

    /// <summary>Marks an int that Android passes as an enum.</summary>
    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue | AttributeTargets.Property)]
    public sealed class GeneratedEnumAttribute : Attribute
    {
    }
}
