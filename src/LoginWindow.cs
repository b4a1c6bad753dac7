/*
 * Login screen. OnOpen subscribes DoLogin to the Logining event, and OnClose removes it again.
 * That event shows or hides the button layer depending on its first argument. Clicking the login
 * button stores a system-info value under "MID" and switches to the main-menu status.
 */
using UnityEngine;
using BW_Event;
using UnityEngine.UI;
using BW_Sound;
using BW_Net_Http;

public class LoginWindow : UIWindowBase
{
    /// <summary>
    /// One shared SpriteState: InitLanguage fills its pressed and highlighted sprites for the
    /// current language and then assigns it to the login button.
    /// </summary>
    private SpriteState spriteS = new SpriteState();

    public LoginWindow()
    {
    }

    public override void OnClose()
    {
        GlobalEvent.RemoveEvent(EnumEvents.Login.Logining, DoLogin);
    }

    public override void OnOpen()
    {
        GlobalEvent.AddEvent(EnumEvents.Login.Logining, DoLogin); 
        // The button layer stays hidden until a Logining event arrives with index 0.
        SetActive("lay_btn", false);
        AddOnClickListener("btn_login", Btn_Login);
    }

    private void DoLogin(object[] args)
    {
        // args[0] goes through ToString, so an int or a numeric string both parse. A non-numeric
        // value throws FormatException.
        int idx = int.Parse(args[0].ToString());
        SetActive("lay_btn", idx == 0);
    }

    // Use this for initialization
    private void Start()
    {
        InitLanguage();
    }

    private void InitLanguage()
    {
        GetImage("img_logo").set_icon("UI_logo");
        GetImage("btn_login").set_icon("UI_denglu03");
        // Pressed and highlighted use the same sprite name, with CfgData.GetLan() appended as a
        // suffix.
        spriteS.pressedSprite = ResourceManager.Load<Sprite>("UI_denglu02_" + CfgData.GetLan());
        spriteS.highlightedSprite = ResourceManager.Load<Sprite>("UI_denglu02_" + CfgData.GetLan());
        GetButton("btn_login").spriteState = spriteS;
    }

    private void Btn_Login(InputUIOnClickEvent inputEvent)
    {
        string cid = SystemInfoTool.GetSysInfo("bundleidentifier");
       
        PlayerModel.GetInstence().SaveInfoString("MID",cid);

        ApplicationStatusManager.EnterStatus<MainMenuStatus>();
    }
}
