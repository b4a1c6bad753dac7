/*
 * Static wrapper over Unity's Social login. Login stores two callbacks and starts authentication;
 * on success the handler copies the local user's name and id into the public fields, then calls
 * whichever callback matches if it is set.
 */
using UnityEngine;

public class GameCenter 
{
    static System.Action _OK;
    static System.Action _NotOK;

    /// <summary>
    /// 登录操作
    /// </summary>
    public static void Login(System.Action OK, System.Action NotOk)
    {
        // Only one pair is kept, so a second Login before the first answers replaces these
        // callbacks.
        _OK = OK;
        _NotOK = NotOk;
        Social.localUser.Authenticate(HandLogin);
    }

    private static void HandLogin(bool success)
    {
        if (success)
        {
            
            userName = Social.localUser.userName;
            userId = Social.localUser.id;

            if (_OK != null)
            {
                _OK();
            }

        }
        else
        {
            if(_NotOK!=null)
            {
                _NotOK();
            }
        }
    }

    public static string userName = string.Empty;

    public static string userId = string.Empty;


}
