// Stand-in for the Facebook SDK login: signed out at start, signed in when a login is asked for,
// answering through the callback within the frames that the host runs.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Facebook.Unity
{
    public interface ILoginResult
    {
        string Error { get; }
    }

    public delegate void FacebookDelegate<T>(T result);

    public static class FB
    {
        class LoginResult : ILoginResult { public string Error { get { return null; } } }

        public static bool IsLoggedIn { get; private set; }

        public static void LogInWithPublishPermissions(IEnumerable<string> permissions = null, FacebookDelegate<ILoginResult> callback = null)
        {
            Console.WriteLine("[facebook] login dialog");
            Engine.Later(() =>
            {
                IsLoggedIn = true;
                if (callback != null) callback(new LoginResult());
            }, 0.5f);
        }
    }
}
