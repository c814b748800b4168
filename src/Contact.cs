/*
 * Links two volumes and the area across which heat flows.
 */
using System;
using UnityEngine;

namespace ThermoPuzzle
{
    [Serializable]
    public class Contact
    {
        public Volume[] Volumes;
        public float Area;
    }
}
