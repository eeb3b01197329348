/*
 * Serves the same slot resources from a GameObject already in memory instead of an AssetBundle,
 * and reads the config text from Resources. The constructor clones the given data object and keeps
 * it across scene loads. It hides the clone's Symbols and Sounds children so they act only as
 * templates, and it caches the named parts found under the Slot child. Symbols are handed out as
 * fresh clones of those templates, while reels, paylines, backgrounds and animations are returned
 * as live children. Both message getters always return null. Dispose destroys the clone and
 * everything parented under it.
 */
using PrineFen.Foundation;
using UnityEngine;

namespace BelriTra
{
    internal class GameSlotResourcesOffline : Disposable, IGameSlotResources
    {
        /// <summary>
        /// Name of the config text asset under MiniGameConfigs.
        /// </summary>
        private readonly string _slotName;
        private readonly GameObject _bgObject;
        private readonly GameObject _reelsObject;
        private readonly GameObject _goSymbols;
        private readonly GameObject _goSounds;
        /// <summary>
        /// Root clone of the data object; every other cached object lives beneath it.
        /// </summary>
        private readonly GameObject _go;

        private readonly GameObject _paylinesHighlightedGo;
        private readonly GameObject _animationGo;
        private readonly GameObject _animationsGo2;
        private readonly GameObject _edgesGo;
        private readonly GameObject _reelBgGo;
        private readonly GameObject _winLabelGo;
        private readonly GameObject _paylineCounterGo;
        private readonly Transform _bonusWheelTransform;

        internal GameSlotResourcesOffline(GameObject data, GameObject sharedResources, string slotName)
        {
            _slotName = slotName;
            _go = GameObject.Instantiate(data);
            _go.name = data.name;
            // Kept across scene loads until Dispose destroys it; the original name replaces the
            // "(Clone)" suffix that Instantiate adds.
            GameObject.DontDestroyOnLoad(_go);

            var t = _go.transform.FindChild(GameSlotResources.SymbolsGoName);
            if (t != null)
            {
                _goSymbols = t.gameObject;
                // Deactivated so the symbol and sound templates neither render nor play; symbols
                // are cloned out on demand.
                _goSymbols.SetActive(false);
            }

            t = _go.transform.FindChild(GameSlotResources.SoundsGoName);
            if (t != null)
            {
                _goSounds = t.gameObject;
                _goSounds.SetActive(false);
            }

            // The data object must have a Slot child, because the lookups below read from it.
            t = _go.transform.FindChild(GameSlotResources.SlotGoName);
            var slotTransform = t;

            // The bonus wheel is optional and sits beside "Slot", as the bundle's wheel asset does.
            _bonusWheelTransform = _go.transform.FindChild(GameSlotResources.BonusWheelGoName);

            t = slotTransform.FindChild(GameSlotResources.ReelsGoName);
            if (t != null)
                _reelsObject = t.gameObject;

            t = slotTransform.FindChild(GameSlotResources.BackgroundGoName);
            if (t != null)
                _bgObject = t.gameObject;

            t = slotTransform.FindChild(GameSlotResources.EdgesGoName);
            if (t != null)
                _edgesGo = t.gameObject;

            t = slotTransform.FindChild(GameSlotResources.PaylinesGoName);
            if (t != null)
                _paylinesHighlightedGo = t.gameObject;

            // Reel backgrounds are read from under Reels, so Reels must also exist.
            t = _reelsObject.transform.FindChild(GameSlotResources.ReelBackgroundGoName);
            if (t != null)
                _reelBgGo = t.gameObject;

            Transform animationsTransform = slotTransform.FindChild(GameSlotResources.AnimationsGoName);
            _animationGo = animationsTransform != null
                ? animationsTransform.gameObject
                : null;

            // The shared animations are copied rather than moved, as in the bundle version, but
            // here the copy goes under the root clone instead of the Slot child; false keeps the
            // copy's local placement.
            animationsTransform = sharedResources.transform.FindChild(GameSlotResources.AnimationsGoName);
            if (animationsTransform != null)
            {
                _animationsGo2 = GameObject.Instantiate(animationsTransform.gameObject);
                _animationsGo2.name = GameSlotResources.Animations2GoName;
                _animationsGo2.transform.SetParent(_go.transform, false);
            }

            t = slotTransform.FindChild(GameSlotResources.WinLabelGoName);
            if (t != null)
                _winLabelGo = t.gameObject;

            t = slotTransform.FindChild(GameSlotResources.PaylineCounterGoName);
            if (t != null)
                _paylineCounterGo = t.gameObject;
        }

        public Transform SlotTransform
        {
            // Returns the root clone, whose Slot child holds the reels and background, rather than
            // the Slot object itself.
            get { return _go.transform; }
        }

        public Transform BonusWheelTransform
        {
            get { return _bonusWheelTransform; }
        }

        public string Config
        {
            get
            {
                // Loads the text asset named after the slot from a Resources folder on each
                // access.
                return Resources.Load<TextAsset>("MiniGameConfigs/" + _slotName).text;
            }
        }

        public AudioClip GetSound(SlotSoundId soundId)
        {
            // Scans the Sounds children in order and returns the clip of the first child whose
            // name equals the enum member name. Each child is expected to carry an AudioSource,
            // and there is no free-spin fallback here.
            for (var i = 0; i < _goSounds.transform.childCount; i++)
            {
                var soundGo = _goSounds.transform.GetChild(i).gameObject;
                var audioSource = soundGo.GetComponent<AudioSource>();
                if (audioSource.name == System.Enum.GetName(typeof(SlotSoundId), soundId))
                    return audioSource.clip;
            }
            return null;
        }

        /// <summary>
        /// Returns the background asset of a slot
        /// </summary>
        public GameObject GetBackground()
        {
            return _bgObject;
        }

        /// <summary>
        /// Returns the animation prefab asset
        /// </summary>
        public GameObject GetAnimation(SlotAnimationId animationId)
        {
            // Checks the shared copy before the slot's own animations, the reverse of the bundle
            // version, so a shared animation wins when both have the id; the bonus wheel is not
            // searched.
            var name = animationId.ToString();
            if (_animationsGo2 != null)
            {
                var t = _animationsGo2.transform.FindChild(name);
                if (t != null)
                    return t.gameObject;
            }

            if (_animationGo != null)
            {
                var t = _animationGo.transform.FindChild(name);
                if (t != null)
                    return t.gameObject;
            }

            return null;
        }

        /// <summary>
        /// Returns a symbol for a slot
        /// </summary>
        public GameObject GetSymbol(string name)
        {
            // Returns a new clone of the template on each call; the clone has no parent, so the
            // inactive Symbols folder does not hide it.
            var t = _goSymbols.transform.FindChild(name);
            if (t != null)
                return GameObject.Instantiate(t.gameObject);
            return null;
        }

        public GameObject GetSymbol(ISlotSymbolInstance symbol)
        {
            // Only the Bonus tag changes the lookup: name "Coin" with payout 5 looks for "Coin5x".
            // Blank, Helper, Up and Down symbols all use the plain name here.
            if (symbol.Tag == SymbolTagId.Bonus)
            {
                if (symbol.Payout > 1)
                    return GetSymbol(symbol.Name + symbol.Payout + "x");
                else
                    return GetSymbol(symbol.Name);
            }
            else
            {
                return GetSymbol(symbol.Name);
            }
        }

        public GameObject GetSymbolMultiplier(int multiplier, bool final)
        {
            // Uses the same naming as the bundle version: multiplier 2 with final true tries
            // "Helper_2x_Resolved" first, then "Helper_2x". Matching templates are cloned from
            // Symbols.
            var name = SymbolTagId.Helper.ToString();
            if (multiplier > 0)
            {
                name = name + "_" + multiplier + "x";
                if (final)
                    name += "_Resolved";
            }

            var t = _goSymbols.transform.FindChild(name);
            if (t != null)
                return GameObject.Instantiate(t.gameObject);

            if (final)
                return GetSymbolMultiplier(multiplier, false);

            return null;
        }

        /// <summary>
        /// Returns the reel prefab asset associated with a particular reel index
        /// </summary>
        public GameObject GetReel(int index)
        {
            // Reel children are named by index, so 0 finds "0"; the result is the live child, not
            // a copy.
            var t = _reelsObject.transform.FindChild(System.Convert.ToString(index));
            if (t != null)
                return t.gameObject;
            return null;
        }

        /// <summary>
        /// Returns the reel edges prefab asset associated with the slot
        /// </summary>
        public GameObject GetEdges()
        {
            return _edgesGo;
        }

        /// <summary>
        /// Returns the highlighted payline prefab asset associated with a particular payline index
        /// </summary>
        public GameObject GetHighlightedPayline(int index)
        {
            // Looked up under the highlighted paylines child, the same way as the reels.
            var t = _paylinesHighlightedGo.transform.FindChild(System.Convert.ToString(index));
            if (t != null)
                return t.gameObject;
            return null;
        }

        /// <summary>
        /// Returns the message object
        /// </summary>
        public GameObject GetMessage()
        {
            // This layout has no message objects, so both message getters return null.
            return null;
        }

        public GameObject GetMessageEx()
        {
            return null;
        }

        /// <summary>
        /// Returns an array of all the highlighted payline prefab assets
        /// </summary>
        public GameObject[] GetAllPaylines()
        {
            if (_paylinesHighlightedGo != null)
            {
                var numChildren = _paylinesHighlightedGo.transform.childCount;
                // Entries follow sibling order, so index i holds the i-th child rather than the
                // child named i.
                var paylines = new GameObject[numChildren];
                for (int i = 0; i < numChildren; i++)
                {
                    var t = _paylinesHighlightedGo.transform.GetChild(i);
                    if (t != null)
                        paylines[i] = t.gameObject;
                }

                return paylines;
            }
            return null;
        }

        public GameObject GetReelBackground(SlotSpinModeId spinMode)
        {
            if (_reelBgGo != null)
            {
                // Spin mode children are matched by enum member name; the result is null when
                // there is no ReelBackground or no matching child.
                var t = _reelBgGo.transform.FindChild(spinMode.ToString());
                if (t != null)
                    return t.gameObject;
            }

            return null;
        }

        public GameObject GetWinLabel()
        {
            return _winLabelGo;
        }

        public GameObject GetPaylineCounter()
        {
            if (_paylineCounterGo != null)
                return _paylineCounterGo;
            return null;
        }

        protected override void Dispose(bool disposing)
        {
            // Destroying the root also removes the copied shared animations and the bonus wheel
            // beneath it; unlike the bundle version, nothing is unloaded.
            GameObject.Destroy(_go);
        }
    }
}
