/*
 * Flies a burst of coins along curved paths from a start marker to a finish marker, with sound,
 * then raises Finished. InitCoinsAnimation must come first. It stores the audio manager, reads
 * both anchored positions, works out the on-screen coin width from canvas scaling and
 * pre-instantiates the coin pool. PlayAnimation launches waves of coins, first growing in count
 * and then shrinking, rebuilding each coin's legacy clip before playing it. ClearCoins destroys
 * the pool at the end, so the coins serve one playback per InitCoinsAnimation call.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using PrineFen.Foundation.Unity;

namespace BelriTra
{
    public class FlyCoinsView : MonoBehaviour
    {
        public event EventHandler Finished;

        [SerializeField] private GameObject _coinPrefab;
        [SerializeField] private AudioClip _soundAnimation;
        [SerializeField] private AudioClip _soundTerminate;
        [SerializeField] private Transform _start;
        [SerializeField] private Transform _finish;

        private Vector2 _startAnimationPosition;
        private Vector2 _finishAnimationPosition;

        private float _coinSize;

        private GameObject[] _coins;
        private IUnityAudioManager _audioPlayer;

        public void InitCoinsAnimation(IUnityAudioManager audioPlayer)
        {
            _audioPlayer = audioPlayer;
            var scaler = gameObject.transform.GetComponentInParent<CanvasScaler>();
            var canvasRect = scaler.gameObject.GetComponent<RectTransform>();
            // Ratio of actual canvas size to the scaler's reference resolution per axis; only the
            // vertical ratio is used for the coin size.
            var scale = new Vector2(canvasRect.rect.width / scaler.referenceResolution.x, canvasRect.rect.height / scaler.referenceResolution.y);

            _startAnimationPosition = _start.GetComponent<RectTransform>().anchoredPosition;
            _finishAnimationPosition = _finish.GetComponent<RectTransform>().anchoredPosition;
            
            var image = _coinPrefab.GetComponentInChildren<Image>();
            if(image != null)
            {
                _coinSize = image.GetComponent<RectTransform>().rect.width * image.transform.localScale.x;
                // Truncated to whole pixels. If the prefab has no Image, _coinSize stays 0 and no
                // pool is created.
                _coinSize = (int)(_coinSize * scale.y);
                CreateCoins();
            }
        }

        public void PlayAnimation()
        {
            StartCoroutine(PlayAnimationInternal());
        }

        private int FastSum1ToN(int N)
        {
            // Triangular number, e.g. N = 4 gives 1+2+3+4 = 10.
            return N * (1 + N) / 2;
        }

        private void CreateCoins()
        {
            float countStep = (_startAnimationPosition - _finishAnimationPosition).magnitude / _coinSize;
            // Sized for both spawn loops: e.g. a 1000-unit distance and 100-unit coins give
            // countStep 10, RoundToInt(5) = 5 and 15 * 2 = 30. That matches 1+2+3+4+5 coins rising
            // and 5+4+3+2+1 falling in PlayAnimationInternal.
            int count = FastSum1ToN(Mathf.RoundToInt(countStep / 2f)) * 2;
            _coins = new GameObject[count];
            UnityEngine.Random.InitState((int)(Time.deltaTime * 1000));

            for (int i = 0; i < _coins.Length; i++)
            {
                GameObject instance = Instantiate(_coinPrefab);
                instance.name = "Coin" + i;
                instance.transform.SetParent(transform, false);
                // Each coin gets a legacy Animation holding an empty clip named "path"; its curves
                // are filled in on every playback.
                Animation a = instance.AddComponent<Animation>();
                AnimationClip clip = new AnimationClip();
                clip.legacy = true;    
                a.AddClip(clip, "path");
                _coins[i] = instance;
            }
        }

        private IEnumerator PlayAnimationInternal()
        {
            int countStep = (int)((_startAnimationPosition - _finishAnimationPosition).magnitude / _coinSize);
            int startDistortionRange = 500;
            int middleDistortionRange = 2000;
            // With an end range of 0 the end distortion is always 0, so every coin lands exactly
            // on the finish x.
            int endDistortionRange = 0;

            UnityEngine.Random.InitState((int)Time.realtimeSinceStartup);

            Vector2 direction = _finishAnimationPosition - _startAnimationPosition;
            // Perpendicular to the flight direction; the middle x keyframe is pushed along it by a
            // random amount to bend each path, while y stays linear.
            Vector2 normal = new Vector2(-direction.y, direction.x);
            normal.Normalize();

            PlaySound(_soundAnimation, true);
            

            int offset = 0;
            // Wave i spawns i + 1 coins, taken from the pool in order through offset.
            for (int i = 0; i < countStep / 2; i++)
            {
                for (int j = 0; j < i + 1; j++)
                {
                    GameObject instance = _coins[offset++];
                    instance.SetActive(true);
                    Animation animation = instance.GetComponent<Animation>();
                    AnimationClip clip = animation.GetClip("path");
                    clip.ClearCurves();
                    float startDistortion = (UnityEngine.Random.value - 0.5f) * startDistortionRange;
                    float middleDistortion = (UnityEngine.Random.value - 0.5f) * middleDistortionRange;
                    float endDistortion = (UnityEngine.Random.value - 0.5f) * endDistortionRange;
                    AnimationCurve animCurveX = new AnimationCurve(new Keyframe(0, _startAnimationPosition.x + startDistortion), new Keyframe(0.5f, _startAnimationPosition.x + direction.x / 2 + normal.x * middleDistortion), new Keyframe(1, _finishAnimationPosition.x + endDistortion));
                    // Drives the active state of the child "CoinFrames" from on at the start of
                    // the clip to off at its end.
                    AnimationCurve animCurveActive = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)); 
                    clip.SetCurve(string.Empty, typeof(RectTransform), "m_AnchoredPosition.x", animCurveX);
                    clip.SetCurve(string.Empty, typeof(RectTransform), "m_AnchoredPosition.y", AnimationCurve.Linear(0, _startAnimationPosition.y, 1, _finishAnimationPosition.y));
                    clip.SetCurve("CoinFrames", typeof(GameObject), "m_IsActive", animCurveActive);

                    Animator coinAnimator = instance.transform.GetChild(0).gameObject.GetComponent<Animator>();
                    // A random normalized start time keeps the coins' frame animations out of
                    // sync.
                    coinAnimator.Play("CoinAnimation", -1, UnityEngine.Random.value);

                    animation.Play("path");
                }

                // Waves are spaced 0.6/countStep seconds apart, e.g. 0.06 s for countStep 10, so
                // spawning takes about 0.6 s in total.
                yield return new WaitForSeconds(1f / countStep * 0.6f);
            }


            for (int i = 0; i < countStep / 2; i++)
            {
                // Mirror of the first loop: waves of countStep/2 down to 1 coins, continuing
                // through the pool with offset.
                for (int j = countStep / 2 - i; j > 0; j--)
                {
                    GameObject instance = _coins[offset++];
                    instance.SetActive(true);
                    Animation animation = instance.GetComponent<Animation>();
                    AnimationClip clip = animation.GetClip("path");
                    clip.ClearCurves();
                    float startDistortion = (UnityEngine.Random.value - 0.5f) * startDistortionRange;
                    float middleDistortion = (UnityEngine.Random.value - 0.5f) * middleDistortionRange;
                    float endDistortion = (UnityEngine.Random.value - 0.5f) * endDistortionRange;
                    AnimationCurve animCurveX = new AnimationCurve(new Keyframe(0, _startAnimationPosition.x + startDistortion), new Keyframe(0.5f, _startAnimationPosition.x + direction.x / 2 + normal.x * middleDistortion), new Keyframe(1, _finishAnimationPosition.x + endDistortion));
                    AnimationCurve animCurveActive = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f)); 
                    clip.SetCurve(string.Empty, typeof(RectTransform), "m_AnchoredPosition.x", animCurveX);
                    clip.SetCurve(string.Empty, typeof(RectTransform), "m_AnchoredPosition.y", AnimationCurve.Linear(0, _startAnimationPosition.y, 1, _finishAnimationPosition.y));
                    clip.SetCurve("CoinFrames", typeof(GameObject), "m_IsActive", animCurveActive);
                    animation.Play("path");
                }

                yield return new WaitForSeconds(1f / countStep * 0.6f);
            }

            // Gives the last coins time to reach the finish before the terminate sound and
            // cleanup.
            yield return new WaitForSeconds(1);
            PlaySound(_soundTerminate, false);
            ClearCoins();

            if (Finished != null)
                Finished(this, EventArgs.Empty);
        }

        private void PlaySound(AudioClip clip, bool loop)
        {
            // Plays nothing unless this object has an AudioSource and InitCoinsAnimation supplied
            // an audio manager.
            AudioSource audio = transform.GetComponent<AudioSource>();
            if (audio != null && _audioPlayer != null)
            {            
                audio.clip = clip;
                audio.loop = loop;
                _audioPlayer.PlaySound(audio, true);
            }
        }

        private void ClearCoins()
        {
            foreach (GameObject coin in _coins)
                Destroy(coin);

            // Nulls the entries so the array no longer refers to the destroyed coins.
            Array.Clear(_coins, 0, _coins.Length);
        }
    }
}
