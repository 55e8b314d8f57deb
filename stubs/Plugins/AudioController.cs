// Stand-in for the audio middleware's controller, written from what src/ calls: the live controller plays
// the clip of the asked name from its own clip list through its AudioSource, and outlives scene loads.
using UnityEngine;

public class AudioController : MonoBehaviour
{
    /// <summary>The clips this controller can play, found by their name (set on the prefab by the host).</summary>
    public AudioClip[] _Clips = new AudioClip[0];

    static AudioController s_Instance;

    void Awake()
    {
        s_Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public static void Play(string name)
    {
        AudioClip clip = null;
        if (s_Instance)
            foreach (var c in s_Instance._Clips)
                if (c && c.name == name)
                    clip = c;
        if (!clip)
        {
            Debug.LogWarning("AudioController: no clip named " + name);
            return;
        }
        var source = s_Instance.GetComponent<AudioSource>() ?? s_Instance.gameObject.AddComponent<AudioSource>();
        source.clip = clip;
        source.Play();
    }
}
