using UnityEngine;

/// <summary>
/// Gives the level in play its next striker when the last one is gone.
/// </summary>
public class LevelManager : MonoBehaviour
{
    public void strikerDestroyed()
    {
        StrikerManager.ins.getAnotherStriker(StrikerManager.ins.currentLevel);
    }
}
