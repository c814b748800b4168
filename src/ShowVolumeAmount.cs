/*
 * Scales the object by the cube root of the volume's Amount, so its rendered size tracks Amount:
 * Amount 8 with ratio 1 gives scale 2.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Serialization;

namespace ThermoPuzzle
{
    public class ShowVolumeAmount : MonoBehaviour
    {
        [SerializeField] [Required] private Volume _volume;
        [FormerlySerializedAs("Ratio")] [SerializeField] private float _ratio = 1;

        // Update is called once per frame
        void Update()
        {
            if (!GameManager.IsRunning) return;
            transform.localScale = _ratio * Mathf.Pow(_volume.Amount, 1.0f / 3) * Vector3.one;
        }
    }
}
