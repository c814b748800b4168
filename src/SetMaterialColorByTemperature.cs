/*
 * Once per second while the game runs, sets the shader colour _TopColor on this renderer's
 * material from a gradient sampled by the volume's temperature across the configured range.
 */
using Sirenix.OdinInspector;
using UnityEngine;

namespace ThermoPuzzle
{
    [RequireComponent(typeof(Volume))]
    public class SetMaterialColorByTemperature : MonoBehaviour
    {
        private Volume _volume;
        [SerializeField, Required] private MeshRenderer _meshRenderer;
        [SerializeField]
        private Gradient _colors;

        [SerializeField, MinMaxSlider(-20, 100)]
        private Vector2 _range;
        float _lastUpdate = -1;
        void Start()
        {
            _volume = GetComponent<Volume>();
            // Reading material gives this renderer its own copy, and storing it as sharedMaterial
            // lets later writes change only this object.
            _meshRenderer.sharedMaterial = _meshRenderer.material;
        }

        [ShowInInspector]
        [HideInEditorMode]
        private float Progress => _volume != null ? _volume.Temperature.Remap(_range, new Vector2(0, 1)) : 0;
        // Update is called once per frame
        void Update()
        {
            if (!GameManager.IsRunning) return;
            if (Time.fixedTime - _lastUpdate > 1)
            {
                _lastUpdate = Time.fixedTime;
                _meshRenderer.sharedMaterial.SetColor("_TopColor", _colors.Evaluate(Progress));
            }
        }
    }
}
