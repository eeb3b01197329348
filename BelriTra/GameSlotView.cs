/*
 * Drives a Unity UI slot machine view whose reels are cylinders of symbol images turned about the
 * X axis, and exposes spin, stop, nudge, payline, win and variable-wild calls, most of which
 * return wait handles backed by coroutines. Initialize must run first: it lays each reel's symbols
 * around a "reelAxis" child and builds the per-reel animation, light and background objects that
 * later calls index by reel position. Spin sets _slotPhase to Accelerate and starts an
 * acceleration coroutine; from then on Update dispatches on _slotPhase each frame to rotate reels,
 * step them to their stop angles or interpolate a nudge. A stop snaps the reel and starts a bounce
 * coroutine, which on finishing returns the reel to None and raises _reelIsStopped, the flag the
 * stop coroutines poll. Blink, payline and tease effects tint symbol images and reorder siblings
 * so high-priority symbols draw on top, and StopAllAnimations cancels every coroutine and restores
 * the idle look.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using BelriTra.Src.Private.Controllers;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace BelriTra
{
	internal class GameSlotView : UnityGameViewBehaviour, IGameSlotView, IPausable
	{
		/// <summary>
		/// Seconds per step for the win-frame flashing and the thunderbolt flashes, and the first
		/// interval of the variable-wild multiplier cycling.
		/// </summary>
		const float OverlapImagesTime = 0.1f;
		/// <summary>
		/// Fraction of the reel width that the widest symbol is scaled to in InitializeIcons.
		/// </summary>
		const float ScaleImageFactor = 0.832f;
		/// <summary>
		/// Passed to ReelsLightIntensity as the red, green and blue level of every reel background
		/// while paylines show; the alpha stays 1.
		/// </summary>
		const float BlackoutReelAlpha = 0.75f;

		/// <summary>
		/// Selects which handler Update runs each frame; Accelerate, Pause and None run none.
		/// </summary>
		ESlotPhase _slotPhase;
		/// <summary>
		/// The phase in force when Pause(true) was called, put back by Pause(false).
		/// </summary>
		ESlotPhase _oldSlotPhase;
		/// <summary>
		/// 90% of the summed symbol height of the last reel laid out by InitializeIcons; each reel
		/// overwrites it, and LinearShake divides by it to turn the bounce amplitude into degrees.
		/// </summary>
		float _reelHeight;
		float _elapsedAccelerationTime;
		/// <summary>
		/// Target stop positions shared by the stop-all handler and the nudge handler, one entry
		/// per reel in _reelInfos.
		/// </summary>
		int[] _stopPositions;
		/// <summary>
		/// Raised at the end of a reel's bounce, by StopAllAnimations, or at once when StopReel
		/// targets a locked reel; WaitReelStop and ContinueSpinBeforeReelStop poll it.
		/// </summary>
		bool _reelIsStopped;
		SoundController _soundController;
		bool _showPaylinesLoopInfinitely;
		SlotSoundId _spinSound;
		GameObject[] _anticipationAnimations;
		GameObject[] _reelFrameAnimations;
		/// <summary>
		/// One entry per reel whose GameObject exists, in config order; the per-reel arrays and the
		/// reel ids in the public calls index into this list.
		/// </summary>
		readonly List<ReelInfo> _reelInfos = new List<ReelInfo>();
		/// <summary>
		/// Turns per second used for acceleration and stopping; SetupAnimation raises it to the
		/// anticipation speed and SetInternalStateToDefault restores the base speed.
		/// </summary>
		float _currentReelSpinSpeed;
		/// <summary>
		/// Extra seconds an anticipation reel keeps spinning before it starts stopping.
		/// </summary>
		float _reelSpinTime;
		ReelStopAnimationId _currentAnimation;
		/// <summary>
		/// Reel and stop position of the latest StopReel call, read every frame by the StopByOne
		/// handler; both are -1 until the first call.
		/// </summary>
		int _reelId = -1;
		int _stopIndex = -1;
		/// <summary>
		/// Offset added to Tease1 to pick the tease stop sound; Tease and AnticipationWin stops
		/// raise it and SetInternalStateToDefault resets it to 0.
		/// </summary>
		int _teaseId;
		float _currentNudgeTimeProcessing;
		/// <summary>
		/// Reel angles captured when a nudge starts; NudgeHandler interpolates from these toward
		/// the targets.
		/// </summary>
		float[] _currentReelAngles;
		/// <summary>
		/// Indexed [reel, level] with three levels, one per win animation clip.
		/// </summary>
		GameObject[,] _winAnimations;
		Coroutine _blinkingIconsCoroutine;
		/// <summary>
		/// Symbols blinking from the latest PlayTeaseAnimations call, kept so an empty call can
		/// relight them.
		/// </summary>
		List<ReelSymbolInfo> _blinkingSymbols = new List<ReelSymbolInfo>();
		Image[] _thunderboltImages;
		bool _freeSpinMode;
		/// <summary>
		/// Duration of each variable-wild cycle; setting it to 0 makes a running cycle finish
		/// without waiting further frames.
		/// </summary>
		float _timeVariableMultiplierAnimation;
		/// <summary>
		/// Multiplier containers shown by variable-wild animations; they stay visible until the
		/// next Spin hides them.
		/// </summary>
		List<GameObject> _variableMultiplierGo = new List<GameObject>();
		/// <summary>
		/// Reels Spin was told to hold still; SpinReels sets them to None instead of rotating them.
		/// </summary>
		List<ReelInfo> _lockedReels = new List<ReelInfo>();
		Coroutine _winAnimationsCoroutine;
		/// <summary>
		/// Handle of the running variable-wild animation, cleared at the end of its coroutine;
		/// while set, StopAllReels returns it instead of starting a stop.
		/// </summary>
		IAsyncWaitHandle _variableWildOp;
		Coroutine _thunderboltFreeSpinAnimation;
		/// <summary>
		/// _spinMode holds the mode of the current Spin call and is reset to Normal before Spin
		/// returns; _prevSpinMode keeps the requested mode so a repeated Bonus spin does not
		/// restart the bonus spin sound.
		/// </summary>
		SlotSpinModeId _spinMode;
		SlotSpinModeId _prevSpinMode;
		/// <summary>
		/// Makes OnStopAllReels run once per stop-all rather than every frame of it.
		/// </summary>
		bool _isStopAllReelsSound = false;
		/// <summary>
		/// Seconds the main message has been visible; Update hides it after ShowMessageTime.
		/// </summary>
		float _messageTimer = 0;

		/// <summary>
		/// Must run before any other member: it sets Config and Resources, which
		/// SetEnableTournament and most methods read, and fills _reelInfos, whose count sizes the
		/// arrays built afterwards in InitializeAnimations.
		/// </summary>
		internal void Initialize(ISlotConfig config, IGameSlotResources resources)
		{
			Config = config;
			Resources = resources;

			// set parent for slot
			resources.SlotTransform.SetParent(transform, false);
			// SetParent with false keeps the slot's local values; the position is then zeroed so
			// the slot sits at this view's origin.
			resources.SlotTransform.localPosition = Vector3.zero;

			// Applies the non-tournament scaling for narrow screens; it reads Resources and
			// Config, so it must follow the two assignments above.
			SetEnableTournament(false);
			// initialize screen
			for (var i = 0; i < config.NumberOfReels; i++)
			{
				var reelGo = resources.GetReel(i);
				if(reelGo == null) 
				{
					// A missing reel gets no ReelInfo, so later reels move down one place in
					// _reelInfos.
					continue;
				}

				// Symbols are parented to this axis object and reels spin by rotating it; as first
				// sibling it draws beneath the reel's other children.
				var axisReelGo = new GameObject("reelAxis");
				axisReelGo.transform.SetParent(reelGo.transform);
				axisReelGo.transform.localScale = Vector3.one;
				axisReelGo.transform.localPosition = Vector3.zero;
				axisReelGo.transform.SetAsFirstSibling();
				var reelInfo = new ReelInfo
				{
					ReelGo = reelGo,
					AxisReelGo = axisReelGo,
					ReelPhase = EReelPhase.None
				};

				var reel = config.Reels[i];

				// create reel symbols data
				var symbols = new List<ReelSymbolInfo>(reel.Count);
				foreach (var s in reel)
				{
					var symbolInfo = new ReelSymbolInfo
					{
						IsBlank = s.IsBlank,
						Name = s.Name,
						Priority = s.Priority
					};
					var symbolGo = resources.GetSymbol(s);

					// create variable multiplier with animations
					if (s.Tag == SymbolTagId.VariableWild)
						CreateVariableMultiplier(symbolGo, reel.VariableMultipliers,resources);
					
					// Only symbols with a GameObject are kept, so a reel's symbol count, and with
					// it the angle per symbol, counts those alone.
					if (symbolGo != null)
					{
						symbolInfo.ImageGo = symbolGo;
						symbolInfo.Image = symbolGo.GetComponent<Image>();
						symbols.Add(symbolInfo);
					}
				}

				// initialize symbols in reel
				var reelSymbols = InitializeIcons(reelInfo.ReelGo, reelInfo.AxisReelGo, symbols);
				reelInfo.ReelSymbols = reelSymbols;

				// Re-adding the spin light as last sibling draws it over the axis and its symbols.
				var spinLightOn = reelInfo.ReelGo.transform.FindChild("SpinLight");
				SetLastInRenderQueue(spinLightOn.transform);

				_reelInfos.Add(reelInfo);
			}

			// sounds
			_soundController = new SoundController(gameObject, resources, AppTools.AudioManager);

			// initialize animations
			InitializeAnimations(resources);

			// create glow for edges
			InitializeEdges(resources.GetEdges());

			InitializeThunderboltAnimations(resources);
		}

		/// <summary>
		/// Wraps copies of the normal reel background around the axis as a closed ring behind the
		/// symbols. Each tile keeps the prefab's aspect at the reel width and spans 2*atan(h/2r) of
		/// the circle, so PI / atan(h/2r) rounded up tiles close the ring; the radius is then
		/// recomputed so that many tiles of height h fit exactly. Example: h = 100 and r = 200 give
		/// atan(0.25) = 0.245, 12.8 rounded to 13 tiles 27.7 degrees apart, and radius 100 / (2 *
		/// tan(PI/13)) = 202.8.
		/// </summary>
		private void InitializeBackgroundReel(GameObject axisReel, Rect reel,float radius) {

			var prefab = Resources.GetReelBackground(SlotSpinModeId.Normal);
			if (prefab == null) 
				return;

			var bgImage = prefab.GetComponent<Image>();
			if (bgImage == null)
				return;

			bgImage.preserveAspect = false;

			var root = new GameObject("ReelBackground");
			root.transform.SetParent(axisReel.transform, false);
			// Sibling 0 puts the ring before the symbols under the axis, so the symbols draw over
			// it.
			root.transform.SetSiblingIndex(0);

			var bgRectTransform = prefab.GetComponent<RectTransform>();
			var reelHeight = reel.width * bgRectTransform.rect.height / bgRectTransform.rect.width;

			var tilesCount = Mathf.CeilToInt(Mathf.PI / Mathf.Atan(reelHeight / (2 * radius)));

			radius = reelHeight / (2 * Mathf.Tan(Mathf.PI / tilesCount));
			var angle = 360f / tilesCount;

			for (var i = 0; i < tilesCount; i++) 
			{
				var image = UnityEngine.Object.Instantiate(prefab);
				image.transform.SetParent(root.transform, false);
				image.SetActive(true);
				image.GetComponent<RectTransform>().sizeDelta = new Vector2(reel.width, reelHeight);

				var deltaAngle = Quaternion.Euler(angle * i, 0, 0);
				var position = deltaAngle * Vector3.forward;
				position.Normalize();
				// Each tile sits radius units out along its rotated forward vector and faces
				// outward, the same layout InitializeIcons uses for symbols.
				var offset = position * radius;
				image.transform.localRotation = deltaAngle;
				image.transform.localPosition = offset;
			}
		}

		/// <summary>
		/// Builds under the symbol a hidden container named after the VariableWild tag, holding one
		/// hidden image per multiplier entry that has an image, each with an optional hidden glow
		/// image as its first child. PlayVariableWildAnimationsInternal finds the container by that
		/// name, cycles the children by index and lights child 0 of the chosen one as its glow.
		/// </summary>
		private void CreateVariableMultiplier(GameObject symbolGo, ISlotVariableWildInfo[] variableMultipliers, IGameSlotResources resources) {
			var multiplierGo = new GameObject(SymbolTagId.VariableWild.ToString());
			multiplierGo.transform.SetParent(symbolGo.transform, false);

			GameObject symbolImageAnimation = null;

			foreach (var variableWildInfo in variableMultipliers) {
				symbolImageAnimation = resources.GetSymbolMultiplier(variableWildInfo.Multiplier, false);

				if (!(symbolImageAnimation == null)) {
					symbolImageAnimation.transform.SetParent(multiplierGo.transform, false);
					
					var image = symbolImageAnimation.GetComponent<Image>();
					image.preserveAspect = true;
					// SetNativeSize sizes the image to its sprite, and preserveAspect keeps its
					// proportions if the rect changes later.
					image.SetNativeSize();
					symbolImageAnimation.transform.SetAsLastSibling();
					symbolImageAnimation.SetActive(false);

					var backShiningGO = resources.GetSymbolMultiplier(variableWildInfo.Multiplier, true);
					if (!(backShiningGO == null)) {
						backShiningGO.transform.SetParent(symbolImageAnimation.transform, false);
						var backShiningImage = backShiningGO.GetComponent<Image>();
						backShiningImage.preserveAspect = true;
						backShiningImage.SetNativeSize();
						backShiningGO.SetActive(false);
					}
				}
			}
			multiplierGo.SetActive(false);
		}

		/// <summary>
		/// Collects every Image under the background's "Animations" child and hides them for
		/// ThunderboltAnimationHandler to flash; without that child the array stays null, which the
		/// free-spin setter and StopAnimation check for.
		/// </summary>
		private void InitializeThunderboltAnimations(IGameSlotResources resources) 
		{
			var bgImageAnim = resources.GetBackground().transform.FindChild("Animations");
			if (bgImageAnim) 
			{
				_thunderboltImages = bgImageAnim.GetComponentsInChildren<Image>();

				foreach (var image in _thunderboltImages)
				{
					image.gameObject.SetActive(false);
				}
			}
		}

		public ISlotConfig Config { get; private set; }
		public IGameSlotResources Resources { get; private set; }

		/// <summary>
		/// Shows the main message and restarts the timer Update uses to hide it after
		/// ShowMessageTime; null or empty text, or a message object without a Text child, hides it
		/// instead.
		/// </summary>
		public void SetMessageText(string messageText)
		{
			var messageGo = Resources.GetMessage();
			if (messageGo != null)
			{
				if (string.IsNullOrEmpty(messageText))
				{
					messageGo.SetActive(false);
				}
				else
				{
					var messageTextComponent = messageGo.GetComponentInChildren<Text>();
					if (messageTextComponent != null)
					{
						messageTextComponent.text = messageText;
						_messageTimer = 0f;
						messageGo.SetActive(true);
					}
					else
					{
						messageGo.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Same show and hide rules as SetMessageText, but with no timer: this message stays until
		/// called again with empty text.
		/// </summary>
		public void SetMessageTextEx(string messageText)
		{
			var messageEx = Resources.GetMessageEx();
			if (messageEx != null)
			{
				if (string.IsNullOrEmpty(messageText))
				{
					messageEx.SetActive(false);
				}
				else
				{
					var messageTextComponent = messageEx.GetComponentInChildren<Text>();
					if (messageTextComponent != null)
					{
						messageTextComponent.text = messageText;
						messageEx.SetActive(true);
					}
					else
					{
						messageEx.SetActive(false);
					}
				}
			}
		}

		/// <summary>
		/// Each symbol takes 360/count degrees and position p maps to 360 - p * step, as in
		/// PositionToAngle; 20 symbols and position 3 give 306 degrees. Needs one entry per reel in
		/// _reelInfos.
		/// </summary>
		public void SetReelPositions(int[] reelPositions)
		{
			for (var i = 0; i < _reelInfos.Count; i++)
			{
				var angle = 360f / _reelInfos[i].ReelSymbols.Count;
				_reelInfos[i].AxisReelGo.transform.rotation = Quaternion.Euler(360f - reelPositions[i] * angle, 0, 0);
			}
		}

		/// <summary>
		/// Each override's GameObject is fetched only to copy its sprite and rect size onto the
		/// reel symbol with the same Index, then destroyed. When none is found a bare Image object
		/// stands in, so its sprite is the one copied.
		/// </summary>
		public void SetSymbolOverrides(ISlotSymbolInstance[] symbolOverrides)
		{
			foreach (var symbol in symbolOverrides)
			{
				var symbolGo = Resources.GetSymbol(symbol);
				if (symbolGo == null)
				{
					symbolGo = new GameObject(symbol.Name, typeof(Image));
				}

				var rect = symbolGo.GetComponent<RectTransform>().rect;

				var reelSymbol = _reelInfos[symbol.ReelIndex].ReelSymbols.Find(s => s.Index == symbol.Index);
				reelSymbol.Image.sprite = symbolGo.GetComponent<Image>().sprite;
				reelSymbol.ImageGo.GetComponent<RectTransform>().sizeDelta = new Vector2(rect.width, rect.height);
				Destroy(symbolGo);
			}
		}

		public void Spin(SlotSpinModeId spinMode, int[] lockedReels)
		{
			_spinMode = spinMode;
			// Locked reels are recorded before acceleration starts because SpinReels checks the
			// list on every rotation.
			SetLockedReels(lockedReels);

			if(_spinMode == SlotSpinModeId.Bonus) 
				PlayAnimation(SlotAnimationId.BonusSpin);

			// StopAllAnimations stops every coroutine on this behaviour, so it runs before the
			// acceleration coroutine below is started; it keeps the bonus spin animation only
			// because _spinMode was just set to Bonus or ClassicBonus.
			StopAllAnimations();
			// Hides multiplier containers still shown from the last spin's variable wilds.
			StopVariableWildAnimationsInternal(true);

			if (spinMode == SlotSpinModeId.ClassicBonus)
				FreeSpinsMode = true;

			var reelsOn = _reelInfos.Select((r,i) => i).ToArray();
			SpinLightOn(reelsOn, true);

			// Update has no Accelerate handler, so AccelerateReels turns the reels until it
			// switches the phase to Spin.
			_slotPhase = ESlotPhase.Accelerate;
			_elapsedAccelerationTime = 0;

			foreach (var reel in _reelInfos)
			{
				reel.ReelPhase = EReelPhase.Spin;
			}

			SetReelBackground(spinMode);

			StartCoroutine(AccelerateReels(_reelInfos, Config.VisualConfig.ReelParams.AccelerationTime));

			// A Bonus spin starts the bonus loop only when the previous spin was not Bonus, so a
			// run of bonus spins keeps one loop going; _spinSound is left unchanged here.
			if(_spinMode == SlotSpinModeId.Bonus) {
				if(_spinMode != _prevSpinMode)
					_soundController.Play(SlotSoundId.ReelSpinBonus, 0f);
			}
			else {
				if (FreeSpinsMode)
					_spinSound = SlotSoundId.ReelSpinBonus;
				else
					_spinSound = SlotSoundId.ReelSpin;

				_soundController.Stop(SlotSoundId.ReelSpinBonus);
				// The second argument is a random value between 0 and 1.
				_soundController.Play(_spinSound, Random.value);
			}

			// With the mode back at Normal, a later StopAllAnimations call stops the bonus spin
			// animation; _prevSpinMode keeps the requested mode for the next Spin.
			_spinMode = SlotSpinModeId.Normal;
			_prevSpinMode = spinMode;
		}

		/// <summary>
		/// Puts the spin mode's background sprite, or the Normal one when the mode has none, on
		/// every ring tile under each reel's "ReelBackground" container.
		/// </summary>
		private void SetReelBackground(SlotSpinModeId spinMode) 
		{
			var bgPrefab = Resources.GetReelBackground(spinMode);
			if (bgPrefab == null) {
				bgPrefab = Resources.GetReelBackground(SlotSpinModeId.Normal);
			}
			if (bgPrefab != null) {
				foreach (var reelInfo in _reelInfos) {
					var bgContainer = reelInfo.AxisReelGo.transform.FindChild("ReelBackground");
					if (bgContainer != null) {
						var sprite = bgPrefab.GetComponent<Image>().sprite;
						foreach (var image in bgContainer.GetComponentsInChildren<Image>()) {
							image.sprite = sprite;
						}
					}
				}
			}
		}

		/// <summary>
		/// Values are positions in _reelInfos; null means no reel is locked.
		/// </summary>
		private void SetLockedReels(int[] lockedReels)
		{
			_lockedReels.Clear();
			if (lockedReels != null) {
				foreach (var l in lockedReels) {
					_lockedReels.Add(_reelInfos[l]);
				}
			}
		}

		/// <summary>
		/// Tints each listed reel's "SpinLight" with MainColor and shows or hides it.
		/// </summary>
		private void SpinLightOn(int[] reelIndexes, bool enabled)
		{
			foreach (var reelIndex in reelIndexes)
			{
				var spinLight = _reelInfos[reelIndex].ReelGo.transform.FindChild("SpinLight");
				var spinImage = spinLight.GetComponent<Image>();
				spinImage.color = GetNormalizedColor(Config.VisualConfig.MainColor);
				spinLight.gameObject.SetActive(enabled);
			}
		}

		/// <summary>
		/// Only zeroes the variable-wild duration, so a running variable-wild animation resolves at
		/// its next step without waiting further frames.
		/// </summary>
		public void StopAllReels()
		{
			StopVariableWildAnimationsInternal(false);
		}

		/// <summary>
		/// While variable wilds are still animating, a stop request only hurries them and hands
		/// back their handle. Otherwise the handle completes once every reel has stopped and
		/// bounced and the variable wilds have finished animating.
		/// </summary>
		public IAsyncWaitHandle StopAllReels(int[] reelStops, ISlotSymbolInstance[] variableWilds)
		{
			if (_variableWildOp != null)
			{
				StopVariableWildAnimationsInternal(false);
				return _variableWildOp;
			}

			return this.CreateWaitObject(StopAllReelsInternal(reelStops, variableWilds));
		}

		public IAsyncWaitHandle ShowPaylines(ISlotWinInfo[] lineWins, bool loopInfinitely)
		{
			return this.CreateWaitObject(ShowPaylinesInternal(lineWins, loopInfinitely));
		}

		/// <summary>
		/// Update's StopByOne handler then moves reelId to stopPosition while the other reels keep
		/// spinning at base speed. A locked reel counts as stopped at once. Anticipation stops
		/// first keep the reel spinning for _reelSpinTime, which SetupAnimation sets before it is
		/// read below. The handle completes when the bounce raises _reelIsStopped.
		/// </summary>
		public IAsyncWaitHandle StopReel(int reelId, int stopPosition, ReelStopAnimationId animation)
		{
			_reelId = reelId;
			_stopIndex = stopPosition;
			_reelIsStopped = false;

			var lockedReel = _lockedReels.Find(r => r.Equals(_reelInfos[reelId]));
			if (lockedReel != null)
			{
				_reelIsStopped = true;
			}

			_currentAnimation = animation;
			bool isAnticipation = SetupAnimation(_currentAnimation, _reelId);
			// While paused the phase is left as Pause, so Pause(false) restores the saved phase.
			if (_slotPhase != ESlotPhase.Pause)
				_slotPhase = ESlotPhase.StopByOne;

			if (isAnticipation)
			{
    			return this.CreateWaitObject(ContinueSpinBeforeReelStop(_reelSpinTime));
			}
			return this.CreateWaitObject(WaitReelStop());
		}

		public IAsyncWaitHandle PlayVariableWildAnimations(ISlotSymbolInstance[] symbols, bool withAnimation = true)
		{
			// Without animation the duration is 0, so each wild cycles to its multiplier without
			// waiting frames; the handle is stored so StopAllReels can hurry and return it.
			var t = withAnimation ? Config.VisualConfig.VariableWildTimeout : 0f;
			_variableWildOp = this.CreateWaitObject(PlayVariableWildAnimationsInternal(symbols, t));

			return _variableWildOp;
		}

		public IAsyncWaitHandle PlayNudgeAnimations(int[] finalStopPositions)
		{
			// Completes when NudgeHandler has moved every reel to finalStopPositions and set the
			// phase to None.
			return this.CreateWaitObject(PlayNudgeAnimationsInternal(finalStopPositions));
		}

		public IAsyncWaitHandle ShowAllPaylines(ISlotWinInfo[] lineWins)
		{
			return this.CreateWaitObject(ShowAllPaylinesInternal(lineWins));
		}

		public IAsyncWaitHandle ShowSinglePayline(ISlotWinInfo lineWin, bool highlightPayline, bool loopInfinitely)
		{
			return this.CreateWaitObject(ShowSinglePaylineInternal(lineWin, highlightPayline, loopInfinitely));
		}

		/// <summary>
		/// Clamps intensity to 3 and maps levels 1 to 3 onto win animation columns 0 to 2; 0 or
		/// below plays nothing. Example: intensity 5 becomes 3, column 2, the flashing variant.
		/// </summary>
		public void PlayWinAnimations(int intensityLevel, float time, bool reelAnimation)
		{
            intensityLevel = Math.Min(3, intensityLevel);
			if(intensityLevel > 0) {
				_winAnimationsCoroutine = StartCoroutine(WinAnimations(intensityLevel-1, time, reelAnimation));
			}
		}

		public void StopWinAnimations() 
		{
			if(_winAnimationsCoroutine != null)
				StopCoroutine(_winAnimationsCoroutine);

			foreach(var win in _winAnimations)
			{
				win.SetActive(false);
			}
			foreach(var frame in _reelFrameAnimations) {
				frame.SetActive(false);
			}

			StopVariableWildAnimationsInternal(false);
		}

		/// <summary>
		/// Blinks the bonus symbols among the given ones for up to 60 seconds, starting dark, 0.5 s
		/// per phase. Only symbols flagged IsBonus blink, and only the first _reelInfos.Count
		/// entries are read. Null or empty input ends the tease blink and relights the symbols it
		/// was blinking.
		/// </summary>
		public void PlayTeaseAnimations(ISlotSymbolInstance[] symbols)
		{
			if (_blinkingIconsCoroutine != null)
			{
				// Stopping the old blink first keeps two blink coroutines from tinting the same
				// images.
				StopCoroutine(_blinkingIconsCoroutine);
				_blinkingIconsCoroutine = null;
			}

			if (symbols == null || !symbols.Any())
			{
				if (_blinkingSymbols.Count > 0)
				{
					IconsToLight(_blinkingSymbols);
					_blinkingSymbols.Clear();
				}
				return;
			}

			var reelInfoSymbolsToBlink = new List<ReelSymbolInfo>();

			for (int i = 0; i < symbols.Length && i < _reelInfos.Count; i++)
			{
				var reelInfo = _reelInfos[symbols[i].ReelIndex];
				var index = symbols[i].Index;

				foreach (var symb in reelInfo.ReelSymbols)
				{
					if (symb.Index == index && symbols[i].IsBonus)
					{
						reelInfoSymbolsToBlink.Add(symb);
						break;
					}
				}
			}

			// Kept so the next empty call relights exactly these symbols; BlinkIcons sorts this
			// list in place.
			_blinkingSymbols = reelInfoSymbolsToBlink;
			_blinkingIconsCoroutine = StartCoroutine(BlinkIcons(reelInfoSymbolsToBlink, _reelInfos, 60f, 0.5f, 0.5f, false));
		}

		/// <summary>
		/// Resets the view to its idle look. StopAllCoroutines ends every coroutine on this
		/// behaviour, bounces included, so _reelIsStopped is raised here since a stopped bounce can
		/// no longer raise it. Reel phases are left as they are; Spin sets them.
		/// </summary>
		public void StopAllAnimations()
		{
			StopAllCoroutines();
			RestoreSequence(_reelInfos);
			ReelsLightIntensity(1);
			_reelIsStopped = true;

			foreach (var anim in _anticipationAnimations)
			{
				anim.SetActive(false);
			}
			foreach (var anim in _reelFrameAnimations) {
				anim.SetActive(false);
			}

			for (var i = 0; i < _winAnimations.Length; i++)
			{
				// Walks the two-dimensional array by a flat index, row i / columns and column i %
				// columns; with 5 reels and 3 levels, i = 7 gives [2, 1].
				_winAnimations[i/_winAnimations.GetLength(1), i%_winAnimations.GetLength(1)].SetActive(false);
			}

			StopVariableWildAnimationsInternal(false);

			foreach (var reelInfo in _reelInfos)
			{
				ChangeIconsHighlight(reelInfo, true);
			}

			HideAllPaylines();
			// Restores the base spin speed and time that anticipation stops change and zeroes the
			// tease counter.
			SetInternalStateToDefault();
			if (_spinMode != SlotSpinModeId.Bonus && _spinMode != SlotSpinModeId.ClassicBonus)
				StopAnimation(SlotAnimationId.BonusSpin);
		}

		public void StopReelSpinBonusSound()
		{
			_soundController.Stop(SlotSoundId.ReelSpinBonus);
			_soundController.Play(SlotSoundId.ReelSpinBonusEnd);
		}

		/// <summary>
		/// The handle completes when the sound stops playing. A sound already playing is not
		/// restarted unless resetIfAlreadyPlaying is set; the handle then waits for the current
		/// playback. Without a sound controller it completes at once.
		/// </summary>
		public IAsyncWaitHandle PlaySound(SlotSoundId sound, bool resetIfAlreadyPlaying = false) {
			return this.CreateWaitObject(PlaySoundInternal(sound, resetIfAlreadyPlaying));
		}

		/// <summary>
		/// Places and scales the slot by screen aspect, later assignments overriding earlier ones.
		/// Enabled, below a 640/368 aspect the slot moves right, with more changes at or below 1.5
		/// and at or below 480/348, and every enabled case then moves it up 8. Example, enabled, 5
		/// reels, aspect 1.5: scale 1.5 / 1.62 = 0.926, position (100, 35) + (7, 0) = (107, 35),
		/// then (107, 43). Disabled, scale is 0.95 at or below 1.5 and 0.89 at or below 640/496.
		/// </summary>
		public void SetEnableTournament(bool enable)
		{
			if (enable)
			{
				var rt = Resources.SlotTransform.gameObject.GetComponent<RectTransform>();
				if (rt == null)
				{
					rt = Resources.SlotTransform.gameObject.AddComponent<RectTransform>();
				}

				if (Camera.main.aspect < (640 / 368f))
				{
					rt.anchoredPosition = Vector2.zero;
					rt.localScale = Vector3.one;
					rt.anchoredPosition = new Vector2(100, 0);

					if (Config.NumberOfReels == 5)
					{
						rt.anchoredPosition += new Vector2(7, 0);
					}

					//existence of a selector black bar
					if (Camera.main.aspect <= 1.5f)
					{
						float scale = Camera.main.aspect / 1.62f;
						rt.localScale = new Vector3(scale, scale, 1);
						rt.anchoredPosition = new Vector2(100, 35);

						if (Config.NumberOfReels == 5)
						{
							rt.anchoredPosition += new Vector2(7, 0);
						}

						if (Camera.main.aspect <= (480f / 348f))
						{
							rt.anchoredPosition = new Vector2(107.5f, 83f);
						}
					}
				}

				rt.anchoredPosition += new Vector2(0f, 8f);
			}
			else
			{
				if (Camera.main.aspect <= 1.5f)
				{
					var rt = Resources.SlotTransform.gameObject.GetComponent<RectTransform>();
					if (rt == null)
					{
						rt = Resources.SlotTransform.gameObject.AddComponent<RectTransform>();
					}
					rt.localScale = new Vector3(0.95f, 0.95f, 1);

					if (Camera.main.aspect <= (640f / 496f))
					{
						rt.localScale = new Vector3(0.89f, 0.89f, 1);
					}
				}
			}
		}

		/// <summary>
		/// Pause swaps in the Pause phase, which Update ignores, so frame handlers stop turning
		/// reels; unpausing restores the saved phase. The spin sound is paused or resumed while any
		/// reel is not None, and stopped otherwise.
		/// </summary>
		public void Pause(bool pause) {
		    if (pause) {
		        _oldSlotPhase = _slotPhase;
		        _slotPhase = ESlotPhase.Pause;
		    }
		    else {
		        _slotPhase = _oldSlotPhase;
		    }
			if (_reelInfos.Any(ri => ri.ReelPhase != EReelPhase.None))
				_soundController.Pause(_spinSound, pause);
			else
				_soundController.Stop(_spinSound);
		}

		protected override void Dispose(bool disposing)
		{
		}

		void Start() {
			ShowPaylineCounter(Config.NumberOfPaylines);
		}

		void Update()
		{
			var messageGo = Resources.GetMessage();
			if (messageGo != null && messageGo.activeSelf)
			{
				// Uses scaled frame time, so the message timeout follows the game's time scale.
				_messageTimer += Time.deltaTime;

				if (_messageTimer > Config.VisualConfig.ShowMessageTime) {
					messageGo.SetActive(false);
				}
			}

            // Each handler advances reels by one frame's step; Accelerate, Pause and None have no
            // case here.
            switch (_slotPhase)
			{
				case ESlotPhase.Spin:
					SpinHandler();
					break;
				case ESlotPhase.StopAllReels:
					StopAllReelsHandler(_stopPositions);
					break;
				case ESlotPhase.StopByOne:
					StopReelHandler(_reelId, _stopIndex);
					break;
				case ESlotPhase.Nudge:
					NudgeHandler(_stopPositions);
					break;
			}

			// Runs every frame during free spins; PlayAnimation starts the thunderbolt coroutine
			// only when none is running, and otherwise just reactivates the bonus animation
			// object.
			if (FreeSpinsMode)
			{
				PlayAnimation(SlotAnimationId.BonusSpin);
			}
		}

		/// <summary>
		/// Setting it false stops the thunderbolt coroutine and hides every thunderbolt image;
		/// setting it true only sets the flag, and Update then plays the bonus animation. Every
		/// reel stop and every stop-all sets it false.
		/// </summary>
		private bool FreeSpinsMode
		{
			get
			{
				return _freeSpinMode;
			}

			set
			{
				_freeSpinMode = value;

				if (!_freeSpinMode)
				{
					if (_thunderboltFreeSpinAnimation != null)
						StopCoroutine (_thunderboltFreeSpinAnimation);

					if(_thunderboltImages != null)
					{
						for (var i = 0; i < _thunderboltImages.Length; i++)
						{
							_thunderboltImages [i].gameObject.SetActive (false);
						}
					}

					_thunderboltFreeSpinAnimation = null;
				}
			}
		}

		/// <summary>
		/// Maps the first three bytes, 0 to 255, onto Unity's 0 to 1 channels; [255, 128, 0] gives
		/// (1, 0.502, 0). Needs at least three entries.
		/// </summary>
		static Color GetNormalizedColor(byte[] color, float alpha = 1)
		{
			return new Color(color[0] / 255f, color[1] / 255f, color[2] / 255f, alpha);
		}

		IEnumerator WinAnimations(int intensityLevel, float time, bool reelAnimation)
		{
            // Levels 0 and 1 show the frame once. Level 2 flashes the reel frames on and off every
            // OverlapImagesTime seconds, using real time, until the time is up.
            if (intensityLevel < 2) {

                for(var i = 0; i < _reelInfos.Count; i++)
                {
                    _winAnimations[i, intensityLevel].SetActive(true);
					// Levels 0 and 1 show the reel frames only when reelAnimation is set but hide
					// them afterwards either way; level 2 flashes them regardless of the flag.
					if (reelAnimation) {
						_reelFrameAnimations [i].SetActive (true);
					}
                }
                yield return new WaitForSeconds(time);
                for(var i = 0; i < _reelInfos.Count; i++)
                {
                    _winAnimations[i, intensityLevel].SetActive(false);
					_reelFrameAnimations [i].SetActive (false);
                }
			}
            else { 
				var startTime = Time.realtimeSinceStartup;
                for (var i = 0; i < _reelInfos.Count;i++)
                {
                    _winAnimations[i, intensityLevel].SetActive(true);
                }
                
                // The elapsed check uses unscaled real time while WaitForSeconds uses scaled time,
                // and it runs only before each 0.2 s on/off pair, so flashing can last up to one
                // pair past time; 2 s gives about ten pairs at normal time scale.
                while (Time.realtimeSinceStartup - startTime < time)
                {
                    
                    for (var i = 0; i < _reelInfos.Count;i++)
                    { 
						_reelFrameAnimations [i].SetActive (true);
                    }
                    yield return new WaitForSeconds(OverlapImagesTime);
                    for (var i = 0; i < _reelInfos.Count; i++)
                    {
						_reelFrameAnimations [i].SetActive (false);
                    }
                    yield return new WaitForSeconds(OverlapImagesTime);
                }
                for (var i = 0; i < _reelInfos.Count; i++)
                {
                    _winAnimations[i, intensityLevel].SetActive(false);
                }
            }
		}
		/// <summary>
		/// For each spinning reel, jumps to its stop angle minus 360 * delayTime degrees, the arc
		/// one turn per second covers in delayTime; the stop handler then rolls the reel forward
		/// through that arc. Example: StopTime 0.25 puts each reel 90 degrees short of its stop.
		/// </summary>
		void SetReelPositionsWithDelay(int[] reelPositions, float delayTime)
		{
			for (var i = 0; i < _reelInfos.Count; i++)
			{
				if(_reelInfos[i].ReelPhase == EReelPhase.Spin) 
				{
					var angle = 360f / _reelInfos[i].ReelSymbols.Count;
					var delta = CalculateSpeedTurn(1) * delayTime;
					_reelInfos[i].AxisReelGo.transform.rotation = Quaternion.Euler(360f - reelPositions[i] * angle - delta, 0, 0);
				}
			}
		}

		/// <summary>
		/// For each reel, builds a hidden anticipation glow in MainColor, a reel frame in
		/// SecondaryColor scaled to 0.783, and three win animations, all under the background and
		/// copying the reel's rect. Arrays are sized from _reelInfos, so this runs after the reels
		/// exist.
		/// </summary>
		void InitializeAnimations(IGameSlotResources resources)
		{
			var bgGameContent = resources.GetBackground();
			var reelAnticipationAnimation = resources.GetAnimation(SlotAnimationId.ReelAnticipation);
			var reelFrameAnimation = resources.GetAnimation (SlotAnimationId.ReelFrame);
			_anticipationAnimations = new GameObject[_reelInfos.Count];
			_reelFrameAnimations = new GameObject[_reelInfos.Count];

			for (var i = 0; i < _reelInfos.Count; i++)
			{
				var animation = InitializeAnimation(reelAnticipationAnimation, bgGameContent, _reelInfos[i].ReelGo.GetComponent<RectTransform>(),
					GetNormalizedColor(Config.VisualConfig.MainColor));
				_anticipationAnimations[i] = animation;

				animation = InitializeAnimation(reelFrameAnimation, bgGameContent, _reelInfos[i].ReelGo.GetComponent<RectTransform>(), 
					GetNormalizedColor(Config.VisualConfig.SecondaryColor));
				animation.transform.localScale = new Vector3(0.783f, 0.783f, 1);
				_reelFrameAnimations[i] = animation;
			}

			var winAnimClips = new[] {SlotAnimationId.WinAnimation_01, SlotAnimationId.WinAnimation_02, SlotAnimationId.WinAnimation_03};
			_winAnimations = new GameObject[_reelInfos.Count, winAnimClips.Count()];
			for (var i = 0; i < _reelInfos.Count;i++)
			{
				for (var j = 0; j < winAnimClips.Length; j++)
				{
					GameObject winAnimationPrefab = resources.GetAnimation(winAnimClips[j]);
					GameObject winAnimationGO = InitializeAnimation(winAnimationPrefab, bgGameContent, _reelInfos[i].ReelGo.GetComponent<RectTransform>(),
						GetNormalizedColor(Config.VisualConfig.MainColor));

					// Instantiate names copies with a "(Clone)" suffix, so these checks pick out
					// the three win clips and give them alpha 100, 150 and 200 of 255; the first
					// is also raised 10 units.
					if (winAnimationGO.name == "WinAnimation_01(Clone)") {
						winAnimationGO.transform.localPosition = winAnimationGO.transform.localPosition + new Vector3(0f, 10f, 0f);
						winAnimationGO.GetComponent<Image>().color = GetNormalizedColor(Config.VisualConfig.MainColor, 100/255f);
					}
					if (winAnimationGO.name == "WinAnimation_02(Clone)") {
						winAnimationGO.GetComponent<Image>().color = GetNormalizedColor(Config.VisualConfig.MainColor, 150/255f);
					}
					if (winAnimationGO.name == "WinAnimation_03(Clone)") {
						winAnimationGO.GetComponent<Image>().color = GetNormalizedColor(Config.VisualConfig.MainColor, 200/255f);
					}

					_winAnimations[i, j] = winAnimationGO;
				}
			}
		}

		/// <summary>
		/// Copies the reel's rect so the effect overlays it, then replaces the copied scale with
		/// 95% of the slot's vertical scale, so a slot scale of 0.9 gives 0.855. SetParent with
		/// false keeps these local values under the background.
		/// </summary>
		GameObject InitializeAnimation(GameObject animationPrefab, GameObject rootAnimations, RectTransform rectTransform, Color color) 
		{
			var scale = Resources.SlotTransform.localScale.y;
			var animationScale = 0.95f * scale;

			var animation = UnityEngine.Object.Instantiate(animationPrefab);
			RectTransform tr = animation.GetComponent<RectTransform>();
			CopyRectTransform(rectTransform, tr);
			animation.transform.localScale = new Vector3(animationScale, animationScale, animationScale);
			animation.transform.SetParent(rootAnimations.transform, false);
			animation.GetComponent<Image>().color = color;
			animation.SetActive(false);

			return animation;
		}

		private void SetInternalStateToDefault()
		{
			_currentReelSpinSpeed = Config.VisualConfig.ReelParams.SpinSpeed;
			_reelSpinTime = Config.VisualConfig.ReelParams.SpinTime;
			_teaseId = 0;
		}

		private void CopyRectTransform(RectTransform source, RectTransform destination)
		{
			// Anchors go first because anchoredPosition, offsets and sizeDelta are all measured
			// relative to them.
			destination.anchorMax = source.anchorMax;
			destination.anchorMin = source.anchorMin;
			destination.anchoredPosition = source.anchoredPosition;
			destination.offsetMax = source.offsetMax;
			destination.offsetMin = source.offsetMin;
			destination.pivot = source.pivot;
			destination.sizeDelta = source.sizeDelta;
			destination.localScale = source.localScale;
		}

		/// <summary>
		/// Phase Spin makes SpinHandler keep turning the anticipation reel at its own speed and the
		/// others at base speed. After time seconds, if nothing else changed the phase, it moves to
		/// StopByOne and waits for the stop; if the reel is flagged stopped first, as a locked reel
		/// or after StopAllAnimations, it leaves early. Either way the reel's anticipation and
		/// frame animations are hidden.
		/// </summary>
		IEnumerator ContinueSpinBeforeReelStop(float time)
		{
			_slotPhase = ESlotPhase.Spin;
			float currentTime = 0;
			while (currentTime < time)
			{
				currentTime += Time.deltaTime;
				if (_reelIsStopped)
				{
					_anticipationAnimations[_reelId].SetActive(false);
					_reelFrameAnimations[_reelId].SetActive(false);
					yield break;
				}
				yield return null;
			}
			if (_slotPhase == ESlotPhase.Spin)
			{
				_slotPhase = ESlotPhase.StopByOne;
				yield return WaitReelStop();
			}

			_anticipationAnimations[_reelId].SetActive(false);
			_reelFrameAnimations[_reelId].SetActive(false);
		}

		IEnumerator WaitReelStop()
		{
			// Polled once per frame until a bounce ends, or at once for a locked reel.
			while (!_reelIsStopped)
			{
				yield return null;
			}
		}

		bool ReelSpinInConsistencyState()
		{
			for (var i = _reelInfos.Count - 1; i > 0; i--)
			{
				if (_lockedReels.Find(r => r.Equals(_reelInfos[i])) == null && _lockedReels.Find(r => r.Equals(_reelInfos[i - 1])) == null)
				{
					if (_reelInfos[i].ReelPhase > _reelInfos[i - 1].ReelPhase)
					{
						return false;
					}
				}
			}
			return true;
		}

		IEnumerator ThunderboltAnimationHandler() {
			var thunderboltAnimationCount = 0;
			var thunderboltAnimationTime = 0f;
			// Twelve flashes, each OverlapImagesTime apart. About half the images light up at
			// random indexes, and repeats are allowed. When the flashes end, free-spin mode is
			// cleared.
			while (thunderboltAnimationCount <= 11) {
				// Frame time adds up until it reaches OverlapImagesTime and is then reset to 0,
				// dropping the excess, so each flash lasts at least that long.
				thunderboltAnimationTime += Time.deltaTime;
				if (thunderboltAnimationTime >= OverlapImagesTime) {
					for (int i = 0; i < _thunderboltImages.Length; i++) {
						_thunderboltImages [i].gameObject.SetActive (false);
					}
					for (int i = 0; i < _thunderboltImages.Length / 2; i++) {
						var index = Random.Range (0, _thunderboltImages.Length);
						_thunderboltImages [index].gameObject.SetActive (true);
					}
					thunderboltAnimationTime = 0f;
					thunderboltAnimationCount++;
				}

				yield return null;
			}

			FreeSpinsMode = false;
			_thunderboltFreeSpinAnimation = null;
		}

		/// <summary>
		/// Each frame sets every reel's rotation by interpolating from its angle captured at the
		/// nudge start toward its target by the fraction of NudgeTime elapsed, so the motion is
		/// recomputed from the start rather than accumulated. After NudgeTime it snaps reels to
		/// exact positions, ends the phase and hides the anticipation animations.
		/// </summary>
		void NudgeHandler(int[] stopPositions)
		{
			float nudgeTime = Config.VisualConfig.ReelParams.NudgeTime;
			_currentNudgeTimeProcessing += Time.deltaTime;
			if (_currentNudgeTimeProcessing <= nudgeTime)
			{
				for (int i = 0; i < _reelInfos.Count; i++)
				{
					float nudgeReelAngle = PositionToAngle(stopPositions[i], _reelInfos[i].ReelSymbols.Count);
					if (Math.Abs(nudgeReelAngle - _currentReelAngles[i]) > 1)
					{
						// Reels that still have more than one degree to move show the anticipation
						// animation.
						_anticipationAnimations[i].SetActive(true);
					}
					// Differences above 180 degrees are wrapped so the reel takes the short way:
					// from 350 to 10 the target becomes 370, and from 10 to 350 it becomes -10.
					if (Math.Abs(nudgeReelAngle - _currentReelAngles[i]) > 180)
					{
						if (_currentReelAngles[i] < 180)
							nudgeReelAngle -= 360;
						else
							nudgeReelAngle = 360 + nudgeReelAngle;
					}
					float delta = Mathf.Lerp(_currentReelAngles[i], nudgeReelAngle, _currentNudgeTimeProcessing / nudgeTime);
					_reelInfos[i].AxisReelGo.transform.rotation = Quaternion.Euler(delta, 0, 0);
				}
			}
			else
			{
				SetReelPositions(stopPositions);
				_slotPhase = ESlotPhase.None;
				for (var i = 0; i < _reelInfos.Count; i++){
					_anticipationAnimations[i].SetActive(false);
				}
			}
		}

		/// <summary>
		/// During anticipation the reel being stopped turns at _currentReelSpinSpeed and the rest
		/// at base speed; otherwise all turn at base speed. Stopped reels do not move, as SpinReels
		/// turns only reels in the Spin phase.
		/// </summary>
		void SpinHandler()
		{
		    if (_currentAnimation == ReelStopAnimationId.Anticipation || _currentAnimation == ReelStopAnimationId.AnticipationWin || _currentAnimation == ReelStopAnimationId.AnticipationBonusWin) {
				SpinReelsPerSecond(_reelInfos.GetRange(_reelId, 1), _currentReelSpinSpeed);

			    var otherReels = _reelInfos.ToList();
				otherReels.RemoveAt(_reelId);
				SpinReelsPerSecond(otherReels, Config.VisualConfig.ReelParams.SpinSpeed);
			}
			else {
				SpinReelsPerSecond(_reelInfos, Config.VisualConfig.ReelParams.SpinSpeed);
			}
		}

		/// <summary>
		/// Ramps speed linearly from 0 to _currentReelSpinSpeed over seconds; with 0.5 s and 2
		/// turns per second, the speed at 0.25 s is 1 turn, 360 degrees, per second. On finishing
		/// it hands over to the Spin handler unless a stop-all began meanwhile.
		/// </summary>
		IEnumerator AccelerateReels(List<ReelInfo> reels, float seconds)
		{
			while (_elapsedAccelerationTime < seconds)
			{
				_elapsedAccelerationTime += Time.deltaTime;
				var acceleration = Math.Min(_elapsedAccelerationTime / seconds, 1);

				var max = CalculateSpeedTurn(_currentReelSpinSpeed * acceleration);
				SpinReels(reels, max * Time.deltaTime);
				yield return null;
			}

			if (_slotPhase != ESlotPhase.StopAllReels)
				_slotPhase = ESlotPhase.Spin;
		}

		/// <summary>
		/// Converts turns per second into this frame's degrees: 1.5 turns per second at 60 frames
		/// per second is 540 / 60 = 9 degrees.
		/// </summary>
		void SpinReelsPerSecond(List<ReelInfo> reels, float turnPerSecond)
		{
			var d = CalculateSpeedTurn(turnPerSecond);
			SpinReels(reels, d * Time.deltaTime);
		}

		void SpinReels(List<ReelInfo> reels, float angle)
		{
			foreach (var reel in reels)
			{
				var lockedReel = _lockedReels.Find(r => r.Equals(reel));
				if (lockedReel != null)
				{
					// Locked reels are set to None on every call, so the all-stopped checks count
					// them as finished without turning them.
					reel.ReelPhase = EReelPhase.None;
				}
				else
				{
					if (reel.ReelPhase == EReelPhase.Spin)
					{
						reel.AxisReelGo.transform.Rotate(angle, 0, 0);
					}
				}
			}
		}

		/// <summary>
		/// Steps every reel toward its stop; once all are Stop or None it ends the phase and rearms
		/// the one-time flag. StopAllReelsInternal waits longer, for None, which each reel reaches
		/// only after its bounce.
		/// </summary>
		void StopAllReelsHandler(int[] stopPositions)
		{
			if (!_isStopAllReelsSound) {
				_isStopAllReelsSound = true;
				OnStopAllReels ();
			}

			for (int i = 0; i < _reelInfos.Count; i++)
			{
				WaitStopReel(i, stopPositions[i]);
			}

			if (_reelInfos.All(r => r.ReelPhase == EReelPhase.Stop || r.ReelPhase == EReelPhase.None))
			{
				_isStopAllReelsSound = false;
				_slotPhase = ESlotPhase.None;
			}
		}

		/// <summary>
		/// Steps the chosen reel toward its stop while the others keep spinning at base speed; they
		/// stay in Spin until their own StopReel call. Once every reel is Stop or None the spin
		/// sound ends and the phase goes to None.
		/// </summary>
		void StopReelHandler(int reelId, int stopIndex)
		{
			WaitStopReel(reelId, stopIndex);

		    var spinReels =  _reelInfos.ToList();
		    spinReels.Remove(_reelInfos[reelId]);
		    SpinReelsPerSecond(spinReels, Config.VisualConfig.ReelParams.SpinSpeed);

            if (_reelInfos.All(r => r.ReelPhase == EReelPhase.Stop || r.ReelPhase == EReelPhase.None))
			{
				_soundController.Stop(_spinSound);
				_slotPhase = ESlotPhase.None;
			}
		}

		/// <summary>
		/// Moves a spinning reel toward stopIndex and snaps it onto the target. When this frame's
		/// step covers the forward distance left, it snaps at once; otherwise it turns and snaps
		/// only if the distance left then grew, meaning it passed the target and wrapped. Example:
		/// 5 degrees left with a 9-degree step snaps; 20 left leaves 11 for the next frame.
		/// </summary>
		void WaitStopReel(int reelId, int stopIndex)
		{

			var reel = _reelInfos[reelId];
			if (reel.ReelPhase != EReelPhase.Spin)
				return;

			var secondDelta = CalculateSpeedTurn(_currentReelSpinSpeed);
			var stopAngle = PositionToAngle(stopIndex, reel.ReelSymbols.Count);
			var currentAngle = GetReelAngle(reel);
			var currentAngleToStopAngle = GetAngularDifference(currentAngle, stopAngle);

			if (secondDelta * Time.deltaTime < currentAngleToStopAngle)
			{
				SpinReelsPerSecond(_reelInfos.GetRange(reelId, 1), _currentReelSpinSpeed);
				currentAngle = GetReelAngle(reel);
				if(GetAngularDifference(currentAngle, stopAngle) > currentAngleToStopAngle) {
					StopReel(reel, stopAngle);
				}
			}
			else
			{
				StopReel(reel, stopAngle);
			}
		}

		/// <summary>
		/// Snaps to the exact angle, marks Stop, plays the stop sound and starts the bounce, whose
		/// end sets None and raises _reelIsStopped.
		/// </summary>
		void StopReel(ReelInfo reel, float angle)
		{
			reel.AxisReelGo.transform.rotation = Quaternion.Euler(angle, 0, 0);
			reel.ReelPhase = EReelPhase.Stop;

			OnStopReel();
			StartCoroutine(ShakeReel(reel, Config.VisualConfig.ReelParams.StopBounceTime, LinearShake));
		}

		float PositionToAngle(int stopIndex, int symbolsCount)
		{
			// Example: 20 symbols and index 3 give 306; index 0 gives 360, the same orientation as
			// 0.
			var angle = 360f / symbolsCount;
			return 360 - angle * stopIndex;
		}

		/// <summary>
		/// Forward distance from fromAngle to toAngle, wrapping through 360: 350 to 10 gives 20.
		/// Equal angles give 360, a full turn, not 0.
		/// </summary>
		float GetAngularDifference(float fromAngle, float toAngle)
		{
			if (fromAngle < toAngle)
			{
				return toAngle - fromAngle;
			}
				
			return 360 - fromAngle + toAngle;
		}

		/// <summary>
		/// Reads the axis's world rotation back as an angle from 0 to 360 about X: acos of the
		/// forward vector's z gives 0 to 180, and a positive y marks the other half. Euler(90, 0,
		/// 0) turns forward to (0, -1, 0), giving 90; Euler(270, 0, 0) gives (0, 1, 0) and so 270.
		/// </summary>
		float GetReelAngle(ReelInfo reel)
		{
			var vec = reel.AxisReelGo.transform.rotation * Vector3.forward;

			var angle = (float)(Math.Acos(vec.z) * 180 / Math.PI);

			if (vec.y > 0f)
			{
				angle = 360 - angle;
			}

			return angle;
		}

		/// <summary>
		/// Picks the stop sound by _currentAnimation. Anticipation ends the anticipation loop and
		/// plays the bonus stop, TeaseSpecial plays only the bonus stop, and any other non-Default
		/// value plays Tease1 offset by _teaseId, Tease1 + 2 after two teases, and flashes the
		/// reel's anticipation glow for 0.5 s.
		/// </summary>
		void OnStopReel()
		{
			if (_currentAnimation == ReelStopAnimationId.Default)
			{
				//normal reel stop
				if(_slotPhase != ESlotPhase.StopAllReels)
					_soundController.Play(SlotSoundId.ReelStop);
			}
			else if (_currentAnimation == ReelStopAnimationId.Anticipation)
			{
				_soundController.Stop(_spinSound);
				_soundController.Play(SlotSoundId.ReelStopBonus);
			}
			else if (_currentAnimation == ReelStopAnimationId.TeaseSpecial)
			{
				_soundController.Play(SlotSoundId.ReelStopBonus);
			}
			else
			{
				_soundController.Play(SlotSoundId.Tease1 + _teaseId);
				var animation = _anticipationAnimations[_reelId];
				StartCoroutine(PlayAnimation(animation, 0.5f));
			}

			// Spin lights go off when the stopped reel id, from the latest StopReel call, is the
			// last index.
			if (_reelId == _reelInfos.Count - 1)
			{
				var lightsOn = _reelInfos.Select((r, i) => i).ToArray();
				SpinLightOn(lightsOn, false);
			}

			// Any reel stop ends free-spin mode and with it the thunderbolt flashes.
			FreeSpinsMode = false;
		}

		IEnumerator PlayAnimation(GameObject animationObject, float time)
		{
			animationObject.SetActive(true);
			yield return new WaitForSeconds(time);
			animationObject.SetActive(false);
		}

		/// <summary>
		/// A resource animation is simply activated. Without one, a BonusSpin request under one
		/// specific config name starts the thunderbolt coroutine, at most one at a time because the
		/// stored coroutine is checked first.
		/// </summary>
		void PlayAnimation(SlotAnimationId animationId)
		{
			GameObject animation = Resources.GetAnimation(animationId);

			if (animation != null)
			{
				animation.SetActive(true);
			}
			else
			{
				if (animationId == SlotAnimationId.BonusSpin && Config.Name.Equals("thundering_7s"))
				{
					if (_thunderboltFreeSpinAnimation == null) 
					{
						_thunderboltFreeSpinAnimation = StartCoroutine (ThunderboltAnimationHandler ());
					}
				}
			}
		}

		/// <summary>
		/// Undoes PlayAnimation: deactivates the resource animation, or for that config name stops
		/// the thunderbolt coroutine and hides its images.
		/// </summary>
		void StopAnimation(SlotAnimationId animationId)
		{
			GameObject animation = Resources.GetAnimation(animationId);

			if (animation != null)
			{
				animation.SetActive(false);
			}
			else
			{
				if (animationId == SlotAnimationId.BonusSpin && Config.Name.Equals("thundering_7s"))
				{
					if (_thunderboltFreeSpinAnimation != null)
						StopCoroutine (_thunderboltFreeSpinAnimation);

					if(_thunderboltImages != null)
					{
						for (var i = 0; i < _thunderboltImages.Length; i++)
						{
							_thunderboltImages [i].gameObject.SetActive (false);
						}
					}

					_thunderboltFreeSpinAnimation = null;
				}
			}
		}

		/// <summary>
		/// Has no yield, so it runs as an ordinary method: it gathers the win symbols as soon as it
		/// is called and returns the list-based blink iterator for StartCoroutine to run. Symbols
		/// are matched by Index on the reel given by ReelIndex, reading at most _reelInfos.Count
		/// entries per win.
		/// </summary>
		IEnumerator BlinkIcons(ISlotWinInfo[] lineWins, List<ReelInfo> reelInfos, float blinkingTime = 3f, float blinkLightTime = 0.5f, float blinkBlackoutTime = 0.5f)
		{
			var reelInfoSymbolsToBlink = new List<ReelSymbolInfo>();
			foreach (var lineWin in lineWins)
			{
				for (var i = 0; i < lineWin.WinSymbols.Length && i < reelInfos.Count; i++)
				{
					var reelInfo = reelInfos[lineWin.WinSymbols[i].ReelIndex];
					var index = lineWin.WinSymbols[i].Index;

					foreach (var symb in reelInfo.ReelSymbols)
					{
						if (symb.Index == index)
						{
							reelInfoSymbolsToBlink.Add(symb);
							break;
						}
					}
				}
			}
			return BlinkIcons(reelInfoSymbolsToBlink, reelInfos, blinkingTime, blinkLightTime, blinkBlackoutTime);
		}

		/// <summary>
		/// Alternates light and dark phases, each cut to the time left, then restores draw order.
		/// Example: 1.0 s total with 0.5 s light and 0.5 s dark gives one of each; ShowAllPaylines
		/// passes a light time equal to the total, so its symbols stay lit throughout. A total of 0
		/// or less only restores the order.
		/// </summary>
		IEnumerator BlinkIcons(List<ReelSymbolInfo> reelInfoSymbolsToBlink, List<ReelInfo> reelInfos, float blinkingTime = 3f, float blinkLightTime = 0.5f, float blinkBlackoutTime = 0.5f, bool lightPhase = true) {
			// Ascending priority followed by re-adding each as last sibling puts the
			// highest-priority symbol on top; the sort changes the caller's list.
			reelInfoSymbolsToBlink.Sort((x, y) => x.Priority - y.Priority);
			//Make last render
			reelInfoSymbolsToBlink.ForEach (s => {
				SetLastInRenderQueue (s.Image.transform);		
			} );

			var blinkingTimeLeft = blinkingTime;
			while (blinkingTimeLeft > 0) {
				float waitTime;
				//wait phase
				if (lightPhase) {
					IconsToLight(reelInfoSymbolsToBlink);
					waitTime = blinkingTimeLeft > blinkLightTime ? blinkLightTime : blinkingTimeLeft;
					yield return new WaitForSeconds(waitTime);
				}
				else {
					IconsToDark(reelInfoSymbolsToBlink);
					waitTime = blinkingTimeLeft > blinkBlackoutTime ? blinkBlackoutTime : blinkingTimeLeft;
					yield return new WaitForSeconds(waitTime);
				}
				blinkingTimeLeft -= waitTime;
				lightPhase = !lightPhase;
			}

			RestoreSequence(reelInfos);
			yield return null;
		}

		/// <summary>
		/// Re-adds every symbol as last sibling in each reel's list order, which InitializeIcons
		/// sorted by priority, undoing the order BlinkIcons set.
		/// </summary>
		void RestoreSequence(List<ReelInfo> reelInfos) {
			//Restore sibling order for all normal symbols
			for(int i = 0; i < reelInfos.Count; i++) {
				reelInfos[i].ReelSymbols.ForEach(s => {
					SetLastInRenderQueue(s.Image.transform);
				});
			}
		}

		/// <summary>
		/// Detaching and reattaching makes the object its parent's last sibling, which UI draws on
		/// top. SetParent keeps world values by default, so local scale, rotation and position are
		/// saved and put back.
		/// </summary>
		void SetLastInRenderQueue(Transform transform) {
			var parent = transform.parent;
			var scale = transform.localScale;
			var rotation = transform.localRotation;
			var position = transform.localPosition;

			transform.SetParent(null);
			transform.SetParent(parent);

			transform.localScale = scale;
			transform.localRotation = rotation;
			transform.localPosition = position;
		}

		/// <summary>
		/// Tints only each symbol's own image, white when lit and grey when dimmed, leaving child
		/// images as they are.
		/// </summary>
		void ChangeIconsHighlight(ReelInfo reelInfo, bool toLight)
		{
			foreach (var s in reelInfo.ReelSymbols)
			{
				Color color = Color.grey;
				if (toLight)
				{
					color = Color.white;
				}

				s.Image.color = color;
			}
		}

		void IconsToDark(List<ReelSymbolInfo> reelSymbolInfos) {

			foreach (var symbol in reelSymbolInfos) {
				Color color = Color.grey;
				symbol.Image.color = color;
				ChildImageSynchBlink(symbol);
			}
		}

		void IconsToLight(List<ReelSymbolInfo> reelSymbolInfos) {

			foreach (var symbol in reelSymbolInfos) {
				Color color = Color.white;
				symbol.Image.color = color;
				ChildImageSynchBlink(symbol);
			}
		}

		/// <summary>
		/// Copies the symbol's tint to every Image beneath it, such as multiplier and glow images,
		/// so they blink together.
		/// </summary>
		void ChildImageSynchBlink(ReelSymbolInfo reelSymbol) {
			foreach (var childImage in reelSymbol.ImageGo.GetComponentsInChildren<Image>()) {
				childImage.color = reelSymbol.Image.color;
			}
		}
			
		/// <summary>
		/// Swings the reel about the angle it was snapped to, subtracting shakeBehaviour's value
		/// each frame; the inclusive test runs it at least one frame even for zero time.
		/// </summary>
		IEnumerator ShakeReel(ReelInfo reelInfo, float shakingTime, Func<float, float, float> shakeBehaviour)
		{
			float currTime = 0;
			float currentAngle = GetReelAngle(reelInfo);

			while (currTime <= shakingTime)
			{
				var delta = currentAngle - shakeBehaviour(currTime, shakingTime);
				reelInfo.AxisReelGo.transform.rotation = Quaternion.Euler(delta, 0, 0);
				currTime += Time.deltaTime;
				yield return null;
			}

			// Only after the bounce ends is the reel set to None and _reelIsStopped raised, so the
			// stop handles return only after the bounce.
			reelInfo.ReelPhase = EReelPhase.None;
			_reelIsStopped = true;
			yield return null;
		}

		float ExponentialShake(float currTime, float shakingTime)
		{
			return 8f * Mathf.Exp(-1 * currTime * 3f) * Mathf.Sin(currTime * 120f);
		}

		/// <summary>
		/// Dividing the amplitude by _reelHeight / 360 turns it into degrees, which then fade
		/// linearly to 0 at shakingTime while oscillating at StopBounceSpeed radians per second.
		/// Example: amplitude 10 and a reel height of 1800 start at 2 degrees.
		/// </summary>
		float LinearShake(float currTime, float shakingTime)
		{
			var speed = Config.VisualConfig.ReelParams.StopBounceSpeed;
			return Config.VisualConfig.ReelParams.StopBounceAmplitude / (_reelHeight / 360f) * (1f - Math.Min(currTime / shakingTime, 1)) * Mathf.Sin(currTime * speed);
		}

		/// <summary>
		/// Lays a reel's symbols around a cylinder on axisReel and returns them sorted by priority.
		/// A first pass, last symbol to first, names each object, gives it its Index in config
		/// order and sums heights into _reelHeight; the y positions it sets are overwritten by the
		/// cylinder placement. Needs at least one symbol and a Canvas on the reel.
		/// </summary>
		private List<ReelSymbolInfo> InitializeIcons(GameObject reel, GameObject axisReel, List<ReelSymbolInfo> icons)
		{
			var sortedInfos = new List<ReelSymbolInfo>();
			var rt = reel.GetComponent<Canvas>().GetComponent<RectTransform>();
			var containerHeight = rt.rect.height;
			var containerWidth = reel.GetComponent<RectTransform>().rect.width;
			var maxImageWidth = 0f;
			var startingPoint = -containerHeight / 2;

			foreach (ReelSymbolInfo image in icons)
			{
				var imageWidth = image.Image.GetComponent<RectTransform>().rect.width;
				if (imageWidth > maxImageWidth)
				{
					maxImageWidth = imageWidth;
				}
			}
			// With no measurable width the reel width is used, giving a scale of 0.832 times the
			// composition factor.
			maxImageWidth = maxImageWidth == 0 ? containerWidth : maxImageWidth;

			var scaleCompositionMode = GetScaleCompositionMode();
			
			// Example: reel width 200, widest symbol 160, normal mode: 200 * 0.832 / 160 = 1.04.
			var scale = containerWidth * ScaleImageFactor / maxImageWidth * scaleCompositionMode;
			var currentHeight= icons[0].Image.GetComponent<RectTransform>().rect.height * scale;
			var imagePosition = -1f * (currentHeight / 2);
			var previousHeight = currentHeight;
			var reelSize = 0f;
			var nonBlankRunCount = 0;
			//stack all images and calculate size of the whole reel
			for (var i = icons.Count - 1; i >= 0; i--)
			{
				var symbolGo = icons[i].ImageGo;
				symbolGo.name = i + " " + icons[i].Name;
				var imageRect = symbolGo.GetComponent<RectTransform>();
				var localPosition = symbolGo.transform.localPosition;
				var imageHeight = imageRect.rect.height * scale;

				if (!icons[i].IsBlank)
				{
					nonBlankRunCount++;
					// Within a run of consecutive non-blank entries counted from the end, every
					// second one counts only 1 unit of height.
					imageHeight = nonBlankRunCount % 2 > 0 ? imageHeight : 1f;
				}
				else
				{
					nonBlankRunCount = 0;
				}
				var currImageOffset = imageHeight / 2 * 0.9f;
				var prevImageOffset = previousHeight / 2 * 0.9f;
				localPosition.y = startingPoint + prevImageOffset + currImageOffset + imagePosition;
				imagePosition = imagePosition + prevImageOffset + currImageOffset;
				previousHeight = imageHeight;
				if (!icons[i].IsBlank)
				{
					reelSize = reelSize + imageHeight;
				}
				symbolGo.transform.localPosition = localPosition;
				var sortedInfo = icons[i];
				sortedInfo.Index = i;
				sortedInfo.Priority = icons[i].Priority;
				// Recorded as blank when the source symbol is blank or it sits at an odd place in
				// a non-blank run. Example, last to first N, N, B, N: run counts 1, 2, reset, 1
				// give flags true, false, true, true.
				sortedInfo.IsBlank = icons[i].IsBlank || nonBlankRunCount % 2 > 0 ;

				sortedInfos.Add(sortedInfo);
			}

			//Calculate 90% of the size to prevent cutoff of the last image by reel border
			_reelHeight = reelSize * 0.9f;

			// This order sets the order of reparenting below, and so the draw order of the
			// symbols.
			sortedInfos.Sort((x, y) => x.Priority - y.Priority);

			//Evenly space images.
			var angle = 360f / sortedInfos.Count;

			var viewRect = rt.rect;
			var radius = CalculateReelRadius(viewRect.height, sortedInfos.Count);
			foreach (ReelSymbolInfo image in sortedInfos)
			{
				image.Image.transform.SetParent(axisReel.transform);
				image.Image.transform.localScale = new Vector3(scale, scale, scale);
				// Each symbol sits Index steps of 360/count degrees round the axis, on the radius
				// and facing out; with 20 symbols index 3 is at 54 degrees, which SetReelPositions
				// brings to the front with 306.
				Quaternion delta = Quaternion.Euler(angle * image.Index, 0, 0);
				Vector3 position = delta * Vector3.forward;
				position.Normalize();
				Vector3 offset = position * radius;
				image.Image.transform.localRotation = delta;
				image.Image.transform.localPosition = offset;
			}

			// Without the Mask, symbols beyond the reel rect are not clipped.
			Destroy(reel.GetComponent<UnityEngine.UI.Mask>());

			InitializeBackgroundReel(axisReel, rt.rect, radius);

			return sortedInfos;
		}

		float GetScaleCompositionMode()
		{
			if (Config.VisualConfig.ReelParams.CompositionMode == ReelCompositionModeId.ThreeReelsView)
			{
				return 0.82f;
			}
			return 1;
		}

		/// <summary>
		/// Picks the radius so the view height equals the chord across 2k symbol steps, with k = 2
		/// normally and 1.5 in three-reel view: h / (2 sin(k * step)). Example: 20 symbols (18
		/// degrees), h = 400, k = 2 give 400 / (2 * 0.588) = 340.
		/// </summary>
		float CalculateReelRadius(float viewHeight, int itemsCount)
		{
			float deltaAngle = 360f / itemsCount;
			float maxReelsInView = 2f; //normal mode
			if (Config.VisualConfig.ReelParams.CompositionMode == ReelCompositionModeId.ThreeReelsView)
			{
				maxReelsInView = 1.5f;
			}
			return viewHeight / (2 * Mathf.Sin(maxReelsInView * deltaAngle * Mathf.PI / 180));
		}

		float CalculateSpeedTurn(float turnPerSecond)
		{
			//turns per second * 360(degree) = speed in degrees per one seccond
			return 360 * turnPerSecond;
		}

		/// <summary>
		/// Prepares a stop-all for Update's handler, places the reels short of their stops, waits
		/// until every reel is None after its bounce, then runs and waits for the variable-wild
		/// animation.
		/// </summary>
		IEnumerator StopAllReelsInternal(int[] reelStops, ISlotSymbolInstance[] variableWilds)
		{
			_slotPhase = ESlotPhase.StopAllReels;
			// Default makes OnStopReel skip the per-reel stop sound during the stop-all.
			_currentAnimation = ReelStopAnimationId.Default;

			_stopPositions = reelStops;
			_currentReelSpinSpeed = Config.VisualConfig.ReelParams.SpinSpeed;

			SetReelPositionsWithDelay(_stopPositions, Config.VisualConfig.ReelParams.StopTime);

			while (true)
			{
				if (_reelInfos.All(r => r.ReelPhase == EReelPhase.None))
				{
					break;
				}
				yield return null;
			}
			yield return PlayVariableWildAnimations(variableWilds).WaitHandle;

			yield return null;
		}

		/// <summary>
		/// Runs once per stop-all: one stop sound for all reels, anticipation glows and spin lights
		/// off, free-spin mode ended.
		/// </summary>
		void OnStopAllReels()
		{
			_soundController.Stop(_spinSound);
			_soundController.Play(SlotSoundId.ReelStop);
			foreach (var anim in _anticipationAnimations)
			{
				anim.SetActive(false);
			}
			var lightsOff = _reelInfos.Select((r, i) => i).ToArray();
			SpinLightOn(lightsOff, false);
			FreeSpinsMode = false;
		}

		/// <summary>
		/// Dims every symbol and reel background, then lights all winning symbols together for
		/// ShowAllPaylinesTime; a blackout time of 0 means no dark phase.
		/// </summary>
		IEnumerator ShowAllPaylinesInternal(ISlotWinInfo[] lineWins)
		{
			foreach (var reelInfo in _reelInfos)
			{
				ChangeIconsHighlight(reelInfo, false);
			}
			ReelsLightIntensity(BlackoutReelAlpha);
			var blinkingRoutine = StartCoroutine(BlinkIcons(lineWins, _reelInfos, Config.VisualConfig.ShowAllPaylinesTime, Config.VisualConfig.ShowAllPaylinesTime, 0));

			yield return blinkingRoutine;
			yield return true;
		}

		/// <summary>
		/// Blinks one win's symbols in light-then-dark cycles; a blank win keeps reel backgrounds
		/// at full brightness. The loop rereads the shared _showPaylinesLoopInfinitely field, so
		/// another payline call that sets it false ends this loop after its current cycle.
		/// </summary>
		IEnumerator ShowSinglePaylineInternal(ISlotWinInfo lineWin, bool highlightPayline, bool loopInfinitely)
		{
			_showPaylinesLoopInfinitely = loopInfinitely;
			foreach (var reelInfo in _reelInfos)
			{
				ChangeIconsHighlight(reelInfo, false);
			}

			if (!lineWin.IsBlankWin) {
				ReelsLightIntensity(BlackoutReelAlpha);
			}

			do
			{
				var blinkingRoutine = StartCoroutine(BlinkIcons(new [] { lineWin }, _reelInfos, 
					Config.VisualConfig.SymbolBlinkHighlightTime + Config.VisualConfig.SymbolBlinkBlackoutTime, 
					Config.VisualConfig.SymbolBlinkHighlightTime, 
					Config.VisualConfig.SymbolBlinkBlackoutTime));

				yield return blinkingRoutine;
			} while (_showPaylinesLoopInfinitely);

			ReelsLightIntensity(1);

			yield return null;
		}
		/// <summary>
		/// Dims everything, waits one blackout time, then blinks each win in turn for one cycle,
		/// dimming again before each; it repeats under the same shared loop flag.
		/// </summary>
		IEnumerator ShowPaylinesInternal(ISlotWinInfo[] lineWins, bool loopInfinitely)
		{
			_showPaylinesLoopInfinitely = loopInfinitely;
			foreach (var reelInfo in _reelInfos)
			{
				ChangeIconsHighlight(reelInfo, false);
			}

			ReelsLightIntensity(BlackoutReelAlpha);

			yield return new WaitForSeconds(Config.VisualConfig.SymbolBlinkBlackoutTime);

			do
			{
				foreach(var lineWin in lineWins)
				{
					foreach (var reelInfo in _reelInfos)
					{
						ChangeIconsHighlight(reelInfo, false);
					}

					var blinkingRoutine = StartCoroutine(BlinkIcons(new [] { lineWin }, _reelInfos, 
						Config.VisualConfig.SymbolBlinkHighlightTime + Config.VisualConfig.SymbolBlinkBlackoutTime, 
						Config.VisualConfig.SymbolBlinkHighlightTime, 
						Config.VisualConfig.SymbolBlinkBlackoutTime));

					yield return blinkingRoutine;
				}
			} while (_showPaylinesLoopInfinitely);

			ReelsLightIntensity(1);

			yield return null;
		}

		/// <summary>
		/// Sets each reel background to grey level f with alpha 1; 1 restores white.
		/// </summary>
		void ReelsLightIntensity(float f) 
		{
			foreach (var reelInfo in _reelInfos)
			{
				reelInfo.ReelGo.GetComponent<Image>().color = new Color(f, f, f);
			}
		}

		void HideAllPaylines()
		{
			var paylines = Resources.GetAllPaylines();
			if (paylines != null)
			{
				foreach (var go in paylines)
				{
					go.SetActive(false);
				}
			}
		}

		IEnumerator PlayNudgeAnimationsInternal(int[] finalStopPositions)
		{
			_slotPhase = ESlotPhase.Nudge;
			_stopPositions = finalStopPositions;
			_currentNudgeTimeProcessing = 0;
			// Start angles are captured before the first yield, so NudgeHandler has them on its
			// first frame.
			_currentReelAngles = _reelInfos.Select(GetReelAngle).ToArray();
			_soundController.Play(SlotSoundId.ReelNudge);
			while (_slotPhase == ESlotPhase.Nudge)
			{
				yield return null;
			}
		}

		ReelSymbolInfo FindSymbol(ReelInfo reelInfo, int stopPosition)
		{
			return reelInfo.ReelSymbols.FirstOrDefault(symbol => symbol.Index == stopPosition);
		}

		/// <summary>
		/// Returns true for the three anticipation kinds, making StopReel keep the reel spinning
		/// for _reelSpinTime first; these show the reel's anticipation and frame, switch to
		/// anticipation speed and time, and swap the spin sound for the anticipation loop. Tease
		/// restores base speed and time and advances the tease counter but returns false; other
		/// values change nothing.
		/// </summary>
		bool SetupAnimation(ReelStopAnimationId animation, int reelId)
		{
			if (animation == ReelStopAnimationId.Anticipation || animation == ReelStopAnimationId.AnticipationBonusWin)
			{
				_anticipationAnimations[reelId].SetActive(true);
				_reelFrameAnimations[reelId].SetActive(true);
				_currentReelSpinSpeed = Config.VisualConfig.ReelParams.AnticipationSpinSpeed;
				_reelSpinTime = Config.VisualConfig.ReelParams.AnticipationSpinTime;
				_soundController.Stop(_spinSound);
				_spinSound = SlotSoundId.ReelAnticipation;
				_soundController.Play(_spinSound);
				return true;
			}
			if (animation == ReelStopAnimationId.AnticipationWin)
			{
				_anticipationAnimations[reelId].SetActive(true);
				_reelFrameAnimations[reelId].SetActive(true);
				_currentReelSpinSpeed = Config.VisualConfig.ReelParams.AnticipationSpinSpeed;
				_reelSpinTime = Config.VisualConfig.ReelParams.AnticipationSpinTime;
				_soundController.Stop(_spinSound);
				_spinSound = SlotSoundId.ReelAnticipation;
				_soundController.Play(_spinSound);

				//First tease will stop on active reel if win
				_teaseId++;
				return true;
			}

			if (animation == ReelStopAnimationId.Tease)
			{
				_currentReelSpinSpeed = Config.VisualConfig.ReelParams.SpinSpeed;
				_reelSpinTime = Config.VisualConfig.ReelParams.SpinTime;
				_teaseId++;
			}

			return false;
		}

		/// <summary>
		/// Tints every Image in the edges object with MainColor; null does nothing.
		/// </summary>
		void InitializeEdges(GameObject gameObject) {
			if (gameObject != null)
			{
				var images = gameObject.GetComponentsInChildren<UnityEngine.UI.Image>();
				foreach(var image in images)
				{
					image.color = GetNormalizedColor(Config.VisualConfig.MainColor);
				}
			}
		}

		/// <summary>
		/// Handles the wild symbols one after another. For each VariableWild it shows the
		/// multiplier container with its children white, only the first visible and glows hidden,
		/// then cycles children until the time has passed and the shown child matches the payout.
		/// Each swap waits 1.25 times longer than the last, 0.1, 0.125, 0.156 s, and slows the
		/// frame animator by 0.85; the chosen child's glow then lights and the container stays
		/// visible until Spin hides it.
		/// </summary>
		IEnumerator PlayVariableWildAnimationsInternal(ISlotSymbolInstance[] symbols, float timeAnim)
		{
			_timeVariableMultiplierAnimation = timeAnim;
			int ind = 0;

			while(ind < symbols.Length)
			{
				ISlotSymbolInstance symbol = symbols[ind];
				int multiplier = symbols[ind].Payout;

				if(symbol.Tag == SymbolTagId.VariableWild)
				{
					int activeIndex = 0;
					float curTimeAnimation = 0;
					float time = OverlapImagesTime;
					float t = 0;

					var reelInfoSymbol =_reelInfos [symbol.ReelIndex].ReelSymbols.Find(s => s.Index == symbol.Index);
					var variableMultiplierGo = reelInfoSymbol.ImageGo.transform.FindChild(SymbolTagId.VariableWild.ToString()).gameObject;
					variableMultiplierGo.SetActive(true);
					_variableMultiplierGo.Add(variableMultiplierGo);
					int countMultipliers = variableMultiplierGo.transform.childCount;

					for (int a = 0; a < countMultipliers; a++)
					{
						var child = variableMultiplierGo.transform.GetChild(a).gameObject;
						child.GetComponent<Image>().color = Color.white;
						if (a == 0)	
							child.SetActive(true);
						else
							child.SetActive(false);

						var glow = child.transform.GetChild(0).gameObject;
						glow.SetActive(false);
						glow.GetComponent<Image>().color = Color.white;
					}

					_reelFrameAnimations[symbol.ReelIndex].SetActive(true);
					var frameAnim = _reelFrameAnimations[symbol.ReelIndex].GetComponent<Animator>();
					frameAnim.speed = 3;

					int stopMultiplierIndex = GetStopMultiplierIndex(symbol.ReelIndex, multiplier);
					while (curTimeAnimation < _timeVariableMultiplierAnimation || activeIndex != stopMultiplierIndex)
					{
						curTimeAnimation += Time.deltaTime;
						t += Time.deltaTime;
						if(t > time)
						{
							t = 0;
							variableMultiplierGo.transform.GetChild(activeIndex).gameObject.SetActive(false);
							activeIndex = (activeIndex + 1) % countMultipliers;
							variableMultiplierGo.transform.GetChild(activeIndex).gameObject.SetActive(true);

							_soundController.Play(SlotSoundId.VariableWildChange);
							time = time * 1.25f;
							frameAnim.speed = frameAnim.speed * 0.85f;
						}

						// With a zero duration the loop never yields and cycles to the target
						// child within one frame; zeroing the field mid-cycle applies to this and
						// every later symbol.
						if(_timeVariableMultiplierAnimation != 0)
						{
							yield return null;
						}
					}

					_soundController.Play(SlotSoundId.VariableWildResolve);
					variableMultiplierGo.transform.GetChild(stopMultiplierIndex).GetChild(0).gameObject.SetActive(true);
					_reelFrameAnimations[symbol.ReelIndex].SetActive(false);
				}
				ind++;
			}

			yield return null;
			_variableWildOp = null;
		}

		private int GetStopMultiplierIndex(int reelIndex, int multiplierValue)
		{
			// Looks up the multiplier list of the symbol's reel, given by its ReelIndex. A value
			// that is not found falls back to child 0.
			var reelVariables = Config.Reels[reelIndex].VariableMultipliers;
			// Example: multipliers 2, 3, 5 and a payout of 5 give 2.
			for (int i = 0; i < reelVariables.Length; i++)
			{
				if(reelVariables[i].Multiplier == multiplierValue)
					return i;
			}

			return 0;
		}

		/// <summary>
		/// True hides and forgets the multiplier containers; false zeroes the duration so a running
		/// cycle resolves without waiting.
		/// </summary>
		void StopVariableWildAnimationsInternal(bool hideSymbol)
		{
			if(hideSymbol)
			{
				foreach (var variableMultiplierGo in _variableMultiplierGo)
				{
					variableMultiplierGo.SetActive(false);
				}
				_variableMultiplierGo.Clear();
			}
			else
			{
				_timeVariableMultiplierAnimation = 0;
			}
		}

		private IEnumerator PlaySoundInternal(SlotSoundId sound, bool resetIfAlreadyPlaying = false) {
			if (_soundController != null) {
				if (resetIfAlreadyPlaying || !_soundController.IsPlaying(sound)) {
					_soundController.Play(sound, 0f, resetIfAlreadyPlaying);
				}
				while (_soundController.IsPlaying(sound))
					yield return null;
			}
		}

		/// <summary>
		/// Shows the payline count and pulls the counter left when, after slot offset and scale, it
		/// would lie past half the canvas width. Example: canvas width 1280, shift 0, scale 1, x
		/// 700 becomes 640.
		/// </summary>
		private void ShowPaylineCounter(int number) {
			var paylineCounter = Resources.GetPaylineCounter();
			if(paylineCounter != null) {
				paylineCounter.SetActive(true);
				var paylineNumberComponent = paylineCounter.GetComponentInChildren<Text>();
				if(paylineNumberComponent != null) {
					paylineNumberComponent.text = number.ToString();
				}
				var canvasWidth = paylineCounter.GetComponentInParent<Canvas>().gameObject.GetComponent<RectTransform>().sizeDelta.x;
				var slotShift = Resources.SlotTransform.localPosition.x;
				var slotScale = Resources.SlotTransform.localScale.x;
				if((paylineCounter.transform.localPosition.x + slotShift)/slotScale > canvasWidth/2) {
					paylineCounter.transform.localPosition = new Vector3((canvasWidth/2 - slotShift)/slotScale, paylineCounter.transform.localPosition.y, 0);
				}
			}
		}

		private void HidePaylineCounter() {
			var paylineCounter = Resources.GetPaylineCounter();
			if(paylineCounter != null) {
				paylineCounter.SetActive(false);
			}
		}
	}
}
