// The host's part of the player: builds the scene a Unity scene file would hold (the root Canvas with
// its child World, and the game's start component on the canvas), then runs the stand-in's player loop
// on the console commands read from standard input.
using System;
using UnityEngine;

internal static class Program
{
    private static void Main()
    {
        var canvas = new GameObject { name = "Canvas" };
        canvas.AddComponent<Canvas>();
        canvas.AddComponent<RectTransform>().sizeDelta = new Vector2(1080, 1920);

        var world = new GameObject { name = "World" };
        var rect = world.AddComponent<RectTransform>();
        rect.SetParent(canvas.transform, false);
        rect.anchorMin = Vector2.zero;
        rect.anchorMax = Vector2.one;
        rect.sizeDelta = Vector2.zero;
        world.AddComponent<ShakeWorld>().enabled = false;

        canvas.AddComponent<GameMain>();
        PlayerConsole.Run(Console.In);
    }
}
