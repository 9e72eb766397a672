// Stand-in for the OpenXLive SDK, which no package registry serves: only what src/App.xaml.cs
// calls. It reaches no service; CreateSession makes a session that is kept as the current one until
// it is closed, and Open reports it created at once. Compiled into the phone project only.
using System;

namespace OpenXLive
{
    public class AsyncEventArgs : EventArgs
    {
    }

    public static class XLiveGameManager
    {
        public static Features.GameSession CurrentSession { get; internal set; }

        public static Features.GameSession CreateSession(string secretKey)
        {
            CurrentSession = new Features.GameSession(secretKey);
            return CurrentSession;
        }

        public static void Activated()
        {
        }

        public static void Deactivated()
        {
        }
    }
}

namespace OpenXLive.Features
{
    public delegate void AsyncEventHandler(object sender, AsyncEventArgs e);

    public class GameSession
    {
        internal GameSession(string secretKey)
        {
            SecretKey = secretKey;
        }

        public string SecretKey { get; private set; }

        public event AsyncEventHandler CreateSessionCompleted;

        public void Open()
        {
            if (CreateSessionCompleted != null)
                CreateSessionCompleted(this, new AsyncEventArgs());
        }

        public void Close()
        {
            if (XLiveGameManager.CurrentSession == this)
                XLiveGameManager.CurrentSession = null;
        }
    }
}
