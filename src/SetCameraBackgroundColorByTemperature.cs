/*
 * Tints the camera background from a gradient by a volume's temperature, mapped onto 0 to 1 across
 * the configured range.
 */
using System;
using System.Timers;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ThermoPuzzle
{
	public class SetCameraBackgroundColorByTemperature : MonoBehaviour
	{
		[Required]
		public Camera Camera;
		[Required]
		public Volume Volume;
		[SerializeField]
		private Gradient _colors;

		[SerializeField] [MinMaxSlider(-20, 100)]
		private Vector2 _range;
		float _lastUpdate = -1;

		[ShowInInspector]
		[HideInEditorMode]
		private float Progress => Volume != null ? Volume.Temperature.Remap(_range, new Vector2(0, 1)) : 0;
		private float _lastTemperature = Single.MinValue;
		void Update()
		{
			if (Time.fixedTime - _lastUpdate > 1)
			{
				_lastUpdate = Time.fixedTime;
				// Checked at most once per second; a one-second colour tween starts only after a
				// change of more than one degree, and the MinValue start forces the first one.
				if (Math.Abs(_lastTemperature - Volume.Temperature) > 1)
				{
					_lastTemperature = Volume.Temperature;
					DOTween.To(() => Camera.backgroundColor, val => Camera.backgroundColor = val, _colors.Evaluate(Progress),
						1);
				}
			}
		}
	}
}
