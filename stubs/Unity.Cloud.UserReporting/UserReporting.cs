// Stand-in for Unity Cloud User Reporting (Unity.Cloud.UserReporting.Plugin + the global UserReportingScript): no service here,
// so screenshots are blank and a submitted report completes unsent with a log line.
using System;
using System.Collections.Generic;
using UnityEngine;
using ReportState = Unity.Cloud.UserReporting.Plugin.UnityUserReporting.UserReportState;

namespace Unity.Cloud.UserReporting.Plugin
{
    /// <summary>
    /// No reporting service here: screenshots hold only the requested maximum size and no image,
    /// and a submitted report is logged and dropped instead of sent.
    /// </summary>
    public static class UnityUserReporting
    {
        public enum UserReportState { Ready, CreatingUserReport, ShowingForm, SubmittingForm }
        static UserReportingClient client;
        public static UserReportingClient CurrentClient => client ??= new UserReportingClient();
    }

    public class UserReportScreenshot { public int Width, Height; }

    public class UserReportingClient
    {
        public List<UserReportScreenshot> Screenshots { get; } = new List<UserReportScreenshot>();
        public void ClearScreenshots() => Screenshots.Clear();
        public void TakeScreenshot(int maximumWidth, int maximumHeight, Action<UserReportScreenshot> callback)
        {
            var s = new UserReportScreenshot { Width = maximumWidth, Height = maximumHeight };
            Screenshots.Add(s);
            callback?.Invoke(s);
        }
    }
}

public class UserReportingScript : MonoBehaviour
{
    public ReportState State { get; private set; }
    public void CreateUserReport() => State = ReportState.ShowingForm;
    public void CancelUserReport() => State = ReportState.Ready;
    public void SubmitUserReport() { Debug.Log("User report not sent: the reporting service is not available."); State = ReportState.Ready; }
}
