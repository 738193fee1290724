/*
 * Holds the ball catalogues and tracks which balls the player owns and which one is selected. The
 * static constructor builds three lists once, and a remote flag chooses between the new-price list
 * and the old list plus the egg list. initialize reads owned flags from PlayerPrefs into the
 * chosen lists. setActive records a purchase locally and through ParseClient, and setActiveInLocal
 * merges ids obtained elsewhere. Each list holds its own BallData objects, so one id can appear as
 * several objects with different prices and flags.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuaroNor;

/// <summary>
/// Static-only helper; its state lives in the three lists and in PlayerPrefs.
/// </summary>
public class BallHelper
{

    /// <summary>
    /// Old-pricing catalogue. Index 0 must stay the default ball, since swapDefaultBall writes into
    /// that slot; positions do not match ids (id 23 sits after 11), so lookups go by id.
    /// </summary>
    public static List<BallData> ballList;
    /// <summary>
    /// New-pricing catalogue, mixing regular and egg balls. Each entry is a separate object from
    /// the one with the same id in ballList, with its own price, for example id 1 costs 30 there
    /// and 50 here.
    /// </summary>
    public static List<BallData> ballListNewPrice;
    /// <summary>
    /// Egg balls, combined with ballList only when new pricing is off.
    /// </summary>
    public static List<BallData> eggList;

    /// <summary>
    /// Prefix joined with a ball id to form its owned-flag key, so id 12 uses
    /// prefs_ball_isactive_12; a stored 1 means owned.
    /// </summary>
    private const string PREFS_KEY_BALL_ISACTIVE = "prefs_ball_isactive_";
    private const string PREFS_KEY_CURRENT_BALL_ID = "prefs_current_ball";

    /// <summary>
    /// The default ball counts as owned without a stored pref, cannot be set inactive, and is never
    /// swapped.
    /// </summary>
    public const int DEFAULT_BALL_ID = 0;

    /// <summary>
    /// Runs once, before BallHelper is first used. isActive starts false in every entry until
    /// initialize or setActiveInLocal sets it.
    /// </summary>
    static BallHelper()
    {
        ballList = new List<BallData>();
        ballList.Add(new BallData(0, "Grey Ball", "grey_ball", 0, "grey_ball", 0));   // Default
        ballList.Add(new BallData(1, "The Earth", "earth", 30, "earth", 2));
        ballList.Add(new BallData(2, "Green Ball", "green_ball", 0, "green_ball", 3));
        ballList.Add(new BallData(3, "Candy Ball", "candy", 40, "candy", 0));
        ballList.Add(new BallData(4, "Red Twisted", "twist_red", 50, "twist_red", 0));
        ballList.Add(new BallData(5, "Green Maze", "maze_green", 50, "maze_green", 2));
        ballList.Add(new BallData(6, "Yellow Maze", "maze_yellow", 0, "maze_yellow", 1));
        ballList.Add(new BallData(7, "Green Star", "green_star", 50, "green_star", 2));
        ballList.Add(new BallData(8, "Baseball", "baseball", 75, "baseball", 3));
        ballList.Add(new BallData(9, "Basketball", "basketball", 75, "basketball", 3));
        ballList.Add(new BallData(10, "Tenis Ball", "tenis_ball", 75, "tenis_ball", 2));
        ballList.Add(new BallData(11, "Pool Ball 15 ", "pool_15", 0, "pool_15", 2));
        ballList.Add(new BallData(23, "Red Line", "default", 75, "default", 0));

        ballList.Add(new BallData(12, "Love Face", "face_loved", 100, "face_loved", 2));
        ballList.Add(new BallData(13, "Smile Face", "face_smile", 100, "face_smile", 3));
        ballList.Add(new BallData(14, "Vietnam", "flag_vi", 0, "flag_vi", 0));
        ballList.Add(new BallData(15, "Watermelon", "watermelon", 100, "watermelon", 1));
        ballList.Add(new BallData(16, "Blue Ball 1", "blue_ball_1", 125, "blue_ball_1", 1));
        ballList.Add(new BallData(17, "Blue Ball 2", "blue_ball_2", 125, "blue_ball_2", 0));
        ballList.Add(new BallData(18, "Blue Rock", "rock_blue", 125, "rock_blue", 1));
        ballList.Add(new BallData(19, "Brown Rock", "rock_brown", 125, "rock_brown", 3));
        ballList.Add(new BallData(20, "Fired Rock", "rock_fire", 150, "rock_fire", 2));
        ballList.Add(new BallData(21, "Green Rock", "rock_green", 150, "rock_green", 3));
        ballList.Add(new BallData(22, "Lava Ball", "lava_ball", 150, "lava_ball", 1));


        ballListNewPrice = new List<BallData>();
        ballListNewPrice.Add(new BallData(0, "Grey Ball", "grey_ball", 0, "grey_ball", 0));
        ballListNewPrice.Add(new BallData(1, "The Earth", "earth", 50, "earth", 2));
        ballListNewPrice.Add(new BallData(3, "Candy Ball", "candy", 0, "candy", 0));
        ballListNewPrice.Add(new BallData(18, "Blue Rock", "rock_blue", 50, "rock_blue", 1));
        ballListNewPrice.Add(new BallData(12, "Love Face", "face_loved", 40, "face_loved", 2));
        ballListNewPrice.Add(new BallData(9, "Basketball", "basketball", 40, "basketball", 3));
        ballListNewPrice.Add(new BallData(4, "Red Twisted", "twist_red", 0, "twist_red", 0));
        ballListNewPrice.Add(new BallData(5, "Green Maze", "maze_green", 30, "maze_green", 2));
        ballListNewPrice.Add(new BallData(13, "Smile Face", "face_smile", 50, "face_smile", 3));
        ballListNewPrice.Add(new BallData(7, "Green Star", "green_star", 30, "green_star", 2));
        ballListNewPrice.Add(new BallData(113, "Easter Ball 13", "Easter49", 0, "easter_13", 0));
        ballListNewPrice.Add(new BallData(22, "Lava Ball", "lava_ball", 50, "lava_ball", 1));
        ballListNewPrice.Add(new BallData(15, "Watermelon", "watermelon", 50, "watermelon", 1));
        ballListNewPrice.Add(new BallData(107, "Easter Ball 7", "Easter41", 30, "easter_7", 3));
        ballListNewPrice.Add(new BallData(8, "Baseball", "baseball", 40, "baseball", 3));
        ballListNewPrice.Add(new BallData(104, "Easter Ball 4", "Easter37", 30, "easter_4", 3));
        ballListNewPrice.Add(new BallData(105, "Easter Ball 5", "Easter38", 30, "easter_5", 3));
        ballListNewPrice.Add(new BallData(17, "Blue Ball 2", "blue_ball_2", 0, "blue_ball_2", 0));
        ballListNewPrice.Add(new BallData(20, "Fired Rock", "rock_fire", 50, "rock_fire", 2));
        ballListNewPrice.Add(new BallData(21, "Green Rock", "rock_green", 40, "rock_green", 3));
        ballListNewPrice.Add(new BallData(16, "Blue Ball 1", "blue_ball_1", 40, "blue_ball_1", 1));
        ballListNewPrice.Add(new BallData(112, "Easter Ball 12", "Easter47", 30, "easter_12", 2));
        ballListNewPrice.Add(new BallData(108, "Easter Ball 8", "Easter42", 30, "easter_8", 1));
        ballListNewPrice.Add(new BallData(23, "Red Line", "default", 0, "default", 0));
        ballListNewPrice.Add(new BallData(10, "Tenis Ball", "tenis_ball", 40, "tenis_ball", 2));
        ballListNewPrice.Add(new BallData(111, "Easter Ball 11", "Easter45", 30, "easter_11", 1));
        ballListNewPrice.Add(new BallData(106, "Easter Ball 6", "Easter40", 30, "easter_6", 1));
        ballListNewPrice.Add(new BallData(19, "Brown Rock", "rock_brown", 50, "rock_brown", 3));
        ballListNewPrice.Add(new BallData(110, "Easter Ball 10", "Easter44", 30, "easter_10", 2));
        ballListNewPrice.Add(new BallData(2, "Green Ball", "green_ball", 40, "green_ball", 3));
        ballListNewPrice.Add(new BallData(6, "Yellow Maze", "maze_yellow", 50, "maze_yellow", 1));
        ballListNewPrice.Add(new BallData(11, "Pool Ball 15 ", "pool_15", 30, "pool_15", 2));
        ballListNewPrice.Add(new BallData(14, "Vietnam", "flag_vi", 0, "flag_vi", 0));
        ballListNewPrice.Add(new BallData(109, "Easter Ball 9", "Easter43", 50, "easter_9", 1));

        eggList = new List<BallData>();
        eggList.Add(new BallData(104, "Easter Ball 4", "Easter37", 50, "easter_4", 3));
        eggList.Add(new BallData(105, "Easter Ball 5", "Easter38", 50, "easter_5", 3));
        eggList.Add(new BallData(106, "Easter Ball 6", "Easter40", 50, "easter_6", 1));
        eggList.Add(new BallData(107, "Easter Ball 7", "Easter41", 50, "easter_7", 3));
        eggList.Add(new BallData(108, "Easter Ball 8", "Easter42", 50, "easter_8", 1));
        eggList.Add(new BallData(109, "Easter Ball 9", "Easter43", 0, "easter_9", 1));
        eggList.Add(new BallData(110, "Easter Ball 10", "Easter44", 50, "easter_10", 2));
        eggList.Add(new BallData(111, "Easter Ball 11", "Easter45", 50, "easter_11", 1));
        eggList.Add(new BallData(112, "Easter Ball 12", "Easter47", 50, "easter_12", 2));
        eggList.Add(new BallData(113, "Easter Ball 13", "Easter49", 50, "easter_13", 0));



    }

    /// <summary>
    /// Under new pricing the shared list itself is returned, so a caller's changes reach the
    /// catalogue. Otherwise each call builds a fresh list holding the same BallData objects,
    /// ballList first and then eggList.
    /// </summary>
    public static List<BallData> getListBallData()
    {
        bool newPricing = RemoteConfig.getInstance().getConfigNewPricing();
        if (newPricing)
        {
            return ballListNewPrice;
        }
        else
        {
            List<BallData> combined = new List<BallData>();
            combined.AddRange(ballList);
            combined.AddRange(eggList);

            return combined;
        }
    }

    /// <summary>
    /// Only display fields move; id, price, class and owned flag stay with the slot, so a swapped
    /// entry keeps its own id and price.
    /// </summary>
    private static void copyBall(BallData source, BallData target)
    {
        target.ballName = source.ballName;
        target.iconName = source.iconName;
        target.prefabName = source.prefabName;
    }

    /// <summary>
    /// Puts the chosen ball's name, icon and prefab into slot 0 of ballList and ballListNewPrice,
    /// and moves slot 0's display fields to the chosen entry. eggList is not touched, and an id
    /// missing from a list changes nothing in it.
    /// </summary>
    public static void swapDefaultBall(int ballId)
    {
        if (ballId == DEFAULT_BALL_ID)
        {
            return;
        }

        // Each list trades with its own default slot, so the saved copy is taken from each list's
        // index 0 in turn.
        BallData clone = new BallData(DEFAULT_BALL_ID, string.Empty, string.Empty, 0, string.Empty);
        copyBall(ballList[0], clone);
        // Example with id 8: clone takes Grey Ball's fields, slot 0 then takes Baseball's, and
        // entry 8 gets Grey Ball's. Calling again with 8 swaps them back, while a different id
        // next moves the current slot-0 visuals to that entry.
        foreach (BallData data in ballList)
        {
            if (ballId.Equals(data.id))
            {
                copyBall(data, ballList[0]);
                copyBall(clone, data);
            }
        }

        copyBall(ballListNewPrice[0], clone);
        foreach (BallData data in ballListNewPrice)
        {
            if (ballId.Equals(data.id))
            {
                copyBall(data, ballListNewPrice[0]);
                copyBall(clone, data);
            }
        }
    }

    /// <summary>
    /// Only raises flags, never clears them; a missing pref reads as 0, so an unstored ball stays
    /// as it was.
    /// </summary>
    private static void checkActiveBallForList(List<BallData> list)
    {
        foreach (BallData data in list)
        {
            if (data.id == DEFAULT_BALL_ID || PlayerPrefs.GetInt(getBallPrefKey(data.id), 0) == 1)
            {
                data.isActive = true;
            }
        }
    }

    /// <summary>
    /// Marks owned balls only in the lists of the current pricing mode, so the other mode's objects
    /// keep isActive false. getUnpurchasedBalls relies on the flags this sets.
    /// </summary>
    public static void initialize()
    {
        if (RemoteConfig.getInstance().getConfigNewPricing())
        {
            checkActiveBallForList(ballListNewPrice);
        }
        else
        {
            checkActiveBallForList(ballList);
            checkActiveBallForList(eggList);
        }
    }

    /// <summary>
    /// Collects entries whose flag is false from the current mode's lists. When every ball is
    /// owned, the full catalogue is returned instead so the result is never empty; under old
    /// pricing that fallback is ballList alone, without eggs.
    /// </summary>
    public static List<BallData> getUnpurchasedBalls()
    {
        List<BallData> list = new List<BallData>();
        if (RemoteConfig.getInstance().getConfigNewPricing())
        {
            foreach (BallData data in ballListNewPrice)
            {
                if (!data.isActive)
                {
                    list.Add(data);
                }
            }
            if (list.Count == 0)
            {
                // This hands back the shared catalogue itself, not a copy.
                list = ballListNewPrice;
            }
        }
        else
        {
            foreach (BallData data in ballList)
            {
                if (!data.isActive)
                {
                    list.Add(data);
                }
            }

            foreach (BallData data in eggList)
            {
                if (!data.isActive)
                {
                    list.Add(data);
                }
            }

            if (list.Count == 0)
            {
                list = ballList;
            }
        }
        

        return list;
    }

    private static string getBallPrefKey(int id)
    {
        return PREFS_KEY_BALL_ISACTIVE + id;
    }

    /// <summary>
    /// Flags only this object; the object with the same id in the other catalogue stays unchanged
    /// until initialize or setActiveInLocal runs. The pref is saved to disk before the purchase is
    /// passed on to ParseClient.
    /// </summary>
    public static void setActive(BallData ballData)
    {
        ballData.isActive = true;
        PlayerPrefs.SetInt(getBallPrefKey(ballData.id), 1);
        PlayerPrefs.Save();

        ParseClient.addPurchasedBall(ballData.id);
    }

    /// <summary>
    /// Merges owned ids into memory and prefs. Null or empty input does nothing. Ids that match no
    /// ball still get a pref key written. Flags are raised in every catalogue, and nothing here
    /// calls PlayerPrefs.Save.
    /// </summary>
    internal static void setActiveInLocal(List<int> ballIds)
    {
        if (ballIds != null && ballIds.Count > 0)
        {
            foreach (int id in ballIds)
            {
                PlayerPrefs.SetInt(getBallPrefKey(id), 1);
                // found lets an id matched in ballList skip eggList; ballListNewPrice is searched
                // for every id regardless.
                bool found = false;
                foreach (BallData data in ballList)
                {
                    if (data.id == id)
                    {
                        data.isActive = true;
                        found = true;
                        break;
                    }
                }

                if (!found)
                {
                    foreach (BallData data in eggList)
                    {
                        if (data.id == id)
                        {
                            data.isActive = true;
                            break;
                        }
                    }
                }

                foreach (BallData data in ballListNewPrice)
                {
                    if (data.id == id)
                    {
                        data.isActive = true;
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns 0 when nothing was stored; the stored id is not checked against any catalogue.
    /// </summary>
    public static int getCurrentBallId()
    {
        return PlayerPrefs.GetInt(PREFS_KEY_CURRENT_BALL_ID, DEFAULT_BALL_ID);
    }

    /// <summary>
    /// Saves at once, and any id is accepted.
    /// </summary>
    public static void setCurrentBallId(int id)
    {
        PlayerPrefs.SetInt(PREFS_KEY_CURRENT_BALL_ID, id);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// The default ball can never lose its owned flag. Unlike setActive, this does not call
    /// PlayerPrefs.Save, and the other catalogue's object with the same id keeps its flag.
    /// </summary>
    internal static void setInactiveInLocal(BallData data)
    {
        if (data.id != DEFAULT_BALL_ID)
        {
            data.isActive = false;
            PlayerPrefs.SetInt(getBallPrefKey(data.id), 0);
        }
    }

    /// <summary>
    /// Searches ballList then eggList only, so the returned object comes from those lists; under
    /// new pricing its isActive may differ from the ballListNewPrice entry with the same id.
    /// Unknown ids give null.
    /// </summary>
    internal static BallData getBallById(int ballId)
    {
        foreach (BallData data in ballList)
        {
            if (data.id == ballId)
            {
                return data;
            }
        }

        foreach (BallData data in eggList)
        {
            if (data.id == ballId)
            {
                return data;
            }
        }

        return null;
    }
}

/// <summary>
/// One catalogue entry; the same ball in different lists is a separate instance.
/// </summary>
public class BallData
{

    public int id;
    public string ballName;
    /// <summary>
    /// Price, passed to the constructor as diamond.
    /// </summary>
    public int diamondSpent;
    public string iconName;
    public string prefabName;
    /// <summary>
    /// False until BallHelper marks the entry owned.
    /// </summary>
    public bool isActive;
    /// <summary>
    /// Taken from rareClass, which is 0 when omitted.
    /// </summary>
    public int ballClass;

    public BallData(int id, string ballName, string iconName, int diamond, string prefabName, int rareClass = 0)
    {
        this.id = id;
        this.ballName = ballName;
        this.iconName = iconName;
        this.diamondSpent = diamond;
        this.prefabName = prefabName;
        this.ballClass = rareClass;
    }
}
