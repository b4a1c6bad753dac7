    /*
     * Tracks how many times each rewarded ad row of the sign table may still play and its
     * cooldown, shows ads through Together.TGSDK, and grants the row's items once an ad has been
     * rewarded. Counts and cooldowns live in two dictionaries, built lazily by ADInit and mirrored
     * to PlayerModel saved values. TryAdPlay records the ad id, type, scene and callback in shared
     * fields that the SDK callbacks later read, so only one ad runs at a time. On close after a
     * reward, AdPlayOK grants the items, spends a play, starts the cooldown and advances the sign
     * day.
     */
    using System;
    using UnityEngine;
    using System.Collections.Generic;

    //********************** AD广告模块 *****************
    /// <summary>
    /// 使用方法：TryAdPlay(Sign_id);  可依次播放一周的内容 
    /// 每日播放次数由 DailySign  times决定 为ADPlayRem 可通过 GetAdPlayRem(ad_id);主动获得 会在每日0点刷新
    /// 播放CD由 DailySign 播放id time 决定为 ad_cd timespar  GetAdCd(ad_id);可获得
    /// </summary>
    public class AD
    {
    public delegate void ADFun();
	public enum ADType
	{
		MainMenu = 0,
        Shop=222
    }

	  public enum ADCanNotPlayType
		{
			Count,
			Time
		}
	/// <summary>
	/// Result of ADCanPlayInfo; Time is the remaining cooldown in GetTimeStap units, and
	/// ADCanNotPlayType only means something when CanPlay is false.
	/// </summary>
	public	class CanPlayInfo
		{
			
			public bool CanPlay;			
			public ADCanNotPlayType ADCanNotPlayType;
			public int Count;
			public float Time;
		}
    private static readonly AD _inst = new AD();

    public static AD GetInstence()
        {
            return _inst;
        }
		/// <summary>
		/// Remaining plays, keyed by sign table key strings; lookups use the ad_type value as the
		/// key, so each ad_type a row uses must itself be a sign table key or the lookup throws
		/// KeyNotFoundException.
		/// </summary>
		private Dictionary<string, int> ad_count;  //播放次数
	/// <summary>
	/// Absolute time, in GetTimeStap units, at which the cooldown ends; 0 means no cooldown.
	/// </summary>
	private Dictionary<string, int> ad_cd;  //cd

	private bool ad_is_init;

	//玩完广告后 回滚声音
	private bool reward_ok;
	/// <summary>
	/// Captured when an ad starts showing and written back in OnAdClose.
	/// </summary>
	private float ad_tem_soundvolume;
	private float ad_tem_musicvolume;
	/// <summary>
	/// Reused by every ADCanPlayInfo call, so each call overwrites the object that earlier callers
	/// received.
	/// </summary>
	CanPlayInfo  can_type_res =new CanPlayInfo();



	/// <summary>
	/// Plays the scene in now_play_ad_scene, which TryAdPlay or ADCanPlay must set first; if the
	/// SDK has no loaded ad, nothing happens.
	/// </summary>
	public void PlayYomodAD()
	{


		//播放广告前需要判断当前是否有一个已下载好的广告
		if (Together.TGSDK.CouldShowAd(now_play_ad_scene))
		{
			//播放广告
			Together.TGSDK.ShowAd(now_play_ad_scene);

		}
	}

	private void InitYomob()
	{
		Together.TGSDK.Initialize("YOUR_TGSDK_APP_ID");

		//        请在游戏“初始化SDK”时注册回调，订阅广告服务事件。
		//①广告预加载成功/失败回调
		//加载成功
		Together.TGSDK.PreloadAdSuccessCallback = OnPreloadAdSuccess;
		//加载失败
		Together.TGSDK.PreloadAdFailedCallback = OnPreloadAdFailed;
		//②CP广告素材预加载完成回调
		Together.TGSDK.CPAdLoadedCallback = OnCPAdLoaded;
		//③视频广告预加载完成回调
		Together.TGSDK.VideoAdLoadedCallback = OnVideoAdLoaded;
		//④广告展示成功回调
		Together.TGSDK.AdShowSuccessCallback = OnAdShowSuccess;
		//⑤广告展示失败回调
		Together.TGSDK.AdShowFailedCallback = OnAdShowFailed;
		//⑥视频广告播完回调
		Together.TGSDK.AdCompleteCallback = OnAdComplete;
		//⑦广告关闭回调
		Together.TGSDK.AdCloseCallback = OnAdClose;
		//⑧广告点击回调
		Together.TGSDK.AdClickCallback = OnAdClick;
		//⑨激励广告发放奖励成功回调
		Together.TGSDK.AdRewardSuccessCallback = OnAdRewardSuccess;
		//⑩激励广告发放奖励失败回调
		Together.TGSDK.AdRewardFailedCallback = OnAdRewardFailed;

		Together.TGSDK.PreloadAd();
	}

	#region 广告回调
	public void  OnAdShowSuccess(string ret)
	{
		ad_tem_soundvolume = AudioManager.s_SoundVolume;
		ad_tem_musicvolume = AudioManager.s_MusicVolume;
		Debug.Log(" ---- OnAdShowSuccess");
	}
	public void OnAdShowFailed(string error)
	{
		Debug.Log(" ---- OnAdShowFailed");
		// Clearing the flag lets a later TryAdPlay start another ad; no counters change.
		is_play_ad = false;
	}
	public void OnAdComplete(string ret)
	{
	}
	public void OnAdClose(string ret)
	{
		Debug.Log(" ---- OnAdClose");
		GlobalEvent.DispatchEvent(LorvaLor.Event4Game.AdClose);
		is_play_ad = false;
		AudioManager.s_SoundVolume = ad_tem_soundvolume;
		AudioManager.s_MusicVolume = ad_tem_musicvolume;
		// reward_ok is set only by OnAdRewardSuccess, so items, counters and the callback are
		// handled here when the ad closes, not when the reward is reported.
		if (reward_ok)
		{
			AdPlayOK(now_play_ad_id, now_play_ad_type);
			if(now_ADFun!=null)
			now_ADFun();
		}
	}

	public void OnAdClick(string ret)
	{  }
	public void OnAdRewardSuccess(string ret)
	{
		Debug.Log(" ---- OnAdRewardSuccess");
		is_play_ad = false;
		reward_ok = true;
	}
	public void OnAdRewardFailed(string error)
	{
		
	}
	public void OnPreloadAdSuccess(string ret)
	{
		Debug.Log(" ==== OnPreloadAdSuccess");
	}
	public void OnPreloadAdFailed(string error)
	{
		Debug.Log(" ==== OnPreloadAdFailed");
	}
	public void OnCPAdLoaded(string ret)
	{
	}
	public void OnVideoAdLoaded(string ret)
	{
		Debug.Log(" ==== OnVideoAdLoaded");
	}
    #endregion


	  public void ADInit()
		{
		InitYomob();
        ad_is_init=true;
		// Runs once per process, through GetAdPlayRem. For each sign row, the saved date is
		// compared with today's short date string. On a new date, the times column becomes the
		// count and the cooldown is cleared, and both are saved; otherwise the saved values are
		// loaded. Example: a row with times 3, first seen today, gets count 3 and cooldown 0.
		ad_count = new Dictionary<string, int>();
		ad_cd = new Dictionary<string, int>();
		//初始化播放次数signin 
		List< string> keys=new List<string>( PlayerModel.GetInstence().SignData().Keys);
		for (int i = 0; i < keys.Count; i++)
		{
			
		if (PlayerModel.GetInstence().LoadInfoString("AD_DAY_"+keys[i])!=DateTime.Now.ToString("d"))
		{
		PlayerModel.GetInstence().SaveInfoString("AD_DAY_"+keys[i], DateTime.Now.ToString("d"));
		ad_count.Add(keys[i].ToString(), PlayerModel.GetInstence().SignData().GetLineFromKey(keys[i]).GetInt("times"));
		PlayerModel.GetInstence().SaveInfo("AD_COUNT_"+keys[i], ad_count[keys[i].ToString()]);
		ad_cd.Add(keys[i].ToString(), 0);
        PlayerModel.GetInstence().SaveInfo("AD_CD_"+keys[i], ad_cd[keys[i].ToString()]);

		}
		else
		{
		ad_count.Add(keys[i].ToString(), PlayerModel.GetInstence().LoadInfo("AD_COUNT_"+keys[i]));
		ad_cd.Add(keys[i].ToString(), PlayerModel.GetInstence().LoadInfo("AD_CD_"+keys[i]));
		}
			
		}


	}

  public int GetAdPlayRem(int ad_id,int ad_type)   //剩余播放次数
  {
      // Lazy initialization. GetAdCd has no such check, so callers ask for the count before the
      // cooldown.
      if (!ad_is_init) {ADInit();}
      return ad_count[ad_type.ToString()];
  }

  /// <summary>
  /// Current sign row id, overwritten by each sign method before use.
  /// </summary>
  int Sign_id;


  public bool ADCanSign()
      {
      return  ADCanSign_7Day();
      }
 public  bool ADCanSign_7Day()
      {
	  Sign_id = PlayerModel.GetInstence().LoadInfo("AD_SIGN_DAY");
       // A saved 0 counts as no progress; the weekly cycle then starts at row 1, and that start is
       // saved.
       if (Sign_id==0 ) { Sign_id = 1;
     
    	 PlayerModel.GetInstence().SaveInfo("AD_SIGN_DAY",1); 
          }
      return ADCanPlay(Sign_id);
      }
  public bool ADCanSign_BORAD()
  {
	  Sign_id = PlayerModel.GetInstence().LoadInfo("AD_SIGN_DAY_STAGE_BOARD");
	  if (Sign_id == 0)
	  {
		  // The stage board cycle starts at row 101.
		  Sign_id = 101;

		  PlayerModel.GetInstence().SaveInfo("AD_SIGN_DAY_STAGE_BOARD", 101);
	  }
	  return ADCanPlay(Sign_id);
  }
  public bool ADCanRevive()
  {
	  return ADCanPlay(333);
  }
	public void ADRevive(ADFun playok)
	{
		TryAdPlay(333, playok);
	}
	public void ADSign()
      {
	  Sign_id = PlayerModel.GetInstence().LoadInfo("AD_SIGN_DAY");
       if (Sign_id == 0) { Sign_id = 1;
      
             PlayerModel.GetInstence().SaveInfo("AD_SIGN_DAY", 1); }
      TryAdPlay(Sign_id);
      }
	public void ADPLAY_BROAD()
  {
	  Sign_id = PlayerModel.GetInstence().LoadInfo("AD_SIGN_DAY_STAGE_BOARD");
	  if (Sign_id == 0)
	  {
		  Sign_id = 101;

		  PlayerModel.GetInstence().SaveInfo("AD_SIGN_DAY_STAGE_BOARD", 101);
	  }
	  TryAdPlay(Sign_id);
  }
	bool is_play_ad;
	int now_play_ad_id;
	int now_play_ad_type;
	string now_play_ad_scene;
	/// <summary>
	/// Also stores the row's ad_type and scene in the shared fields. With no loaded SDK ad, it
	/// starts a preload and returns false, so a later call can succeed. Otherwise the ad can play
	/// only with at least one play left and no cooldown.
	/// </summary>
	public bool ADCanPlay(int ad_id)  //可播放次数CD 
	{
		if (is_play_ad)
		{ return false;}
		int t = PlayerModel.GetInstence().SignData().GetLineFromKey(ad_id.ToString()).GetInt("ad_type");
		now_play_ad_scene = PlayerModel.GetInstence().SignData().GetLineFromKey(ad_id.ToString()).GetString("ad_play");
		now_play_ad_type = t;
		if (!Together.TGSDK.CouldShowAd(now_play_ad_scene))
		{
			Together.TGSDK.PreloadAd();
			return false; }
		// && evaluates GetAdPlayRem first, which builds the dictionaries that GetAdCd reads.
		if (GetAdPlayRem(ad_id, t) > 0 && GetAdCd(ad_id, t) == 0)
		{
			UnityEngine.Debug.Log("ADCanPlay true " + ad_id + " " + GetAdPlayRem(ad_id, t) + " " + GetAdCd(ad_id, t));
			return true;
		}
		UnityEngine.Debug.Log("ADCanPlay false " + ad_id + " " + GetAdPlayRem(ad_id, t) + " " + GetAdCd(ad_id, t));
		return false;
	}

	/// <summary>
	/// Count is checked before cooldown, so with count 0 and cooldown 30 the reason is Count. When
	/// the ad is playable, ADCanNotPlayType keeps the value left by the previous call.
	/// </summary>
	public CanPlayInfo ADCanPlayInfo(int ad_id)
	{
		
		int t = PlayerModel.GetInstence().SignData().GetLineFromKey(ad_id.ToString()).GetInt("ad_type");
		can_type_res.Count=GetAdPlayRem(ad_id, t);
		can_type_res.Time=GetAdCd(ad_id, t);
	can_type_res.CanPlay = true;
		if (can_type_res.Count <= 0) {can_type_res.CanPlay = false;

			can_type_res.ADCanNotPlayType = ADCanNotPlayType.Count;
		}
		else if(can_type_res.Time > 0)
		{
			can_type_res.CanPlay = false;
		
			can_type_res.ADCanNotPlayType =  ADCanNotPlayType.Time;
		}
		return can_type_res;
	}

	/// <summary>
	/// Uses the same checks as ADCanPlay, but returns without preloading when the SDK has no ad.
	/// Clearing reward_ok stops an earlier reward from carrying over. is_play_ad then blocks
	/// further plays until the show fails, a reward arrives or the ad closes.
	/// </summary>
	public void TryAdPlay(int ad_id,ADFun playok =null)  //只是试图播放
	{
		UnityEngine.Debug.Log("====="+"TryAdPlay "+ad_id+" "+is_play_ad);
		if (is_play_ad)
		{ UnityEngine.Debug.Log("AD_IS_PLAYING!!!! ==="); return; }
		if (!Together.TGSDK.CouldShowAd(PlayerModel.GetInstence().SignData().GetLineFromKey(ad_id.ToString()).GetString("ad_play")))
		{ 
			return; }
		int t = PlayerModel.GetInstence().SignData().GetLineFromKey(ad_id.ToString()).GetInt("ad_type");
		if (GetAdPlayRem(ad_id, t) > 0 && GetAdCd(ad_id, t) == 0)
		{
	reward_ok = false;
	now_play_ad_id = ad_id;
	now_play_ad_type = t;
	now_play_ad_scene = PlayerModel.GetInstence().SignData().GetLineFromKey(ad_id.ToString()).GetString("ad_play");
	is_play_ad = true;
	now_ADFun = playok;
	PlayYomodAD();

		}
	}

	ADFun now_ADFun;
	public void AdPlayOK(int ad_id,int ad_type)
	{
		
			// Items are granted before the counters change, and Sign is dispatched last, so
			// listeners see the new count, cooldown and sign day.
			GiveAdReview(ad_id);
			ADCDComp(ad_id,ad_type);
		GlobalEvent.DispatchEvent(PlayerModel.ModelEvents.Sign);
	}



	private void ADCDComp(int ad_id, int ad_type)   //重置cd 广告使用增多---》cd，剩余次数减少,
	{
		// No lower bound is applied here; TryAdPlay starts an ad only while the count is above 0.
		ad_count[ad_type.ToString()] = ad_count[ad_type.ToString()] - 1;
		PlayerModel.GetInstence().SaveInfo("AD_COUNT_" + ad_type, ad_count[ad_type.ToString()]);
		//签到
		if (ad_type == 1)
		{
			// Sign rows cycle from 1 to 7: after row 7 the next day is 1, otherwise it is ad_id +
			// 1.
			if (ad_id == 7)
			{
				PlayerModel.GetInstence().SaveInfo("AD_SIGN_DAY", 1);
			}
			else
			{
				PlayerModel.GetInstence().SaveInfo("AD_SIGN_DAY", ad_id + 1);
			}
		}
		else if (ad_type == 101)
		{
			// Stage board rows cycle from 101 to 105 in the same way.
			if (ad_id == 105)
			{
				PlayerModel.GetInstence().SaveInfo("AD_SIGN_DAY_STAGE_BOARD", 101);
			}
			else
			{
				PlayerModel.GetInstence().SaveInfo("AD_SIGN_DAY_STAGE_BOARD", ad_id + 1);
			}
		}
		//cd
		ad_cd[ad_type.ToString()] = PlayerModel.GetInstence().SignData().GetLineFromKey(ad_type.ToString()).GetInt("CD") + PlayerModel.GetInstence().GetTimeStap();
		PlayerModel.GetInstence().SaveInfo("AD_CD_" + ad_type, ad_cd[ad_type.ToString()]);
	}

	public int GetAdCd(int ad_id, int ad_type)   //获得自己的cd,如果cd时间小于0 则返回0
  {
  int res;
		 // With 1600 stored, a timestamp of 1200 returns 400; at 1700 the result is -100, so 0 is
		 // returned and the ad is ready.
		 res = ad_cd[ad_type.ToString()] - PlayerModel.GetInstence().GetTimeStap();
      if (res>=0) 
    { 
    return res; }
    return 0;
  }
  /// 广告的回调函数，在播放成功后进行帮忙奖励领取
  public void GiveAdReview(int ad_id)  
  {
		// Reads up to three rewards from the columns item_id1..3 and item_num1..3.
		SingleData single_data_line = PlayerModel.GetInstence().SignData().GetLineFromKey(ad_id.ToString());
 	 UnityEngine.Debug.Log("GiveAdReview ");

		List<Game.Boxdata> alter_list = new List<Game.Boxdata>();
		for (int i = 1; i < 4; i++)
		{
			// An id of "0" marks an empty slot, and a slot with a count of 0 or less is neither
			// granted nor shown.
			if (single_data_line.GetString("item_id" + i) != "0")
			{
				Game.Boxdata b = new Game.Boxdata();
				b.cfgid = single_data_line.GetString("item_id" + i);
				b.num = single_data_line.GetInt("item_num" + i);
				if (b.num > 0)
				{
					alter_list.Add(b);
					PlayerModel.GetInstence().SetItem(single_data_line.GetString("item_id" + i), single_data_line.GetInt("item_num" + i));
				}
			}
		}

		// Row 300 grants its items without the award popup, and so does a row that granted
		// nothing.
		if (ad_id != 300 && alter_list.Count > 0)
		{
			AlterManager.GetInstence().AwardAlter(alter_list);
		}



        
	
  }







}
