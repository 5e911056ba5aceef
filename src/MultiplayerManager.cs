using UnityEngine;

public class MultiplayerManager : MonoBehaviour
{
    // True unless a multiplayer game is on.
    public static bool isSinglePlayer = true;
}
