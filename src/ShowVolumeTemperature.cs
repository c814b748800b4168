/*
 * Writes a volume's current or goal temperature, rounded to whole degrees, into a TextMeshPro
 * label. When the label shows the goal and both colour presets are set, its gradient eases each
 * frame toward the right preset if current and goal round to the same value, and toward the wrong
 * preset otherwise.
 */
using System;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace ThermoPuzzle
{
    [RequireComponent(typeof(TextMeshProUGUI))]
    public class ShowVolumeTemperature : MonoBehaviour
    {
        [SerializeField, Required] private Volume _volume;
        [SerializeField] private bool _targetTemperature;
        [SerializeField]
        private TMP_ColorGradient RightColor;
        [SerializeField]
        private TMP_ColorGradient WrongColor;
        private TextMeshProUGUI _text;
        private int _lastTemperature = Int32.MinValue;
        private TMP_ColorGradient _gradient;
        // Start is called before the first frame update
        void Start()
        {
            _text = GetComponent<TextMeshProUGUI>();
            if (RightColor && WrongColor)
            {
                // A private gradient instance is edited in place, so the two assigned presets are
                // never changed.
                _gradient = ScriptableObject.CreateInstance<TMP_ColorGradient>();
                _text.colorGradientPreset = _gradient;
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (_targetTemperature && RightColor && WrongColor)
            {
                var target = Mathf.RoundToInt(_volume.TargetTemperature) == Mathf.RoundToInt(_volume.Temperature)
                    ? RightColor
                    : WrongColor;
                // Lerping by five times the frame time moves each corner part of the way per
                // frame, which gives a smooth fade rather than a jump.
                _gradient.bottomLeft = Color.Lerp(_gradient.bottomLeft, target.bottomLeft, Time.deltaTime * 5);
                _gradient.bottomRight = Color.Lerp(_gradient.bottomRight, target.bottomRight, Time.deltaTime * 5);
                _gradient.topLeft = Color.Lerp(_gradient.topLeft, target.topLeft, Time.deltaTime * 5);
                _gradient.topRight = Color.Lerp(_gradient.topRight, target.topRight, Time.deltaTime * 5);
                // Reassigned each frame so the label picks up the edited corners.
                _text.colorGradientPreset = _gradient;
            }
            var currentTemperature = Mathf.RoundToInt( _targetTemperature ? _volume.TargetTemperature : _volume.Temperature);
            // The text is rebuilt only when the rounded value changes, and the MinValue start
            // forces the first write.
            if (currentTemperature != _lastTemperature)
            {
                _lastTemperature = currentTemperature;
                if (_targetTemperature)
                {
                    _text.text = $"<size=-15>Goal: </size><b>{_lastTemperature}</b><size=-10><alpha=#bb>°C";
                }
                else
                {
                    _text.text = $"<b>{_lastTemperature}</b><size=-10><alpha=#bb>°C";
                }
            }

        }
    }
}
