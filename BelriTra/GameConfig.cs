/*
 * Holds game tuning values read from a JSON configuration: XP and bet rates, bet ladders per
 * payline count, player level tables, weighted bonus tables, lobby assets, local notifications and
 * piggy bank settings. FromNode replaces these values from a parsed document. A missing or
 * non-object root falls back to ResetToDefaults. Bonus amounts are drawn from a random generator
 * seeded from the current UTC date, and Initialize adds a user id to that seed. The class also
 * implements IPiggyBankConfig itself and returns itself from PiggyBank.
 */
using System;
using System.Collections.Generic;

using PrineFen.Foundation;
using PrineFen.Foundation.Serialization;

namespace BelriTra
{
    internal class GameConfig : IGameConfig, IGameConfigParams, IGameConfigHelpers, IJsonSerializable, IPiggyBankConfig
    {
        private float _xpPerBet         = 1.0f;
        private float _defaultBetPercent = 0.0375f;
        private float _piggyPerBet      = 0.2f;

        /// <summary>
        /// Piggy bank defaults. ReadPiggyBank overwrites them only with attributes present in an
        /// enabled piggyBank node.
        /// </summary>
        private ulong _piggySpins       = 100ul;
        private long  _piggyMax         = 1000000;
        private long  _piggyDefault     = 45000;
        private long  _piggyCreditsPerDollar = 9000;
        private string _piggyProductName = string.Empty;

        private string _privacyPolicyUrl;
        private string _termsOfServiceUrl;
        private string _reportProblemUrl;

        private string[] _lobbyAssets;

        private Random       _rng;

        private BonusCreditsData[]  _dailyBonusTable;
        private BonusCreditsData[]  _hourlyBonusTable;
        private UserLevelInfo[]     _userLevelsTable;

        /// <summary>
        /// Bet ladders keyed by number of paylines.
        /// </summary>
        private Dictionary<int, long[]> _bets = new Dictionary<int, long[]>();
        private NotificationCollection  _localNotifications = new NotificationCollection();

        public GameConfig()
        {
            ResetToDefaults();
        }

        public void Initialize(int userId)
        {
            // Seeding with the current UTC date plus the user id gives the same sequence of bonus
            // rolls for one user within one day.
            _rng = new Random(GetInitTicks(userId));
        }

        public string[] LobbyAssets
        {
            get { return _lobbyAssets; }
        }

        public INotificationCollection LocalNotifications
        {
            get { return _localNotifications; }
        }

        /// <summary>
        /// Only Daily and Hourly have tables; any other type yields 0.
        /// </summary>
        public int GetBonusCredits(BonusCreditsTypeId bonusType)
        {
            if (bonusType == BonusCreditsTypeId.Daily)
            {
                return GetBonusCredits(_dailyBonusTable);
            }
            if (bonusType == BonusCreditsTypeId.Hourly)
            {
                return GetBonusCredits(_hourlyBonusTable);
            }
            return 0;
        }

        public int GetCreditsForLevel(int level)
        {
            // Levels past the end of the table reuse the last entry. A negative level, or a
            // missing or empty table, gives 0.
            if (_userLevelsTable != null && _userLevelsTable.Length > 0 && level >= 0)
            {
                if (level < _userLevelsTable.Length)
                {
                    return _userLevelsTable[level].Credits;
                }
                return _userLevelsTable[_userLevelsTable.Length - 1].Credits;
            }
            return 0;
        }

        public int GetXpForLevel(int level)
        {
            if (_userLevelsTable != null && _userLevelsTable.Length > 0 && level >= 0)
            {
                if (level < _userLevelsTable.Length)
                {
                    return _userLevelsTable[level].Xp;
                }
                return _userLevelsTable[_userLevelsTable.Length - 1].Xp;
            }
            return 0;
        }

        /// <summary>
        /// The fractional part is dropped: a bet of 150 at 1.5 XP per bet gives 225, and at 0.7 it
        /// gives 105.
        /// </summary>
        public int GetXpForBet(long bet)
        {
            return (int)(bet * _xpPerBet);
        }

        public void ResetToDefaults()
        {
            // The generator is reseeded without a user id.
            _rng = new Random(GetInitTicks(0));

            _xpPerBet           = 1.0f;
            _defaultBetPercent  = 0.0375f;
            _dailyBonusTable    = null;
            _hourlyBonusTable   = null;
            _userLevelsTable    = null;
            _lobbyAssets        = null;

            _localNotifications.Clear();
            // ReadBets(null) installs the built-in bet ladders. ReadPiggyBank(null) changes
            // nothing, because it only acts on an object node, so the piggy bank values keep their
            // current state.
            ReadBets(null);
            ReadPiggyBank(null);
        }

        public string PrivacyPolicyUrl
        {
            get { return _privacyPolicyUrl; }
        }

        public string TermsOfServiceUrl
        {
            get { return _termsOfServiceUrl; }
        }

        public string ReportProblemUrl
        {
            get { return _reportProblemUrl; }
        }

        public float XpPerBet
        {
            get { return _xpPerBet; }
            set { _xpPerBet = value; }
        }

        public float DefaultBetPercent
        {
            get { return _defaultBetPercent; }
            set { _defaultBetPercent = value; }
        }

        public long[] GetBets(int numberOfPaylines)
        {
            long[] result;
            if (_bets.TryGetValue(numberOfPaylines, out result))
            {
                return result;
            }
            return null;
        }

        public IPiggyBankConfig PiggyBank
        {
            get { return this; }
        }

        public bool Enabled
        {
            // The piggy bank counts as enabled exactly when a product id is set.
            get { return !string.IsNullOrEmpty(_piggyProductName); }
        }

        public long DefaultBalance
        {
            get { return _piggyDefault; }
        }

        public long MaxBalance
        {
            // A stored maximum of 0 means no limit. ReadPiggyBank clamps negative values to 0.
            get { return _piggyMax > 0 ? _piggyMax : long.MaxValue; }
        }

        public ulong NumberOfSpins
        {
            get { return _piggySpins; }
        }

        public string ProductId
        {
            get { return _piggyProductName; }
        }

        public long GetCreditsForBet(long bet)
        {
            // Truncates toward zero: a bet of 1000 at 0.2 gives 200 credits.
            return (long)(bet * _piggyPerBet);
        }

        public decimal GetBreakPrice(long credits)
        {
            // The price starts at 0.99 and adds one for each whole dollar's worth of credits
            // beyond the first. Example: 45000 credits at 9000 per dollar is 5 dollars, giving
            // 4.99. Anything under 18000 credits stays at 0.99. A rate of 0 or less keeps the
            // price at 0.99.
            decimal result = 0.99m;
            if (_piggyCreditsPerDollar > 0)
            {
                long dollars = credits / _piggyCreditsPerDollar;
                if (dollars > 1)
                {
                    result += (dollars - 1);
                }
            }
            return result;
        }

        public override string ToString()
        {
            return base.ToString();
        }

        /// <summary>
        /// Weighted draw. Each limit is the running total of the weights; a roll in [0, total)
        /// selects the first entry whose limit exceeds it. Example: weights 1 and 3 give limits 1
        /// and 4, so a roll of 0 picks the first entry and rolls 1 to 3 pick the second. Entries
        /// with weight 0 are never picked. If all weights are 0, Next(0) returns 0, no limit
        /// exceeds it, and the result is 0.
        /// </summary>
        private int GetBonusCredits(BonusCreditsData[] table)
        {
            if (table != null && table.Length > 0)
            {
                int rollMax = 0;
                int[] limits = new int[table.Length];
                for (int i = 0; i < table.Length; i++)
                {
                    rollMax  += table[i].Weight;
                    limits[i] = rollMax;
                }
                int roll = _rng.Next(rollMax);
                for (int i = 0; i < limits.Length; i++)
                {
                    if (roll < limits[i])
                    {
                        return table[i].Credits;
                    }
                }
            }
            return 0;
        }

        private int GetInitTicks(int userId)
        {
            DateTime now = DateTime.UtcNow;
            // The date is taken from UTC now with the time of day dropped, so the value changes
            // only once a day.
            DateTime date = new DateTime(now.Year, now.Month, now.Day);
            // The cast to int keeps only the low 32 bits of the tick count, and the user id is
            // then added to them.
            return (int)date.Ticks + userId;
        }

        public void ReadPiggyBank(IDataNode node)
        {
            if (node != null && node.IsClass)
            {
                // When the node omits "enabled", the default is whether a product id is already
                // set. Each attribute falls back to its current value, so a partial node only
                // changes the fields it names.
                if (node.Attributes.GetBoolean("enabled", !string.IsNullOrEmpty(_piggyProductName)))
                {
                    _piggyMax               = node.Attributes.GetInt64("maxCredits", _piggyMax);
                    _piggyDefault           = node.Attributes.GetInt64("defaultCredits", _piggyDefault);
                    _piggyCreditsPerDollar  = node.Attributes.GetInt64("creditsPerDollar", _piggyCreditsPerDollar);
                    _piggySpins             = node.Attributes.GetUInt64("spinsForPopup", _piggySpins);
                    _piggyPerBet            = node.Attributes.GetSingle("creditsPerBet", _piggyPerBet);
                    _piggyProductName       = node.Attributes.GetString("productId", _piggyProductName);

                    if (_piggyMax < 0)
                    {
                        _piggyMax     = 0;
                    }
                    if (_piggyDefault < 0)
                    {
                        _piggyDefault = 0;
                    }
                }
                else
                {
                    // An explicitly disabled node clears the product id, which turns Enabled off
                    // while the other piggy values keep their current state.
                    _piggyProductName = string.Empty;
                }
            }
        }

        public void FromJson(string jsonData)
        {
            IDataNode root = Json.DeserializeNode(jsonData);
            FromNode(root);
        }

        public void FromNode(IDataNode node)
        {
            // Scalar attributes missing from the node revert to their built-in defaults, and the
            // URLs revert to null. The tables are replaced, and a missing table becomes null.
            if (node != null && node.IsClass)
            {
                _xpPerBet           = node.Attributes.GetSingle("xpPerBet", 1.0f);
                _defaultBetPercent  = node.Attributes.GetSingle("defaultBetPercent", 0.0375f);
                _privacyPolicyUrl   = node.Attributes.GetString("privacyPolicyUrl", null);
                _termsOfServiceUrl  = node.Attributes.GetString("termsOfServiceUrl", null);
                _reportProblemUrl   = node.Attributes.GetString("reportProblemUrl", null);

                _userLevelsTable    = ReadPlayerLevels(node["playerLevels"]);
                _dailyBonusTable    = ReadBonusTable(node["dailyBonusTable"]);
                _hourlyBonusTable   = ReadBonusTable(node["hourlyBonusTable"]);
                _lobbyAssets        = node.Attributes.GetStringArray("lobbyAssets", null);

                // The notification collection stores the parsed array; a missing list becomes an
                // empty array.
                _localNotifications.SetData(ReadLocalNotifications(node["notifications"]));

                ReadBets(node["bets"]);
                ReadPiggyBank(node["piggyBank"]);
            }
            else
            {
                ResetToDefaults();
            }
        }

        private void ReadBets(IDataNode node)
        {
            _bets.Clear();
            if (node != null)
            {
                // Children with no positive "numberOfPaylines" are skipped. When a payline count
                // repeats, the first child wins.
                for (int i = 0; i < node.ChildNodesCount; i++)
                {
                    IDataNode child = node[i];
                    int numberOfPaylines = child.Attributes.GetInt32("numberOfPaylines", 0);
                    if (numberOfPaylines > 0 && !_bets.ContainsKey(numberOfPaylines))
                    {
                        _bets.Add(numberOfPaylines, child.Attributes.GetInt64Array("betValues", 0L));
                    }
                }
            }
            else
            {
                // Built-in ladders for 1, 5, 9 and 20 paylines, used only when no bets node is
                // given.
                _bets.Add(1, new long[]{  100,  200,  500, 1000, 2000, 5000, 10000,  20000,  50000,  100000,  200000,  500000, 1000000, 2000000});
                _bets.Add(5, new long[]{  100,  200,  500, 1000, 2000, 5000, 10000,  20000,  50000,  100000,  200000,  500000, 1000000, 2000000});
                _bets.Add(9, new long[]{  180,  360,  900, 1800, 3600, 9000, 18000,  36000,  90000,  180000,  360000,  900000, 1800000});
                _bets.Add(20, new long[]{ 100,  200,  500, 1000, 2000, 5000, 10000,  20000,  50000,  100000,  200000,  500000, 1000000, 2000000});
            }
        }

        private INotificationInfo[] ReadLocalNotifications(IDataNode node)
        {
            if (node != null)
            {
                INotificationInfo[] notifications = new INotificationInfo[node.ChildNodesCount];
                for (int i = 0; i < notifications.Length; ++i)
                {
                    NotificationInfo notificationInfo = new NotificationInfo();
                    IDataNodeAttributes attributes    = node[i].Attributes;
                    notificationInfo.Id = attributes.GetInt32("id", 0);
                    notificationInfo.Title = attributes.GetString("title", string.Empty);
                    notificationInfo.Text = attributes.GetString("text", string.Empty);
                    // "delay" is read as whole seconds.
                    notificationInfo.Delay = TimeSpan.FromSeconds(attributes.GetInt32("delay", 0));
                    // "payload" takes precedence; without it, the "reward" attribute supplies the
                    // payload.
                    if (attributes.Contains("payload"))
                    {
                        notificationInfo.Payload = attributes.GetString("payload", string.Empty);
                    }
                    else
                    {
                        notificationInfo.Payload = attributes.GetString("reward", string.Empty);
                    }
                    notifications[i] = notificationInfo;
                }
                return notifications;
            }
            return new INotificationInfo[0];
        }

        private UserLevelInfo[] ReadPlayerLevels(IDataNode node)
        {
            if (node != null)
            {
                // The array is one longer than the child list: child i-1 fills index i, so table
                // indices match player level numbers and index 0 receives no child.
                UserLevelInfo[] userLevels = new UserLevelInfo[node.ChildNodesCount + 1];
                for (int i = 1; i < userLevels.Length; ++i)
                {
                    IDataNodeAttributes attributes = node[i - 1].Attributes;

                    int xp      = attributes.GetInt32("xp", 0);
                    int credits = attributes.GetInt32("creditsReward", 0);
                    userLevels[i] = new UserLevelInfo() { Xp = xp, Credits = credits };
                }
                return userLevels;
            }
            return null;
        }

        private BonusCreditsData[] ReadBonusTable(IDataNode node)
        {
            if (node != null)
            {
                BonusCreditsData[] bonusTable = new BonusCreditsData[node.ChildNodesCount];
                for (int i = 0; i < bonusTable.Length; ++i)
                {
                    IDataNodeAttributes attributes = node[i].Attributes;

                    int credits = attributes.GetInt32("credits", 0);
                    int weight  = attributes.GetInt32("weight", 0);
                    bonusTable[i] = new BonusCreditsData() { Credits = credits, Weight = weight };
                }
                return bonusTable;
            }
            return null;
        }
    }
}
