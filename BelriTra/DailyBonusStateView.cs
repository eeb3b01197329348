/*
 * Builds and animates the daily bonus dialog. The owning state calls Initialize, which reads the
 * bonus amount and current day, lays out one tile per day from prefabs and shows the amount. Awake
 * shrinks the root and the amount to 0.1 scale so Start's coroutines can grow them in, reveal the
 * number effects one by one and pulse the shine on the current day's tile. OnCollect raises
 * CollectPressed, plays the coin particles with a looping sound and then a closing sound, and
 * exits the view. The shine only runs if Initialize has set _currentBonus before Start.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    public sealed class DailyBonusStateView : RalteroStateView
    {
        [SerializeField] private Transform _root;

        [SerializeField] private Image _placeholderSmall;

        [SerializeField] private Image _placeholderBig;

        [SerializeField] private GameObject _multiplyIcons;

        [SerializeField] private Text _creditsAmount;

        [SerializeField] private Sprite[] _iconMultiplierSmall;

        [SerializeField] private Sprite[] _iconMultiplierBig;

        [SerializeField] private Image[] _numberAnimations;

        [SerializeField] private Text _balance;

        [SerializeField] private Transform _coinAnimationRoot;

        [SerializeField] private AudioClip _soundCollectBonus;

        [SerializeField] private AudioClip _soundCollectBonusTerminate;

        private Image _currentBonus;

        private GameObject[] _coins;

        private int _dayCount;

        private long _bonusAmount;

        private bool _isCollectStarted;

        public DailyBonusStateView() : base() {}

        public event EventHandler CollectPressed;

        public Transform CoinAnimationRoot {
            get { return _coinAnimationRoot; }
        }

        public void Initialize(IBonusCredits bonus)
        {
            // Taking the shorter sprite array keeps every `[i - 1]` lookup in ShowMultiplyIndex in
            // range for both arrays.
            _dayCount = Math.Min(_iconMultiplierSmall.Length, _iconMultiplierBig.Length);

            _bonusAmount = bonus.GetCredits();

            ShowMultiplyIndex(bonus.BonusMultiplier);

            // Unlike the balance text in DailyBonusState, the culture's group separators are kept
            // here.
            _creditsAmount.text = string.Format("{0:n0}", _bonusAmount);
        }

        public void OnCollect()
        {
            // Later presses are ignored once collection starts, and the flag is never reset, so
            // the collect sequence runs at most once per view.
            if (!_isCollectStarted)
            {
                _isCollectStarted = true;

                StartCoroutine(CollectBonus());
            }
        }

        public Text Balance
        {
            get { return _balance; }
        }

        private void Awake()
        {
            // Start at 10% size so StartAnimationBg and StartAnimationCreditsAmount can scale them
            // up to full size.
            _root.transform.localScale = new Vector3(0.1f, 0.1f, 1);

            _creditsAmount.transform.localScale = new Vector3(0.1f, 0.1f, 1);
        }

        private void Start()
        {
            StartCoroutine(StartAnimationBg());
            StartCoroutine(StartAnimationCreditsAmount());
            StartCoroutine(StartAnimationEffect());
            if (_currentBonus != null)
                StartCoroutine(StartAnimationShineTab(_currentBonus));
        }

        private void ShowMultiplyIndex(int index)
        {
            // index is 1-based; out-of-range values build no tiles and leave _currentBonus null,
            // so no shine runs.
            if ((index > 0) && (index <= _dayCount))
            {
                // X positions accumulate left to right: e.g. index 3 of 5 gives Day 1 at 15, Day 2
                // at 265, big tile at 485, "Tomorrow" at 805 and Day 5 at 1055; with index 1 the
                // big tile is at -15 and "Tomorrow" at 305.
                float movePointX = 0.0f;

                for (int i = 1; i <= _dayCount; i++)
                {
                    Image go;
                    if (i != index)
                    {
                        go = Instantiate(_placeholderSmall);
                        go.GetComponent<PrefabBonusStructure>().Multiplier = _iconMultiplierSmall[i - 1];
                        if (i == index + 1)
                        {
                            go.GetComponent<PrefabBonusStructure>().Day = "Tomorrow";
                            movePointX += 320;
                        }
                        else
                        {
                            go.GetComponent<PrefabBonusStructure>().Day = "Day " + i;
                            movePointX = i == 1 ? 15 : movePointX + 250;
                        }
                    }
                    else
                    {
                        go = Instantiate(_placeholderBig);
                        go.GetComponent<PrefabBonusStructure>().Multiplier = _iconMultiplierBig[i - 1];
                        movePointX = i == 1 ? -15 : movePointX + 220;
                        _currentBonus = go;
                    }
                    go.transform.SetParent(_multiplyIcons.transform, false);

                    go.GetComponent<RectTransform>().anchoredPosition = new Vector2(movePointX, 0);

                    go.gameObject.SetActive(true);
                }

                // Moves the big tile (child index-1, assuming the container started empty) after
                // the next tile in sibling order, so it renders on top of "Tomorrow"; the last day
                // has no following tile to swap with.
                if (index < _dayCount)
                    _multiplyIcons.transform.GetChild(index - 1).SetSiblingIndex(index);
            }
        }

        private IEnumerator StartAnimationBg()
        {
            var periodTime = 1.0f;
            float time = 0.0f;
            float t = _root.transform.localScale.x;
            while (time < periodTime)
            {
                time += Time.deltaTime;
                // Lerps from the current scale rather than the start scale, so the growth eases
                // out and reaches 1 once time passes periodTime.
                t = Mathf.Lerp(t, 1, time / periodTime);
                _root.transform.localScale = new Vector3(t, t, 1);
                yield return null;
            }
            // Snaps to exactly full size, since the last frame can stop short of 1.
            _root.transform.localScale = Vector3.one;
        }

        private IEnumerator StartAnimationCreditsAmount()
        {
            float delay = 0.25f;
            // Paired step lengths and target scales: after the 0.25 s delay it scales to 1.2, then
            // 1, 1.15 and 1. The steps end at 0.45, 0.55, 0.65 and 0.75 s.
            float[] intervals = new float[] { 0.2F, 0.1F, 0.1F, 0.1F };
            float[] scales = new float[] { 1.2F, 1F, 1.15F, 1F };

            float time = 0.0f;
            float t = _creditsAmount.transform.localScale.x;
            float tnew = 0;
            float timeCount = delay;
            while (time < delay)
            {
                time += Time.deltaTime;
                yield return null;
            }

            for (int i = 0; i < Mathf.Min(intervals.Length, scales.Length); i++)
            {
                timeCount += intervals[i];
                while (time < timeCount)
                {
                    time += Time.deltaTime;
                    // The fraction is total elapsed time over the step's cumulative end time, so
                    // it hits 1 at the step end; at the start of the first step it is already
                    // about 0.25/0.45.
                    tnew = Mathf.Lerp(t, scales[i], time / timeCount);
                    _creditsAmount.transform.localScale = new Vector3(tnew, tnew, 1);
                    yield return null;
                }
                t = tnew;
            }
            _creditsAmount.transform.localScale = Vector3.one;
        }

        private IEnumerator StartAnimationShineTab(Image go)
        {
            var periodTime = 0.2f;
            var alphaStart = 0.0f;
            float alpha = alphaStart;
            float alphaTarget = 1.0f;
            float time = 0.0f;
            Color c = go.GetComponent<PrefabBonusStructure>().Shine.color;
            // Ping-pongs the shine alpha between 0 and 1 every 0.2 s for as long as the view runs
            // the coroutine.
            while (true)
            {
                time += Time.deltaTime;
                alpha = Mathf.Lerp(alphaStart, alphaTarget, time / periodTime);
                go.GetComponent<PrefabBonusStructure>().Shine.color = new Color(c.r, c.g, c.b, alpha);
                // Mathf.Lerp clamps the fraction, so alpha equals the target exactly once time
                // reaches periodTime; then the direction is swapped and the clock restarts.
                if (alpha == alphaTarget)
                {
                    alphaTarget = alphaStart;
                    alphaStart = alpha;
                    time = 0;
                }
                yield return null;
            }
        }

        private IEnumerator StartAnimationEffect()
        {
            // Turns on each number image one after another, 0.75 s apart.
            foreach (Image num in _numberAnimations)
            {
                num.gameObject.SetActive(true);
                yield return new WaitForSeconds(0.75f);
            }
        }

        private IEnumerator CollectBonus()
        {
            // Without a subscriber or a coin root nothing plays and Exit is not called. Because
            // _isCollectStarted stays set, a later press does not retry.
            if (CollectPressed != null)
            {
                CollectPressed(this, EventArgs.Empty);
                if (_coinAnimationRoot != null)
                {
                    _coinAnimationRoot.gameObject.SetActive(true);

                    AudioSource audio = _coinAnimationRoot.GetComponent<AudioSource>();
                    if (audio != null)
                    {
                        audio.loop = true;
                        audio.clip = _soundCollectBonus;
                        AppTools.AudioManager.PlaySound(audio, false);
                    }
                    ParticleSystem particles = _coinAnimationRoot.GetComponent<ParticleSystem>();

                    ParticleSystem.MainModule mainSettings = particles.main;

                    // The looping collect sound lasts as long as one run of the particle system.
                    yield return new WaitForSeconds (mainSettings.duration);
                    if (audio != null)
                    {
                        audio.loop = false;
                        audio.clip = _soundCollectBonusTerminate;
                        AppTools.AudioManager.PlaySound(audio, false);

                        // Waits for the closing clip to finish before the view exits.
                        yield return new WaitForSeconds (audio.clip.length);
                    }
                    Exit();
                }
            }
        }
    }
}
