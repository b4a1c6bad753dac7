// Stand-in for Unity's device/platform hosts: AndroidJavaClass (the Java plugin bridge; each CallStatic is
// logged as one Debug.Log line "AndroidJavaClass <class>.<method>(<args>)", arrays element by element) and
// Social (Game Center sign-in: Authenticate answers true on the next frame with a local user).
using System;
using System.Collections;
using System.Text;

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
            var sb = new StringBuilder();
            sb.Append("AndroidJavaClass ").Append(m_className).Append('.').Append(methodName).Append('(');
            if (args != null)
            {
                for (int i = 0; i < args.Length; i++)
                {
                    if (i > 0)
                        sb.Append(", ");
                    AppendArg(sb, args[i]);
                }
            }
            sb.Append(')');
            Debug.Log(sb.ToString());
        }

        static void AppendArg(StringBuilder sb, object arg)
        {
            if (arg is Array array)
            {
                sb.Append('[');
                int n = 0;
                foreach (var e in (IEnumerable)array)
                {
                    if (n++ > 0)
                        sb.Append(", ");
                    AppendArg(sb, e);
                }
                sb.Append(']');
            }
            else if (arg is string s)
                sb.Append('"').Append(s).Append('"');
            else
                sb.Append(arg == null ? "null" : arg.ToString());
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
