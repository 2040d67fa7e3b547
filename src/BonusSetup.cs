/*
 * Keeps a fixed table of bonus definitions keyed by BonusKind and grants them against a per-bonus
 * history, read from and written back to PlayerPrefs as one serialized holder. Grant methods load
 * the history, check availability, call the bonus's Process, then update and save the history. For
 * the chained daily bonus, both availability and the streak counter come from comparing whole-day
 * counts of the last use and the current UTC time. GetAsBonusResponse wraps a bonus and its reward
 * for the login data.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

    public static class BonusSetup
    {
        /// <summary>
        /// Filled once by the static constructor; lookups go through GetBonus or direct indexing by
        /// BonusKind.
        /// </summary>
        private static Dictionary<BonusKind, Bonus> bonuses;

        public static List<BonusResponse> ProcessAndGetPremiumBonuses()
        {
            List<BonusResponse> premiumBonusesResponses = new List<BonusResponse>()
            {
                GetAsBonusResponse(bonuses[BonusKind.VipBonusGold]),
                GetAsBonusResponse(bonuses[BonusKind.VipBonusStars]),
                GetAsBonusResponse(bonuses[BonusKind.VipBonusRubies])
            };
            // Reward.Process acts only on rubies and lives, so this call credits the rubies VIP
            // bonus. The gold and stars bonuses are only returned as responses.
            bonuses[BonusKind.VipBonusRubies].Process(Session.IntegrationService, GetBonusHistory());
            return premiumBonusesResponses;
        }

        /// <summary>
        /// Runs before the first use of any static member, so the table is ready for every lookup.
        /// The chained bonus gets seven rewards and days 7.
        /// </summary>
        static BonusSetup()
        {
            bonuses = new Dictionary<BonusKind, Bonus>()
            {
                {
                    BonusKind.VipBonusGold, new VipBonus("vipBonusGold", new Reward(RewardType.GOLD, 10000))
                },
                {
                    BonusKind.VipBonusStars, new VipBonus("vipBonusStars", new Reward(RewardType.STARS, 5))
                },
                {
                    BonusKind.VipBonusRubies, new VipBonus("vipBonusRubies", new Reward(RewardType.RUBIES, 10))
                },
                {
                    BonusKind.ChainedBonus,
                    new ChainedBonus("chainedBonus", new List<Reward>()
                                                                  {
                                                                      new Reward(RewardType.GOLD, 1000),//1
                                                                      new Reward(RewardType.GOLD, 2000),//2
                                                                      new Reward(RewardType.GOLD, 3000),//3
                                                                      new Reward(RewardType.GOLD, 4000),//4
                                                                      new Reward(RewardType.GOLD, 5000),//5
                                                                      new Reward(RewardType.RUBIES, 5),//6
                                                                      new Reward(RewardType.RUBIES, 10)//7
                                                                  }, 7)
                },
                {
                    BonusKind.RegistrationBonus,
                    new OneTimeBonus("registrationBonus", new Reward(RewardType.RUBIES, 10)) 
                }
            };
        }

        public static Bonus GetBonus(BonusKind bonusKind)
        {
            return bonuses[bonusKind];
        }

        public static void GrantChainedBonusIfAvailable(IntegrationService integrationService)
        {
            BonusHistoryHolder bonusHistory = GetBonusHistory();
            // Order matters here. IsBonusAvailable may already write history, Process then reads
            // chainedUse to pick the day's reward, and UpdateBonusData afterwards advances or
            // resets the streak and saves it.
            if (!IsBonusAvailable(BonusKind.ChainedBonus, bonusHistory))
            {
                return;
            }
            Bonus bonus = GetBonus(BonusKind.ChainedBonus);
            bonus.Process(integrationService, bonusHistory);
            UpdateBonusData(bonus, bonusHistory);
            // Replaces any pending local notification with a single reminder one day from now.
            Notifications.RemoveAllLocalNotifications();
            Notifications.ScheduleLocalNotification(
                DateTime.UtcNow.AddDays(1),
                Localization.Get("DailyBonusBody"),
                Localization.Get("DailyBonusTitle"));
        }

        public static void GrantRegistrationBonusIfAvailable(IntegrationService integrationService)
        {
            BonusHistoryHolder bonusHistoryHolder = GetBonusHistory();
            BonusHistory bonusHistory = bonusHistoryHolder.GetHistory("registrationBonus");
            // Returns early only when a stored history has a real lastUsed. UpdateBonusData sets
            // lastUsed to now for one-time bonuses, so after one grant later calls stop here.
            if (bonusHistory != null && !bonusHistory.lastUsed.Equals(DateTime.MinValue))
            {
                return;
            }
            Debug.Log("Granting registration bonus");
            Bonus bonus = GetBonus(BonusKind.RegistrationBonus);
            bonus.Process(integrationService, bonusHistoryHolder);
            UpdateBonusData(bonus, bonusHistoryHolder);
        }
    
        public static bool IsBonusAvailable(BonusKind bonusKind, BonusHistoryHolder historyHolder)
        {
            Bonus bonus = GetBonus(bonusKind);
            if (bonus == null)
            {
                return false;
            }
            BonusHistory bonusHistory = historyHolder.GetHistory(bonus.bonusId);
            switch (bonus.bonusType)
            {
                case BonusType.PER_DAY_CHAINED:
                {
                    if (bonusHistory == null)
                    {
                        UpdateBonusData(bonus, historyHolder);
                        return true;
                    }
                    // Both values are whole days counted from the same epoch expression: elapsed
                    // milliseconds divided by 86400000, the milliseconds in a day. A last use on
                    // day 19000 and a now of day 19001 give a gap of 1.
                    int lastUsed = (int) ((bonusHistory.lastUsed - new DateTime(1970, 1, 1).ToUniversalTime()).TotalMilliseconds / 86400000);
                    int now = (int) ((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0).ToUniversalTime()).TotalMilliseconds / 86400000);

                    // The last use falls on the same day count, so no second grant today.
                    if (lastUsed == now)
                    {
                         return false;
                    }
                    Debug.Log("used:" + lastUsed + " now:" + now);
                    // A gap of two or more days breaks the streak, and UpdateBonusData sets
                    // chainedUse to 0 so Process starts from the first reward.
                    if (now - lastUsed > 1) 
                    {
                        UpdateBonusData(bonus, historyHolder);
                        return true;
                    }
                    else
                    {
                        // Exactly one day later. Both branches report the bonus as available, and
                        // only a chainedUse above days triggers an update before Process reads it.
                        if (bonusHistory.chainedUse <= ((ChainedBonus)bonus).days)
                        {
                            return true;
                        }
                        else
                        {
                            UpdateBonusData(bonus, historyHolder);
                            return true;
                        }
                    }
                }
                case BonusType.ONE_TIME:
                {
                   // A bonus with no history gets one with oneTimeAllowed false, saved at once, so
                   // this check reports it unavailable.
                   if (bonusHistory == null)
                   {
                       bonusHistory = new BonusHistory
                                      {
                                          oneTimeAllowed = false
                                      };
                       historyHolder.AddHistory(bonus.bonusId, bonusHistory);
                       SetHistoryInPrefs(historyHolder);
                   }
                   return bonusHistory.oneTimeAllowed;
                }
            }
            return false;
        }

        /// <summary>
        /// Advances the streak or one-time state for the bonus, then writes the whole holder back
        /// to PlayerPrefs.
        /// </summary>
        private static void UpdateBonusData(Bonus bonus, BonusHistoryHolder historyHolder)
        {
            BonusHistory bonusHistory = historyHolder.GetHistory(bonus.bonusId);
            switch (bonus.bonusType)
            {
                case BonusType.PER_DAY_CHAINED:
                {
                    if (bonusHistory == null)
                    {
                        // A first record starts from the current time and a count of 0.
                        bonusHistory = new BonusHistory(DateTime.UtcNow, 0);
                    }
                    else
                    {
                        int lastDayUsed = (int)((bonusHistory.lastUsed - new DateTime(1970,1,1).ToUniversalTime()).TotalMilliseconds / 86400000);
                        int today = (int)((DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0).ToUniversalTime()).TotalMilliseconds / 86400000);
                        Debug.Log("Days:" + (today - lastDayUsed));
                        // Next day: the count grows by one and wraps from days back to 1. With
                        // days 7, a count of 7 becomes 1 and a count of 3 becomes 4.
                        if (today - lastDayUsed == 1)
                        {
                            bonusHistory.lastUsed = DateTime.UtcNow;
                            if (bonusHistory.chainedUse == ((ChainedBonus) bonus).days)
                            {
                                bonusHistory.chainedUse = 1;
                            }
                            else
                            {
                                bonusHistory.chainedUse++;
                            }
                        }
                        else if (today - lastDayUsed > 1)
                        {
                            // A missed day restarts the streak from now with a count of 0.
                            bonusHistory.lastUsed = DateTime.UtcNow;
                            bonusHistory.chainedUse = 0;
                        }
                        else if (today == lastDayUsed)
                        {
                            // Same day, as when IsBonusAvailable has just created the record: only
                            // the count moves and lastUsed stays.
                            bonusHistory.chainedUse++;
                        }
                        else
                        {
                            // Reached only when lastUsed lies after today. A full count is marked
                            // -1, and a -1 record is replaced by a new one with count 1.
                            if (bonusHistory.chainedUse  == ((ChainedBonus) bonus).days)
                            {
                                bonusHistory.chainedUse = -1;
                            }
                            else if (bonusHistory.chainedUse == -1)
                            {
                                bonusHistory = new BonusHistory(DateTime.UtcNow, 1);
                            }
                        }
                    }
                }
                break;
                case BonusType.ONE_TIME:
                {
                    // Records the grant time so GrantRegistrationBonusIfAvailable treats the bonus
                    // as used on later calls.
                    bonusHistory = new BonusHistory(DateTime.UtcNow, 1);
                    bonusHistory.oneTimeAllowed = false; 
                    bonusHistory.lastUsed = DateTime.UtcNow;
                }
                break;
            }
            historyHolder.AddHistory(bonus.bonusId, bonusHistory);
            SetHistoryInPrefs(historyHolder);
        }

        /// <summary>
        /// Uses the day-less reward, which suits VIP and one-time bonuses; a chained bonus returns
        /// null here, so this throws.
        /// </summary>
        public static BonusResponse GetAsBonusResponse(Bonus bonus)
        {
            Reward reward = bonus.GetReward();
            if (reward == null)
            {
                throw new NotImplementedException("Bonus" + bonus.bonusId + " cannot be converted to BonusResponse");
            }
            return new BonusResponse(bonus, reward);
        }

        /// <summary>
        /// Day-indexed form used by ChainedBonus.Process. A VIP bonus returns null here and a
        /// one-time bonus throws on its own.
        /// </summary>
        public static BonusResponse GetAsBonusResponse(Bonus bonus, int day)
        {
            Reward reward = bonus.GetReward(day);
            if (reward == null)
            {
                throw new NotImplementedException("Bonus" + bonus.bonusId + " cannot be converted to BonusResponse");
            }
            return new BonusResponse(bonus, reward, day);
        }

        /// <summary>
        /// Stores the serialized holder under the key that GetBonusHistory reads.
        /// </summary>
        public static void SetHistoryInPrefs(BonusHistoryHolder historyHolder)
        {
            PlayerPrefs.SetString("bonusHistory", historyHolder.Serialize());
        }   

        public static BonusHistoryHolder GetBonusHistory()
        {
            // GetString returns an empty string when the key is missing, so on first launch
            // Deserialize gives null and an empty holder is used.
            return BonusHistoryHolder.Deserialize(PlayerPrefs.GetString("bonusHistory")) ?? new BonusHistoryHolder();
        }

    }
