/*
 * Simulates a body with a temperature, a conductivity and an Amount that divides every temperature
 * change. Volumes are linked by Contact objects held in both lists. Each frame while the game
 * runs, a volume shifts only its own temperature per contact, and the neighbour updates itself in
 * its own Update. Contacts come from AddVolumeToContacts, the air search at Start, or collisions,
 * and are unlinked on destroy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sirenix.Utilities;
using UnityEngine;

namespace ThermoPuzzle
{
    public class Volume : MonoBehaviour
    {
        public float Temperature = 20f;
        public float Conductivity = 1f;
        public float Amount = 1;

        public List<Contact> Contacts;
        public bool Collides;

        public bool SearchAir;
        public float Points;
        public float TargetTemperature;

        public List<Effect> Effects;

        [Serializable]
        public struct Effect
        {
            public Vector2 Range;
            public GameObject GameObject;
        }

        void Start()
        {
            if (SearchAir)
            {
                var air = FindObjectsOfType<Volume>().FirstOrDefault(volume => volume.name == "Air");
                if (air != null) AddVolumeToContacts(air, 0.1f);
            }
        }
        /// <summary>
        /// Which side TransferHeat changes: Bi changes both, To only the other volume, Back only
        /// this one.
        /// </summary>
        public enum TransferDirection
        {
            Bi,
            To,
            Back
        }

        public void AddVolumeToContacts(Volume value, float area = 1)
        {
            var contact = new Contact() { Volumes = new[] { this, value }, Area = area };
            Contacts.Add(contact);
            value.Contacts.Add(contact);
        }
        /// <summary>
        /// The rate is the temperature gap times time and both conductivities. Example: this 20,
        /// other 30, time 0.1, conductivities 1, area 1 and Amount 2 give 1 * 1 / 2 = 0.5 degrees
        /// added here.
        /// </summary>
        public void TransferHeat(Volume to, float area, float time, TransferDirection direction = TransferDirection.Bi)
        {
            var heatTransferRate = to.Temperature - Temperature;
            heatTransferRate *= time;
            heatTransferRate *= Conductivity * to.Conductivity;
            if (direction == TransferDirection.Bi || direction == TransferDirection.Back)
            {
                Temperature += heatTransferRate * area / Amount;
            }

            if (direction == TransferDirection.Bi || direction == TransferDirection.To)
            {
                to.Temperature -= heatTransferRate * area / to.Amount;
            }
        }

        /// <summary>
        /// Moves toward the given temperature by the gap times size and frame time, divided by
        /// Amount, so larger amounts change more slowly.
        /// </summary>
        public void ApplyHeat(float temperature, float size = 1)
        {
            var heatTransferRate = temperature - Temperature;
            Temperature += heatTransferRate * size * Time.deltaTime / Amount;
        }
        void OnDestroy()
        {
            foreach (var contact in this.Contacts)
            {
                contact.Volumes.Where(volume => volume != this).ForEach(volume =>
                {
                    // Removes every contact in the neighbour's list that involves this volume, so
                    // neighbours stop reading a destroyed object.
                    volume.Contacts.RemoveAll(con => con.Volumes.Any(vol2 => vol2 == this));
                });
            }
        }
        void OnCollisionEnter(Collision collision)
        {
            if (Collides)
            {
                var volume = collision.gameObject.GetComponent<Volume>();
                // Only a colliding volume creates links, and only to non-colliding volumes it is
                // not already linked to, so repeated hits add no duplicates.
                if (volume != null && !volume.Collides && !Contacts.Any(contact => contact.Volumes.Any(vol => vol == volume)))
                {
                    var contact = new Contact() { Volumes = new [] { this, volume }, Area = 1};
                    Contacts.Add(contact);
                    volume.Contacts.Add(contact);
                }
            }
        }
        void Update()
        {
            if (!GameManager.IsRunning) return;
            for (int i = 0; i < Contacts.Count; i++)
            {
                TransferHeat(Contacts[i].Volumes[0] == this ? Contacts[i].Volumes[1] : Contacts[i].Volumes[0], Contacts[i].Area, Time.deltaTime, TransferDirection.Back);
            }

            foreach (var effect in Effects)
            {
                // Each effect object is shown while the temperature lies in its inclusive range,
                // and SetActive is called only when that changes.
                var val = effect.Range.IsWithin(Temperature);
                if (effect.GameObject.activeSelf != val) effect.GameObject.SetActive(val);
            }
        }
    }
}
