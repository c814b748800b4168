/*
 * Runs the level sequence: Awake records the static instance and builds the first level, Update
 * watches for every objective volume reaching its rounded target, and the NextLevel coroutine then
 * shows a completion banner, tears the level down and builds the next. Other components read
 * IsRunning to pause their simulation, so it is true only from the end of LoadLevel until
 * completion. Each objective becomes one instance of the water prefab.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Sirenix.OdinInspector;
using UnityEngine;

namespace ThermoPuzzle
{
    public class GameManager : MonoBehaviour
    {
        /// <summary>
        /// One water volume: Current is its starting temperature, and ConnectTo is the index of an
        /// earlier objective to link with, or negative for none.
        /// </summary>
        [Serializable]
        public class LevelObjective
        {
            public float Current;
            public float Target;
            public Vector3 Position;
            public int ConnectTo = -1;
        }
        [Serializable]
        public class Level
        {
            public float AirTemperature;
            public float Time;
            public List<LevelObjective> Objectives;
        }
        public static GameManager Instance;

        [Required] public Volume WaterPrefab;
        [Required] public Volume Air;
        [Required] public GameObject Fire;
        [Required] public GameObject Ice;
        [Required] public Points Points;
        [Required] public Canvas Ui;
        [Required]
        public GameObject CompletedPrefab;
        
        private readonly List<Volume> _activeVolumes = new List<Volume>();
        public List<Level> Levels;
        public int CurrentLevel;
        private bool _isRunning = false;
        public static bool IsRunning => Instance._isRunning;
        void Update()
        {
            // Clearing the flag first stops the coroutine being started again on later frames.
            if (_isRunning && Completed)
            {
                _isRunning = false;
                StartCoroutine(NextLevel());
            }
        }

        /// <summary>
        /// Compares rounded values, so 39.6 against a target of 40 counts as reached; with no
        /// volumes it is true.
        /// </summary>
        public bool Completed => _activeVolumes.All(volume =>
            Mathf.RoundToInt(volume.TargetTemperature) == Mathf.RoundToInt(volume.Temperature));

        void Awake()
        {
            Instance = this;
            LoadLevel();
        }

        IEnumerator NextLevel()
        {
            Instantiate(CompletedPrefab, Ui.transform);
            Fire.SetActive(false);
            Ice.SetActive(false);
            yield return new WaitForSeconds(3);
            RemoveLevel();
            yield return new WaitForSeconds(3);
            // After the last level the coroutine ends with nothing loaded and IsRunning left
            // false.
            if (CurrentLevel + 1 >= Levels.Count) yield break;
            CurrentLevel++;
            LoadLevel();
        }

        void RemoveLevel()
        {
            foreach (var activeVolume in _activeVolumes)
            {
                Destroy(activeVolume.gameObject);
            }
            _activeVolumes.Clear();
            Fire.SetActive(false);
            Ice.SetActive(false);
            Points.gameObject.SetActive(false);
        }
        void LoadLevel()
        {
            RemoveLevel();
            var level = Levels[CurrentLevel];
            Air.Temperature = level.AirTemperature;
            foreach (var levelObjective in level.Objectives)
            {
                var instance = Instantiate(WaterPrefab, transform);
                instance.transform.position = levelObjective.Position;
                instance.Temperature = levelObjective.Current;
                instance.TargetTemperature = levelObjective.Target;
                if (levelObjective.ConnectTo >= 0)
                {
                    // The index must point to an objective earlier in the list, because only those
                    // are already in the active list.
                    instance.AddVolumeToContacts(_activeVolumes[levelObjective.ConnectTo], 1);    
                }
                
                _activeVolumes.Add(instance);
            }
            Points.gameObject.SetActive(true);
            // Called after the new volumes exist, so Points can gather them.
            Points.Start();
            
            _isRunning = true;
        }
    }
}
