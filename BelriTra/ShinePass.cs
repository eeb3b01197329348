/*
 * Sweeps a shine across a UI Image each time the component is enabled. It drives the material's
 * _ShineLocation from 0 to 1, or from 1 to 0 in reverse, over _speed seconds. The sweep repeats
 * _numberTimes times. Angle and width are set once at the start of each run.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace BelriTra
{
    public class ShinePass : MonoBehaviour
    {
        [SerializeField]
        private float _angle;

        [SerializeField]
        private float _shineWidth;

        [SerializeField]
        private int _numberTimes;

        [SerializeField]
        private float _speed;

        [SerializeField]
        private Material _shineMaterial;

        [SerializeField]
        private bool _isForwardDirect = true;

        void OnEnable()
        {
            StartCoroutine(Shine());
        }

        private IEnumerator Shine()
        {
            Image image = GetComponent<Image>();
            if (image != null)
            {
                // Instantiate appends "(Clone)" to a copy's name. A clone made on an earlier
                // enable is therefore reused, and the shared material asset is left unchanged.
                if (image.material.name != _shineMaterial.name + "(Clone)")
                    GetComponent<Image>().material = GameObject.Instantiate(_shineMaterial);

                Material mat = GetComponent<Image>().material;
                if (mat != null)
                {
                    mat.SetFloat("_ShineLocation", 0f);
                    mat.SetFloat("_ShineAngle", _angle);
                    mat.SetFloat("_ShineWidth", _shineWidth);

                    // With _numberTimes at zero or below, no sweep runs and the location stays at
                    // 0.
                    for (int i = _numberTimes; i > 0; --i)
                    {
                        float t = 0f;
                        // _speed is a duration in seconds, so larger is slower. For example, 2 at
                        // 60 fps takes about 120 frames.
                        while (t <= _speed)
                        {
                            t += Time.deltaTime;

                            if (_isForwardDirect)
                            {
                                // On the last frame t can pass _speed, giving a value slightly
                                // above 1, e.g. 2.01 / 2.
                                mat.SetFloat("_ShineLocation", t / _speed);
                            }
                            else
                            {
                                mat.SetFloat("_ShineLocation", 1 - t / _speed);
                            }

                            yield return null;
                        }

                        // After a sweep the location is set to its end: 1, or 0 in reverse mode.
                        mat.SetFloat("_ShineLocation", _isForwardDirect ? 1f : 0f);
                    }
                }
            }
        }
    }
}
