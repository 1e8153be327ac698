// Stand-in for SimpleAnimation (the Playables-based animation component): no clips or pose, only which state
// plays and the queue. Every state is DefaultLength seconds long, as the real clips are not here.
using UnityEngine;

public class SimpleAnimation : MonoBehaviour
{
    const float DefaultLength = 1f;

    public class State
    {
        public float length => DefaultLength;
    }

    string playing;
    string queued;
    float endsAt;

    public State this[string name] => new State();

    public void CrossFade(string stateName, float fadeLength)
    {
        playing = stateName;
        queued = null;
        endsAt = Time.time + DefaultLength;
    }

    public void CrossFadeQueued(string stateName, float fadeLength, QueueMode queueMode)
    {
        if (queueMode == QueueMode.PlayNow || playing == null) CrossFade(stateName, fadeLength);
        else queued = stateName;
    }

    public void Stop()
    {
        playing = null;
        queued = null;
    }

    void Update()
    {
        if (queued != null && Time.time >= endsAt) CrossFade(queued, 0f);
    }
}
