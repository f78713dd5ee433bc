/*
 * Sends game requests to the server one at a time from a queue, encrypting each request body and
 * decrypting each reply. Static calls reach a single lazily created component. CreateCommunicate
 * queues a SendInfo, StartSend moves the queue head into cacheInfo and runs the SendData
 * coroutine, and on a normal reply SendData starts the next entry before invoking that entry's
 * callbacks. Reply codes, timeouts and network failures go to handlers registered with
 * AddException. After one of those, the queue waits until something calls SendImmediately or
 * ReSendData. The nested URL class builds every endpoint by appending a path to one base address.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using System;

public class ServerCommunicate : MonoBehaviour
{
    #region URL
    
    /// <summary>
    /// The properties hold no state of their own. Each returns the base from play168 plus a fixed
    /// relative path, so the base must end with a slash.
    /// </summary>
    public static class URL
    {
        /// <summary>
        /// Read on every access, so a saved non-empty "URL" preference replaces
        /// GameSetting.URLServer from the next request onward.
        /// </summary>
        public static string play168
        {
            get
            {
                string url = GameSetting.URLServer;

                string lastURL = PlayerPrefs.GetString("URL", string.Empty);
                if (!string.IsNullOrEmpty(lastURL))
                {
                    url = lastURL;
                }

                return url;
            }
        }

        public static int environment = 0;
        public static int dlEnvironment = 0;

        //戰魂的版本與檔名前綴
        public static string folder_ab = string.Empty;
        public static string url_db = string.Empty;
        public static string url_ab = string.Empty;

        // 0 帳號
        public static string Register
        {
            get { return play168 + "look/register"; }
        }

        public static string Login
        {
            get { return play168 + "look/login"; }
        }

        public static string InviteCode
        {
            get { return play168 + "member/invite_code"; }
        }

        public static string MemberProfile
        {
            get { return play168 + "member/member_profile"; }
        }

        public static string ChangePW
        {
            get { return play168 + "member/change_passwd"; }
        }

        public static string RegisterPlay168
        {
            get { return play168 + "look/register_168"; }
        }

        public static string LoginPlay168
        {
            get { return play168 + "look/login_fenvevia"; }
        }

        public static string ResetPW
        {
            get
            {
                return play168 + "look/reset_passwd";
            }
        }

        public static string RemindPW
        {
            get
            {
                return play168 + "look/remind_passwd";
            }
        }

	    public static string NickName
	    {
			get { return play168 + "member/play168_nickname"; }
	    }

        public static string SkyPlayNowRegister
        {
            get { return play168 + "look/playnow_register"; }
        }

        public static string SkyPlayNowLogin
        {
            get { return play168 + "look/playnow_login"; }
        }

        public static string SkyPlayNowBind
        {
            get { return play168 + "look/playnow_bind"; }
        }

        // 1 角色
        public static string CharacterInfo
		{
            get { return play168 + "role/role_info"; }
        }

        public static string PurchaseCharacter
        {
            get { return play168 + "role/role_available"; }
        }

        public static string PurchaseShield
        {
            get { return play168 + "role/buy_arcane_shield"; }
        }

        // 2 朋友
        public static string SearchFriend
        {
            get { return play168 + "friend/search_friend"; }
        }

        public static string AskFriend
        {
            get { return play168 + "friend/send_ask"; }
        }

        public static string AgreeFriend
        {
            get { return play168 + "friend/agree_friend_ask"; }
        }

        public static string GetRecommendFriend
        {
            get { return play168 + "friend/get_recommend"; }
        }

        public static string FriendProfile
        {
            get { return play168 + "friend/profiles"; }
        }

        public static string FriendMessage
        {
            get { return play168 + "friend/message_list"; }
        }

        public static string FriendList
        {
            get { return play168 + "friend/friend_list"; }
        }

        public static string DoTask
        {
            get { return play168 + "friend/do_task"; }
        }

        // 3 公告
        public static string Announcement
		{
			get { return play168 + "announce/announcement_list"; }
		}

        // 4 商城
        public static string IapList
        {
            get { return play168 + "transaction/ipa_list"; }
        }

        public static string IapBuyAndroid
        {
            get { return play168 + "transaction/buy_ipa"; }
        }

        public static string IapBuyiOS
        {
            get { return play168 + "transaction/buy_ipa_ios"; }
        }

        public static string IapBuyFenvevia
        {
            get { return play168 + "transaction/buy_iap_pay168"; }
        }

        // 5 道具
        public static string PurchaseProps
        {
            get { return play168 + "props/buy_props"; }
        }

        public static string EquipProps
        {
            get { return play168 + "props/equip_props"; }
        }

        // 6 秘境
        public static string StageChallenge
        {
            get { return play168 + "stage/stage_challenge"; }
        }

        public static string StageSettle
        {
            get { return play168 + "stage/stage_settle"; }
        }

        public static string RoleRevive
        {
            get { return play168 + "member/revive"; }
        }

        public static string WorldRank
        {
            get { return play168 + "stage/stage_world_rank"; }
        }

        public static string FriendRank
        {
            get { return play168 + "stage/stage_friend_rank"; }
        }

        public static string StageStar
        {
            get { return play168 + "stage/member_stage_rank"; }
        }

        public static string StageScripts
        {
            get { return play168 + "stage/scripts"; }
        }

        // 7 歷練
        public static string TaskInfo
        {
            get { return play168 + "scripts/task"; }
        }

        public static string TaskChallenge
        {
            get { return play168 + "task/challenge"; }
        }

        public static string TaskSettle
        {
            get { return play168 + "task/settle"; }
        }

        public static string TaskChallengeCount
        {
            get { return play168 + "task/daily_challenged"; }
        }

        public static string TaskGetAward
        {
            get { return play168 + "task/get_award"; }
        }

        // 8 獎勵
        public static string AwardList
        {
            get { return play168 + "award/member_award_list"; }
        }

        public static string AwardTable
        {
            get { return play168 + "award/award_list"; }
        }

        public static string GetAward
        {
            get { return play168 + "award/get_award"; }
        }

        public static string AwardDaily
        {
            get { return play168 + "award/daily_award"; }
        }

        public static string DailyAwardTable
        {
            get { return play168 + "award/daily_award_list"; }
        }

        // 9 技能
        public static string TraitList
        {
            get { return play168 + "scripts/skill"; }
        }

        public static string TraitEquip
        {
            get { return play168 + "role/equip_skills"; }
        }

        public static string TraitLearning
        {
            get { return play168 + "role/learn_skill"; }
        }

        public static string TraitSlotPurchase
        {
            get { return play168 + "role/buy_skill_slot"; }
        }

        public static string TraitPointPurchase
        {
            get { return play168 + "role/buy_skill_point_lv"; }
        }

        // 10 傳功
        public static string Teach
        {
            get { return play168 + "skill/teaching"; }
        }

        // 11 檢查token
        public static string ChangeToken
        {
            get { return play168 + "look/change_token"; }
        }

        public static string CheckToken
        {
            get { return play168 + "look/check_token"; }
        }

        // 12 技能強化
        public static string SkillUp
        {
            get { return play168 + "skill/specail_skill_escalate"; }
        }

        // 13 武器鍛造  
        public static string WeaponHouse
        {
            get { return play168 + "weapon/upgrades"; }
        }
        public static string WeaponCraft
        {
            get { return play168 + "weapon/make_weapon"; }
        }
        public static string WeaponUpgrade
        {
            get { return play168 + "weapon/upgrade_weapon"; }
        }
        public static string WeaponEquip
        {
            get { return play168 + "weapon/equip_weapon"; }
        }

        // 14 武器強化  
        public static string WeaponScript
        {
            get { return play168 + "weapon/scripts"; }
        }
        public static string WeaponCompose
        {
            get { return play168 + "weapon/compose"; }
        }
        public static string WeaponEnhance
        {
            get { return play168 + "weapon/enhance"; }
        }

        // 15 GameEventDownFlag
        public static string EventUpdate
        {
            get { return play168 + "event/event_update"; }
        }

        // 16 每分鐘在線時間
        public static string GameTime
        {
            get { return play168 + "member/play_time"; }
        }

        // 17 購買體力
        public static string BuyStrength
        {
            get { return play168 + "member/power_restore"; }
        }

        // const
        public static string GameConst
        {
            get { return play168 + "event/gameconst"; }
        }

        // VIP
        public static string VIPPurchase
        {
            get { return play168 + "vip/upgrade"; }
        }

        public static string VIPFetchGem
        {
            get { return play168 + "vip/bonus_diamond"; }
        }

        public static string VIPFetchSpiderWeb
        {
            get { return play168 + "vip/bonus_spiderweb"; }
        }

        // 特定戶動
        public static string FSActivity
        {
            get { return play168 + "activity/overview"; }
        }

        // 礼包兑换码
        public static string Redeem
        {
            get { return play168 + "award/redeem_giftcode"; }
        }

        // 遺跡
        public static string MemberRuin
        {
            get { return play168 + "ruin/member_ruins"; }
        }

        public static string RuinScript
        {
            get { return play168 + "ruin/scripts"; }
        }

        public static string RuinChallenge
        {
            get { return play168 + "ruin/challenge"; }
        }

        public static string RuinSettle
        {
            get { return play168 + "ruin/settle"; }
        }

        public static string RuinInventory
        {
            get { return play168 + "ruin/inventory"; }
        }

        public static string PurchaseAccessory
        {
            get { return play168 + "ruin/buy_accessory"; }
        }

        public static string EquipAccessory
        {
            get { return play168 + "ruin/equip_accessories"; }
        }

        public static string PurchaseSeal
        {
            get { return play168 + "ruin/buy_seals"; }
        }

        public static string PurchaseIncident
        {
            get { return play168 + "ruin/buy_odds"; }
        }

        public static string PurchaseRoleRest
        {
            get { return play168 + "role/rest_reduce"; }
        }

        public static string RuinWorldRank
        {
            get { return play168 + "ruin/world_ranks"; }
        }

        public static string RuinFriendRank
        {
            get { return play168 + "ruin/friend_ranks"; }
        }

        // VelladexScript
        public static string VelladexScript
        {
            get { return play168 + "award/bundle_scripts"; }
        }

        // Purchase Velladex
        public static string VelladexPurchase
        {
            get { return play168 + "award/buy_bundle_velladex"; }
        }

        // 自訂奇襲
        public static string AutoFight
        {
            get { return play168 + "scripts/autofight"; }
        }

        // 自訂奇襲角色技能等相關
        public static string AutoFightRole
        {
            get { return play168 + "scripts/role"; }
        }

        // 秘宝扫荡
        public static string StageRaid
        {
            get { return play168 + "stage/stage_raid"; }
        }

        public static string IllegalValue
        {
            get { return play168 + "member/unusual_log"; }
        }

        // 召喚師
        #region Summoner
        public static string SummonScript
        {
            get { return play168 + "scripts/beast"; }
        }

        public static string MemberSummonInfo
        {
            get { return play168 + "beast/profile"; }
        }

        public static string SummonEquipRune
        {
            get { return play168 + "beast/equip_runes"; }
        }

        public static string SummonEquip
        {
            get { return play168 + "beast/equip_beast"; }
        }

        public static string SummonAppraisalStart
        {
            get { return play168 + "beast/identify_start"; }
        }

        public static string SummonAppraisalEnd
        {
            get { return play168 + "beast/identify_end"; }
        }

        public static string SummonAppraisalUpgrade
        {
            get { return play168 + "beast/buy_identify_lv"; }
        }

        public static string SummonLinkUpgrade
        {
            get { return play168 + "beast/buy_mindsync_lv"; }
        }
        #endregion

        // 每日挑戰
        #region Daily mission
        public static string DailyMissionScript
        {
            get { return play168 + "scripts/mission"; }
        }

        public static string DailyMissionStore
        {
            get { return play168 + "mission/store"; }
        }

        public static string DailyMissionFinish
        {
            get { return play168 + "mission/finish"; }
        }
        #endregion

        //平台SDK
        #region Platform SDK
        public static string SdkPaymentResult
        {
            get { return play168 + "transaction/my_iap"; }
        }

        //360
        public static string Sdk360Login
        {
            get { return play168 + "look/login_360"; }
        }

        public static string Sdk360PaymentOrder
        {
            get { return play168 + "transaction/buy_iap_360a"; }
        }

        /// <summary>
        /// Unlike its neighbours, this path begins with "play168/", and it is appended to the same
        /// base.
        /// </summary>
        public static string Sdk360PaymentCallback
        {
            get { return play168 + "play168/buy_iap_360b"; }
        }

        //XiaoMi
        public static string SdkXiaoMiLogin
        {
            get { return play168 + "look/login_mi"; }
        }

        public static string SdkXiaoMiPaymentOrder
        {
            get { return play168 + "transaction/mi_iap"; }
        }

        //AD
        public static string AD
        {
            get { return play168 + "monetize/adcolony_start"; }
        }
        #endregion

        //战魂
        #region  Front Support

        public static string FrontSupportTable
        {
            get { return play168 + "scripts/supply"; }
        }

        public static string FrontSupportRank
        {
            get { return play168 + "member/medal_ranks"; }
        }

        public static string FrontSupportExchange
        {
            get { return play168 + "member/supply_donate"; }
        }

        public static string FrontSupportMarquee
        {
            get { return play168 + "member/supply_marquee"; }
        }
        #endregion

        // 挖矿
        public static string TimeCheck { get { return play168 + "event/ts"; } }
    }

    #endregion

    static Dictionary<string, int> ds;
    /// <summary>
    /// The request taken off the queue most recently and not yet finished or cleared. A "ReSend"
    /// handler puts it back at the head, and HaveSend reports whether it is set.
    /// </summary>
    SendInfo cacheInfo=null;
    /// <summary>
    /// Pending requests in send order; index 0 goes out next.
    /// </summary>
    List<SendInfo> listSend = new List<SendInfo>();
    /// <summary>
    /// Handlers keyed by the reply's code string or by the internal names "TimeUp", "ConnectError"
    /// and "LongTimeNoRequest". Each key holds one handler.
    /// </summary>
    Dictionary<string, ExceptionsInfo> exceptions = new Dictionary<string, ExceptionsInfo>(); 
    /// <summary>
    /// True while a request is outstanding. StartSend starts nothing new while it is set, which
    /// keeps sends strictly one at a time.
    /// </summary>
    bool isWaitReceive;
    bool isTimeUp;
    /// <summary>
    /// Remembers that the 10-second notice fired, so the handler gets a matching "cancel" when the
    /// run of requests ends.
    /// </summary>
    bool isLongTimeNoRequest;
	/// <summary>
	/// Handles for the 120-second timeout, the 10-second notice and the running send. The first two
	/// are started once per run of back-to-back requests, not once per request.
	/// </summary>
	Coroutine coroutineWait,coroutineLong,coroutineSend;
	public JsonData json;
	string _userAgent=string.Empty;
    static ServerCommunicate self;

    /// <summary>
    /// 檢查proceese死掉時重啟
    /// 如果會礙事 可以把 isDestroy 和 instance = null的東西 刪除
    /// </summary>
	static bool isDestroy=false;
    /// <summary>
    /// Creates the GameObject and component on first access. Once OnDestroy has run, it returns
    /// null for the rest of the process, and every static entry point below treats null as offline.
    /// </summary>
    public static ServerCommunicate instance
    {
        get
        {
			if( isDestroy ){
				return null;
			}

            if (self == null)
            {
                var go = new GameObject("Communicate#");
                self = go.AddComponent<ServerCommunicate>();
            }
            
            return(self);
        }
    }

	public string UserAgent
	{
		get
		{
			if(string.IsNullOrEmpty(_userAgent))
			{
				// Built once and cached: the game ID first, then the version, then OS, language
				// and device model in parentheses.
				_userAgent = string.Format("{4}/{0} ({1}; {2}; {3})", GameSetting.Version, SystemInfo.operatingSystem, SupportLanguage.CurrentLanguage, SystemInfo.deviceModel, GameSetting.GameID);
			}

			return _userAgent;
		}
	}

    void OnDestroy()
    {
        // The flag is static, so no new instance is created after this component is destroyed.
        isDestroy = true;
    }

    /// <summary>
    /// Drops every pending request and the in-flight record. A SendData coroutine already running
    /// keeps its own reference and still calls its callbacks on success.
    /// </summary>
    void ClearSend()
    {
        listSend.Clear();
        cacheInfo = null;
    }

    /// <summary>
    /// Parses the decrypted reply as JSON with "code" and "data" members and stores it in the
    /// public json field. When "data" is an object holding "token", that value replaces the token
    /// in every queued request that carries one, so waiting requests go out with the newest token.
    /// Returns true when "code" matches a registered handler.
    /// </summary>
    bool CheckException(string data)
    {
        json = JsonMapper.ToObject<JsonData>(data);

        JsonType jSubType = json["data"].GetJsonType();

        if (jSubType == JsonType.Object)
        {
            System.Collections.IDictionary dic = json["data"] as System.Collections.IDictionary;
            if (dic.Contains("token"))
            {
                for (int i = 0; i < listSend.Count; i++)
                {
                    if (listSend[i].data.ContainsKey("token"))
                    {
                        listSend[i].data["token"] = json["data"]["token"].ToString();
                    }
                }
            }
        }

        // Every registered code is handled as an exception, so a code that signals success must
        // not be registered.
        return ExceptionCall(json["code"].ToString(), "code : " + json["code"].ToString());
    }

    /// <summary>
    /// Looks up the handler by exact key. Its code field selects a queue action before the callback
    /// runs, and any value other than the two listed only runs the callback. Returns false when no
    /// handler is registered for the key.
    /// </summary>
    bool ExceptionCall(string exception, string sendStr)
    {
        foreach (KeyValuePair<string, ExceptionsInfo> pair in exceptions)
        {
            if (pair.Key.Equals(exception))
            {
                switch (pair.Value.code)
                {
                    case "ReSend":  //Need send cacheInfo

                        //when failed insert to list index 0
						if( cacheInfo != null)
                        	listSend.Insert(0, cacheInfo);

                        break;

                    case "ClearSend":

                        ClearSend(); //cacheInfo clear inside

                        break;
                }
                pair.Value.callback(sendStr);
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// 生成一個封包的資料
    /// </summary>
    /// <param name="index"></param>
    /// <param name="name"></param>
    /// <param name="url"></param>
    /// <param name="data"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    SendInfo Add(int index, string name, string url, Hashtable data, OnReceive[] callback)
    {
        SendInfo info = new SendInfo ();
        info.url = url;
        info.data = data;

        // Removing each delegate before adding it means a delegate passed twice is attached only
        // once. Null entries are skipped.
        for (int i = 0; i < callback.Length; i++)
        {
            if (callback[i] == null)
                continue;
            info.callback -= callback[i];
            info.callback += callback[i];
        }

        info.name = name;

        // A non-negative index inserts at that position (0 puts the request next in line) and must
        // not exceed the queue length, or List.Insert throws. A negative index appends.
        if (index >= 0)
        {
            listSend.Insert(index, info);
        }
        else
        {
            listSend.Add (info);
        }

        return info;
    }

    void StartSend()
    {
        // Starts the head request only when nothing is outstanding; with requests queued and one
        // outstanding, it does nothing. With an empty queue it ends the run: it stops both timers,
        // sends "cancel" if the 10-second notice had fired, and clears cacheInfo.
        if (listSend.Count > 0 && !isWaitReceive)
        {
            // StartCoroutine runs SendData up to its first yield immediately, so isWaitReceive is
            // already true when this returns.
            coroutineSend=StartCoroutine (SendData (listSend [0]));
            cacheInfo = listSend[0];
            listSend.RemoveAt(0);
        }
        else if(listSend.Count == 0)
        {
            if (coroutineLong != null)
            {
                StopCoroutine(coroutineLong);
                coroutineLong = null;

                if (isLongTimeNoRequest)
                {
                    isLongTimeNoRequest = false;
                    ExceptionCall("LongTimeNoRequest", "cancel");
                }
            }

            if (coroutineWait!= null)
            {
                StopCoroutine(coroutineWait);
                coroutineWait = null;
            }
            cacheInfo = null;
        }
    }


    /// <summary>
    /// Wait check.
    /// </summary>
    /// <returns>The check.</returns>
    /// <param name="duration">Duration.</param>
    IEnumerator WaitCheck(float duration)
    {
        // Fires 120 seconds after the first request of a run unless the run ends first. It stops
        // the notice timer and the outstanding send, clears isWaitReceive so the queue can move
        // again, and calls the "TimeUp" handler.
        yield return new WaitForSeconds(duration);

        if (coroutineLong != null)
        {
            StopCoroutine(coroutineLong);
            coroutineLong = null;
        }

        if (coroutineSend != null)
        {
            StopCoroutine(coroutineSend);
        }

        coroutineWait = null;
        isWaitReceive = false;
        ExceptionCall("TimeUp", "Connect Time up");
    }

    /// <summary>
    /// 太久沒回應
    /// </summary>
    /// <param name="duration"></param>
    /// <returns></returns>
    IEnumerator LongTimeNoRequestNotice(float duration)
    {
        // Fires once, 10 seconds into a run. coroutineLong stays non-null afterwards, so the
        // notice does not restart until StartSend or SendData stops and clears it.
        yield return new WaitForSeconds(duration);

        isLongTimeNoRequest = true;
       
        ExceptionCall("LongTimeNoRequest", "Connect long time");
    }

    /// <summary>
    /// Send data.
    /// </summary>
    /// <returns>The data.</returns>
    /// <param name="info">Info.</param>
    IEnumerator SendData(SendInfo info)
    {
        WWWForm form = new WWWForm();

        // The whole table becomes one encrypted field, "s", so the server receives only that field
        // and "a".
        Hashtable data = ClientDataTransformToServer(info.data);
        foreach (DictionaryEntry entry in data)
        {
            form.AddField(entry.Key.ToString(), entry.Value.ToString());
        }

        // Adds a field "a" holding the millisecond component of MyDateTime.Now.
        form.AddField("a", MyDateTime.Now.Millisecond);

        // Each timer starts only when it is not already running, so both span a run of
        // back-to-back requests. They stop when the queue empties or a request fails.
        if (coroutineLong == null)
        {
			coroutineLong = StartCoroutine(LongTimeNoRequestNotice(10));
        }

		if (coroutineWait == null)
        {
			coroutineWait = StartCoroutine(WaitCheck(120));
        }

        isWaitReceive = true;

		Hashtable headers = form.headers;
		// Copies the form's headers and adds the user agent to them.
		headers["user-agent"] = UserAgent;

        var www = new WWW(info.url, form.data, headers);

        // Resumes when the request finishes. If WaitCheck stops this coroutine, the code below
        // never runs for this request.
        yield return www;

        isWaitReceive = false;

        if (www.error == null)
        {
            string strReceive = ServerDataTransformToClient(www.text);

            if (!CheckException(strReceive)) //No Exception
            {
                // The next request starts before this one's callbacks run. A callback that queues
                // with immediately set therefore finds a request outstanding, and its request
                // waits its turn.
                StartSend();
                info.Send(strReceive);
            }
            else
            {
                // After a handled code, the next request is not started. The run's timers are
                // stopped here, after the handler has already run inside CheckException.
                if (coroutineLong != null)
                {
                    StopCoroutine(coroutineLong);
                    coroutineLong = null;

                    if (isLongTimeNoRequest)
                    {
                        isLongTimeNoRequest = false;
                        ExceptionCall("LongTimeNoRequest", "cancel");
                    }
                }

                if (coroutineWait != null)
                {
                    StopCoroutine(coroutineWait);
                    coroutineWait = null;
                }
            }
        }
        else
        {
            // cacheInfo still holds this request, so a "ReSend" action registered for
            // "ConnectError" puts it back at the front.
            Debug.LogWarning(name + info.name+ " ServerCommunicate Warning - " + www.error);

            if (coroutineLong != null)
            {
                StopCoroutine(coroutineLong);
                coroutineLong = null;

                if (isLongTimeNoRequest)
                {
                    isLongTimeNoRequest = false;
                    ExceptionCall("LongTimeNoRequest", "cancel");
                }
            }

            if (coroutineWait != null)
            {
                StopCoroutine(coroutineWait);
                coroutineWait = null;
            }
            ExceptionCall("ConnectError", "network");
        }
    }

	// Initialization
	void Awake()
	{
		// 監聽中
		DontDestroyOnLoad(gameObject);
	}

	// Public

	// 新增 exception 指派code
	public static void AddException(string code, string exceptionCode, OnReceive callback)
	{
		// Reading instance creates the component if needed, so handlers can be registered before
		// any request is made.
		if (instance == null)
		{
			return ;
		}

		// 避免 后插入一样
		if (instance.exceptions.ContainsKey(code))
		{
			// The first handler registered for a code wins; later ones are logged and dropped.
			Debug.LogWarning("*ServerCommunicate AddException warning - same exception code : "+code);
			return ;
		}
		
		if (exceptionCode == null || callback == null)
		{
			Debug.LogWarning("*ServerCommunicate AddException warning - exceptionCode &  callback can not be null");
			return ;
		}

		ExceptionsInfo info = new ExceptionsInfo ();
		info.code = exceptionCode;
		info.callback = callback;
		instance.exceptions.Add (code, info);
	}

	/// <summary>
    /// Creates the communicate.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="data">Data.</param>
    /// <param name="callback">Callback.</param>
    public static SendInfo CreateCommunicate(string name,string type, Hashtable data, params OnReceive[] callback)
    {

        // Defaults to sending right away and appending to the end of the queue.
        return CreateCommunicate(name, type, data, true, callback);
    }

    /// <summary>
    /// Creates the communicate.
    /// </summary>
    /// <param name="type">Type.</param>
    /// <param name="data">Data.</param>
    /// <param name="immediately">If set to <c>true</c> immediately.</param>
    /// <param name="callback">Callback.</param>
    public static SendInfo CreateCommunicate(string name,string type, Hashtable data, bool immediately, params OnReceive[] callback)
    {
        return CreateCommunicate(-1,name, type, data, immediately, callback);
    }

    /// <summary>
    /// 產生連線
    /// </summary>
    /// <param name="index"></param>
    /// <param name="name"></param>
    /// <param name="type"></param>
    /// <param name="data"></param>
    /// <param name="immediately"></param>
    /// <param name="callback"></param>
    /// <returns></returns>
    public static SendInfo CreateCommunicate(int index,string name, string type, Hashtable data, bool immediately, params OnReceive[] callback)
    {
        // Returns null once the component is destroyed, so callers must check the result.
        if (instance == null)
        {
            return null;    //Is off line
        }

        // 建立一個
        SendInfo info = instance.Add(index, name, type, data, callback);

        // Starts the head request only when nothing is outstanding, and that head need not be the
        // request just added.
        if (immediately)
        {
            SendImmediately();
        }
        return info;
    }

    public static bool HaveSend()
    {
        if (instance == null)
        {
            return false;    //Is off line
        }
        // Also true after a failed request, until the queue empties through StartSend or ClearSend
        // runs.
        return instance.cacheInfo != null;
    }

    public static void ClearSendInfo()
    {
        if (instance == null)
        {
            return ;    //Is off line
        }
        instance.ClearSend();
    }

    public static void SendImmediately()
    {
        if (instance == null)
        {
            return ;    //Is off line
        }
        instance.StartSend();
    }

    public static Hashtable ClientDataTransformToServer(Hashtable ht)
    {
        Hashtable ht2 = new Hashtable();
        // The entire table is serialized to JSON and encrypted with a fixed key into the single
        // field "s".
        ht2.Add("s", ServerVerifyTool.Encrypt3DES(JsonMapper.ToJson(ht), "REPLACE_WITH_3DES_KEY_24"));
        return ht2;
    }

    public static string ServerDataTransformToClient(string str)
    {
        // Uses the same fixed key as the request side, then removes NUL characters from the reply
        // text.
        str = ServerVerifyTool.Decrypt3DES(str, "REPLACE_WITH_3DES_KEY_24");
        return str.Replace("\0", string.Empty);
    }

    /// <summary>
    /// ReSend Data.
    /// 恢復連線, 上次連線失敗時
    /// </summary>
    /// <returns><c>true</c>, if send data was re-sended, <c>false</c> otherwise.</returns>
    /// <param name="callback">Callback.</param>
    public static bool ReSendData(params OnReceive[] callback)
    {
        if (instance == null)
        {
            return false;    //Is off line
        }

		// Adds the given callbacks to the head request, with the same remove-then-add
		// deduplication as Add, then tries to start it. Returns true whenever the queue is
		// non-empty, even if an outstanding request keeps it from starting now.
		if ( instance.listSend.Count > 0 )
		{
			SendInfo info = instance.listSend[0];

			if (callback != null)
			{
				for (int i = 0; i < callback.Length; i++)
				{
					info.callback -= callback[i];
					info.callback += callback[i];
				}
			}

			SendImmediately();
			return true;
		}

		return false;
    }

    #region Class
    public class ExceptionsInfo
    {
        /// <summary>
        /// Holds the queue action: "ReSend", "ClearSend", or any other value for no queue change.
        /// </summary>
        public string code = string.Empty;
        public OnReceive callback;
    }

    public class SendInfo
    {
        public string name = string.Empty;
        public string url = string.Empty;
        public Hashtable data;
        /// <summary>
        /// A multicast event, so every attached callback receives the same decrypted reply.
        /// </summary>
        public event OnReceive callback;

        public void Send(string data)
        {
            if (callback != null)
            {
                callback(data);
            }
        }
    }

    /// <summary>
    /// Receives the decrypted reply text for request callbacks, or a short message string for
    /// exception handlers.
    /// </summary>
    public delegate void OnReceive(string data);

    #endregion
}
