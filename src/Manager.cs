using UnityEngine;

public class Manager : MonoBehaviour
{
    // Levels 1..NUM_LEVELS are the scenes 2..NUM_LEVELS + 1; the last one is the procedural level.
    public static int NUM_LEVELS = 30;
}
