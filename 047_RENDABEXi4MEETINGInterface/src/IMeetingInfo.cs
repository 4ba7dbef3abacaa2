using System;

namespace RENDABEX.i4MEETING.Interface
{
    /// <summary>
    /// The lobby's view of the meeting service client: what the user typed, sign-in state and the
    /// service checks.
    /// </summary>
    public interface IMeetingInfo
    {
        string WebServiceURL { get; }

        string LoggedInUserName { get; }

        void WebServiceChanged(string value);

        void MeetingIDChanged(string value);

        void UsernameChanged(string value);

        void PasswordChanged(string value);

        void StartAutoLogin();

        void FindMirrorServer();

        void LoginWithCredentials(string Username, string Password, bool SaveCredentails);

        void LogoutFromVPC_Auth();

        void ResetUsernameMeetingID();

        void IsVPCServiceAlive(string host, Action<bool, string, string> onFinish, Action onChecking);
    }
}
