/*
 * Loads a slot's visuals, sounds and config from an AssetBundle and hands them out by id, name or
 * index. The constructor instantiates the bundle's "Slot" prefab, and the "BonusWheel" prefab when
 * present, and keeps both across scene loads. It also caches the named child transforms that the
 * getters later search by name. Animations from the shared resources object are copied in under
 * the slot so they can be looked up next to the slot's own. Symbol getters build a new UI Image
 * object on each call from a bundle sprite, while most other getters return live children of the
 * instance. Dispose destroys both instances and unloads the bundle.
 */
using System;
using UnityEngine;
using PrineFen.Foundation;

namespace BelriTra
{
    internal class GameSlotResources : Disposable, IGameSlotResources
    {
        private AssetBundle _assetBundle;
        private GameObject _slotGo;
        private GameObject _bonusWheelGo;
        private Transform _bgTransform;
        private Transform _reelsTransform;
        private Transform _paylinesTransform;
        private Transform _animationsTransform;
        /// <summary>
        /// Clone of the shared resources' Animations child, parented under the slot as
        /// "Animations2"; stays null when the shared object has no such child.
        /// </summary>
        private Transform _animationsTransform2;
        private Transform _edgesTransform;
        private Transform _messageTransform;
        private Transform _messageExTransform;
        private Transform _reelBgTransform;
        /// <summary>
        /// Animations child of the bonus wheel; null when there is no wheel, and searched last by
        /// GetAnimation.
        /// </summary>
        private Transform _bonusWheelAnimationsTransform;
        private Transform _winLabelTransform;
        private Transform _paylineCounterTransform;

        /// <summary>
        /// These names must match asset names in the bundle or child names in the slot hierarchy,
        /// because every lookup is by exact name.
        /// </summary>
        public const string SlotGoName = "Slot";
        public const string SlotConfigName = "Config";
        public const string BonusWheelGoName = "BonusWheel";
        public const string BackgroundGoName = "Background";
        public const string ReelsGoName = "Reels";
        public const string SymbolsGoName = "Symbols";
        public const string VariableMultiplierGoName = "VariableMultiplier";
        public const string SoundsGoName = "Sounds";
        public const string PaylinesGoName = "PaylinesHighlighted";
        public const string AnimationsGoName = "Animations";
        public const string Animations2GoName = "Animations2";
        public const string EdgesGoName = "Edges";
        public const string MessageGoName = "Message";
        public const string MessageExGoName = "Message2";
        public const string ReelBackgroundGoName = "ReelBackground";
        public const string WinLabelGoName = "WinLabel";
        public const string PaylineCounterGoName = "PaylineCounter";
        /// <summary>
        /// Symbol name that, like an empty name, yields a transparent placeholder instead of a
        /// sprite.
        /// </summary>
        public const string BlankSymbolName = "BLANK";

        public GameSlotResources(AssetBundle assetBundle, GameObject sharedResources)
        {
            // Both arguments are required up front because the constructor reads from each of them
            // immediately.
            if (assetBundle == null)
                throw new ArgumentNullException("assetBundle");
            if (sharedResources == null)
                throw new ArgumentNullException("sharedResources");

            _assetBundle = assetBundle;
            // The bundle must contain a "Slot" GameObject; callers get the clone, not the bundle
            // asset.
            var source = _assetBundle.LoadAsset<GameObject>(SlotGoName);
            _slotGo = GameObject.Instantiate(source);
            // Instantiate appends "(Clone)" to the name, so the original name is restored for
            // name-based lookups.
            _slotGo.name = source.name;
            // Kept across scene loads; only Dispose destroys it.
            GameObject.DontDestroyOnLoad(_slotGo);

            if (_assetBundle.Contains(BonusWheelGoName))
            {
                source = _assetBundle.LoadAsset<GameObject>(BonusWheelGoName);
                _bonusWheelGo = GameObject.Instantiate(source);
                _bonusWheelGo.name = source.name;
                // The wheel starts inactive, so it stays hidden until a caller shows it.
                _bonusWheelGo.SetActive(false);
                GameObject.DontDestroyOnLoad(_bonusWheelGo);

                _bonusWheelAnimationsTransform = _bonusWheelGo.transform.FindChild(AnimationsGoName);
            }

            // FindChild searches only direct children and yields null when a part is absent, which
            // most getters below check before use.
            _bgTransform = _slotGo.transform.FindChild(BackgroundGoName);
            _reelsTransform = _slotGo.transform.FindChild(ReelsGoName);
            _paylinesTransform = _slotGo.transform.FindChild(PaylinesGoName);
            _edgesTransform = _slotGo.transform.FindChild(EdgesGoName);
            _messageTransform = _slotGo.transform.FindChild(MessageGoName);
            _messageExTransform = _slotGo.transform.FindChild(MessageExGoName);
            _animationsTransform = _slotGo.transform.FindChild(AnimationsGoName);
            // Reel backgrounds sit under Reels, so the slot prefab needs a Reels child for
            // construction to succeed.
            _reelBgTransform = _reelsTransform.FindChild(ReelBackgroundGoName);
            _winLabelTransform = _slotGo.transform.FindChild(WinLabelGoName);
            _paylineCounterTransform = _slotGo.transform.FindChild(PaylineCounterGoName);

            var sharedResourceAnimationsTransform = sharedResources.transform.FindChild(AnimationsGoName);
            if (sharedResourceAnimationsTransform != null)
            {
                // The shared object is cloned rather than moved, so the shared original stays
                // intact for other slots.
                _animationsTransform2 = GameObject.Instantiate(sharedResourceAnimationsTransform.gameObject).transform;
                _animationsTransform2.name = Animations2GoName;
                // Passing false keeps the clone's local position, rotation and scale relative to
                // the slot instead of its world placement.
                _animationsTransform2.SetParent(_slotGo.transform, false);
            }
        }

        public Transform SlotTransform
        {
            get { return _slotGo.transform; }
        }

        public Transform BonusWheelTransform
        {
            // Only meaningful when the bundle contained a BonusWheel asset, since _bonusWheelGo is
            // otherwise null.
            get { return _bonusWheelGo.transform; }
        }

        public string Config
        {
            get
            {
                // The text is loaded again on every read; the property is null when the bundle has
                // no Config asset.
                if (_assetBundle.Contains(SlotConfigName))
                    return _assetBundle.LoadAsset<TextAsset>(SlotConfigName).text;
                return null;
            }
        }

        public AudioClip GetSound(SlotSoundId soundId)
        {
            // The enum member's name is the clip's asset name, so ReelSpinBonus looks for an asset
            // called "ReelSpinBonus".
            var name = soundId.ToString();
            if (_assetBundle.Contains(name))
                return _assetBundle.LoadAsset<AudioClip>(name);

            // When the bonus spin sound is missing, the free-spin clip is used instead, so a
            // bundle that ships only "ReelSpinFree" still plays a sound.
            if (soundId == SlotSoundId.ReelSpinBonus)
            {
                name = "ReelSpinFree";
                if (_assetBundle.Contains(name))
                    return _assetBundle.LoadAsset<AudioClip>(name);
            }

            return null;
        }

        public GameObject GetBackground()
        {
            // Returns the live background child, not a copy, so changes the caller makes show on
            // the slot.
            return _bgTransform.gameObject;
        }

        public GameObject GetAnimation(SlotAnimationId animationId)
        {
            // Searches the slot's own animations, then the shared copy, then the bonus wheel; the
            // first child with a matching name wins, so a slot can override a shared animation
            // with the same id.
            var name = animationId.ToString();

            if (_animationsTransform != null)
            {
                var t = _animationsTransform.FindChild(name);
                if (t != null)
                    return t.gameObject;
            }

            if (_animationsTransform2 != null)
            {
                var t = _animationsTransform2.FindChild(name);
                if (t != null)
                    return t.gameObject;
            }

            if (_bonusWheelAnimationsTransform != null)
            {
                var t = _bonusWheelAnimationsTransform.FindChild(name);
                if (t != null)
                    return t.gameObject;
            }

            return null;
        }

        public GameObject GetSymbol(string symbolName)
        {
            // Empty and BLANK names never touch the bundle; each gets a fresh transparent
            // placeholder.
            if (string.IsNullOrEmpty(symbolName) || symbolName == BlankSymbolName)
                return GetBlank(symbolName);

            // Each call creates a new, unparented Image object that the caller owns.
            if (_assetBundle.Contains(symbolName))
                return GetImage(symbolName, _assetBundle.LoadAsset<Sprite>(symbolName));

            return null;
        }

        public GameObject GetSymbol(ISlotSymbolInstance symbol)
        {
            // A null symbol yields null rather than an exception.
            if (symbol == null)
                return null;

            if (symbol.IsBlank)
                return GetBlank(symbol.Name);

            // Helper symbols use a tagged name such as "Wild-Helper", resolved through the string
            // overload, which returns null when the sprite is absent.
            if (symbol.Tag == SymbolTagId.Helper)
                return GetSymbol(string.Format("{0}-{1}", symbol.Name, symbol.Tag));

            // Up and Down symbols look for the symbol name plus the tag, e.g. "Seven-Up". The
            // sprite is loaded directly when present; otherwise the string overload is tried.
            if (symbol.Tag == SymbolTagId.Up)
            {
                var name = string.Format("{0}-{1}", symbol.Name, symbol.Tag);
                if (_assetBundle.Contains(name))
                    return GetImage(name, _assetBundle.LoadAsset<Sprite>(name));
                else
                    return GetSymbol(symbol.Name + "-Up");
            }

            if (symbol.Tag == SymbolTagId.Down)
            {
                var name = string.Format("{0}-{1}", symbol.Name, symbol.Tag);
                if (_assetBundle.Contains(name))
                    return GetImage(name, _assetBundle.LoadAsset<Sprite>(name));
                else
                    return GetSymbol(symbol.Name + "-Down");
            }

            // Bonus symbols with a payout above one use a payout-specific sprite: name "Coin" with
            // payout 5 looks up "Coin5x". A payout of 1 or less uses the plain name.
            if (symbol.Tag == SymbolTagId.Bonus)
            {
                if (symbol.Payout > 1)
                    return GetSymbol(string.Format("{0}{1}x", symbol.Name, symbol.Payout));
                else
                    return GetSymbol(symbol.Name);
            }

            // Any other tag uses the plain symbol name.
            return GetSymbol(symbol.Name);
        }

        /// <summary>
        /// Builds the Helper sprite name from the multiplier. A multiplier of 3 with final true
        /// gives "Helper_3x_Resolved", 3 with false gives "Helper_3x", and 0 or less gives plain
        /// "Helper" whatever final is.
        /// </summary>
        public GameObject GetSymbolMultiplier(int multiplier, bool final)
        {
            var name = SymbolTagId.Helper.ToString();
            if (multiplier > 0)
            {
                name = name + "_" + multiplier + "x";
                if (final)
                    name += "_Resolved";
            }

            if (_assetBundle.Contains(name))
                return GetImage(name, _assetBundle.LoadAsset<Sprite>(name));

            // A missing resolved sprite is retried once with final false, falling back to the
            // unresolved one. That call cannot recurse again because final is then false.
            if (final)
                return GetSymbolMultiplier(multiplier, false);
            else
                return null;
        }

        public GameObject GetReel(int index)
        {
            // Reels are children named by their decimal index, so index 2 finds child "2"; the
            // invariant format keeps the name independent of the device culture.
            var t = _reelsTransform.FindChild(index.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            if (t != null)
                return t.gameObject;
            return null;
        }

        public GameObject GetEdges()
        {
            if (_edgesTransform != null)
                return _edgesTransform.gameObject;
            return null;
        }

        public GameObject GetHighlightedPayline(int index)
        {
            // Highlighted paylines are looked up by decimal index, the same way as the reels.
            var t = _paylinesTransform.FindChild(index.ToString(System.Globalization.NumberFormatInfo.InvariantInfo));
            if (t != null)
                return t.gameObject;
            return null;
        }

        public GameObject GetMessage()
        {
            if (_messageTransform != null)
                return _messageTransform.gameObject;
            return null;
        }

        public GameObject GetMessageEx()
        {
            if (_messageExTransform != null)
                return _messageExTransform.gameObject;
            return null;
        }

        public GameObject[] GetAllPaylines()
        {
            // Returns null when the slot has no highlighted paylines child.
            if (_paylinesTransform != null)
            {
                var numChildren = _paylinesTransform.childCount;
                // Entries follow the children's sibling order, so paylines[i] is the i-th child,
                // not necessarily the child named i.
                var paylines = new GameObject[numChildren];
                for (int i = 0; i < numChildren; i++)
                {
                    var t = _paylinesTransform.GetChild(i);
                    if (t != null)
                        paylines[i] = t.gameObject;
                }

                return paylines;
            }
            return null;
        }

        public GameObject GetReelBackground(SlotSpinModeId spinMode)
        {
            if (_reelBgTransform != null)
            {
                // Each spin mode has its own background child, named after the enum member.
                var t = _reelBgTransform.FindChild(spinMode.ToString());
                if (t != null)
                    return t.gameObject;
            }

            return null;
        }

        public GameObject GetWinLabel()
        {
            if (_winLabelTransform != null)
                return _winLabelTransform.gameObject;

            return null;
        }

        public GameObject GetPaylineCounter()
        {
            if (_paylineCounterTransform != null)
                return _paylineCounterTransform.gameObject;
            return null;
        }

        /// <summary>
        /// Unload(true) also destroys the loaded assets, so sprites and clips returned earlier
        /// become invalid.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // The Animations2 clone is a child of the slot and is destroyed with it; Unity defers
            // Destroy to the end of the frame.
            if (_slotGo != null)
            {
                GameObject.Destroy(_slotGo);
                _slotGo = null;
            }

            if (_bonusWheelGo != null)
            {
                GameObject.Destroy(_bonusWheelGo);
                _bonusWheelGo = null;
            }

            // Setting each field to null after releasing it makes a second Dispose call skip that
            // step.
            if (_assetBundle != null)
            {
                _assetBundle.Unload(true);
                _assetBundle = null;
            }
        }

        private GameObject GetImage(string name, Sprite sprite)
        {
            // The new object has no parent. SetNativeSize sizes it to the sprite's pixel
            // dimensions, and turning raycastTarget off stops it from catching UI input.
            var go = new GameObject(name);
            var image = go.AddComponent<UnityEngine.UI.Image>();
            image.sprite = sprite;
            image.raycastTarget = false;
            image.SetNativeSize();
            return go;
        }

        private GameObject GetBlank(string symbolName)
        {
            if (string.IsNullOrEmpty(symbolName))
                symbolName = BlankSymbolName;

            // The placeholder is fully transparent and 1 by 1, so it fills a reel position without
            // showing anything.
            var go = new GameObject(symbolName);
            var image = go.AddComponent<UnityEngine.UI.Image>();
            image.color = new Color(0, 0, 0, 0);
            image.GetComponent<RectTransform>().sizeDelta = new Vector2(1, 1);
            image.raycastTarget = false;
            return go;
        }
    }
}
