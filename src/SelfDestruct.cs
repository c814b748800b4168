/*
 * Destroys its own game object after the configured delay, counted from Start.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace ThermoPuzzle
{
    public class SelfDestruct :MonoBehaviour
    {
        [SerializeField] private float _seconds = 1;
        IEnumerator Start()
        {
            yield return new WaitForSeconds(_seconds);
            Destroy(gameObject);
        }
    }
}
