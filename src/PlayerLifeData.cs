/*
 * Tracks player lives that refill over time. count rises by autoIncrementDelta every
 * autoIncrementPeriod until it reaches maxCount, which is the base maximum plus a temporary bonus
 * capped at 3. lastAutoIncrementTime anchors the refill clock. CheckAutoIncrement catches up on
 * elapsed periods and schedules itself through Main.instance.Invoke for the next one, and every
 * change to count or the maximum passes through it. onLifesChange fires after changes. The
 * defaults are 5 lives, with one life added every 1800 time units.
 */
using System;
using PFExtensions;
using Newtonsoft.Json.Linq;
using UnityEngine;

public class PlayerLifeData
{
    public LifesChangeDelegate onLifesChange;

    public int autoIncrementDelta;
	public int baseMaxCount;
	public int tempMaxCount;

    /// <summary>
    /// A nonzero value is a saved quit time. LoadFromSave applies it once and then resets it to 0.
    /// </summary>
    public int quitTimestamp;

    public PlayerLifeData()
	{
        autoIncrementDelta = 1;
        autoIncrementPeriod = 1800;
        count = 5;
        baseMaxCount = 5;
        tempMaxCount = 0;
        quitTimestamp = 0;
    }

	public int autoIncrementPeriod { get; set; }

	public int count { get; set; }

	public int lastAutoIncrementTime { get; set; }
	
	public int maxCount
	{
		get { return baseMaxCount + tempMaxCount; }
	}

	public void ChangeBaseMaxCount(int delta)
	{
		baseMaxCount += delta;
		CheckAutoIncrement();
		if (onLifesChange != null)
		{
			onLifesChange();
		}
	}
	
	public void ChangeTempMaxCount(int delta)
	{
		tempMaxCount += delta;
        if (tempMaxCount > 3)
        {
            tempMaxCount = 3;
        }
        CheckAutoIncrement();
		if (onLifesChange != null)
		{
			onLifesChange();
		}
	}
	
	public void ChangeCount(int delta)
	{
        if (delta == 0)
        {
            return;
        }        
        // While lives were full the refill clock was idle, so it restarts now that a life is being
        // spent.
        if (isFull)
        {
            lastAutoIncrementTime = PFExtension.GetTimestamp();
        }        
        count += delta;
		CheckAutoIncrement();
        // The clamp runs after CheckAutoIncrement, so count can be briefly negative during that
        // call.
        if (count < 0)
        {
            count = 0;
        }
        if (onLifesChange != null)
		{
			onLifesChange();
		}
	}

    public void UpdateLastAutoIncrementTime()
    {
        if (isFull)
        {
            lastAutoIncrementTime = PFExtension.GetTimestamp();
        }
    }

    public void LoadFromSave(JToken source)
    {
        autoIncrementPeriod = Convert.ToInt32(source["autoIncrementPeriod"]);
        autoIncrementDelta = Convert.ToInt32(source["autoIncrementDelta"]);
        baseMaxCount = Convert.ToInt32(source["baseMaxCount"]);
        tempMaxCount = Convert.ToInt32(source["tempMaxCount"]);
        if (tempMaxCount > 3)
        {
            tempMaxCount = 3;
        }
        count = Convert.ToInt32(source["count"]);
        // A negative saved count is replaced by a full restore instead of being loaded.
        if (count < 0)
        {
            RestoreFully();
        }
        lastAutoIncrementTime = Convert.ToInt32(source["lastAutoIncrementTime"]);
        quitTimestamp = source["quitTimestamp"] != null ? Convert.ToInt32(source["quitTimestamp"]) : 0;
        // A saved quit time costs one life unless the infinity-life buff is present. In that case
        // delta is 0, which ChangeCount ignores. The refill clock is moved to the quit time.
        if (quitTimestamp != 0)
        {
            lastAutoIncrementTime = quitTimestamp;
            int delta = -1;
            if (UserData.instance.buffs.ContainsKey(BuffLibrary.ID_INFINITY_LIFE_ONE_HOUR))
            {
                delta = 0;
            }
            // Spent from full, ChangeCount starts the clock now; it goes back to the quit time.
            bool wasFull = isFull;
            ChangeCount(delta);
            if (wasFull)
            {
                lastAutoIncrementTime = quitTimestamp;
            }
            quitTimestamp = 0;
        }
        CheckAutoIncrement();
    }

    /// <summary>
    /// Example: with period 1800, last tick at 1000 and now 5000, timeLeft is 1000+1800-5000 =
    /// -2200 and incrementTimes is 2200/1800+1 = 2. count rises by 2×delta, capped at maxCount, and
    /// the last tick moves to 4600. timeLeft becomes 1400, and if lives are still not full a
    /// recheck is scheduled after 1399.
    /// </summary>
    public void CheckAutoIncrement()
	{
		if (isFull) return;
        // A clock more than 10 units in the future is reset to now, and the check is run again
        // from there.
        if (!CheckCurrentLastAutoIncrementTime())
        {
            CheckAutoIncrement();
            return;
        }		
        int timeLeft = lastAutoIncrementTime + autoIncrementPeriod - PFExtension.GetTimestamp();
        int currentCount = count;
        int newCount = count;
        int incrementTimes = timeLeft > 0 ? 0 : -timeLeft / autoIncrementPeriod + 1;
        if (incrementTimes > 0)
        {
            newCount = Mathf.Min(newCount + incrementTimes * autoIncrementDelta, maxCount);
            timeLeft += autoIncrementPeriod * incrementTimes;
            lastAutoIncrementTime += autoIncrementPeriod * incrementTimes;
        }
        if (newCount < maxCount)
        {
            // The timer is set one unit short of the remaining time.
            if (timeLeft > 1)
            {
                timeLeft--;
            }
            Main.instance.Invoke(timeLeft, CheckAutoIncrement);
        }
        if (newCount != currentCount)
        {
            count = newCount;
            if (onLifesChange != null)
            {
                onLifesChange();
            }            
        }
	}

    private bool CheckCurrentLastAutoIncrementTime()
    {
        if (lastAutoIncrementTime > PFExtension.GetTimestamp() + 10)
        {
            lastAutoIncrementTime = PFExtension.GetTimestamp();
            return false;
        }
        return true;
    }

    public void RestoreFully()
    {
        if (isFull) return;
        count = maxCount;
        CheckAutoIncrement();
    }

    public int GetTimeToNextAutoIncrement()
    {
        if (isFull) return 0;
        // Never negative. Returns 0 while lives are full.
        return Mathf.Max(0, lastAutoIncrementTime + autoIncrementPeriod - PFExtension.GetTimestamp());
    }

    /// <summary>
    /// Moves the refill clock back by decrement, so the next life arrives that much sooner. A shift
    /// past one or more whole periods grants those lives at once.
    /// </summary>
    public void DecrementTimeLife(int decrement)
    {
        lastAutoIncrementTime -= decrement;
        CheckAutoIncrement();
        if(count < 0)
        {
            count = 0;
        }
        if (onLifesChange != null)
        {
            onLifesChange();
        }
    }

    public bool isFull
    {
        get
        {
            return count >= maxCount;
        }
    }

    public JObject ToJson()
    {
        JObject json = new JObject()
        {
            { "autoIncrementPeriod", autoIncrementPeriod },
            { "autoIncrementDelta", autoIncrementDelta },
            { "baseMaxCount", baseMaxCount },
            { "tempMaxCount", tempMaxCount },
            { "count", count },
            { "lastAutoIncrementTime", lastAutoIncrementTime },
            { "quitTimestamp", quitTimestamp },
        };
        return json;
    }

    public delegate void LifesChangeDelegate();
}
