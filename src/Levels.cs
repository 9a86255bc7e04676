using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One level: hands out its first striker, plays the music, and is cleared when its ants are hunted.
/// </summary>
public class Levels : MonoBehaviour
{
    public List<AntSettings> ants = new List<AntSettings>();

    void Start()
    {
        StrikerManager.ins.getAnotherStriker(this);
        AudioManager.ins.playBg();
    }

    public void antHunted(AntSettings ant)
    {
        if (ants.Remove(ant) && ants.Count == 0)
        {
            print("Level Cleared");
            AudioManager.ins.stopBg();
        }
    }
}
