/*
 * Each frame while the game runs, heats every scoring volume gathered at enable time that lies
 * within a horizontal radius, pushing its temperature toward Heat at a rate scaled by Size.
 */
using System.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ThermoPuzzle
{
    public class Fire : MonoBehaviour
    {
        [ShowInInspector] private System.Collections.Generic.List<Volume> _volumes = new System.Collections.Generic.List<Volume>();
        public float Distance;
        public float Heat;
        public float Size;
        void OnEnable()
        {
            // Only volumes with positive Points are kept, and volumes created later are not seen
            // until OnEnable runs again.
            _volumes = FindObjectsOfType<Volume>().Where(volume => volume.Points > 0).ToList();            
        }

        // Update is called once per frame
        void Update()
        {
            if (!GameManager.IsRunning) return;
            foreach (var volume in _volumes)
            {
                // Y is dropped, so height never affects reach.
                var offset = new Vector2(volume.transform.position.x, volume.transform.position.z) -
                             new Vector2(this.transform.position.x, this.transform.position.z);
                var dist = offset.magnitude;
                if (dist < Distance)
                {
                    volume.ApplyHeat(Heat, Size);
                }
            }
        }
    }
}
