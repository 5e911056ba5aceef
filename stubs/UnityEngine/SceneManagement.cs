// Stand-in for Unity's scene manager: the host gives the build's scene list; loading a scene sets the
// active one and tells the live behaviours (OnLevelWasLoaded). No scene files exist.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name => buildIndex >= 0 && buildIndex < SceneManager.scenes.Count ? SceneManager.scenes[buildIndex].Split('/').Last() : null;
    }

    public static class SceneManager
    {
        public static List<string> scenes = new List<string>();
        public static int active;

        public static Scene GetActiveScene() => new Scene { buildIndex = active };

        public static void LoadScene(string name) => LoadScene(scenes.FindIndex(s => s == name || s.Split('/').Last() == name));

        public static void LoadScene(int index)
        {
            active = index;
            Console.WriteLine("scene: " + index + " " + GetActiveScene().name);
            Engine.Each("OnLevelWasLoaded", index);
        }
    }
}
