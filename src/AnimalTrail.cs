/*
 * Spawns three objects that fly from one point to another along curved paths, and plays a swish at
 * the start point. Each object bends through a control point 40 units above the midpoint, two of
 * them tilted 45 degrees to either side, and destroys itself once the eased time reaches 1.
 */
using UnityEngine;

public class AnimalTrail : MonoBehaviour
{
    private Transform trans;

    public AnimationCurve curve;

    private bool started;
    private Vector3 from;
    private Vector3 to;
    private Vector3 mid;
    private float timer;
    private float duration;

    internal static void MakeTrails(Vector3 from, Vector3 to, float duration = 0.8f)
    {
        for (int i = 0; i < 3; i++)
        {
            GameObject obj = Instantiate(AnimalController.Instance.TrailPrefab) as GameObject;
            AnimalTrail trail = obj.GetComponent<AnimalTrail>();
            trail.Init(from, to, duration, i);
        }

        SimplyAudio.Instance.PlayEffect(AudioHub.Instance.NewAnimalAppeardSwish, from);
    }

    void Start()
    {
        if (started)
            return;

        started = true;
        trans = transform;
    }

    public void Init(Vector3 from, Vector3 to, float duration, int side)
    {
        // Init runs straight after Instantiate, before Unity calls Start, so Start is called here
        // to set trans; the started flag keeps the later engine call from repeating it.
        Start();

        this.from = from;
        this.to = to;

        Vector3 diff = to - from;
        mid = from + diff * 0.5f;

        if (side != 0)
        {
            Matrix4x4 mat = Matrix4x4.TRS(mid, 
                    Quaternion.FromToRotation(Vector3.forward, diff.normalized) * 
                    Quaternion.Euler(0, 0, side == 1 ? 45 : -45), 
                    Vector3.one);
            // For side 1 the up offset is rolled +45 degrees about the from-to axis, for other
            // non-zero sides -45, so the side arcs lean away from the middle one.
            mid = mat.MultiplyPoint3x4(new Vector3(0, 40, 0));
        }
        else
        {
            mid.y += 40;
        }

        trans.position = from;
        timer = 0;
        this.duration = duration;
    }

    void Update()
    {
        timer += Time.deltaTime;
        float t = curve.Evaluate(timer / duration);
        if (t >= 1)
            Destroy(gameObject);
        // The nested lerps form a quadratic Bezier through mid; at t = 0.5 the point is a quarter
        // of from, half of mid and a quarter of to.
        trans.position = Vector3.Lerp(Vector3.Lerp(from, mid, t), Vector3.Lerp(mid, to, t), t);
    }
}
