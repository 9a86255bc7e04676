using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// Loads the board scene and plays the player's presses from the arguments, in order: a number N
// holds the shoot button for N frames; "m" presses the mute button.
var scene = BoardScene.Build();
Engine.Load();

var anchors = Anchors.ins;
Console.WriteLine($"anchors: top {anchors.top.transform.position}, bottom {anchors.bottum.transform.position}, left {anchors.left.transform.position}, right {anchors.right.transform.position}, white boundary {anchors.whiteBoundary.transform.position}");
Engine.Frames(2);

var reported = new HashSet<AntParts>();

foreach (var press in args)
{
    if (press == "m")
    {
        AudioManager.ins.toggleMute();
        Console.WriteLine(AudioManager.ins.mute ? "muted" : "unmuted");
        continue;
    }

    var line = StrikerManager.ins.currentCutter().first;
    Console.WriteLine($"aim line: {line.GetPosition(0)} -> {line.GetPosition(1)} -> {line.GetPosition(2)}");
    Console.WriteLine($"shot with power {scene.Shoot(int.Parse(press)):0.###}");

    foreach (var part in scene.parts.Where(p => p.transform.parent == null && reported.Add(p)))
    {
        Console.WriteLine($"cut: {part.antParent.name} {part.name}");
    }

    Console.WriteLine($"ants left: {scene.level.ants.Count}");
}
