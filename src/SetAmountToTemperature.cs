/*
 * Shrinks a volume's Amount linearly as its temperature moves from its starting value to the
 * vanish temperature, destroying the volume once it is nearly gone.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace ThermoPuzzle
{
    public class SetAmountToTemperature : MonoBehaviour
    {
        [SerializeField] [Required] private Volume _volume;
        float _startTemperature;
        float _startAmount;
        [SerializeField] private float _vanishTemperature;
        void Start()
        {
            _startTemperature = _volume.Temperature; 
            _startAmount = _volume.Amount;
        }
        void Update()
        {
            if (!GameManager.IsRunning) return;
            var total = _vanishTemperature - _startTemperature;
            var current = _vanishTemperature - _volume.Temperature;
            // Example: start 0, vanish 10, start amount 2 and temperature 5 give 2 * 5 / 10 = 1.
            _volume.Amount = _startAmount * current / total;
            if (_volume.Amount < 0.001f)
            {
                Destroy(_volume.gameObject);
            }
        }
    }
}
