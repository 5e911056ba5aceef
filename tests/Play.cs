/*
 * Start resets the engine and the static flags the game reads, and points HTTP at a loopback proxy
 * on port 9 unless the before callback swaps it. It then builds the scene, stores an optional
 * level string and runs before. Finally it steps two frames, so start-up sees all of these. Draw
 * presses at each (x, y) pair for one step and releases at the last pair.
 */
using UnityEngine;

// Starts the example's level scene afresh for a test, as the example does, and plays the mouse.
public static class Play
{
    public static void Start(string level = null, System.Action before = null)
    {
        Engine.Reset();
        DrawingManager.drawingEnabled = true;
        AdsController.adsEnabled = true;
        AdsController.retries = AdsController.levels = 0;
        ShopManager.shopEnabled = false;
        MultiplayerManager.isSinglePlayer = true;
        System.Net.Http.HttpClient.DefaultProxy = new System.Net.WebProxy("http://127.0.0.1:9");
        LevelScene.Build();
        if (level != null) PlayerPrefs.SetString(ProceduralLevel.LEVEL_ID, level);
        before?.Invoke();
        Engine.Step(2);
    }

    public static void Draw(params float[] xy)
    {
        for (int i = 0; i < xy.Length; i += 2)
        {
            Engine.Mouse(xy[i], xy[i + 1], true);
            Engine.Step();
        }
        // The release repeats the last pair, so a single pair is a tap; the arguments must be a
        // non-empty, even count of numbers.
        Engine.Mouse(xy[^2], xy[^1], false);
        Engine.Step();
    }

    public static GameObject Find(string name) => Engine.Find(name);
    public static T Get<T>(string name) => Engine.Find(name).GetComponent<T>();
}
