// Replaces the iTween tweening script (not served by any registry here), written from its callers in
// src/: Hash, MoveTo on the y axis, linear, with its oncomplete message, and RotateUpdate.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    float targetY, startY, duration, elapsed;
    Hashtable args;

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
        return table;
    }

    /// <summary>Moves the target's y to args["y"] linearly over args["time"] seconds, then sends
    /// args["oncomplete"] with args["oncompleteparams"] to args["oncompletetarget"] and removes itself.</summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.args = args;
        tween.startY = target.transform.position.y;
        tween.targetY = System.Convert.ToSingle(args["y"]);
        tween.duration = System.Convert.ToSingle(args["time"]);
    }

    /// <summary>Each call turns the target a step toward args["rotation"] (Euler angles).</summary>
    public static void RotateUpdate(GameObject target, Hashtable args)
    {
        Transform t = target.transform;
        t.eulerAngles = Vector3.Lerp(t.eulerAngles, (Vector3)args["rotation"], Time.deltaTime);
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        Vector3 p = transform.position;
        p.y = Mathf.Lerp(startY, targetY, elapsed / duration);
        transform.position = p;
        if (elapsed < duration) return;
        Destroy(this);
        if (args["oncompletetarget"] is GameObject receiver && args["oncomplete"] is string message)
            receiver.SendMessage(message, args["oncompleteparams"]);
    }
}
