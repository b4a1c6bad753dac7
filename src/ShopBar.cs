/*
 * Shows the player's gold, diamond, health power and cookie counts, and refreshes them each time
 * the player model raises its property-change event. Init subscribes to the event and Close
 * unsubscribes, so the two calls must be paired. Init reads showshopaddbtn once to decide whether
 * the "+" buttons are wired and shown, so the flag must be set before Init runs. Each "+" button
 * writes a tab index into ShopWindow's static defindx and then opens the shop.
 */
using UnityEngine;
using UnityEngine.UI;
//货币条
public class ShopBar : UIBase
{
    /// <summary>
    /// When true, every add button returns without opening the shop.
    /// </summary>
    public bool clicklock = false;

    /// <summary>
    /// Only Init reads this flag; changing it later has no effect until Init runs again.
    /// </summary>
    public bool showshopaddbtn = true;
    public ShopBar()
    {
       
    }
    public void Close()
    {
        // Mirrors the subscription in Init; without it the event keeps calling UpdateProperty on
        // this bar.
        GlobalEvent.RemoveEvent(PlayerModel.ModelEvents.propertychange, UpdateProperty);
    }
    public void Init()
    {
        GlobalEvent.AddEvent(PlayerModel.ModelEvents.propertychange, UpdateProperty);
        RemoveAllListener();
        SetAnchoredPostion("lay_top",0f,0f);
        SetSizeDelta(0f, 100f);
        if (showshopaddbtn)
        {
            AddOnClickListener("btn_add_gold", Btn_add_gold);
            AddOnClickListener("btn_add_diamo", Btn_add_diamo);
            AddOnClickListener("btn_add_power", Btn_add_power);
            AddOnClickListener("btn_add_cookies", Btn_add_cookies);
        }

        SetActive("txt_gold_+", showshopaddbtn);
        SetActive("txt_diamo_+", showshopaddbtn);
        SetActive("txt_power_+", showshopaddbtn);
        SetActive("txt_cookies_+", showshopaddbtn);

        // Fills the counts right away instead of waiting for the first property-change event.
        UpdateProperty();

    }
    /// <summary>
    /// The event's object[] payload is ignored; the null default lets Init call this method
    /// directly.
    /// </summary>
    void UpdateProperty(object[] o = null)
    {
        SetText("txt_gold_num", PlayerModel.GetInstence().GetGold().ToString());
        SetText("txt_diamo_num", PlayerModel.GetInstence().GetDiamond().ToString());
        SetText("txt_power_num", PlayerModel.GetInstence().GetHealthPower().ToString());
        SetText("txt_cookies_num", PlayerModel.GetInstence().GetCookies().ToString());
    }
 
    void Btn_add_gold(InputUIOnClickEvent inputEvent)
    {
        if (clicklock)
        {
            return;
        }
        // ShopWindow.OnOpen opens on this tab and OnClose resets it to -1.
        ShopWindow.defindx = 3;
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopWindow();
    }
    void Btn_add_diamo(InputUIOnClickEvent inputEvent)
    {
        if (clicklock) { return; }
        ShopWindow.defindx = 4;
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopWindow();
    }
    void Btn_add_power(InputUIOnClickEvent inputEvent)
    {
        if (clicklock) { return; }
        ShopWindow.defindx = 2;
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopWindow();
    }
    void Btn_add_cookies(InputUIOnClickEvent inputEvent)
    {
        if (clicklock) { return; }

        // Opens the same tab as the power button.
        ShopWindow.defindx = 2;
        ApplicationStatusManager.GetStatus<MainMenuStatus>().OpenShopWindow();
    }
}
