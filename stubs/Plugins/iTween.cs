// Stand-in for the iTween plug-in: Hash and a looping RotateBy.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum LoopType { none, loop }

    Vector3 amount;
    float time = 1f, elapsed;
    LoopType loopType;

    public static Hashtable Hash(params object[] args)
    {
        Hashtable hash = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    // Turns the object's transform by `amount` full turns each `time` seconds, again and again with looptype loop.
    public static void RotateBy(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.amount = (Vector3)args["amount"];
        if (args.Contains("time")) tween.time = Convert.ToSingle(args["time"]);
        if (args.Contains("looptype")) tween.loopType = (LoopType)args["looptype"];
    }

    void Update()
    {
        float step = Time.deltaTime;
        if (loopType == LoopType.none) step = Math.Min(step, time - elapsed);
        elapsed += step;
        transform.Rotate(amount * (360f * step / time));
        if (loopType == LoopType.none && elapsed >= time) Destroy(this);
    }
}
