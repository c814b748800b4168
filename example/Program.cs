// Plays the levels of the file named on the command line with the player's actions read from standard input.
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using ThermoPuzzle;
using TMPro;
using UnityEngine;

// The first argument is the path of the levels JSON, read whole by File.ReadAllText.
var game = new Game(Game.Load(File.ReadAllText(args[0])));
string line;
while ((line = Console.ReadLine()) != null)
{
    // A blank line gives no words, so FirstOrDefault is null and no case matches. Unknown commands
    // are ignored too.
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    switch (words.FirstOrDefault())
    {
        case "fire":
            game.ToggleFire();
            break;
        case "ice":
            game.DropIce(int.Parse(words[1]));
            break;
        case "wait":
            // Show runs once per simulated second of the wait, so "wait 2" prints twice.
            game.Play(float.Parse(words[1]), Show);
            break;
    }
}

void Show()
{
    var points = game.Manager.Points.GetComponent<TextMeshProUGUI>().text;
    // CurrentLevel is shown 1-based.
    Console.WriteLine($"{Time.fixedTime:0}s level {game.Manager.CurrentLevel + 1}: {Plain(points)}, sky {game.Camera.backgroundColor}{(game.Manager.Fire.activeSelf ? ", fire on" : "")}");
    var waters = game.Waters;
    for (var i = 0; i < waters.Length; i++)
    {
        var labels = waters[i].GetComponentsInChildren<TextMeshProUGUI>();
        var top = waters[i].GetComponent<MeshRenderer>().sharedMaterial.GetColor("_TopColor");
        var steam = waters[i].Effects[0].GameObject.activeSelf ? ", steam" : "";
        // labels[0] is the current temperature and labels[1] the goal, in the order Game adds
        // them.
        Console.WriteLine($"  water {i + 1}: {Plain(labels[0].text)}, {Plain(labels[1].text)}, top {top}{steam}");
    }
    if (game.Cube && game.Manager.Ice.activeSelf) Console.WriteLine($"  ice scale {game.Cube.transform.localScale}");
    foreach (var banner in UnityEngine.Object.FindObjectsOfType<SelfDestruct>()) Console.WriteLine($"  {banner.GetComponent<TextMeshProUGUI>().text}");
}

// Strips every tag between angle brackets, and null text prints as empty:
// "<b>30</b><size=-10><alpha=#bb>°C" becomes "30°C".
static string Plain(string text) => Regex.Replace(text ?? "", "<[^>]*>", "");
