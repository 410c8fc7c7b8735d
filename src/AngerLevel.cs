using UnityEngine;

public class AngerLevel : MonoBehaviour
{
    // Llamadas necesarias para subir un nivel de enfado
    const int callsPerLevel = 2;
    const int maxLevel = 2;
    static int anger;

    /// <summary>
    /// Each drive starts calm: the road scene sets the anger back to 0.
    /// </summary>
    void Awake()
    {
        anger = 0;
    }

    public static void Call()
    {
        anger++;
    }

    /// <summary>
    /// Level 0, 1 or 2: it indexes the bubble prefab arrays, one entry per level.
    /// </summary>
    public static int GetAngerLevel()
    {
        return Mathf.Min(anger / callsPerLevel, maxLevel);
    }
}
