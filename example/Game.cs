// The scene as Unity would load it, built in code, and the player's actions on it; Program and the tests share it.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using TMPro;
using UnityEngine;

namespace ThermoPuzzle
{
    /// <summary>
    /// The constructor starts with Engine.Begin, so each Game replaces whatever scene the engine
    /// held before. The one GameManager it builds gets every object it needs through public fields.
    /// The water and the banner end up as prefab templates outside the scene.
    /// </summary>
    public class Game
    {
        /// <summary>
        /// One simulated frame. Play turns seconds into whole frames of this length, so 20 frames
        /// make a second.
        /// </summary>
        public const float FrameTime = 0.05f;
        public readonly GameManager Manager;
        public readonly Volume Cube;
        public readonly Camera Camera;
        /// <summary>
        /// Counts frames over this Game's whole life and is kept across Play calls, so the
        /// once-a-second callback keeps its pace: two calls of Play(0.5f) fire it once, on the
        /// twentieth frame.
        /// </summary>
        private int _frames;

        /// <summary>
        /// IncludeFields makes System.Text.Json fill public fields as well as properties, since by
        /// default it skips fields.
        /// </summary>
        public static List<GameManager.Level> Load(string json) =>
            JsonSerializer.Deserialize<List<GameManager.Level>>(json, new JsonSerializerOptions { IncludeFields = true });

        /// <summary>
        /// Every call returns a new two-key gradient, from blue at 0 to orange-red at 1. With the
        /// -20 to 100 range below, 20 °C maps to (20 + 20) / 120 = 1/3, and the red channel equals
        /// that position.
        /// </summary>
        public static Gradient Colors() => new Gradient
        {
            colorKeys = new[] { new GradientColorKey(new Color(0, 0.4f, 1), 0), new GradientColorKey(new Color(1, 0.2f, 0), 1) }
        };

        public Game(List<GameManager.Level> levels)
        {
            // Clears the previous scene and puts the engine into loading mode, so no Awake or
            // OnEnable runs until the first Step. Because of this, every field set below is in
            // place before any component wakes.
            Engine.Begin();
            // Temperature range shared by the sky and the water colour, mapped onto the gradient's
            // 0 to 1.
            var range = new Vector2(-20, 100);
            var air = new GameObject("Air").AddComponent<Volume>();
            air.Amount = 1000;
            Camera = new GameObject("Camera").AddComponent<Camera>();
            // Set writes a possibly private field by reflection and returns the same component, so
            // calls chain. The field name must match exactly.
            var sky = Camera.gameObject.AddComponent<SetCameraBackgroundColorByTemperature>().Set("_colors", Colors()).Set("_range", range);
            sky.Camera = Camera;
            sky.Volume = air;

            var fire = new GameObject("Fire").AddComponent<Fire>();
            fire.Distance = 3;
            fire.Heat = 100;
            fire.Size = 0.1f;

            // The cube sits under an Ice parent that GameManager gets below. Switching that parent
            // off leaves the cube inactive in the hierarchy, so it drops out of FindObjectsOfType
            // and gets no Update.
            var ice = new GameObject("Ice");
            var cube = new GameObject("Ice cube");
            cube.transform.parent = ice.transform;
            Cube = cube.AddComponent<Volume>();
            Cube.Collides = true;
            Cube.Temperature = -40;
            Cube.Amount = 2;
            Cube.Conductivity = 0.3f;
            cube.AddComponent<SetAmountToTemperature>().Set("_volume", Cube);
            cube.AddComponent<ShowVolumeAmount>().Set("_volume", Cube);

            var pointsLabel = new GameObject("Points").AddComponent<TextMeshProUGUI>();
            var points = pointsLabel.gameObject.AddComponent<Points>().Set("_text", pointsLabel);
            var ui = new GameObject("Canvas").AddComponent<Canvas>();

            // Banner template. Copies of it vanish about 3 seconds in, as
            // BannerDestroysItselfAfterItsSeconds checks.
            var banner = new GameObject("Completed");
            banner.AddComponent<TextMeshProUGUI>().text = "Level completed!";
            banner.AddComponent<SelfDestruct>().Set("_seconds", 3f);

            // Water template for the levels. Points = 10 makes it a scoring volume, which is how
            // Waters picks out its copies.
            var water = new GameObject("Water").AddComponent<Volume>();
            water.SearchAir = true;
            water.Points = 10;
            water.gameObject.AddComponent<MeshRenderer>().sharedMaterial = new Material();
            water.gameObject.AddComponent<SetMaterialColorByTemperature>()
                .Set("_meshRenderer", water.GetComponent<MeshRenderer>()).Set("_colors", Colors()).Set("_range", range);
            // The temperature label comes first and the goal label second. GetComponentsInChildren
            // returns them in that order, and Program and the tests read them as labels[0] and
            // labels[1]. Only the goal label gets right and wrong colours.
            Label(water, false, null, null);
            Label(water, true, Corners(new Color(0.2f, 0.9f, 0.3f)), Corners(new Color(0.9f, 0.2f, 0.2f)));
            var steam = new GameObject("Steam");
            steam.transform.parent = water.transform;
            // Steam starts hidden, and the effect's range of 80 to 1000 decides when it shows.
            steam.SetActive(false);
            water.Effects.Add(new Volume.Effect { Range = new Vector2(80, 1000), GameObject = steam });

            Manager = new GameObject("GameManager").AddComponent<GameManager>();
            Manager.WaterPrefab = water;
            Manager.Air = air;
            Manager.Fire = fire.gameObject;
            Manager.Ice = ice;
            Manager.Points = points;
            Manager.Ui = ui;
            // Prefab takes the banner and its children out of the scene list, so the template
            // never wakes and only its instantiated copies run.
            Manager.CompletedPrefab = Engine.Prefab(banner);
            Manager.Levels = levels;
            // The water template, its labels and its steam leave the scene list too, so Waters
            // finds only copies instantiated from it.
            Engine.Prefab(water.gameObject);
        }

        /// <summary>
        /// Only objects active in the hierarchy count. They are listed in Engine.Objects order, so
        /// indexes follow the order the copies were added.
        /// </summary>
        public Volume[] Waters => Object.FindObjectsOfType<Volume>().Where(volume => volume.Points > 0).ToArray();

        public void ToggleFire() => Manager.Fire.SetActive(!Manager.Fire.activeSelf);

        /// <summary>
        /// water is 1-based: DropIce(1) aims at Waters[0]. The engine has no physics, so the fall
        /// is a hand-sent OnCollisionEnter. The Cube check skips it once a melted cube has been
        /// destroyed, but the Ice parent is still switched on.
        /// </summary>
        public void DropIce(int water)
        {
            Manager.Ice.SetActive(true);
            if (Cube) Cube.gameObject.SendMessage("OnCollisionEnter", new Collision { gameObject = Waters[water - 1].gameObject });
        }

        /// <summary>
        /// Runs round(seconds / FrameTime) frames, e.g. 3.5 s gives 70 frames and 0.02 s gives
        /// none. everySecond fires whenever the running frame count reaches a multiple of 20.
        /// </summary>
        public void Play(float seconds, System.Action everySecond = null)
        {
            for (var i = 0; i < System.Math.Round(seconds / FrameTime); i++)
            {
                Engine.Step(FrameTime);
                if (++_frames % System.Math.Round(1 / FrameTime) == 0) everySecond?.Invoke();
            }
        }

        /// <summary>
        /// The same colour on all four corners makes a flat preset.
        /// </summary>
        private static TMP_ColorGradient Corners(Color color)
        {
            var gradient = ScriptableObject.CreateInstance<TMP_ColorGradient>();
            gradient.topLeft = gradient.topRight = gradient.bottomLeft = gradient.bottomRight = color;
            return gradient;
        }

        /// <summary>
        /// goal picks the object's name and the _targetTemperature flag. The current-temperature
        /// label is given null colours.
        /// </summary>
        private static void Label(Volume water, bool goal, TMP_ColorGradient right, TMP_ColorGradient wrong)
        {
            var label = new GameObject(goal ? "Goal" : "Temperature");
            label.transform.parent = water.transform;
            label.AddComponent<TextMeshProUGUI>();
            label.AddComponent<ShowVolumeTemperature>().Set("_volume", water).Set("_targetTemperature", goal).Set("RightColor", right).Set("WrongColor", wrong);
        }
    }
}
