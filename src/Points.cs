/*
 * Shows the score for all scoring volumes, refreshing the text once per second of fixed time while
 * the game runs.
 */
using System.Linq;
using Sirenix.OdinInspector;
using TMPro;
using UnityEngine;

namespace ThermoPuzzle
{
    public class Points : MonoBehaviour
    {
        public static readonly float Tolerance = 1;
        [SerializeField] [Required] private TextMeshProUGUI _text;
        [ShowInInspector] private System.Collections.Generic.List<Volume> _volumes = new System.Collections.Generic.List<Volume>();
        public int CurrentPoints
        {
            get
            {
                // Each volume earns Points scaled by closeness to its target: with Tolerance 1,
                // being 0.4 degrees off with 10 Points gives 6; being further off than Tolerance
                // gives a negative share, and only the total is clamped to 0.
                return Mathf.Max(0, _volumes.Sum(volume => Mathf.RoundToInt((Tolerance - Mathf.Abs(volume.TargetTemperature - volume.Temperature)) / Tolerance * volume.Points)));
            }
        }
        public bool Completed
        {
            get { return Mathf.Max(0, _volumes.Sum(volume => Mathf.RoundToInt((Tolerance - Mathf.Abs(volume.TargetTemperature - volume.Temperature)) / Tolerance * volume.Points))) > 0; }
        }
        public void Start()
        {
            // Public because GameManager calls it after loading each level to collect the volumes
            // again.
            _volumes = FindObjectsOfType<Volume>().Where(volume => volume.Points > 0).ToList();            
        }
        private float _lastUpdate;
        void Update()
        {
            if (!GameManager.IsRunning) return;
            if (Time.fixedTime - _lastUpdate > 1)
            {
                _lastUpdate = Time.fixedTime;
                _text.text = $"{CurrentPoints}<alpha=#cc><size=-20> Points";
            }
        }
    }
}
