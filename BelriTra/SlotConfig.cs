/*
 * Holds one slot game's configuration (reels, symbols, paylines, paytable, bonus wheel, bets,
 * scripted spins, texts and display timings) and fills it either from built-in defaults or from a
 * JSON data tree. The params constructor calls ResetToDefaults. The string constructor runs
 * FromJson, which parses the text and hands the tree to FromNode. FromNode calls the Read* helpers
 * in an order where later readers depend on earlier state: symbols before reel strips, which look
 * symbols up by name; reels before paylines and scripted outcomes; paylines before the default bet
 * list. Query methods such as GetDefaultBetIndex, GetSymbols and GetWinRollupInfo only read the
 * stored state.
 */
using System;
using System.Collections.Generic;
using BelriTra;
using PrineFen.Foundation;
using PrineFen.Foundation.Serialization;

namespace BelriTra
{
    /// <summary>
    /// One instance serves several interfaces at once, so game rules, field layout, visual timings
    /// and JSON loading all read and write the same fields.
    /// </summary>
    internal class SlotConfig : ISlotConfig, ISlotField, ISlotVisualConfig, IJsonSerializable
    {
        /// <summary>
        /// Used by ResetToDefaults; FromNode instead falls back to an empty string when the JSON
        /// has no name.
        /// </summary>
        public const string DefaultGameId = "[noname]";
        public const WildMultiplierModeId DefaultWildMultiplierMode = WildMultiplierModeId.Default;
        public const int DefaultNumberOfReels = 0;
        /// <summary>
        /// Rows per reel when neither the root nor a reel entry gives numberOfRows.
        /// </summary>
        public const int DefaultNumberOfRows = 3;
        public const int DefaultNumberOfPaylines = 9;
        /// <summary>
        /// Stop row for every reel whose entry lacks stopRow, unless the root supplies reelStopRow.
        /// </summary>
        public const int DefaultReelStopRow = 1;
        public const int DefaultRespinCount = 0;
        /// <summary>
        /// Loaded into MinAnticipationPayout when the JSON omits minAnticipationPayout.
        /// </summary>
        public const int DefaultAnticipationPayout = 100;
        /// <summary>
        /// Last fallback in GetDefaultBetIndex, used only when this config has no positive percent
        /// and there are no global params.
        /// </summary>
        public const float DefaultBetPercent = 0.0375f;

        /// <summary>
        /// Set only by the params constructor. ResetToDefaults and the bet fallback in FromNode
        /// call into it, so those paths need an instance built with params.
        /// </summary>
        private readonly IGameConfigParams _globalParams;
        private SlotPaytable _paytable = new SlotPaytable();
        private SlotPaylineCollection _paylines = new SlotPaylineCollection();
        private SlotSymbolCollection _symbols = new SlotSymbolCollection();
        /// <summary>
        /// Maps a zero-based spin index to one stop position per reel; filled by
        /// ReadScriptedOutcomes, which keeps only entries whose length matches the reel count.
        /// </summary>
        private Dictionary<ulong, int[]> _scriptedOutcomes = new Dictionary<ulong, int[]>();
        private string _name;
        private string _summary;
        /// <summary>
        /// Scanned in order by GetDefaultBetIndex, whose nearest-bet search gives the nearest value
        /// only when the amounts are ascending.
        /// </summary>
        private long[] _bets;
        private int _numberOfRows;
        private ISlotReel[] _reels;
        private ISlotBonusWheel _bonusWheel;
        /// <summary>
        /// Text keyed by id string, filled from the text node and queried by TryGetText with an
        /// enum member's name.
        /// </summary>
        private Dictionary<string, string> _text = new Dictionary<string, string>();
        /// <summary>
        /// Zero means unset, so GetDefaultBetIndex falls through to the global or built-in percent.
        /// </summary>
        private float _defaultBetPercent;
        private int _maxRespinCount;
        private int _minAnticipationPayout;

        public SlotConfig(IGameConfigParams globalParams)
        {
            _globalParams = globalParams;
            ResetToDefaults();
        }

        /// <summary>
        /// The visual configs are created first because ReadReelsParams and ReadWheelParams set
        /// properties on the existing objects rather than replacing them.
        /// </summary>
        public SlotConfig(string jsonData)
        {
            _reelsVisualConfig = new SlotReelVisualConfig();
            _bonusWheelVisualConfig = new SlotWheelVisualConfig();
            FromJson(jsonData);
        }

        public string Name { get { return _name; } }
        public string Summary { get { return _summary; } }
        /// <summary>
        /// More than one payline counts as multiline; zero or one does not.
        /// </summary>
        public bool IsMultiline { get { return _paylines.Count > 1; } }
        public long[] Bets { get { return _bets; } }
        public int MinAnticipationPayout { get { return _minAnticipationPayout; } }
        public int MaxRespinCount { get { return _maxRespinCount; } }

        public ISlotReel[] Reels { get { return _reels; } }
        public ISlotBonusWheel BonusWheel { get { return _bonusWheel; } }
        public ISlotSymbolCollection Symbols { get { return _symbols; } }
        public ISlotPaytable Paytable { get { return _paytable; } }
        /// <summary>
        /// Answers from the loaded data. BetLevels, Progressive and any unlisted id report false,
        /// BonusWheel needs both a wheel and a trigger of that type, and Nudges scans every symbol
        /// instance on every reel for a nudge tag.
        /// </summary>
        public bool IsFeaturePresent(SlotFeatureId featureId)
        {
            switch (featureId)
            {
                case SlotFeatureId.BetLevels:
                    break;
                case SlotFeatureId.BonusWheel:
                    if (_bonusWheel != null)
                    {
                        foreach (ISlotBonusTrigger trigger in _paytable.BonusTriggers)
                        {
                            if (trigger.BonusType == SlotBonusTypeId.BonusWheel)
                                return true;
                        }
                    }
                    break;
                case SlotFeatureId.FreeSpins:
                    foreach (ISlotBonusTrigger trigger in _paytable.BonusTriggers)
                    {
                        if (trigger.BonusType == SlotBonusTypeId.FreeSpins)
                            return true;
                    }
                    break;
                case SlotFeatureId.Nudges:
                    foreach (ISlotReel reel in _reels)
                    {
                        foreach (ISlotSymbolInstance symbol in reel)
                        {
                            if (symbol.Tag == SymbolTagId.NudgeUp || symbol.Tag == SymbolTagId.NudgeDown)
                                return true;
                        }
                    }
                    break;
                case SlotFeatureId.VariableWild:
                    // A reel counts once it has at least one variable multiplier entry, whatever
                    // the weights.
                    foreach (ISlotReel reel in _reels) {
                        if (reel.VariableMultipliers != null && reel.VariableMultipliers.Length > 0)
                            return true;
                    }
                    break;
                case SlotFeatureId.Respin:
                    foreach (ISlotBonusTrigger trigger in _paytable.BonusTriggers)
                    {
                        if (trigger.BonusType == SlotBonusTypeId.Respin)
                            return true;
                    }
                    break;
                case SlotFeatureId.Progressive:
                    break;
            }
            return false;
        }

        /// <summary>
        /// Picks the bet nearest to a percent of the balance. The percent is this config's own if
        /// positive, else the global params' value, else DefaultBetPercent. Example with bets {10,
        /// 20, 50, 100} and 0.0375: a balance of 1000 gives target 37 after truncation; 50 is the
        /// first bet above it, and 13 is not more than 17, so the result is index 2. A balance of
        /// 800 gives target 30, where 20 is closer, so index 1.
        /// </summary>
        public int GetDefaultBetIndex(long balance)
        {
            if (_bets.Length > 0)
            {
                long target = (long)((_defaultBetPercent > 0f ? _defaultBetPercent : (_globalParams != null ? _globalParams.DefaultBetPercent : DefaultBetPercent)) * balance);
                for (int i = 0; i < _bets.Length; i++)
                {
                    // Equal distances keep the higher bet, because the lower one wins only when
                    // strictly closer; a target below the first bet returns index 0.
                    if (_bets[i] > target)
                    {
                        return i > 0 && Math.Abs(_bets[i] - target) > Math.Abs(target - _bets[i - 1]) ? i - 1 : i;
                    }
                }
                // Every bet is at or below the target, so the largest index is returned; an empty
                // list returns -1 instead.
                return _bets.Length - 1;
            }
            return -1;
        }

        /// <summary>
        /// Returns the stored array itself for that zero-based spin index, or null when the spin
        /// has no script.
        /// </summary>
        public int[] GetScriptedOutcome(ulong spinIndex)
        {
            int[] outcome;
            return _scriptedOutcomes.TryGetValue(spinIndex, out outcome) ? outcome : null;
        }

        /// <summary>
        /// Restores every field to its built-in value and empties symbols, paylines and scripted
        /// outcomes. The bet list comes from the global params with 1 where FromNode passes the
        /// payline count, so this path needs the params constructor.
        /// </summary>
        public void ResetToDefaults()
        {
            _name = DefaultGameId;
            _bets = _globalParams.GetBets(1);
            _reels = new ISlotReel[0];
            _bonusWheel = null;
            _numberOfRows = DefaultNumberOfRows;
            _defaultBetPercent = 0f;
            _messageShowTime = DefaultMessageShowTime;
            _paylinesShowAllTime = DefaultPaylineShowAllTime;
            _paylinesShowSingleTime = DefaultPaylineShowSingleTime;
            _symbolsHighlightTime = DefaultSymbolHighlightTime;
            _symbolsBlackoutTime = DefaultSymbolBlackoutTime;
            _maxRespinCount = DefaultRespinCount;
            _minAnticipationPayout = DefaultAnticipationPayout;
            _variableWildTime = DefaultVariableWildAnimationTime;
            _mainColor = new byte[] { 0xff, 0xc6, 0x00 };
            _secondaryColor = new byte[] { 0x00, 0xc6, 0x00 };
            _winRollupTable = GetDefaultWinRollups();
            _reelsVisualConfig = new SlotReelVisualConfig();
            _bonusWheelVisualConfig = new SlotWheelVisualConfig();
            _scriptedOutcomes.Clear();
            GetDefaultSymbols();
            GetDefaultPaylines();
            GetDefaultPaytable();
        }

        public int NumberOfRows { get { return _numberOfRows; } }
        public int NumberOfReels { get { return _reels.Length; } }
        public int NumberOfPaylines { get { return _paylines.Count; } }
        public ISlotPaylineCollection Paylines { get { return _paylines; } }
        /// <summary>
        /// Flattens the outcome reel by reel: all rows of reel 0, then all rows of reel 1, each
        /// reel giving its own NumberOfRows. A count of zero, negative or above the reel count
        /// means all reels. Example: three reels of three rows with reelsCount 2 give six symbols,
        /// indices 0-2 from reel 0 and 3-5 from reel 1.
        /// </summary>
        public ISlotSymbolInstance[] GetSymbols(ISlotSpinOutcome outcome, int reelsCount)
        {
            if (outcome == null) throw new ArgumentNullException("outcome");
            if (reelsCount <= 0 || reelsCount > _reels.Length)
            {
                reelsCount = _reels.Length;
            }
            List<ISlotSymbolInstance> answer = new List<ISlotSymbolInstance>(reelsCount);
            for (int i = 0; i < reelsCount; i++)
            {
                ISlotReel reel = _reels[i];
                for (int j = 0; j < reel.NumberOfRows; j++)
                {
                    answer.Add(outcome.GetSymbol(i, j));
                }
            }
            return answer.ToArray();
        }

        public override string ToString()
        {
            // Doubled braces are literal, so a game named Test prints as {Test}.
            return string.Format("{{{0}}}", _name);
        }

        #region Default values

        /// <summary>
        /// Leaves no paylines, so NumberOfPaylines and IsMultiline report 0 and false until JSON is
        /// loaded.
        /// </summary>
        private void GetDefaultPaylines()
        {
            _paylines.Clear();
        }

        /// <summary>
        /// Has no body, so a reset leaves the paytable's current rules in place.
        /// </summary>
        private void GetDefaultPaytable()
        {
        }

        /// <summary>
        /// Frames are in ascending payout order because GetWinRollupInfo returns the first frame
        /// whose Payout is above the win; the int.MaxValue frame catches every larger win except
        /// int.MaxValue itself.
        /// </summary>
        private SlotWinRollupFrame[] GetDefaultWinRollups()
        {
            return new[] {
                new SlotWinRollupFrame { Payout = 1, Time = 0.5f, Level = 1},
                new SlotWinRollupFrame { Payout = 3, Time = 1f, Level = 1},
                new SlotWinRollupFrame { Payout = 5, Time = 2f, Level = 1},
                new SlotWinRollupFrame { Payout = 10, Time = 3f, Level = 2},
                new SlotWinRollupFrame { Payout = 30, Time = 5f, Level = 2},
                new SlotWinRollupFrame { Payout = 50, Time = 10f, Level = 3},
                new SlotWinRollupFrame { Payout = int.MaxValue, Time = 15f, Level = 4}
            };
        }

        private void GetDefaultSymbols()
        {
            _symbols.Clear();
        }

        #endregion Default values

        #region Json reader

        /// <summary>
        /// Parses the text into a data tree and loads it; if the parser yields null, FromNode
        /// resets to defaults.
        /// </summary>
        public void FromJson(string jsonData)
        {
            IDataNode node = Json.DeserializeNode(jsonData);
            FromNode(node);
        }

        /// <summary>
        /// Loads the whole config from a tree, and a null node resets everything instead. Missing
        /// attributes fall back to the Default constants, and each Read* step clears or replaces
        /// its own part, so data from an earlier load does not carry over.
        /// </summary>
        public void FromNode(IDataNode node)
        {
            if (node == null)
            {
                ResetToDefaults();
                return;
            }
            IDataNodeAttributes attr = node.Attributes;

            // An absent formatVersion means 0; above 0, ReadSymbols and ReadReelStrip read type
            // and tag only from their current attribute names.
            int format = attr.GetInt32("formatVersion", 0);

            // Text
            IDataNode textNode = node["text"];
            // Text entries are cleared on each load; within one load the first value read for an
            // id wins.
            _text.Clear();
            if (textNode != null)
            {
                foreach (IDataNode textChildNode in textNode)
                {
                    IDataNodeAttributes textAttrs = textChildNode.Attributes;
                    string textId = textAttrs.GetString("id", null);
                    string textVal = textAttrs.GetString("value", null);
                    if (!string.IsNullOrEmpty(textId) && !_text.ContainsKey(textId))
                        _text.Add(textId, textVal);
                }
            }

            // main params
            _name = attr.GetString("name", string.Empty);
            _summary = attr.GetString("summary", string.Empty);
            // Set before ReadReels, which uses it as each reel's row default.
            _numberOfRows = attr.GetInt32("numberOfRows", DefaultNumberOfRows);
            // Zero leaves the percent unset; see GetDefaultBetIndex.
            _defaultBetPercent = attr.GetSingle("defaultBetPercent", 0);
            _messageShowTime = attr.GetSingle("showMessageTime", DefaultMessageShowTime);
            _paylinesShowAllTime = attr.GetSingle("showAllPaylinesTime", DefaultPaylineShowAllTime);
            _paylinesShowSingleTime = attr.GetSingle("showSinglePaylineTime", DefaultPaylineShowSingleTime);
            _symbolsHighlightTime = attr.GetSingle("symbolsBlinkHighlightTime", DefaultSymbolHighlightTime);
            _symbolsBlackoutTime = attr.GetSingle("symbolsBlinkBlackoutTime", DefaultSymbolBlackoutTime);
            _maxRespinCount = attr.GetInt32("maxRespinCount", DefaultRespinCount);
            _minAnticipationPayout = attr.GetInt32("minAnticipationPayout", DefaultAnticipationPayout);
            _variableWildTime = attr.GetSingle("variableWildAnimationTime", DefaultVariableWildAnimationTime);
            // Set before ReadReels, where reels without their own color share this array.
            _mainColor = attr.GetByteArray("mainColor", 0);
            _secondaryColor = attr.GetByteArray("secondaryColor", 0);
            // Missing or empty colors get the same default bytes as ResetToDefaults.
            if (_mainColor == null || _mainColor.Length == 0) _mainColor = new byte[] { 0xff, 0xc6, 0x00 };
            if (_secondaryColor == null || _secondaryColor.Length == 0) _secondaryColor = new byte[] { 0x00, 0xc6, 0x00 };

            // Both receive the root node, so their attributes are read from the top level, not
            // from a child node.
            ReadReelsParams(node, format);
            ReadWheelParams(node, format);
            // Must come before ReadReels, because reel strips resolve symbol names against this
            // collection.
            ReadSymbols(node["symbols"], format);
            ReadReels(node["reels"], attr.GetInt32("reelStopRow", DefaultReelStopRow), format);
            ReadBonusWheel(node["bonusWheel"], format);
            // Runs after ReadReels, since each payline keeps a reference to the Reels array built
            // there.
            ReadPaylines(node["paylines"], format);
            ReadPaytable(node["paytable"], format);
            ReadWinRollups(node["winRollups"], format);
            // Runs after ReadReels because an outcome is kept only if its stop count equals the
            // reel count.
            ReadScriptedOutcomes(node["scriptedOutcomes"], format);

            // Bets come last: without an explicit list, the global params choose bets for the
            // payline count just read.
            if (attr.Contains("bets"))
            {
                _bets = attr.GetInt64Array("bets", 0);
            }
            else
            {
                _bets = _globalParams.GetBets(_paylines.Count);
            }
        }

        /// <summary>
        /// Maps root attributes onto the existing reel visual config, each defaulting to its
        /// SlotReelVisualConfig constant; a null node swaps in a fresh default object.
        /// </summary>
        private void ReadReelsParams(IDataNode node, int format)
        {
            if (node != null)
            {
                IDataNodeAttributes attrs = node.Attributes;
                // The visual config objects are updated in place, so they must already exist from
                // ResetToDefaults or the constructor. Here, the root node is passed in, so the attributes come from
                // the top level.
                _reelsVisualConfig.CompositionMode = (ReelCompositionModeId)attrs.GetEnum("reelCompositionMode", typeof(ReelCompositionModeId), ReelCompositionModeId.Default);
                _reelsVisualConfig.AccelerationTime = attrs.GetSingle("reelAccelerationTime", SlotReelVisualConfig.DefaultAccelerationTime);
                _reelsVisualConfig.StopTime = attrs.GetSingle("reelStopTime", SlotReelVisualConfig.DefaultStopTime);
                _reelsVisualConfig.SpinTime = attrs.GetSingle("reelSpinTime", SlotReelVisualConfig.DefaultSpinTime);
                _reelsVisualConfig.SpinSpeed = attrs.GetSingle("reelSpinSpeed", SlotReelVisualConfig.DefaultSpinSpeed);
                _reelsVisualConfig.StopBounceTime = attrs.GetSingle("reelStopBounceTime", SlotReelVisualConfig.DefaultStopBounceTime);
                _reelsVisualConfig.StopBounceSpeed = attrs.GetSingle("reelStopBounceSpeed", SlotReelVisualConfig.DefaultStopBounceSpeed);
                _reelsVisualConfig.StopBounceAmplitude = attrs.GetSingle("reelStopBounceAmplitude", SlotReelVisualConfig.DefaultStopBounceAmplitude);
                _reelsVisualConfig.AnticipationSpinTime = attrs.GetSingle("reelAnticipationSpinTime", SlotReelVisualConfig.DefaultAnticipationSpinTime);
                _reelsVisualConfig.AnticipationSpinSpeed = attrs.GetSingle("reelAnticipationSpinSpeed", SlotReelVisualConfig.DefaultAnticipationSpinSpeed);
                _reelsVisualConfig.NudgeTime = attrs.GetSingle("reelNudgeTime", SlotReelVisualConfig.DefaultNudgeTime);
            }
            else
            {
                _reelsVisualConfig = new SlotReelVisualConfig();
            }
        }

        /// <summary>
        /// Same pattern for the bonus wheel timings, read from the bonusWheel-prefixed root
        /// attributes.
        /// </summary>
        private void ReadWheelParams(IDataNode node, int format)
        {
            if (node != null)
            {
                IDataNodeAttributes attrs = node.Attributes;
                _bonusWheelVisualConfig.AccelerationTime = attrs.GetSingle("bonusWheelAccelerationTime", SlotWheelVisualConfig.DefaultAccelerationTime);
                _bonusWheelVisualConfig.StopTime = attrs.GetSingle("bonusWheelStopTime", SlotWheelVisualConfig.DefaultStopTime);
                _bonusWheelVisualConfig.SpinTime = attrs.GetSingle("bonusWheelSpinTime", SlotWheelVisualConfig.DefaultSpinTime);
                _bonusWheelVisualConfig.SpinSpeed = attrs.GetSingle("bonusWheelSpinSpeed", SlotWheelVisualConfig.DefaultSpinSpeed);
            }
            else
            {
                _bonusWheelVisualConfig = new SlotWheelVisualConfig();
            }
        }

        /// <summary>
        /// A bonusWheel node creates a wheel even without a stops child, giving an empty strip;
        /// without the node the wheel is null, and IsFeaturePresent then reports BonusWheel as
        /// absent.
        /// </summary>
        private void ReadBonusWheel(IDataNode node, int format)
        {
            if (node != null)
            {
                ISlotWheelSymbolInstance[] bonuses;
                ReadBonusWheelStrip(node["stops"], format, out bonuses);
                _bonusWheel = new SlotBonusWheel(bonuses);
            }
            else
            {
                _bonusWheel = null;
            }
        }

        /// <summary>
        /// Each stop's position in the list becomes its id. Payout defaults to 1, weight to 0, and
        /// weight2 to the weight just read, so a stop with weight 5 and no weight2 gets 5 for both.
        /// </summary>
        private void ReadBonusWheelStrip(IDataNode node, int format, out ISlotWheelSymbolInstance[] symbols)
        {
            if (node != null)
            {
                int count = node.ChildNodesCount;
                symbols = new ISlotWheelSymbolInstance[count];
                for (int j = 0; j < count; j++)
                {
                    IDataNodeAttributes attrs = node[j].Attributes;
                    SlotWheelSymbolInstance symbol = new SlotWheelSymbolInstance(j);
                    symbol.Payout = attrs.GetInt32("payout", 1);
                    symbol.Weight = attrs.GetInt32("weight", 0);
                    symbol.Weight2 = attrs.GetInt32("weight2", symbol.Weight);
                    symbols[j] = symbol;
                }
            }
            else
            {
                symbols = new ISlotWheelSymbolInstance[0];
            }
        }

        /// <summary>
        /// Builds one reel per child node. Rows, stop row and color fall back to the config rows,
        /// the root reelStopRow and the main color; a null child still gets an empty reel so reel
        /// indices stay aligned with the node list.
        /// </summary>
        private void ReadReels(IDataNode node, int defaultStopRow, int format)
        {
            if (node != null)
            {
                _reels = new ISlotReel[node.ChildNodesCount];
                for (int reelIndex = 0; reelIndex < _reels.Length; reelIndex++)
                {
                    IDataNode childNode = node[reelIndex];
                    if (childNode != null)
                    {
                        ISlotSymbolInstance[] strip;
                        ISlotVariableWildInfo[] multipliers;
                        int numberOfRows = childNode.Attributes.GetInt32("numberOfRows", _numberOfRows);
                        int stopRow = childNode.Attributes.GetInt32("stopRow", defaultStopRow);
                        byte[] color = childNode.Attributes.GetByteArray("color", 0);
                        // The reel then shares the same array object as _mainColor.
                        if (color == null || color.Length == 0) color = _mainColor;
                        ReadReelStrip(reelIndex, childNode["stops"], format, out strip);
                        ReadVariableMultipliers(reelIndex, childNode["variableMultipliers"], format, out multipliers);
                        _reels[reelIndex] = new SlotReel(reelIndex, numberOfRows, stopRow, strip, multipliers, color);
                    }
                    else
                    {
                        _reels[reelIndex] = new SlotReel(reelIndex, NumberOfRows, defaultStopRow, new ISlotSymbolInstance[0],
                            new ISlotVariableWildInfo[0], _mainColor);
                    }
                }
            }
            else
            {
                _reels = new ISlotReel[0];
            }
        }

        /// <summary>
        /// Resolves each stop's symbol by name in _symbols and reads its weights and tag; weight2
        /// defaults to the stop's weight.
        /// </summary>
        private void ReadReelStrip(int reelIndex, IDataNode node, int format, out ISlotSymbolInstance[] symbols)
        {
            if (node != null)
            {
                int count = node.ChildNodesCount;
                symbols = new ISlotSymbolInstance[count];
                for (int j = 0; j < count; j++)
                {
                    SymbolTagId tag = SymbolTagId.None;                    
                    IDataNodeAttributes attrs = node[j].Attributes;
                    string symbolName = attrs.GetString("symbol", string.Empty);
                    int weight = attrs.GetInt32("weight", 0);
                    int weight2 = attrs.GetInt32("weight2", weight);
                    // A version above 0, or an explicit tag attribute, uses the tag enum; older
                    // data may carry a nudge attribute instead, where only Up and Down map to tags
                    // and any other text leaves None.
                    if (format > 0 || attrs.Contains("tag"))
                    {
                        tag = (SymbolTagId)attrs.GetEnum("tag", typeof(SymbolTagId), SymbolTagId.None);
                    }
                    else
                    {
                        string nudge = attrs.GetString("nudge", null);
                        if (!string.IsNullOrEmpty(nudge))
                        {
                            if (nudge == "Up")
                                tag = SymbolTagId.NudgeUp;
                            else if (nudge == "Down")
                                tag = SymbolTagId.NudgeDown;
                        }
                    }
                    symbols[j] = new SlotSymbolInstance(_symbols.GetSymbol(symbolName), reelIndex, j, weight, weight2, tag);
                }
            }
            else
            {
                symbols = new ISlotSymbolInstance[0];
            }
        }

        /// <summary>
        /// Reads one reel's weighted multiplier choices; unlike strip stops, weight2 here defaults
        /// to 0 and not to weight. An absent node yields an empty array, which IsFeaturePresent
        /// treats as no variable wild.
        /// </summary>
        private void ReadVariableMultipliers(int reelIndex, IDataNode node, int format, out ISlotVariableWildInfo[] variableMultipliers)
        {
            if (node != null)
            {
                int count = node.ChildNodesCount;
                variableMultipliers = new ISlotVariableWildInfo[count];
                for (int j = 0; j < count; j++)
                {
                    IDataNodeAttributes attrs = node[j].Attributes;
                    SlotVariableWildInfo varWild = new SlotVariableWildInfo();
                    varWild.Multiplier = attrs.GetInt32("multiplier", 0);
                    varWild.Weight = attrs.GetInt32("weight", 0);
                    varWild.Weight2 = attrs.GetInt32("weight2", 0);
                    variableMultipliers[j] = varWild;
                }
            }
            else
            {
                variableMultipliers = new ISlotVariableWildInfo[0];
            }
        }

        /// <summary>
        /// Rebuilds the symbol collection. Entries without a name are skipped, and a missing node
        /// leaves the collection empty.
        /// </summary>
        private void ReadSymbols(IDataNode node, int format)
        {
            _symbols.Clear();
            if (node != null)
            {
                for (int j = 0; j < node.ChildNodesCount; j++)
                {
                    IDataNodeAttributes attrs = node[j].Attributes;
                    string symbolName = attrs.GetString("name", string.Empty);
                    if (!string.IsNullOrEmpty(symbolName))
                    {
                        string symbolFamily = attrs.GetString("family", string.Empty);
                        ISlotSymbol symbol = _symbols.Add(symbolName, symbolFamily);

                        // Legacy data stored the symbol type under tag, so that attribute is
                        // parsed as a type when the version is 0 and no type attribute exists.
                        if (format > 0 || attrs.Contains("type"))
                        {
                            symbol.Type = (SymbolTypeId)attrs.GetEnum("type", typeof(SymbolTypeId), SymbolTypeId.Default);
                        }
                        else
                        {
                            symbol.Type = (SymbolTypeId)attrs.GetEnum("tag", typeof(SymbolTypeId), SymbolTypeId.Default);
                        }
                        symbol.SubstituteList = attrs.GetStringArray("substituteList", null);
                        // Payout defaults to 1 and priority to 0.
                        symbol.Payout = attrs.GetInt32("payout", 1);
                        symbol.Priority = attrs.GetInt32("priority", 0);
                    }
                }
            }
        }

        /// <summary>
        /// Paylines take their id from their one-based position in the node list. Entries without
        /// shifts are skipped but still use up an id, so if the second entry lacks shifts the ids
        /// are 1 and 3.
        /// </summary>
        private void ReadPaylines(IDataNode node, int format)
        {
            _paylines.Clear();
            if (node != null)
            {
                for (int j = 0; j < node.ChildNodesCount; j++)
                {
                    IDataNode childNode = node[j];
                    int[] shifts = childNode.Attributes.GetInt32Array("shifts", 0);
                    if (shifts != null)
                        _paylines.Add(j + 1, shifts, Reels);
                }
            }
        }

        /// <summary>
        /// Clears the paytable, then fills line wins and bonus triggers, which share ReadPayrule
        /// for their common fields; a missing node leaves the paytable empty and skips WildMode.
        /// </summary>
        private void ReadPaytable(IDataNode node, int format)
        {
            _paytable.Clear();
            if (node == null)
                return;

            IDataNode linesNode;
            if ((linesNode = node["lineWins"]) != null)
            {
                for (int j = 0; j < linesNode.ChildNodesCount; j++)
                {
                    ISlotLineWin win = _paytable.LineWins.Add();
                    ReadPayrule(linesNode[j], win);
                }
            }

            IDataNode triggersNode;
            if ((triggersNode = node["bonusTriggers"]) != null)
            {
                for (int j = 0; j < triggersNode.ChildNodesCount; j++)
                {
                    IDataNodeAttributes childAttrs = triggersNode[j].Attributes;
                    ISlotBonusTrigger trigger = _paytable.BonusTriggers.Add();
                    // Only the exact text Line marks a line trigger; any other or missing type
                    // gives false. The bonus kind defaults to FreeSpins.
                    trigger.IsLine = childAttrs.GetString("type", string.Empty) == "Line";
                    trigger.BonusType = (SlotBonusTypeId)childAttrs.GetEnum("bonus", typeof(SlotBonusTypeId), SlotBonusTypeId.FreeSpins);
                    trigger.BonusSize = childAttrs.GetInt32("bonusAmount", 0);

                    ReadPayrule(triggersNode[j], trigger);
                }
            }

            _paytable.WildMode = (WildMultiplierModeId)node.Attributes.GetEnum("wildMultiplierMode",
                typeof(WildMultiplierModeId), WildMultiplierModeId.Default);
        }

        /// <summary>
        /// Reads rollup frames in node order, with 0 as the default for payout, length and level; a
        /// missing node restores the built-in table. GetWinRollupInfo takes the first matching
        /// frame, so frames work as thresholds only when listed in ascending payout.
        /// </summary>
        private void ReadWinRollups(IDataNode node, int format)
        {
            if (node != null)
            {
                _winRollupTable = new SlotWinRollupFrame[node.ChildNodesCount];
                for (int i = 0; i < _winRollupTable.Length; i++)
                {
                    IDataNodeAttributes nodeAttrs = node[i].Attributes;
                    _winRollupTable[i] = new SlotWinRollupFrame();
                    _winRollupTable[i].Payout = nodeAttrs.GetInt32("payout", 0);
                    _winRollupTable[i].Time = nodeAttrs.GetSingle("length", 0f);
                    _winRollupTable[i].Level = nodeAttrs.GetInt32("level", 0);
                }
            }
            else
            {
                _winRollupTable = GetDefaultWinRollups();
            }
        }

        /// <summary>
        /// Fills the fields shared by line wins and triggers: a rule is enabled by default,
        /// evaluates in Sequence mode, and has a null symbol pattern when symbols is absent.
        /// </summary>
        private void ReadPayrule(IDataNode node, ISlotPayrule rule)
        {
            IDataNodeAttributes attrs = node.Attributes;
            rule.Text = attrs.GetString("text", null);
            rule.Name = attrs.GetString("name", string.Empty);
            rule.Enabled = attrs.GetBoolean("enabled", true);
            rule.Tag = (SlotPayruleTagId)attrs.GetEnum("tag", typeof(SlotPayruleTagId), SlotPayruleTagId.None);
            rule.EvalMode = (SlotPayruleEvalModeId)attrs.GetEnum("eval", typeof(SlotPayruleEvalModeId), SlotPayruleEvalModeId.Sequence);
            rule.SymbolPattern = attrs.GetStringArray("symbols", null);
            rule.Payout = attrs.GetInt32("payout", 0);
            rule.BetLevel = attrs.GetInt32("betLevel", 0);
            rule.Rank = attrs.GetInt32("rank", 0);
        }

        /// <summary>
        /// Loads fixed reel stops per spin. spinId is one-based and turned into a zero-based key; a
        /// spinId of 0 wraps to ulong.MaxValue.
        /// </summary>
        private void ReadScriptedOutcomes(IDataNode node, int format)
        {
            _scriptedOutcomes.Clear();

            if (node == null)
                return;

            foreach (IDataNode childNode in node.ChildNodes)
            {
                IDataNodeAttributes attrs = childNode.Attributes;
                // spin index
                ulong spinIndex = attrs.GetUInt64("spinId", 1) - 1;
                // new format - 1bbbb0.... (indexes start with 1)
                int[] stops = attrs.GetInt32Array("spinResult", 0);
                // spinResult values are one-based, so each is lowered by one: [1, 3, 4, 1, 2]
                // becomes [0, 2, 3, 0, 1]. The older outcome attribute is already zero-based and
                // is kept as it is.
                if (stops != null)
                {
                    for (int i = 0; i < stops.Length; i++)
                        stops[i]--;
                }
                else
                {
                    // old format - {0; 2; 3; 0; 1}
                    stops = attrs.GetInt32Array("outcome", 0);
                }

                // A missing spinId counts as the first spin. The stop count must equal the reel
                // count, and the first entry for an index wins.
                if (stops != null && stops.Length == _reels.Length && !_scriptedOutcomes.ContainsKey(spinIndex))
                {
                    _scriptedOutcomes.Add(spinIndex, stops);
                }
            }
        }

        #endregion

        #region Visual Params

        public const float DefaultMessageShowTime = 5f;
        public const float DefaultPaylineShowAllTime = 2f;
        public const float DefaultPaylineShowSingleTime = 1f;
        public const float DefaultSymbolHighlightTime = 0.7f;
        public const float DefaultSymbolBlackoutTime = 0.2f;
        public const float DefaultVariableWildAnimationTime = 2f;

        private SlotReelVisualConfig _reelsVisualConfig;
        private SlotWheelVisualConfig _bonusWheelVisualConfig;

        private SlotWinRollupFrame[] _winRollupTable;
        private byte[] _mainColor;
        private byte[] _secondaryColor;
        private float _paylinesShowAllTime;
        private float _paylinesShowSingleTime;
        private float _symbolsHighlightTime;
        private float _symbolsBlackoutTime;
        private float _variableWildTime;
        private float _messageShowTime;

        public ISlotReelVisualConfig ReelParams { get { return _reelsVisualConfig; } }
        public ISlotWheelVisualConfig BonusWheelParams { get { return _bonusWheelVisualConfig; } }
        /// <summary>
        /// This timing and the other constant-returning ones below are fixed and never read from
        /// JSON.
        /// </summary>
        public float WinMeterResetTimeout { get { return 1f; } }
        public float ShowMessageTime { get { return _messageShowTime; } }
        public float ShowAllPaylinesTime { get { return _paylinesShowAllTime; } }
        public float ShowSinglePaylineTime { get { return _paylinesShowSingleTime; } }
        public float SymbolBlinkHighlightTime { get { return _symbolsHighlightTime; } }
        public float SymbolBlinkBlackoutTime { get { return _symbolsBlackoutTime; } }
        public float FreeSpinTriggerTimeout { get { return 3f; } }
        public float AutoSpinTimeout { get { return 0.5f; } }
        public float VariableWildTimeout { get { return _variableWildTime; } }
        public byte[] MainColor { get { return _mainColor; } }
        public byte[] SecondaryColor { get { return _secondaryColor; } }

        /// <summary>
        /// Uses fixed thresholds that do not depend on the rollup table: 45 gives 3, 20 gives 2, 1
        /// gives 1, and 0 or less gives 0.
        /// </summary>
        public int GetWinLevel(int payout)
        {
            if (payout >= 40) return 3;
            if (payout >= 20) return 2;
            if (payout >= 1) return 1;
            return 0;
        }

        /// <summary>
        /// Returns the first frame whose Payout exceeds the win. With the default table a win of 4
        /// gets the Payout 5 frame (2 seconds, level 1) and a win of 0 gets the first frame; a win
        /// that no frame matches, including with an empty table, gets SlotWinRollupFrame.Default.
        /// </summary>
        public ISlotWinRollupInfo GetWinRollupInfo(int payout)
        {
            for (int i = 0; i < _winRollupTable.Length; i++)
            {
                if (payout < _winRollupTable[i].Payout)
                {
                    return _winRollupTable[i];
                }
            }
            return SlotWinRollupFrame.Default;
        }

        #endregion

        /// <summary>
        /// The lookup key is the enum member's name, matched against the ids read from the text
        /// node.
        /// </summary>
        public bool TryGetText(SlotTextId textId, out string text)
        {
            return _text.TryGetValue(textId.ToString(), out text);
        }
    }
}
