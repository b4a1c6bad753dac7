/*
 * Keeps shop state: a per-shop purchase count that resets each day, a cached Shop table, lookup of
 * a row by its google_pay_id column, and the purchase callback. Each daily-count call first runs
 * InitDataSave. That compares the stored date with today's short date string and, on a new day,
 * stores the date and zeroes the count.
 */
using UnityEngine;

public class ShopModel
{
    static DataTable shopdatas = null;

    static void InitDataSave(string ShopId)
    {
        // The default "0" never equals a date string, so the first call for a shop initialises
        // both records.
        string recordstr = RecordManager.GetStringRecord("ShopBuyInfoDayLog", ShopId, "0");
        if (recordstr != System.DateTime.Now.ToString("d"))
        {
            RecordManager.SaveRecord("ShopBuyInfoDayLog", ShopId, System.DateTime.Now.ToString("d"));
            RecordManager.SaveRecord("ShopBuyInfo", ShopId, 0);
        }
    }

    public static int GetBuyItemCountFromDay(string ShopId)
    {
        InitDataSave(ShopId);
        return RecordManager.GetIntRecord("ShopBuyInfo", ShopId, 0);
    }

    public static void SetBuyItemCountFromDay(string ShopId)
    {
        InitDataSave(ShopId);
        RecordManager.SaveRecord("ShopBuyInfo", ShopId, RecordManager.GetIntRecord("ShopBuyInfo", ShopId, 0) + 1);
    }


    public static DataTable GetShopData()
    {
        shopdatas = shopdatas ?? DataManager.GetData("Shop");
        return shopdatas;
    }

    /// <summary>
    /// Scans every row and returns the first one whose google_pay_id equals buyid exactly, or null
    /// if no row matches.
    /// </summary>
    public static SingleData GetShopId(string buyid)
    {
        SingleData sd = null;
        var dt = GetShopData();
        var tids = dt.TableIDs;
        for (int i = 0; i < tids.Count; i++)
        {
            var stmp = dt.GetLineFromKey(tids[i]);
            var idtmp = stmp.GetString("google_pay_id");
            if (idtmp == buyid)
            {
                sd = stmp;
                break;
            }
        }
        return sd;
    }

    /// <summary>
    /// 后端对接
    /// </summary>
    public static void PayBack(PayData e)
    {
       if (e.isOK)
       {
           // The id is upper-cased before lookup, so the table's pay ids must be stored in upper
           // case to match.
           string buyid = e.buyid.ToUpper();
           var sd = GetShopId(buyid);
           string shopid = sd.GetString("id");
           var limit_num = sd.GetInt("limitnum");
           int havebuy = PlayerModel.GetInstence().LoadInfo(shopid);
           PlayerModel.GetInstence().SaveInfo(shopid, havebuy+1);
           PlayerModel.GetInstence().SaveInfo("first_charge", 1);
           string[] sss;string[] numss;
           PlayerModel.GetInstence().GetAwardListNum(PlayerModel.DataType.shop, shopid, out sss, out numss);
           AlterManager.GetInstence().GoodsAlter(sss, numss);
       }
    }
}

public class PayData
{
    public bool isOK;
    public string buyid;
}
