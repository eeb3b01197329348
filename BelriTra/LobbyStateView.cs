/*
 * Builds and runs the lobby screen. For each mini-game in the game info it gets a cabinet object
 * from the lobby resources, gives it a button whose click raises GameSelected with the cabinet's
 * name, and attaches a child named "lock". ForceLockAllMiniGames later finds each cabinet's
 * mini-game data by that same name to show or hide locks. OnInitialize also sets the horizontal
 * layout spacing so a number of cabinets fitted to the screen aspect fills the canvas width. It
 * also places the event graphics and re-raises hourly bonus collection as HourlyBonusCollected.
 */
using System;
using System.Linq;
using PrineFen.Foundation;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    public sealed class LobbyStateView : RalteroStateView
    {
        [SerializeField]
        private UpperHudBehaviour _upperHud;
        [SerializeField]
        private GameObject _layerSlotCabinet;
        [SerializeField]
        private HourlyBonusBehaviour _hourlyBonus;
        [SerializeField]
        private GameObject _blockPrefab;
        [SerializeField]
        private AudioClip _cabinetClickSound;

        [SerializeField]
        private Transform _eventUi;
        [SerializeField]
        private Transform _eventUiBg;

        private float _canvasWidth;
        private float _cabinetWidth;
        private ILobbyResources _lobbyResources;
        /// <summary>
        /// Starts at 4 and drops to 3 in OnInitialize on screens narrower than about 16:10.
        /// </summary>
        private int _countItemsOnDisplay = 4;

        public event EventHandler<DataEventArgs<string>> GameSelected;

        public event EventHandler HourlyBonusCollected;

        public IUpperHud Hud
        {
            get { return _upperHud; }
        }

        public int NumberOfCabinetsOnDisplay
        {
            get
            {
                return _countItemsOnDisplay;
            }
        }

        public HourlyBonusBehaviour HourlyBonus
        {
            get
            {
                return _hourlyBonus;
            }
        }

        /// <summary>
        /// Each cabinet is first reset to unlocked and clickable. BuzzBuzzBuzz cabinets are then
        /// made non-clickable. Disabled or level-gated games show the lock and lose clicks only
        /// when isLock is true. ElementAt(0) throws if a child's name matches no mini-game, so
        /// every child of the cabinet layer must have been added by PresentMiniGames.
        /// </summary>
        public void ForceLockAllMiniGames(bool isLock)
        {
            int nChildCount = _layerSlotCabinet.transform.childCount;
            IMiniGameCollection miniGames = GameRoot.Info.MiniGames;

            for (int i = 0; i < nChildCount; ++i)
            {
                Transform slot = _layerSlotCabinet.transform.GetChild(i);
                IMiniGameSummary data =
                    miniGames.Where(g => g.Name == slot.name).ElementAt(0);
                // Finds the lock by the name PresentMiniGames gives it.
                GameObject lockObj = slot.FindChild("lock").gameObject;
                lockObj.SetActive(false);
                slot.GetComponent<Button>().interactable = true;
                if (data.Type == MiniGameTypeId.BuzzBuzzBuzz)
                {
                    slot.GetComponent<Button>().interactable = false;
                }
                else if (!data.Enabled || data.PlayerLevel > GameRoot.Info.Player.Level)
                {
                    lockObj.SetActive(isLock);
                    slot.GetComponent<Button>().interactable = !isLock;

                    Text lvlLockTxt = lockObj.GetComponent<LockView>().Level;
                    // The level number appears only for enabled games gated by player level, so a
                    // disabled game shows the lock without a number.
                    if (lvlLockTxt != null && data.PlayerLevel > GameRoot.Info.Player.Level && data.Enabled)
                    {
                        lvlLockTxt.gameObject.SetActive(isLock);
                        lvlLockTxt.text = data.PlayerLevel.ToString();
                    }
                }
            }
        }

        /// <summary>
        /// Проигрывание звука при открытии мини-игры.
        /// </summary>
        public void PlaySoundOpenMinigame()
        {
            GameRoot.Tools.PlaySound(_cabinetClickSound);
        }

        protected override void OnInitialize()
        {
            if (_upperHud != null)
            {
                // The null check lets the view work without an upper HUD. When one is present, the
                // container holding its lobby button is hidden here.
                _upperHud.LobbyButton.transform.parent.gameObject.SetActive(false);
            }

            // The threshold sits just under 16:10 (1.6), so 16:10 and wider keep 4 cabinets, while
            // 4:3 (1.333) shows 3.
            if (Camera.main.aspect < 1.599)
            {
                _countItemsOnDisplay--;
            }
            
            _lobbyResources = GameRoot.Tools.LobbyResources;
            // Reference height times camera aspect gives the canvas width in reference units, e.g.
            // 1080 × 1.778 ≈ 1920.
            _canvasWidth = _layerSlotCabinet.GetComponentInParent<CanvasScaler>().referenceResolution.y * Camera.main.aspect;

            PresentMiniGames();

            PresetEventUi();

            // The first cabinet's preferred width is used for all of them. With no cabinets the
            // spacing is left as is.
            if (_layerSlotCabinet.transform.childCount > 0)
            {
                float preferredWidthOfLayoutElement = _layerSlotCabinet.transform.GetChild(0).GetComponent
                <LayoutElement>().preferredWidth;
                // The width left over is split across the gaps between visible cabinets and scaled
                // by 0.75. Example: (1920 − 4 × 400) / 3 × 0.75 = 80. The count is 3 or 4, so the
                // divisor is never zero.
                _layerSlotCabinet.GetComponent<HorizontalLayoutGroup>().spacing = (_canvasWidth - (_countItemsOnDisplay *
                    preferredWidthOfLayoutElement)) / (_countItemsOnDisplay - 1) * 0.75f;
            }

            _hourlyBonus.CollectPressed += OnHourlyBonusCollected;

            var es = UnityEngine.EventSystems.EventSystem.current;
            // Raises the drag threshold to 40 pixels, so a slightly moving touch on a cabinet
            // still counts as a click rather than a drag.
            es.pixelDragThreshold = 40;
        }

        /// <summary>
        /// Adds a LayoutElement and a Button to the object returned by _lobbyResources. Its preferred width
        /// comes from the image's native size, and the click passes on the object's name as the
        /// game id.
        /// </summary>
        private GameObject GetSlotCabinet(string slotName)
        {
            GameObject slotCabinetPrefab = _lobbyResources.GetSlotCabinet(slotName);
            if (slotCabinetPrefab == null)
            {
                // PresentMiniGames skips any game that has no cabinet.
                return null;
            }

            RectTransform rtSlotCabinetPrefab = slotCabinetPrefab.GetComponent<RectTransform>();
            LayoutElement element = slotCabinetPrefab.AddComponent<LayoutElement>();
            var btn = slotCabinetPrefab.AddComponent<Button>();
            slotCabinetPrefab.GetComponent<Image>().raycastTarget = true;
            slotCabinetPrefab.GetComponent<Image>().SetNativeSize();
            element.preferredWidth = rtSlotCabinetPrefab.sizeDelta.x;

            var colors = btn.colors;
            // Keeps the default disabled tint but forces alpha to 1, so non-clickable cabinets
            // stay fully opaque.
            colors.disabledColor = new Color(btn.colors.disabledColor.r, btn.colors.disabledColor.g, btn.colors.disabledColor.b, 1);
            btn.colors = colors;

            btn.onClick.AddListener(() =>
            {
                // The name is read at click time, and OnClickSlot sends it as the game id.
                OnClickSlot(btn.gameObject);
            });

            return slotCabinetPrefab;
        }

        private void PresentMiniGames()
        {
            var gameInfo = GameRoot.Info;
            var miniGames = gameInfo.MiniGames;
            foreach (IMiniGameSummary minigame in miniGames)
            {
                GameObject slotCabinet = GetSlotCabinet(minigame.Name);
                if (slotCabinet != null)
                {
                    slotCabinet.transform.SetParent(_layerSlotCabinet.transform, false);
                    GameObject lockObj = _lobbyResources.GetLock();
                    lockObj.transform.SetParent(slotCabinet.transform, false);
                    // ForceLockAllMiniGames looks the lock up by this exact name.
                    lockObj.name = "lock";
                    lockObj.SetActive(false);

                    // ForceLockAllMiniGames reads LockView.Level, so the component is added when
                    // the lock object lacks one.
                    if ((lockObj.GetComponent<LockView>()) == null)
                    {
                        lockObj.AddComponent<LockView>();
                    }
                }
            }

            // Locks are applied only after every cabinet exists. When MiniGamesUnlocked is true,
            // nothing is locked.
            ForceLockAllMiniGames(!miniGames.MiniGamesUnlocked);
        }

        private void PresetEventUi()
        {
            // Background graphics go under _eventUiBg and foreground ones under _eventUi. Each
            // missing graphic is skipped, and the order of these calls sets sibling order and so
            // draw order.
            GameObject eventGraphics = _lobbyResources.GetEventGraphics(EventGraphicsId.EmpireStickersBg);
            if (eventGraphics != null)
            {
                eventGraphics.transform.SetParent(_eventUiBg, false);
            }

            eventGraphics = _lobbyResources.GetEventGraphics(EventGraphicsId.MayanPyramidBg);
            if (eventGraphics != null)
            {
                eventGraphics.transform.SetParent(_eventUiBg, false);
            }

            eventGraphics = _lobbyResources.GetEventGraphics(EventGraphicsId.EmpireStickers);
            if (eventGraphics != null)
            {
                eventGraphics.transform.SetParent(_eventUi, false);
            }

            eventGraphics = _lobbyResources.GetEventGraphics(EventGraphicsId.MayanPyramid);
            if (eventGraphics != null)
            {
                eventGraphics.transform.SetParent(_eventUi, false);
            }

            eventGraphics = _lobbyResources.GetEventGraphics(EventGraphicsId.CasinoSlotMachine);
            if (eventGraphics != null)
            {
                eventGraphics.transform.SetParent(_eventUi, false);
            }
        }

        private void OnClickSlot(GameObject slot)
        {
            // With no subscriber, the click is ignored.
            if (GameSelected != null)
            {
                GameSelected(this, new DataEventArgs<string>(slot.name));
            }
        }

        private void OnHourlyBonusCollected(object sender, EventArgs e)
        {
            if (HourlyBonusCollected != null)
            {
                HourlyBonusCollected(this, e);
            }
        }
    }
}
