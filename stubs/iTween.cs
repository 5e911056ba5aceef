// Working replacement for the iTween tweening script, only ValueTo, Hash and Stop: a component on the
// target sends "onupdate" with the value going linearly from "from" to "to" over "time" seconds.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    float from, to, time, elapsed;
    string onupdate;
    GameObject target;
    bool stopped;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.from = Convert.ToSingle(args["from"]);
        tween.to = Convert.ToSingle(args["to"]);
        tween.time = Convert.ToSingle(args["time"]);
        tween.onupdate = (string)args["onupdate"];
        tween.target = (GameObject)(args["onupdatetarget"] ?? target);
    }

    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.stopped = true;
            Destroy(tween);
        }
    }

    void Update()
    {
        if (stopped) return;
        elapsed += Time.deltaTime;
        float t = time <= 0 ? 1 : Math.Min(elapsed / time, 1);
        target.SendMessage(onupdate, from + (to - from) * t);
        if (t >= 1) Stop(gameObject);
    }
}
