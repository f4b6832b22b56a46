/*
 * Each frame places the moon on a circle of radius 225 around the main camera, at an angle taken
 * from day time relative to midnight, and bobs its height with the same angle. Below a height
 * threshold the renderer is hidden; otherwise the material gets a height limit. It also spins
 * slowly about y.
 */
using UnityEngine;

public class Moon : SingleBehaviour<Moon>
{
    private Transform trans;
    public Transform Holder;

    private LightController lc;

    public float RotSpeed = 0.1f;
    private Renderer rend;
    private float mid;
    private int _YLimit;

    void Start()
    {
        trans = transform;
        lc = LightController.Instance;
        rend = renderer;
        mid = -115;
        _YLimit = Shader.PropertyToID("_YLimit");
    }

    void Update()
    {
        // The moon's holder follows the camera that shows the world.
        UpdateHolder(CameraController.Instance.MainCamera.transform.position);
    }

    public void UpdateHolder(Vector3 p)
    {
        Holder.position = p;
        // At midnight time is 0, so cos is 1 and height is mid + 50 = -65; half a cycle later cos
        // is -1 and height is mid - 10, so the moon hides.
        float time = (lc.NormalizedDayTime - lc.MidNightTimeNormalized) * Mathf.PI * 2;

        float cosTime = Mathf.Cos(time);
        float offsetY = mid + 20 + cosTime * 30;
        trans.localPosition = new Vector3(Mathf.Sin(time) * 225, offsetY, Mathf.Cos(time) * 225);
        // Hidden whenever cos drops below -2/3, the stretch around half a cycle from midnight.
        if (offsetY < mid)
        {
            rend.enabled = false;
        }
        else
        {
            rend.enabled = true;
            // The limit sits 10 units above mid, measured from the camera's height.
            rend.material.SetFloat(_YLimit, p.y + mid + 10);
        }

        Vector3 euler = trans.eulerAngles;
        euler.y += RotSpeed;
        trans.eulerAngles = euler;
    }
}
