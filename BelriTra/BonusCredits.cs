/*
 * Tracks one timed bonus, either hourly or daily, from the time it was last collected. It decides
 * whether the bonus can be collected, how long remains, and, for the daily bonus, a streak
 * multiplier. The collection time and the multiplier are persisted through user settings under
 * keys derived from the bonus type, and they are read back in the constructor. The credit amount
 * is drawn once from the game config and cached until Collect pays it out and raises Collected.
 */
using System;
using System.Globalization;

using PrineFen.Foundation;

namespace BelriTra
{
    internal class BonusCredits : IBonusCredits
    {
        /// <summary>
        /// Upper cap on the daily streak multiplier.
        /// </summary>
        private const int _maxDailyBonusMultiplier = 6;

        private readonly string         _multiplierValueName;
        private readonly string         _timestampValueName;
        private readonly IGameConfig    _config;
        private readonly IUserSettings  _userSettings;
        private readonly TimeSpan       _interval;
        private readonly BonusCreditsTypeId _type;

        private EventHandler<BonusCreditsEventArgs> _creditsCollected;

        private DateTime    _collectTimestamp;
        private long        _credits;
        private int         _multiplier;

        internal BonusCredits(IGameConfig config, IUserSettings userSettings, BonusCreditsTypeId bonusType)
        {
            // Key names are built from the enum name, for example "GameInfo.DailyBonusMultiplier"
            // for Daily.
            _multiplierValueName = "GameInfo." + bonusType.ToString() + "BonusMultiplier";
            _timestampValueName  = "GameInfo." + bonusType.ToString() + "BonusTimestamp";

            _config        = config;
            _userSettings  = userSettings;
            _type          = bonusType;
            // The hourly bonus uses a 1-hour interval; every other type uses 24 hours.
            _interval      = bonusType == BonusCreditsTypeId.Hourly ? new TimeSpan(1, 0, 0) : new TimeSpan(24, 0, 0);
            InitTimestamp();
        }

        // timeLeft - time to wait in seconds
        public void Initialize(long timeLeft, int multiplier = 1)
        {
            // timeLeft is clamped to the range from 0 to the interval in seconds. The timestamp is
            // then placed so that the interval minus the elapsed time equals timeLeft. Example:
            // hourly with timeLeft 600 gives a timestamp 50 minutes ago, so the bonus becomes
            // available in 10 minutes.
            if (timeLeft < 0L)
            {
                timeLeft = 0L;
            }
            else if (timeLeft > _interval.TotalSeconds)
            {
                timeLeft = (long)_interval.TotalSeconds;
            }
            _collectTimestamp = DateTime.UtcNow - (_interval - TimeSpan.FromSeconds(timeLeft));
            _multiplier = multiplier;
        }

        public event EventHandler<BonusCreditsEventArgs> Collected
        {
            add     { _creditsCollected += value; }
            remove  { _creditsCollected -= value; }
        }

        public bool IsAvailable
        {
            // The bonus becomes available one full interval after the stored collection time.
            get { return DateTime.UtcNow > _collectTimestamp.Add(_interval); }
        }

        public TimeSpan TimeToWait
        {
            get
            {
                // If the stored time lies in the future, for example because the device clock
                // moved back, it is pulled back by whole intervals until it is not. This getter
                // therefore changes state.
                while (_collectTimestamp > DateTime.UtcNow)
                {
                    _collectTimestamp -= _interval;
                }

                TimeSpan result = DateTime.UtcNow - _collectTimestamp;
                if (result < _interval)
                {
                    // Returns the remainder of the interval, or zero once the interval has fully
                    // elapsed.
                    return _interval - result;
                }
                return default(TimeSpan);
            }
        }

        public BonusCreditsTypeId Type
        {
            get { return _type; }
        }

        public int BonusMultiplier
        {
            // Returns 0 while the bonus is not yet due. A daily bonus collected within the second
            // interval after the timestamp continues the streak: the stored multiplier is raised
            // by one, capped at 6, so a stored 3 reads as 4. Any later collection, and every
            // hourly bonus, reads as 1.
            get
            {
                DateTime now = DateTime.UtcNow;
                DateTime collectDate = _collectTimestamp.Add(_interval);

                if (now > collectDate)
                {
                    if (_type == BonusCreditsTypeId.Daily)
                    {
                        DateTime extDate = collectDate.Add(_interval);
                        if (now < extDate)
                        {
                            return _multiplier < _maxDailyBonusMultiplier ? _multiplier + 1 : _maxDailyBonusMultiplier;
                        }
                    }
                    return 1;
                }
                return 0;
            }
        }

        public long GetCredits()
        {
            // The config is only rolled when the cache is empty. Repeated calls before Collect
            // therefore show the same base amount. A base of 0 triggers a fresh roll on every
            // call.
            if (_credits == 0)
            {
                _credits = _config.GetBonusCredits(_type);
            }
            // The amount returned is the cached base multiplied by the current BonusMultiplier, so
            // it is 0 while the bonus is not available.
            return _credits * BonusMultiplier;
        }

        public long Collect()
        {
            DateTime now = DateTime.UtcNow;
            if (now > _collectTimestamp.Add(_interval))
            {
                long bonusCredits = GetCredits();
                if (_type == BonusCreditsTypeId.Daily)
                {
                    // The multiplier change here mirrors BonusMultiplier: a collection inside the
                    // second interval grows the streak up to the cap, and a later one resets it to
                    // 1.
                    if (now < _collectTimestamp.Add(_interval + _interval))
                    {
                        if (_multiplier < _maxDailyBonusMultiplier)
                        {
                            ++_multiplier;
                        }
                    }
                    else
                    {
                        _multiplier = 1;
                    }
                    _userSettings.SetValue(_multiplierValueName, _multiplier);
                    // A daily collection is stamped at UTC midnight of the current day, so the
                    // next daily bonus opens at the following UTC midnight whatever the hour of
                    // collection.
                    _collectTimestamp = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0, DateTimeKind.Utc);
                }
                else
                {
                    // An hourly collection is stamped at the current time with sub-second ticks
                    // dropped.
                    _collectTimestamp = new DateTime(now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second, DateTimeKind.Utc);
                }
                // Clearing the cache makes the next GetCredits roll a new amount from the config.
                _credits = 0;
                // The timestamp is saved as an invariant-culture tick count, the same format
                // InitTimestamp parses.
                _userSettings.SetValue(_timestampValueName, _collectTimestamp.Ticks.ToString(NumberFormatInfo.InvariantInfo));
                if (_creditsCollected != null)
                {
                    _creditsCollected(this, new BonusCreditsEventArgs { BonusType = _type, BonusCredits = bonusCredits });
                }
                return bonusCredits;
            }
            return 0L;
        }

        public void Reset()
        {
            // Tick 0 lies far in the past, so after a reset the bonus is available at once and
            // BonusMultiplier reads 1.
            _collectTimestamp = new DateTime(0L, DateTimeKind.Utc);
            _multiplier = 1;
        }

        private void InitTimestamp()
        {
            string timestampString;
            if (_userSettings.GetValue(_timestampValueName, out timestampString))
            {
                long timestamp;
                if (long.TryParse(timestampString, NumberStyles.Integer, NumberFormatInfo.InvariantInfo, out timestamp))
                {
                    _collectTimestamp = new DateTime(timestamp, DateTimeKind.Utc);
                    // A saved timestamp without a saved multiplier starts the streak at 1.
                    if (!_userSettings.GetValue(_multiplierValueName, out _multiplier))
                    {
                        _multiplier = 1;
                    }
                }
                else
                {
                    Reset();
                }
            }
            else
            {
                Reset();
            }
        }
    }
}
