// Stand-in for Unity's device/platform hosts: AndroidJavaClass (the Java plugin bridge; each CallStatic is
// logged as one Debug.Log line "AndroidJavaClass <class>.<method>(<args>)", arrays element by element) and
// Social (Game Center sign-in: Authenticate answers true on the next frame with a local user).
using System;
using System.Linq;

namespace UnityEngine
{
    public class AndroidJavaObject
    {
        internal AndroidJavaObject()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        readonly string m_className;

        public AndroidJavaClass(string className)
        {
            m_className = className;
        }

        public void CallStatic(string methodName, params object[] args)
        {
            var parts = args.Select(a => a is Array array ? "[" + string.Join(", ", array.Cast<object>()) + "]" : a.ToString());
            Debug.Log("AndroidJavaClass " + m_className + "." + methodName + "(" + string.Join(", ", parts) + ")");
        }
    }

    public interface ILocalUser
    {
        void Authenticate(Action<bool> callback);
        string userName { get; }
        string id { get; }
    }

    public static class Social
    {
        static readonly LocalUser s_localUser = new LocalUser();

        public static ILocalUser localUser
        {
            get { return s_localUser; }
        }

        sealed class LocalUser : ILocalUser
        {
            public string userName { get; private set; } = "";
            public string id { get; private set; } = "";

            public void Authenticate(Action<bool> callback)
            {
                PlayerLoop.Later(() =>
                {
                    userName = "LocalPlayer";
                    id = "local-player";
                    if (callback != null)
                        callback(true);
                });
            }
        }
    }
}
