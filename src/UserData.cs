using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PFExtensions;
using UnityEngine;

/// <summary>
/// The player: profile, session, progress, money, lives, boosts, buffs, tutorial, gifts and the
/// flags of the map's popups. Save writes it all as one JSON object to PlayerPrefs under
/// UserDataManager.CurrentPlatform (the key of the signed-in account); each part keeps its own
/// JSON inside it ("levelStatistics", "money", "life", "tutorial", ...).
/// </summary>
public class UserData
{
    private const int SECONDS_IN_DAY = 60 * 60 * 24;

    /// <summary>
    /// A session goes on after a pause shorter than this, in seconds.
    /// </summary>
    private const int SESSION_TIMEOUT = 30 * 60;

    private static UserData _instance;

    public static UserData instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new UserData();
            }
            return _instance;
        }
    }

    public UserData()
    {
        Init();
    }

    #region Profile
    /// <summary>
    /// The id on the social platform; "0" when there is none.
    /// </summary>
    public string socialID;
    public string firstName;
    public string lastName;
    /// <summary>
    /// "1" female, "2" male, as LocaleManager reads it; Facebook sends a word instead.
    /// </summary>
    public string sex;
    public int age;
    public string bdate;
    public string avatar;
    public string country;
    /// <summary>
    /// The player's id on the game server.
    /// </summary>
    public string uid;
    /// <summary>
    /// When the account was made on the game server (Unix seconds); 0 when not known.
    /// </summary>
    public int registerDate;
    public bool isFirstRunVK;

    public string fullName
    {
        get { return (firstName + " " + lastName).Trim(); }
    }
    #endregion

    #region Session
    public int SessionID { get; private set; }
    public int SessionBeginTime { get; private set; }
    /// <summary>
    /// The last save of the session.
    /// </summary>
    public int SessionEndTime { get; private set; }
    public int SessionDuration { get; private set; }
    /// <summary>
    /// The pause before this session began, in seconds.
    /// </summary>
    public int SessionInactivity { get; private set; }
    #endregion

    #region Parts
    public LevelStatisticsData levelStatistics;
    public PlayerMoneyData money;
    public PlayerLifeData life;
    public PlayerTutorialData tutorial;
    /// <summary>
    /// Boost counts by boost id.
    /// </summary>
    public Dictionary<int, int> boosts;
    public BoostCountChangeDelegate onBoostCountChange = delegate { };
    /// <summary>
    /// Bought buffs by buff id; CheckLocalTimestamp drops the ones that are over.
    /// </summary>
    public Dictionary<int, UserBuffData> buffs;
    public IntegrationStatisticsData integrationStatistics;
    /// <summary>
    /// The integrations the player has taken part in.
    /// </summary>
    public List<string> integrations;
    /// <summary>
    /// The catch-me chase on the map.
    /// </summary>
    public CatchMeData catchMe;
    #endregion

    #region Gifts and friends
    private int _viralityCount;
    public event Action onMessageCountChange;
    /// <summary>
    /// Friends already asked for a life, by name, with when they were asked.
    /// </summary>
    public Dictionary<string, int> FriendsRequestLife;
    /// <summary>
    /// Social ids of friends not in the game who were invited.
    /// </summary>
    public List<string> notAppInvites;
    public int ViralityLastSend;
    public DateTime secondaryPanel_lastRequest;
    public int secondaryPanel_requestCount;
    #endregion

    #region Daily bonus
    /// <summary>
    /// Server clock minus device clock, in ticks, as last seen.
    /// </summary>
    public long dailyBonusDelta;
    public int dailyBonusGrade;
    public int dailyBonusLastInc;
    public int dailyBonusLastTaken;
    #endregion

    #region Rate app, notifications, bulbulyator
    public bool showRateApp;
    public int lastShowRateApp;
    public bool appRateDone;
    public bool feedbackSended;

    public bool mainNotification;
    public bool liveNotification;
    public bool newsNotification;
    public bool specialNotification;
    public bool postsNotification;
    public bool showNotificationWindow;
    public int lastShowNotification;

    public bool bulbulyatorActive;
    public bool isBulbulyatorForceShowed;
    public bool likeGroupDone;
    public bool shareFriendsDone;
    #endregion

    #region Ads and payments
    public bool adsCanceled;
    public bool paid;
    public int PaymentsAmount;
    public int PaymentsCount;
    public int lastTimeBank;
    public int lastTimeLife;
    public int lastHyperAdXShow;
    public int lastSpecialOfferTimestamp;
    public SpecialOfferState lastSpecialOfferState;
    public bool supersaleRewardGiven;
    #endregion

    #region Map and cloud
    public int iLastLevelOpenedFromMap;
    /// <summary>
    /// Where the map camera was when the player left the map in this run; not saved.
    /// </summary>
    public MapLastPosition lastCamPosition;
    public bool isCloudChainInited;
    public bool isCloudAuthSynced;
    #endregion

    public int viralityCount
    {
        get { return _viralityCount; }
        set
        {
            _viralityCount = value;
            if (onMessageCountChange != null)
            {
                onMessageCountChange();
            }
        }
    }

    public LevelLibItem CurrentUnlockedLevel
    {
        get { return LevelLibrary.instance.GetItem(levelStatistics.currentLevel); }
    }

    /// <summary>
    /// Runs ok when the social features are switched on in Controls, fail otherwise.
    /// </summary>
    public static void IsOnVirality(Action ok, Action fail = null)
    {
        if (Controls.instance != null && Controls.instance.isOnVirality)
        {
            if (ok != null)
            {
                ok();
            }
        }
        else if (fail != null)
        {
            fail();
        }
    }

    /// <summary>
    /// A new player. The listeners of lives and money stay subscribed.
    /// </summary>
    public void Init()
    {
        socialID = "0";
        firstName = string.Empty;
        lastName = string.Empty;
        sex = string.Empty;
        age = 0;
        bdate = string.Empty;
        avatar = null;
        country = string.Empty;
        uid = string.Empty;
        registerDate = 0;
        isFirstRunVK = true;

        levelStatistics = new LevelStatisticsData();

        PlayerMoneyData oldMoney = money;
        money = new PlayerMoneyData();
        if (oldMoney != null)
        {
            money.onMoneyChange = oldMoney.onMoneyChange;
        }

        PlayerLifeData oldLife = life;
        life = new PlayerLifeData();
        if (oldLife != null)
        {
            life.onLifesChange = oldLife.onLifesChange;
        }
        if (Controls.instance != null && Controls.instance.lifeAutoIncrementPeriod > 0)
        {
            life.autoIncrementPeriod = Controls.instance.lifeAutoIncrementPeriod;
        }

        tutorial = new PlayerTutorialData();
        boosts = new Dictionary<int, int>();
        buffs = new Dictionary<int, UserBuffData>();
        integrationStatistics = new IntegrationStatisticsData();
        integrations = new List<string>();
        catchMe = new CatchMeData();

        _viralityCount = 0;
        FriendsRequestLife = new Dictionary<string, int>();
        notAppInvites = new List<string>();
        ViralityLastSend = 0;
        secondaryPanel_lastRequest = DateTime.MinValue;
        secondaryPanel_requestCount = 0;

        dailyBonusDelta = 0;
        dailyBonusGrade = 0;
        dailyBonusLastInc = 0;
        dailyBonusLastTaken = 0;

        showRateApp = true;
        lastShowRateApp = 0;
        appRateDone = false;
        feedbackSended = false;

        mainNotification = true;
        liveNotification = true;
        newsNotification = true;
        specialNotification = true;
        postsNotification = true;
        showNotificationWindow = true;
        lastShowNotification = 0;

        bulbulyatorActive = true;
        isBulbulyatorForceShowed = false;
        likeGroupDone = false;
        shareFriendsDone = false;

        adsCanceled = false;
        paid = false;
        PaymentsAmount = 0;
        PaymentsCount = 0;
        lastTimeBank = 0;
        lastTimeLife = 0;
        lastHyperAdXShow = 0;
        lastSpecialOfferTimestamp = 0;
        lastSpecialOfferState = SpecialOfferState.show;
        supersaleRewardGiven = false;

        iLastLevelOpenedFromMap = 0;
        isCloudChainInited = false;
        isCloudAuthSynced = false;
    }

    /// <summary>
    /// Starts a new session unless the last one was saved less than SESSION_TIMEOUT ago; force
    /// starts one anyway.
    /// </summary>
    public void BeginNewSession(bool force = false)
    {
        int now = PFExtension.GetTimestamp();
        int inactivity = SessionEndTime > 0 ? now - SessionEndTime : 0;
        if (!force && SessionID > 0 && inactivity < SESSION_TIMEOUT)
        {
            return;
        }
        SessionID++;
        SessionBeginTime = now;
        SessionEndTime = now;
        SessionDuration = 0;
        SessionInactivity = inactivity;
    }

    /// <summary>
    /// Without a network there is no sync: the local save, or a new player when there is none.
    /// </summary>
    public void Load()
    {
        if (UserDataManager.HasLocalCopy)
        {
            LoadFromSave();
        }
        else
        {
            Init();
        }
    }

    /// <summary>
    /// The account's record from the server's sync answer ("user"), before Load takes the rest.
    /// </summary>
    public void DataForLoad(JToken data)
    {
        JToken user = data != null ? data["user"] : null;
        if (user == null)
        {
            return;
        }
        uid = ReadString(user, "uid", uid);
        country = ReadString(user, "country", country);
        if (user["register_date"] != null)
        {
            registerDate = Convert.ToInt32(user["register_date"]);
        }
        if (user["paid"] != null)
        {
            paid = Convert.ToInt32(user["paid"]) != 0;
        }
    }

    /// <summary>
    /// The server's data of a sync: profile, money, level statistics and integrations. Whatever
    /// the answer lacks keeps its value.
    /// </summary>
    public void Load(JToken data)
    {
        if (data == null)
        {
            return;
        }
        JToken user = data["user"];
        if (user != null)
        {
            socialID = ReadString(user, "social_id", socialID);
            firstName = ReadString(user, "first_name", firstName);
            lastName = ReadString(user, "last_name", lastName);
            sex = ReadString(user, "sex", sex);
            bdate = ReadString(user, "birthdate", bdate);
            avatar = ReadString(user, "avatar", avatar);
        }
        if (data["currency"] != null)
        {
            money.Load(data["currency"]);
            if (money.onMoneyChange != null)
            {
                money.onMoneyChange();
            }
        }
        if (data["level_statistics"] != null)
        {
            levelStatistics.Load(data["level_statistics"]);
            levelStatistics.LoadLastPassedAndCurrentLevels();
        }
        if (data["integrations"] != null)
        {
            foreach (JToken integration in data["integrations"])
            {
                if (!integrations.Contains((string)integration))
                {
                    integrations.Add((string)integration);
                }
            }
        }
    }

    private static string ReadString(JToken source, string key, string current)
    {
        JToken value = source[key];
        return value == null || value.Type == JTokenType.Null ? current : (string)value;
    }

    /// <summary>
    /// Writes the whole state to PlayerPrefs; flush also writes PlayerPrefs to disk at once.
    /// </summary>
    public void Save(bool flush = false)
    {
        SessionEndTime = PFExtension.GetTimestamp();
        SessionDuration = SessionEndTime - SessionBeginTime;
        PlayerPrefs.SetString(UserDataManager.CurrentPlatform, ToJson().ToString(Formatting.None));
        if (flush)
        {
            PlayerPrefs.Save();
        }
    }

    /// <summary>
    /// Reads back what Save wrote for the signed-in account. Buffs come before lives, because a
    /// level left mid-play costs a life only without the infinite-life buff.
    /// </summary>
    public void LoadFromSave()
    {
        string saved = PlayerPrefs.GetString(UserDataManager.CurrentPlatform);
        if (string.IsNullOrEmpty(saved))
        {
            return;
        }
        JToken json = JToken.Parse(saved);

        socialID = (string)json["socialID"];
        firstName = (string)json["firstName"];
        lastName = (string)json["lastName"];
        sex = (string)json["sex"];
        age = (int)json["age"];
        bdate = (string)json["bdate"];
        avatar = (string)json["avatar"];
        country = (string)json["country"];
        uid = (string)json["uid"];
        registerDate = (int)json["registerDate"];
        isFirstRunVK = (bool)json["isFirstRunVK"];

        SessionID = (int)json["SessionID"];
        SessionBeginTime = (int)json["SessionBeginTime"];
        SessionEndTime = (int)json["SessionEndTime"];
        SessionDuration = (int)json["SessionDuration"];
        SessionInactivity = (int)json["SessionInactivity"];

        levelStatistics.LoadFromSave(json["levelStatistics"]);
        ParseMoney(json["money"], true);
        ParseBoosts(json["boosts"], true);
        ParseBuff(json["buffs"], true);
        life.LoadFromSave(json["life"]);
        tutorial.LoadFromSave(json["tutorial"]);
        integrationStatistics.LoadFromSave(json["integrationStatistics"]);
        integrations = json["integrations"].ToObject<List<string>>();
        catchMe.LoadFromSave(json["catchMe"]);

        FriendsRequestLife = json["FriendsRequestLife"].ToObject<Dictionary<string, int>>();
        notAppInvites = json["notAppInvites"].ToObject<List<string>>();
        ViralityLastSend = (int)json["ViralityLastSend"];
        secondaryPanel_lastRequest = (DateTime)json["secondaryPanel_lastRequest"];
        secondaryPanel_requestCount = (int)json["secondaryPanel_requestCount"];

        dailyBonusDelta = (long)json["dailyBonusDelta"];
        dailyBonusGrade = (int)json["dailyBonusGrade"];
        dailyBonusLastInc = (int)json["dailyBonusLastInc"];
        dailyBonusLastTaken = (int)json["dailyBonusLastTaken"];

        showRateApp = (bool)json["showRateApp"];
        lastShowRateApp = (int)json["lastShowRateApp"];
        appRateDone = (bool)json["appRateDone"];
        feedbackSended = (bool)json["feedbackSended"];

        mainNotification = (bool)json["mainNotification"];
        liveNotification = (bool)json["liveNotification"];
        newsNotification = (bool)json["newsNotification"];
        specialNotification = (bool)json["specialNotification"];
        postsNotification = (bool)json["postsNotification"];
        showNotificationWindow = (bool)json["showNotificationWindow"];
        lastShowNotification = (int)json["lastShowNotification"];

        bulbulyatorActive = (bool)json["bulbulyatorActive"];
        isBulbulyatorForceShowed = (bool)json["isBulbulyatorForceShowed"];
        likeGroupDone = (bool)json["likeGroupDone"];
        shareFriendsDone = (bool)json["shareFriendsDone"];

        adsCanceled = (bool)json["adsCanceled"];
        paid = (bool)json["paid"];
        PaymentsAmount = (int)json["PaymentsAmount"];
        PaymentsCount = (int)json["PaymentsCount"];
        lastTimeBank = (int)json["lastTimeBank"];
        lastTimeLife = (int)json["lastTimeLife"];
        lastHyperAdXShow = (int)json["lastHyperAdXShow"];
        lastSpecialOfferTimestamp = (int)json["lastSpecialOfferTimestamp"];
        lastSpecialOfferState = (SpecialOfferState)(int)json["lastSpecialOfferState"];
        supersaleRewardGiven = (bool)json["supersaleRewardGiven"];

        iLastLevelOpenedFromMap = (int)json["iLastLevelOpenedFromMap"];
        isCloudChainInited = (bool)json["isCloudChainInited"];
        isCloudAuthSynced = (bool)json["isCloudAuthSynced"];
    }

    public JObject ToJson()
    {
        JObject json = new JObject()
        {
            { "socialID", socialID },
            { "firstName", firstName },
            { "lastName", lastName },
            { "sex", sex },
            { "age", age },
            { "bdate", bdate },
            { "avatar", avatar },
            { "country", country },
            { "uid", uid },
            { "registerDate", registerDate },
            { "isFirstRunVK", isFirstRunVK },

            { "SessionID", SessionID },
            { "SessionBeginTime", SessionBeginTime },
            { "SessionEndTime", SessionEndTime },
            { "SessionDuration", SessionDuration },
            { "SessionInactivity", SessionInactivity },

            { "levelStatistics", levelStatistics.ToJson() },
            { "money", money.ToJson() },
            { "boosts", BoostsToJson() },
            { "buffs", BuffsToJson() },
            { "life", life.ToJson() },
            { "tutorial", tutorial.ToJson() },
            { "integrationStatistics", integrationStatistics.ToJson() },
            { "integrations", JArray.FromObject(integrations) },
            { "catchMe", catchMe.ToJson() },

            { "FriendsRequestLife", JObject.FromObject(FriendsRequestLife) },
            { "notAppInvites", JArray.FromObject(notAppInvites) },
            { "ViralityLastSend", ViralityLastSend },
            { "secondaryPanel_lastRequest", secondaryPanel_lastRequest },
            { "secondaryPanel_requestCount", secondaryPanel_requestCount },

            { "dailyBonusDelta", dailyBonusDelta },
            { "dailyBonusGrade", dailyBonusGrade },
            { "dailyBonusLastInc", dailyBonusLastInc },
            { "dailyBonusLastTaken", dailyBonusLastTaken },

            { "showRateApp", showRateApp },
            { "lastShowRateApp", lastShowRateApp },
            { "appRateDone", appRateDone },
            { "feedbackSended", feedbackSended },

            { "mainNotification", mainNotification },
            { "liveNotification", liveNotification },
            { "newsNotification", newsNotification },
            { "specialNotification", specialNotification },
            { "postsNotification", postsNotification },
            { "showNotificationWindow", showNotificationWindow },
            { "lastShowNotification", lastShowNotification },

            { "bulbulyatorActive", bulbulyatorActive },
            { "isBulbulyatorForceShowed", isBulbulyatorForceShowed },
            { "likeGroupDone", likeGroupDone },
            { "shareFriendsDone", shareFriendsDone },

            { "adsCanceled", adsCanceled },
            { "paid", paid },
            { "PaymentsAmount", PaymentsAmount },
            { "PaymentsCount", PaymentsCount },
            { "lastTimeBank", lastTimeBank },
            { "lastTimeLife", lastTimeLife },
            { "lastHyperAdXShow", lastHyperAdXShow },
            { "lastSpecialOfferTimestamp", lastSpecialOfferTimestamp },
            { "lastSpecialOfferState", (int)lastSpecialOfferState },
            { "supersaleRewardGiven", supersaleRewardGiven },

            { "iLastLevelOpenedFromMap", iLastLevelOpenedFromMap },
            { "isCloudChainInited", isCloudChainInited },
            { "isCloudAuthSynced", isCloudAuthSynced },
        };
        return json;
    }

    #region Money, boosts and buffs as the cloud save keeps them
    public string SerializeMoney()
    {
        return money.ToJson().ToString(Formatting.None);
    }

    public string SerializeBoosts()
    {
        return BoostsToJson().ToString(Formatting.None);
    }

    public string SerializeBuffs()
    {
        return BuffsToJson().ToString(Formatting.None);
    }

    /// <summary>
    /// With clear, currencies the source lacks drop to 0; otherwise they keep their count.
    /// </summary>
    public void ParseMoney(JToken source, bool clear)
    {
        if (clear)
        {
            foreach (string currency in CurrencyLibrary.CURRENCY)
            {
                money.SetCount(currency, 0);
            }
        }
        money.LoadFromSave(source);
    }

    /// <summary>
    /// With clear, boosts the source lacks are dropped; otherwise they keep their count.
    /// </summary>
    public void ParseBoosts(JToken source, bool clear)
    {
        if (clear)
        {
            boosts.Clear();
        }
        foreach (KeyValuePair<string, JToken> item in (JObject)source)
        {
            boosts[Convert.ToInt32(item.Key)] = Convert.ToInt32(item.Value);
        }
    }

    /// <summary>
    /// With clear, buffs the source lacks are dropped; otherwise they are kept.
    /// </summary>
    public void ParseBuff(JToken source, bool clear)
    {
        if (clear)
        {
            buffs.Clear();
        }
        foreach (KeyValuePair<string, JToken> item in (JObject)source)
        {
            UserBuffData buff = new UserBuffData();
            buff.LoadFromSave(item.Value);
            buffs[Convert.ToInt32(item.Key)] = buff;
        }
    }

    private JObject BoostsToJson()
    {
        JObject json = new JObject();
        foreach (KeyValuePair<int, int> item in boosts)
        {
            json.Add(item.Key.ToString(), item.Value);
        }
        return json;
    }

    private JObject BuffsToJson()
    {
        JObject json = new JObject();
        foreach (KeyValuePair<int, UserBuffData> item in buffs)
        {
            json.Add(item.Key.ToString(), item.Value.ToJson());
        }
        return json;
    }
    #endregion

    /// <summary>
    /// Gives the player what the drops hold: money, boosts, buff time (the buff's duration times
    /// the count, added to what is left of it) and lives up to the maximum.
    /// </summary>
    public void ApplyDrops(Drops drops)
    {
        bool boostsChanged = false;
        foreach (BaseDropItem item in drops.items)
        {
            if (item is MoneyDropItem)
            {
                MoneyDropItem moneyItem = (MoneyDropItem)item;
                money.AddCount(moneyItem.currency, moneyItem.count);
            }
            else if (item is BoostDropItem)
            {
                BoostDropItem boostItem = (BoostDropItem)item;
                int count;
                boosts.TryGetValue(boostItem.libItem, out count);
                boosts[boostItem.libItem] = count + boostItem.count;
                boostsChanged = true;
            }
            else if (item is BuffDropItem)
            {
                BuffDropItem buffItem = (BuffDropItem)item;
                AddBuff(buffItem.id, BuffLibrary.instance.GetItem(buffItem.id).duration * buffItem.count);
            }
            else if (item is LifeDropItem)
            {
                life.ChangeCount(Mathf.Min(item.count, Mathf.Max(0, life.maxCount - life.count)));
            }
        }
        if (boostsChanged)
        {
            onBoostCountChange();
        }
    }

    private void AddBuff(int id, int duration)
    {
        UserBuffData buff;
        if (buffs.TryGetValue(id, out buff) && buff.GetTimeLeft() > 0)
        {
            buff.BuffDuration += duration;
        }
        else
        {
            buffs[id] = new UserBuffData(PFExtension.GetTimestamp(), duration);
        }
    }

    public bool IsInfinityLifeBuffActive(int id)
    {
        UserBuffData buff;
        return buffs.TryGetValue(id, out buff) && buff.GetTimeLeft() > 0;
    }

    /// <summary>
    /// Drops the buffs whose time is over, so a bought buff can be bought again.
    /// </summary>
    public void CheckLocalTimestamp()
    {
        List<int> ended = new List<int>();
        foreach (KeyValuePair<int, UserBuffData> buff in buffs)
        {
            if (buff.Value.GetTimeLeft() <= 0)
            {
                ended.Add(buff.Key);
            }
        }
        foreach (int id in ended)
        {
            buffs.Remove(id);
        }
    }

    public void AddFriendsRequestLife(string key)
    {
        FriendsRequestLife[key] = PFExtension.GetTimestamp();
    }

    /// <summary>
    /// Before the friend lists are shown: a request sent more than a day ago no longer holds a
    /// friend back, so those friends can be asked again.
    /// </summary>
    public void InitializeViralityFriends(List<BaseFriendData> nonAppFriends, List<BaseFriendData> appFriends)
    {
        int dayAgo = PFExtension.GetTimestamp() - SECONDS_IN_DAY;
        foreach (string key in FriendsRequestLife.Keys.Where(key => FriendsRequestLife[key] <= dayAgo).ToList())
        {
            FriendsRequestLife.Remove(key);
        }
    }

    /// <summary>
    /// The server's time: the last one the server gave, or the device's clock moved by the offset
    /// kept when the daily bonus was last taken.
    /// </summary>
    public DateTime GetServerTime()
    {
        if (ServerTimestampHandler.Timestamp > 0)
        {
            return ServerTimestampHandler.ServerTime;
        }
        return new DateTime(DateTime.Now.Ticks + dailyBonusDelta);
    }

    /// <summary>
    /// Works out today's day of the daily bonus run: the day after the last one taken yesterday,
    /// else (a day missed, the run ended, or none taken yet) the first day. Returns the time it
    /// was worked out at.
    /// </summary>
    public DateTime CalcDailyBonus()
    {
        DateTime now = GetServerTime();
        int daysSince = (now.Date - dailyBonusLastTaken.TimestampToDate().Date).Days;
        if (dailyBonusLastTaken == 0 || daysSince > 1 || dailyBonusGrade < 1 || dailyBonusGrade > DailyBonusLibrary.instance.items.Count)
        {
            dailyBonusGrade = 1;
        }
        return now;
    }

    public delegate void BoostCountChangeDelegate();
}
