/*
 * Presents the level-up popup. Initialize writes the new level and looks for a minigame whose
 * unlock level equals it. If a usable one is found, it shows the unlocked slot with the game's
 * logo and preview and wires Play Now; otherwise it shows the large coins. Award fills the credits
 * text, and the big label receives it only in the coin layout. Appear scales the root in from the
 * 0.1 set in Awake, while StartAnimations runs the sound, the rotating light and staggered
 * fireworks, which StopAllAnimations halts.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using PrineFen.Foundation;

namespace BelriTra
{
	public sealed class LevelUpStateView : RalteroStateView
	{
		/// <summary>
		/// The second placeholder takes the plural suffix: 1 gives "+ 1 Credit", and 250 gives "+
		/// 250 Credits".
		/// </summary>
		private const string FormatBonusCredits = "+ {0} Credit{1}";

		/// <summary>
		/// These are public delegate fields rather than events, so outside code can assign or
		/// invoke them directly.
		/// </summary>
		public EventHandler<DataEventArgs<string>> MiniGameUnlocking;
		public EventHandler<DataEventArgs<string>> PlayNowPressed;
		
		[SerializeField] 
		private Transform _root;

        [SerializeField] private Text _level;
        [SerializeField] private Text _levelBack;
		[SerializeField] private Text _credits;

		[SerializeField] 
		private GameObject _unlockedSlot;

		[SerializeField] 
		private GameObject[] _fireworks;

        [SerializeField] 
        private AudioSource _tadaSound;

        [SerializeField]
        private Image _coins;

        [SerializeField]
        private Image _coinsBig;

        [SerializeField]
        private Text _creditsBig;

		[SerializeField] 
        private Image _light;

		[SerializeField] 
		private GameObject _buttonPlayNow;

		[SerializeField] 
		private GameObject _buttonOk;

		[SerializeField] 
		private GameObject _buttonClose;

        [SerializeField]
        private Transform _gameLogo;

        [SerializeField]
        private Transform _gameView;

        private Coroutine _coroutineLight;
        private Coroutine _coroutineFireworks;

        private GameObject _bg;

		public void OnButtonOkClick()
		{
            GameRoot.Tools.PlayButtonClickSound();

			Exit();
		}

        public void Award(long credits)
        {
			var text = string.Format(FormatBonusCredits, credits, (credits == 1 ? string.Empty : "s"));
			_credits.text = text;

            // Award depends on Initialize having run, because the unlocked-slot flag it checks is
            // set there. When a slot is shown, only the small credits label changes.
            if (!_unlockedSlot.activeSelf)
            {
                _creditsBig.text = text;

            }
		}

        public void Initialize(int level, int prevLevel)
		{
			IGameInfo info = GameRoot.Info;
            IGameTools tools = GameRoot.Tools;
			IMiniGameCollection miniGames = info.MiniGames;
            string slotName = string.Empty;

			_level.text = level.ToString();
            _levelBack.text = level.ToString();

			// Only the first qualifying minigame at exactly this level is used; break ends the
			// search.
			foreach (IMiniGameSummary miniGame in miniGames)
			{
				if (miniGame.PlayerLevel == level)
				{
                    // In offline mode a minigame qualifies only if the tools report it as an
                    // offline game; when online, every level match qualifies.
                    if (!tools.ServerApi.IsOfflineMode || tools.IsOfflineGame(miniGame.Name))
                    {
                        _unlockedSlot.SetActive(true);

                        slotName = miniGame.Name;

                        Button button = _buttonPlayNow.GetComponent<Button>();
                        // The lambda captures slotName, which is already set and not reassigned
                        // afterwards, so Play Now reports this slot's name.
                        button.onClick.AddListener(() =>
                        {
                            this.OnPlayNowPressed(slotName);
                        });

                        if(MiniGameUnlocking != null)
                        {
							MiniGameUnlocking(this, new DataEventArgs<string>(miniGame.DisplayName));
                        }

                        break;
                    }
				}
			}

            // Whether the unlocked slot is active serves as the "minigame unlocked" flag for the
            // rest of Initialize and for Award.
            if (!_unlockedSlot.activeSelf)
            {
                _coins.gameObject.SetActive(false);
                _coinsBig.gameObject.SetActive(true);
            }
            else
            {
                // The logo and preview are reparented with worldPositionStays false, so they take
                // local layout. The logo's anchors and offsets are then stretched to fill
                // _gameLogo, while preserveAspect keeps its proportions.
                GameObject logoReference = tools.LobbyResources.GetSlotLogo(slotName, null);

                if (logoReference != null)
                {
                    var rt = logoReference.GetComponent<RectTransform>();

                    logoReference.transform.SetParent(_gameLogo, false);
                    logoReference.GetComponent<Image>().SetNativeSize();
                    logoReference.GetComponent<Image>().preserveAspect = true;

                    rt.anchorMin = new Vector2(0f, 0f);
                    rt.anchorMax = new Vector2(1f, 1f);
                    rt.offsetMin = new Vector2(0f, 0f);
                    rt.offsetMax = new Vector2(0f, 0f);
                }

                GameObject preview = tools.LobbyResources.GetSlotPreview(slotName, null);

                if (preview != null)
                {
                    preview.transform.SetParent(_gameView, false);

                    preview.GetComponent<Image>().SetNativeSize();
                    preview.GetComponent<Image>().preserveAspect = true;
                }
            }

            SetButtons(_unlockedSlot.activeSelf);

            // _bg is the first Canvas found on this object or its children. The animation methods
            // toggle it, so StopAllAnimations needs Initialize to have run first.
            _bg = GetComponentInChildren<Canvas>().gameObject;

            StartCoroutine(Appear());

			// Celebration effects run only for a single-level step, e.g. from 4 to 5. A jump from
			// 4 to 7 only scales the popup in, unless StartAnimations is called separately.
			if(level == prevLevel + 1)
			{
                StartAnimations();
			}
        }

        public void StartAnimations()
        {
			if (_tadaSound != null)
            {
                AppTools.AudioManager.PlaySound(_tadaSound, false);
            }

            _light.gameObject.SetActive(true);
            _coroutineLight = StartCoroutine(RotateLight());
            _coroutineFireworks = StartCoroutine(StartFireworks());

            _bg.SetActive(true);
        }

        public void StopAllAnimations()
        {
            // The coroutine handles stay null until StartAnimations runs, hence these checks.
            if(_coroutineLight != null)
            {
                StopCoroutine(_coroutineLight);
            }

            if (_coroutineFireworks != null)
            {
                StopCoroutine(_coroutineFireworks);
            }

            _bg.SetActive(false);
        }

		private void Awake()
		{
			// Starts at a small scale so Appear can grow it; Appear reads this 0.1 as its starting
			// value.
			_root.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
		}

		private IEnumerator Appear()
		{
			float time = 0f;
			float t = _root.transform.localScale.x;
			
			// Each frame lerps the current scale toward 1 by the fraction of one second elapsed;
			// at time 0.5, for example, it moves halfway. After a second, the scale snaps to
			// exactly one.
			while(time < 1f)
			{
				time += Time.deltaTime;
				t = Mathf.Lerp(t, 1f, time / 1f);
				_root.transform.localScale = new Vector3(t, t, 1f);
				
				yield return null;
			}
			
			_root.transform.localScale = Vector3.one;
		}

		private IEnumerator StartFireworks()
		{
			// Activates one firework object every 0.7 s, so three objects turn on at 0, 0.7 and
			// 1.4 s.
			foreach(GameObject fireworks in _fireworks)
			{
				fireworks.SetActive(true);
				
				yield return new WaitForSeconds(0.7f);
			}
		}

		private IEnumerator RotateLight()
		{
			// 0.15 turns per second is 54 degrees per second, about 6.7 s per full turn. The loop
			// never ends on its own and stops only through StopCoroutine or when the object is
			// deactivated.
			float rotationPerSec = 0.15f;
			
			while(true)
			{
				float step = rotationPerSec * Time.deltaTime;
				_light.transform.Rotate(new Vector3(0f, 0f, 360f * step));
				
				yield return null;
			}
		}

        private void SetButtons(bool isUnlockedMinigames)
        {
            // The coin layout shows only OK, while an unlocked minigame shows Play Now plus Close.
            _buttonOk.SetActive(!isUnlockedMinigames);
            _buttonPlayNow.SetActive(isUnlockedMinigames);
            _buttonClose.SetActive(isUnlockedMinigames);
        }

		private void OnPlayNowPressed(string slotName)
		{
			if (PlayNowPressed != null)
			{
				PlayNowPressed(this, new DataEventArgs<string>(slotName));	
			}
		}
    }
}
