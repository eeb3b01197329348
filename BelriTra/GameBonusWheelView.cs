using System.Collections;
using BelriTra.Src.Private.Controllers;
using PrineFen.Foundation;
using PrineFen.Foundation.Unity;
using UnityEngine;
using Random = UnityEngine.Random;

namespace BelriTra
{
	/// <summary>
	/// The bonus wheel: NumberOfStops equal segments, segment i under the pointer when the wheel has
	/// turned i segments. A spin speeds up over AccelerationTime to SpinSpeed turns per second, keeps
	/// that speed for SpinTime, then slows down over StopTime to land exactly on the target.
	/// </summary>
	internal sealed class GameBonusWheelView : UnityGameViewBehaviour, IGameBonusWheelView
	{
		const string WheelGoName = "Wheel";
		const int LightningFlashes = 12;
		const float LightningFlashTime = 0.5f;

		ISlotBonusWheel _config;
		ISlotWheelVisualConfig _visualConfig;
		IGameSlotResources _resources;
		SoundController _soundController;
		Transform _wheel;
		float _angle;
		bool _spinning;
		bool _paused;

		/// <summary>
		/// The wheel object of the resources is placed under this view; its "Wheel" child turns, or
		/// the whole object when it has none.
		/// </summary>
		internal void Initialize(ISlotBonusWheel config, ISlotWheelVisualConfig visualConfig, IGameSlotResources resources)
		{
			_config = config;
			_visualConfig = visualConfig;
			_resources = resources;

			Transform wheelRoot = resources.BonusWheelTransform;
			if (wheelRoot != null)
			{
				wheelRoot.SetParent(transform, false);
				wheelRoot.localPosition = Vector3.zero;
				_wheel = wheelRoot.FindChild(WheelGoName);
				if (_wheel == null)
				{
					_wheel = wheelRoot;
				}
			}

			_soundController = new SoundController(gameObject, resources, AppTools.AudioManager);
		}

		public int WheelIndex
		{
			get { return Mathf.RoundToInt(_angle / SegmentAngle) % _config.NumberOfStops; }
		}

		public IAsyncWaitHandle Spin(int targetIndex)
		{
			return this.CreateWaitObject(SpinInternal(targetIndex));
		}

		public void RunLightning()
		{
			StartCoroutine(LightningInternal());
		}

		public void Pause(bool pause = true)
		{
			_paused = pause;
			if (_spinning)
			{
				_soundController.Pause(SlotSoundId.BonusWheelSpin, pause);
			}
		}

		protected override void Dispose(bool disposing)
		{
			StopAllCoroutines();
			if (_soundController != null)
			{
				_soundController.Stop(SlotSoundId.BonusWheelSpin);
			}
			_spinning = false;
		}

		float SegmentAngle
		{
			get { return 360f / _config.NumberOfStops; }
		}

		IEnumerator SpinInternal(int targetIndex)
		{
			// One spin at a time: a later spin waits for the current one to end.
			while (_spinning)
			{
				yield return null;
			}
			_spinning = true;
			_soundController.Play(SlotSoundId.BonusWheelSpin);

			float speed = 360f * _visualConfig.SpinSpeed;
			float time = 0;
			while (time < _visualConfig.AccelerationTime)
			{
				if (!_paused)
				{
					time += Time.deltaTime;
					Turn(speed * Mathf.Clamp01(time / _visualConfig.AccelerationTime) * Time.deltaTime);
				}
				yield return null;
			}

			time = 0;
			while (time < _visualConfig.SpinTime)
			{
				if (!_paused)
				{
					time += Time.deltaTime;
					Turn(speed * Time.deltaTime);
				}
				yield return null;
			}

			// Slowing down evenly from the spin speed covers speed * StopTime / 2 degrees; the part of
			// a turn still missing to the target is added, so the wheel stops on it.
			float stopTime = _visualConfig.StopTime;
			float start = _angle;
			float distance = speed * stopTime / 2;
			float extra = ((targetIndex * SegmentAngle - (start + distance)) % 360f + 360f) % 360f;
			distance += extra;
			time = 0;
			while (time < stopTime)
			{
				if (!_paused)
				{
					time += Time.deltaTime;
					float left = 1 - Mathf.Clamp01(time / stopTime);
					SetAngle(start + distance * (1 - left * left));
				}
				yield return null;
			}
			SetAngle(start + distance);

			_soundController.Stop(SlotSoundId.BonusWheelSpin);
			_soundController.Play(SlotSoundId.BonusWheelEnding);
			_spinning = false;
		}

		/// <summary>
		/// Flashes the wheel's lightning animation over random segments, one after another.
		/// </summary>
		IEnumerator LightningInternal()
		{
			GameObject lightning = _resources.GetAnimation(SlotAnimationId.BonusWheel);
			if (lightning == null)
			{
				yield break;
			}

			for (int i = 0; i < LightningFlashes; i++)
			{
				int segment = Random.Range(0, _config.NumberOfStops);
				lightning.transform.rotation = Quaternion.Euler(0, 0, segment * SegmentAngle - _angle);
				lightning.SetActive(true);
				yield return new WaitForSeconds(LightningFlashTime);
				lightning.SetActive(false);
			}
		}

		void Turn(float degrees)
		{
			SetAngle(_angle + degrees);
		}

		void SetAngle(float angle)
		{
			_angle = (angle % 360f + 360f) % 360f;
			if (_wheel != null)
			{
				// The wheel turns clockwise.
				_wheel.localRotation = Quaternion.Euler(0, 0, -_angle);
			}
		}
	}
}
