using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class Controls
{
    [SerializeField]
    public int moneyForFirstLogin;
    [SerializeField]
    public string shellIDs;
    [SerializeField]
    public string blockIDs;
    [SerializeField]
    public string dirtIDs;
    [SerializeField]
    public string chestIDs;

    [SerializeField]
    public int extraTimeBonus;

    [SerializeField]
    public int runeAppearTurnsMaxInterval;
    [SerializeField]
    public int birdAppearTurnsMaxInterval;

    [SerializeField]
    public float movableGarbageGenerationProbability;
    [SerializeField]
    public float extraTimeGenerationProbability;

    [SerializeField]
    public int blowClewCount;

    [SerializeField]
    public int clewHitScoreCoef;
    [SerializeField]
    public int lineHitScoreCoef;
    [SerializeField]
    public int bombHitScoreCoef;
    [SerializeField]
    public int colorBombHitScoreCoef;
    [SerializeField]
    public int shellHitScore;
    [SerializeField]
    public int blockHitScore;
    [SerializeField]
    public int fetterHitScore;
    [SerializeField]
    public int runeGoalScore;
    [SerializeField]
    public int quicksandHitScore;
    [SerializeField]
    public int movableGarbageHitScore;

    [SerializeField]
    public int convertingTurnsToLineGemCoef;
    [SerializeField]
    public int convertingTimeToLineGemCoef;
    [SerializeField]
    public int convertingTurnsToScore;
    [SerializeField]
    public int convertingTimeToScore;

    [SerializeField]
    public int lifeAutoIncrementPeriod;

    [SerializeField]
    public int antilineGarbageHitScore;
    [SerializeField]
    public float antilineGarbageGenerationProbability;

    [SerializeField]
    public string colorShellCellElementIDs;

    [SerializeField]
    public int coinGenerationCount;
    [SerializeField]
    public int clewGenerationCount;

    [SerializeField]
    public int gemHintDelayTime;

    [SerializeField]
    public float gemFallAcceleration;
    [SerializeField]
    public float gemFallMaxSpeed;
    [SerializeField]
    public float gemFallMaxDiagonalSpeed;

    [SerializeField]
    public int timeRestrictionFailedBoostPriceDelta;
    [SerializeField]
    public int turnRestrictionFailedBoostPriceDelta;
    [SerializeField]
    public int bombTimerReloadBoostPriceDelta;
    [SerializeField]
    public int catbombBoostPriceDelta;
    [SerializeField]
    public int gloveBoostPriceDelta;

    [SerializeField]
    public bool secondaryGoalPanelEnabled;

    [SerializeField]
    public int viralityLifetime;
    [SerializeField]
    public int sendRequestLimit;

    [SerializeField]
    public bool showNotificationPopup;

    [SerializeField]
    public bool viralityLevelWon;
    [SerializeField]
    public bool viralityLevelWonOutran;
    [SerializeField]
    public bool viralityLevelWonBest;

    [SerializeField]
    public int window_return_friend_reward_count;

    [SerializeField]
    public int secondary_goal_panel_limit;

    [SerializeField]
    public int level_design;

    [SerializeField]
    public int zone_in_design;
    
    [SerializeField]
    public bool daily_bonus_invite_enabled;

    [SerializeField]
    public int daily_bonus_invite_reward;   

    [SerializeField]
    public bool bulbulyatorOnAwake;    

    [SerializeField]
    public bool free_moves_enabled;   
    
    [SerializeField]
    public int windowReturnFriendRewardCount;

    [SerializeField]
    public bool logAvailable;    

    [SerializeField]
    public bool logKibanaAvailable;

    [SerializeField]
    public bool technicalWorks;    

    [SerializeField]
    public bool bulbEnabled;    

    [SerializeField]
    public bool bongTriggerEnabled;    

    [SerializeField]
    public int bongTriggerLevel;  
    
    [SerializeField]
    public bool authTriggerEnabled;    

    [SerializeField]
    public int authTriggerLevel;

    [SerializeField]
    public bool rateTriggerEnabled;    

    [SerializeField]
    public int rateTriggerLevel;

    [SerializeField]
    public int showRateApp;

    [SerializeField]
    public bool isOnVirality;

    [SerializeField]
    public int LevelStartADS;

    [SerializeField]
    public int bubbleLayerDecrementValue;

    [SerializeField]
    public int bubbleLayerDecrementValueByMatch;
    
    [SerializeField]
    public string appUpdateReward;

    [SerializeField]
    public float fishGenerationProbability;

    [SerializeField]
    public string integrationIDs;

    [SerializeField]
    public int deltaShowSpecialOffer;
    [SerializeField]
    public int deltaHideSpecialOffer;
    [SerializeField]
    public int deltaHideAfterCancelSpecialOffer;

    [SerializeField]
    public int supersaleRewardValue;
    [SerializeField]
    public string supersaleAndroidBundleId;
    [SerializeField]
    public string supersaleIosUrlScheme;
    [SerializeField]
    public bool supersaleIsOn;
    [SerializeField]
    public string supersaleIosAppId;

    [SerializeField]
    public int appodealNonskippableVideoShowLimit;

    [SerializeField]
    public int countOfGenerateGemsAfterWin;

    [SerializeField]
    public int minLevelToShowSmartBoost;
    [SerializeField]
    public string[] smartBoostShowCounter;
    [SerializeField]
    public string[] smartBoostShowRange;

    [SerializeField]
    public int feedbackPrizeCount;

    [SerializeField]
    public int promoBuyCooldown;

    [SerializeField]
    public int promoSkipCooldown;

    [SerializeField]
    public bool promoShow;

    [SerializeField]
    public int freeBows;

    [SerializeField]
    public int deltaWatch;

    [SerializeField]
    public int advShowDeltaTimeForLifes;

    [SerializeField]
    public int decrementTime;

    [SerializeField]
    public int addTurns;

    [SerializeField]
    public int addTimes;

    [SerializeField]
    public bool hyperadxWin;

    [SerializeField]
    public bool hyperadxLose;

    [SerializeField]
    public int hyperadxCooldown;

    [SerializeField]
    public int viralitySendMaxCount;

    [SerializeField]
    public string[] appodealAds;

    [SerializeField]
    public int registerDateForFreebie;

    [SerializeField]
    public bool doNotShowVideo;

    public class SmartBoostRange
    {
        public int _counter;
        public Range<int> _range;
        public SmartBoostRange(int counter, Range<int> range)
        {
            _counter = counter;
            _range = range;
        }
    }

    public static Controls instance { get; private set; }

    public void Init()
    {
        instance = this;
    }

    public bool GenerateMovableGarbageGenerationDecision()
    {
        return UnityEngine.Random.value < movableGarbageGenerationProbability;
    }

    public bool GenerateAntilineGarbageGenerationDecision()
    {
        return UnityEngine.Random.value < antilineGarbageGenerationProbability;
    }

    public bool GenerateExtraTimeGenerationDecision()
    {
        return UnityEngine.Random.value < extraTimeGenerationProbability;
    }

    public bool GenerateFishGenerationDecision()
    {
        return UnityEngine.Random.value < fishGenerationProbability;
    }

    public List<SmartBoostRange> GetSmartBoostShowRange(string[] smartBoostCounters, string[] smartBoostRange)
    {
        List<SmartBoostRange> res = new List<SmartBoostRange>();

        for (int i = 0; i < smartBoostCounters.Length; i++)
        {
            string[] boundaries = smartBoostRange[i].Split('-');
            res.Add(new SmartBoostRange(int.Parse(smartBoostCounters[i]), new Controls.Range<int>() { Minimum = int.Parse(boundaries[0]), Maximum = int.Parse(boundaries[1]) }));
        }
        return res;
    }

    public class Range<T> where T : IComparable<T>
    {
        public T Minimum { get; set; }
        public T Maximum { get; set; }

        public override string ToString()
        {
            return string.Format("[{0} - {1}]", Minimum, Maximum);
        }

        public bool IsValid()
        {
            return Minimum.CompareTo(Maximum) <= 0;
        }

        public bool ContainsValue(T value)
        {
            return (Minimum.CompareTo(value) <= 0) && (value.CompareTo(Maximum) <= 0);
        }

        public bool IsInsideRange(Controls.Range<T> range)
        {
            return this.IsValid() && range.IsValid() && range.ContainsValue(this.Minimum) && range.ContainsValue(this.Maximum);
        }

        public bool ContainsRange(Controls.Range<T> range)
        {
            return this.IsValid() && range.IsValid() && this.ContainsValue(range.Minimum) && this.ContainsValue(range.Maximum);
        }
    }
}
