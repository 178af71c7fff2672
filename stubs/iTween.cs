// Stand-in for the iTween tweening library (global namespace): MoveTo only. Not the real library.
using UnityEngine;

public class iTween : MonoBehaviour
{
    Vector3 from, to;
    float duration, elapsed;

    // Moves the object's position to the point over that many (scaled) seconds; as in iTween, the
    // start point is where the object is when the tween starts, not when MoveTo is called.
    public static void MoveTo(GameObject target, Vector3 position, float time)
    {
        iTween tween = target.AddComponent<iTween>();
        tween.to = position;
        tween.duration = time;
    }

    void Start() => from = transform.position;

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = duration > 0 ? Mathf.Clamp01(elapsed / duration) : 1;
        transform.position = Vector3.Lerp(from, to, t);
        if (t >= 1) Destroy(this);
    }
}
