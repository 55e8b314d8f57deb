// Stand-in for the iTween tweening plugin, written from what src/ calls: one iTween component per tween on
// the target, advanced in its Update by Time.deltaTime (unscaledDeltaTime with "ignoretimescale").
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType { linear, easeOutBack, easeInBack, easeInOutQuad, easeInCirc }
    /// <summary>
    /// Only these ease and loop types exist here; iTween has many more ease types and also
    /// LoopType.loop.
    /// </summary>
    public enum LoopType { none, pingPong }

    enum Kind { MoveBy, ScaleTo, ValueTo, PunchScale, LookTo }

    Kind m_Kind;
    Hashtable m_Args;
    float m_Time, m_Delay, m_Elapsed, m_LastEase;
    EaseType m_Ease;
    bool m_PingPong, m_Started, m_Done, m_Back;
    object m_From, m_To;

    /// <summary>Keys are matched in any case.</summary>
    public static Hashtable Hash(params object[] args)
    {
        var hash = new Hashtable(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i + 1 < args.Length; i += 2)
            hash[args[i]] = args[i + 1];
        return hash;
    }

    public static void MoveBy(GameObject target, Hashtable args) { Launch(target, Kind.MoveBy, args); }
    public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, Kind.ScaleTo, args); }
    public static void ScaleTo(GameObject target, Vector3 scale, float time) { ScaleTo(target, Hash("scale", scale, "time", time)); }
    public static void ValueTo(GameObject target, Hashtable args) { Launch(target, Kind.ValueTo, args); }
    public static void PunchScale(GameObject target, Hashtable args) { Launch(target, Kind.PunchScale, args); }
    public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }
    public static void LookTo(GameObject target, Hashtable args) { Launch(target, Kind.LookTo, args); }

    /// <summary>Running (or delayed) tweens on the object; a finished or stopped tween no longer counts.</summary>
    public static int Count(GameObject target)
    {
        int count = 0;
        foreach (var tween in target.GetComponents<iTween>())
            if (!tween.m_Done)
                count++;
        return count;
    }

    public static void Stop(GameObject target)
    {
        foreach (var tween in target.GetComponents<iTween>())
            tween.End();
    }

    /// <summary>A new tween replaces a running one of the same kind, name and onupdate message on the object.</summary>
    static void Launch(GameObject target, Kind kind, Hashtable args)
    {
        foreach (var old in target.GetComponents<iTween>())
            if (old.m_Kind == kind && Equals(old.m_Args["name"], args["name"]) && Equals(old.m_Args["onupdate"], args["onupdate"]))
                old.End();
        var tween = target.AddComponent<iTween>();
        tween.m_Kind = kind;
        tween.m_Args = args;
        tween.m_Time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
        tween.m_Delay = args.ContainsKey("delay") ? Convert.ToSingle(args["delay"]) : 0f;
        tween.m_Ease = args["easetype"] is string ease ? Enum.Parse<EaseType>(ease, true) : (EaseType)(args["easetype"] ?? EaseType.linear);
        tween.m_PingPong = args["looptype"] is LoopType.pingPong || "pingPong".Equals(args["looptype"] as string, StringComparison.OrdinalIgnoreCase);
    }

    void End()
    {
        if (m_Done)
            return;
        m_Done = true;
        Destroy(this);
    }

    void Update()
    {
        if (m_Done)
            return;
        m_Elapsed += m_Args["ignoretimescale"] is true ? Time.unscaledDeltaTime : Time.deltaTime;
        if (m_Elapsed < m_Delay)
            return;
        if (!m_Started)
            Begin();
        float t = m_Time > 0f ? Math.Min(1f, (m_Elapsed - m_Delay) / m_Time) : 1f;
        Apply(m_Back ? 1f - t : t);
        if (t < 1f)
            return;
        if (m_PingPong)
        {
            m_Back = !m_Back;
            m_Elapsed = m_Delay;
        }
        else
            End();
        // Here oncomplete is sent at the end of every ping-pong leg; iTween sends it only when a
        // tween that does not loop finishes.
        Send("oncomplete", null);
    }

    /// <summary>Reads the start and end values when the delay is over.</summary>
    void Begin()
    {
        m_Started = true;
        switch (m_Kind)
        {
            case Kind.MoveBy:
                m_To = m_Args["amount"] as Vector3? ?? new Vector3(Number("x"), Number("y"), Number("z"));
                break;
            case Kind.ScaleTo:
                m_From = transform.localScale;
                m_To = m_Args["scale"] as Vector3? ?? new Vector3(Number("x"), Number("y"), Number("z"));
                break;
            case Kind.ValueTo:
                m_From = m_Args["from"] is Vector2 ? m_Args["from"] : Convert.ToSingle(m_Args["from"]);
                m_To = m_Args["to"] is Vector2 ? m_Args["to"] : Convert.ToSingle(m_Args["to"]);
                break;
            case Kind.PunchScale:
                m_From = transform.localScale;
                m_To = (Vector3)m_Args["amount"];
                break;
            case Kind.LookTo:
                Vector3 from = transform.eulerAngles;
                Vector3 look = (m_Args["looktarget"] is Transform target ? target.position : (Vector3)m_Args["looktarget"]) - transform.position;
                float yaw = MathF.Atan2(look.x, look.z) * 180f / MathF.PI;
                float pitch = -MathF.Atan2(look.y, MathF.Sqrt(look.x * look.x + look.z * look.z)) * 180f / MathF.PI;
                bool yOnly = "y".Equals(m_Args["axis"]);
                m_From = from;
                m_To = new Vector3(yOnly ? 0f : Turn(from.x, pitch), Turn(from.y, yaw), yOnly ? 0f : Turn(from.z, 0f));
                break;
        }
    }

    float Number(string key)
    {
        return m_Args.ContainsKey(key) ? Convert.ToSingle(m_Args[key]) : 0f;
    }

    /// <summary>The shortest signed turn from one angle to another, in degrees.</summary>
    static float Turn(float from, float to)
    {
        float d = (to - from) % 360f;
        return d > 180f ? d - 360f : d < -180f ? d + 360f : d;
    }

    void Apply(float t)
    {
        float e = Ease(t);
        switch (m_Kind)
        {
            case Kind.MoveBy:
                // This stub moves along world axes and never reads "space"; iTween's MoveBy moves
                // along the object's own axes by default.
                transform.position += (Vector3)m_To * (e - m_LastEase);
                m_LastEase = e;
                break;
            case Kind.ScaleTo:
                transform.localScale = (Vector3)m_From + ((Vector3)m_To - (Vector3)m_From) * e;
                break;
            case Kind.ValueTo:
                Send("onupdate", m_From is Vector2 a ? (object)(a + ((Vector2)m_To - a) * e) : (float)m_From + ((float)m_To - (float)m_From) * e);
                break;
            case Kind.PunchScale:
                // A shake that dies away: two swings, back to the start scale at the end.
                transform.localScale = (Vector3)m_From + (Vector3)m_To * (MathF.Sin(t * MathF.PI * 4f) * (1f - t));
                break;
            case Kind.LookTo:
                transform.eulerAngles = (Vector3)m_From + (Vector3)m_To * e;
                break;
        }
    }

    float Ease(float t)
    {
        const float back = 1.70158f;
        switch (m_Ease)
        {
            case EaseType.easeInBack: return t * t * ((back + 1f) * t - back);
            case EaseType.easeOutBack: t = 1f - t; return 1f - t * t * ((back + 1f) * t - back);
            case EaseType.easeInOutQuad: return t < 0.5f ? 2f * t * t : 1f - 2f * (1f - t) * (1f - t);
            case EaseType.easeInCirc: return 1f - MathF.Sqrt(1f - t * t);
            default: return t;
        }
    }

    void Send(string key, object value)
    {
        if (m_Args[key] is string message)
            (m_Args[key + "target"] as GameObject ?? gameObject).SendMessage(message, value);
    }
}
