using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ZoomViewCameraController : SingleBehaviour<ZoomViewCameraController>, IMainCameraController
{
    public LayerMask AnimalLayer;
    public LayerMask FoodLayer;

    public float Dist = 50;
    public float Angle = 1;
    public float AimSpeed = 10;
    public float PosSpeed = 10;
    public float ScrollFactor = 0.8f;
    public float MinCamGroundDist = 4f;
    public float FollowDist = 2;
    public float FollowAngle = 1;

    private Transform trans;
    private Camera cam;

    // Property

    private NatureController nc;
    private Vector3 aim;
    private Vector3 camPos;
    private bool started;

    private STTouch touch;
    private Vector3 targetAim;
    private Vector3 targetCamPos;
    private Vector2 lastTouchPos;

    private Transform followTransform;
    private bool currentTouchMoved;

    #region Ext

    private CameraRotation camRot;

    // Cutscene
    private bool cutsceneFlag;

    public float CutsceneDist = 100;
    public float CutsceneAngle = 1;
    public float CutsceneFov = 10;
    public AnimationCurve CutsceneDistCurve;
    public AnimationCurve CutsceneAimCurve;
    public AnimationCurve CutsceneFovCurve;

    public float CutsceneInDist = 100;
    public float CutsceneInAngle = 1;
    public AnimationCurve CutsceneInCurve;
    private float orgFov;

    private CullableCamera cc;

    #endregion

    #region Unity Callbacks
    void Start()
    {
        if (started)
            return;

        trans = transform;
        cam = camera;
        nc = NatureController.Instance;
        orgFov = cam.fieldOfView;
        cc = GetComponent<CullableCamera>();

        camRot = CameraRotation.Instance;

        targetAim = aim = new Vector3(nc.Size * 0.5f, 0, nc.Size * 0.5f);
        targetCamPos = camPos = aim + new Vector3(Mathf.Sin(camRot.Rotation) * Dist, Dist * Angle, Mathf.Cos(camRot.Rotation) * Dist);

        started = true;
    }

    #endregion

    #region Interface

    public Camera GetCamera() { return camera; }

    public CullableCamera GetCullableCamera() { return cc; }

    public Transform GetTrans() { return trans; }

    public bool Moving()
    {
        return camPos != targetCamPos;
    }

    #endregion

    public void EnableCamera()
    {
        Start();
        gameObject.SetActive(true);
        SimplyTouch.Instance.AddTouchDelegate(OnTouch, 1);
    }

    public void DisableCamera()
    {
        gameObject.SetActive(false);
        SimplyTouch.Instance.RemoveTouchDelegate(OnTouch);
    }

    private Vector2 firstTouchPos;
    private void OnTouch(List<STTouch> touches)
    {
        if (cutsceneFlag)
            return;

        if (touch == null)
        {
            touch = SimplyTouch.FilterTouch(touches, STTouchState.Press, false);
            if (touch != null)
            {
                // set first touch
                firstTouchPos = touch.Position;
                currentTouchMoved = false;
                touch.Used = true;
            }
        }
        else
        {
            if (touch.State == STTouchState.Release)
            {
                float distance = (firstTouchPos - touch.Position).magnitude;

                if (!currentTouchMoved || distance < 120.0f)
                    CheckTouchPress(touch, true);

                currentTouchMoved = false;
                touch = null;
                lastTouchPos = Vector2.zero;
            }
            else
            {
                foreach (var t in touches) // multiple press case
                {
                    if (t.State == STTouchState.Press)
                        CheckTouchPress(t);
                }
            }
        }
    }

    private void CheckTouchPress(STTouch touch, bool isRelease = false)
    {
        Ray ray = cam.ScreenPointToRay(touch.Position);

        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 20, FoodLayer))
        {
            var f = hit.collider.GetComponent<FoodGameObject>();
            f.OnTouchRelease(touch);
        }
        else if (Physics.Raycast(ray, out hit, 20, AnimalLayer))
        {
            var size = hit.collider.GetComponentInChildren<Renderer>().bounds.size;
            followWidth = Mathf.Max(size.x, Mathf.Max(size.y, size.z));
            followOffset = 0;
            var an = hit.collider.GetComponent<AnimalGameObject>();
            an.Targeted();
            var bones = an.ActiveBones;
            if (bones != null && bones.TopHeadBone != null)
            {
                followTransform = bones.TopHeadBone;
            }
            else
            {
                followTransform = hit.collider.transform;
            }
            if (!isRelease)
            {
                this.touch = null;
                lastTouchPos = Vector2.zero;
            }
        }
        else if (isRelease)
        {
            ToolController.Instance.OnLeftOverRelease(touch);
        }
    }

    void Update()
    {
        if (cutsceneFlag)
            return;

        float dist = Dist;
        float angle = Angle;

        if (touch != null)
        {
            Vector2 delta = lastTouchPos - touch.Position;
            Vector3 d = trans.localToWorldMatrix * new Vector3(delta.x, 0, delta.y);

            if (lastTouchPos != Vector2.zero && lastTouchPos != Vector2.zero && delta.magnitude > 2)
            {
                targetAim += d * ScrollFactor;

                targetAim = MapBound(targetAim, Dist);

                targetAim.y = GetDepth(targetAim.x, targetAim.z);
                targetAim.y = Mathf.Max(targetAim.y, nc.WaterLevel);

                followTransform = null;
                currentTouchMoved = true;
            }

            lastTouchPos = touch.Position;

#if UNITY_EDITOR
            if (Input.GetMouseButtonUp(0))
            {
                CheckTouchPress(touch, true);
            }
#endif
            cc.CullRayEnable = false;
            followTransform = null;
        }
        else if (followTransform != null)
        {
            dist = FollowDist * (followWidth / 2);
            if (dist < FollowDist)
                dist = FollowDist;
            angle = FollowAngle;

            targetAim = followTransform.position;
            targetAim.y += followOffset;
            targetAim = MapBound(targetAim, Dist);

            Vector3 dir = followTransform.position - trans.position;

            cc.CullRayLength = dir.magnitude;

            cc.CullRay = new Ray(trans.position, dir / cc.CullRayLength);
            cc.CullRayEnable = true;

            Debug.DrawRay(cc.CullRay.origin, cc.CullRay.direction, Color.green);
        }

        aim = Vector3.Lerp(aim, targetAim, AimSpeed * Time.deltaTime);

        targetCamPos = MapBound(aim + new Vector3(Mathf.Sin(camRot.Rotation) * dist, dist * angle, Mathf.Cos(camRot.Rotation) * dist), 0);
        
        float depth = GetDepth(targetCamPos.x, targetCamPos.z);
        targetCamPos.y = Mathf.Max(targetCamPos.y, depth + MinCamGroundDist);
        targetCamPos.y = Mathf.Max(targetCamPos.y, nc.WaterLevel + MinCamGroundDist);

        camPos = Vector3.Lerp(camPos, targetCamPos, PosSpeed * Time.deltaTime);

        trans.position = camPos;

        trans.LookAt(aim);
    }

    private float followOffset;
    private float followWidth;
    public void TargetAnimal(Transform transform)
    {
        var distDiff = transform.position - trans.position;
        if (distDiff.magnitude > 20)
            return;
        followOffset = transform.GetComponentInChildren<Renderer>().bounds.size.y * 0.5f;
        var size = transform.GetComponentInChildren<Renderer>().bounds.size;
        followWidth = Mathf.Max(size.x, Mathf.Max(size.y, size.z));
        followTransform = transform;
    }

    public Transform GetTarget() { return followTransform; }

    private Vector3 MapBound(Vector3 v, float padding = 0)
    {
        v.x = Mathf.Clamp(v.x, padding, nc.Size - padding);
        v.z = Mathf.Clamp(v.z, padding, nc.Size - padding);
        return v;
    }

    private float GetDepth(float x, float y)
    {
        if (x < 0 || x > nc.Size || y < 0 || y > nc.Size)
            return 0;

        return NatureLib.GetDepth(x, y);
    }

    public void ResetAt(Vector3 mapPos)
    {
        Start();

        followTransform = null;
        cutsceneFlag = false;
        cam.fieldOfView = orgFov;

        mapPos.y = Mathf.Max(mapPos.y, nc.WaterLevel);
        targetAim = aim = MapBound(mapPos, Dist);
        targetCamPos = MapBound(aim + new Vector3(Mathf.Sin(camRot.Rotation) * Dist, Dist * Angle, Mathf.Cos(camRot.Rotation) * Dist), 0);

        float depth = GetDepth(targetCamPos.x, targetCamPos.z);
        targetCamPos.y = Mathf.Max(targetCamPos.y, depth + MinCamGroundDist);
        targetCamPos.y = Mathf.Max(targetCamPos.y, nc.WaterLevel + MinCamGroundDist);

        camPos = targetCamPos;
        trans.position = camPos;
        trans.LookAt(aim);
    }

    #region Ext

    public void StartZoomOutCutscene() 
    {
        cutsceneFlag = true;
        StartCoroutine(ZoomCutscene(1));
    }

    public void StartZoomInCutscene()
    {
        cutsceneFlag = true;
        StartCoroutine(ZoomInCutscene(0.68f));
    }

    public void Lock()
    {
        cutsceneFlag = true;
    }

    public void Unlock()
    {
        cutsceneFlag = false;
    }

    private IEnumerator ZoomCutscene(float d)
    {
        float t = 0;

        Quaternion orgRot = trans.rotation;
        Vector3 orgPos = trans.position;
        Vector3 endPos = aim + new Vector3(Mathf.Sin(camRot.Rotation) * CutsceneDist, CutsceneDist * CutsceneAngle, Mathf.Cos(camRot.Rotation) * CutsceneDist);

        float orgFov = cam.fieldOfView;
        
        while (t <= d)
        {
            t += Time.deltaTime;
            trans.position = Vector3.Lerp(orgPos, endPos, CutsceneDistCurve.Evaluate(t / d));
            trans.rotation = Quaternion.Lerp(orgRot, Quaternion.LookRotation(aim - trans.position), CutsceneAimCurve.Evaluate(t / d));
            cam.fieldOfView = Mathf.Lerp(orgFov, CutsceneFov, CutsceneFovCurve.Evaluate(t / d));
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator ZoomInCutscene(float d)
    {
        float t = 0;

        Quaternion orgRot = trans.rotation;
        Vector3 orgPos = trans.position;
        Vector3 endPos = aim + new Vector3(Mathf.Sin(camRot.Rotation) * CutsceneInDist, CutsceneInDist * CutsceneInAngle, Mathf.Cos(camRot.Rotation) * CutsceneInDist);

        float orgFov = cam.fieldOfView;

        trans.position = endPos;
        trans.rotation = Quaternion.LookRotation(aim - trans.position);
        cam.fieldOfView = CutsceneFov;

        while (t <= d)
        {
            t += Time.deltaTime;

            trans.position = Vector3.Lerp(endPos, orgPos, CutsceneInCurve.Evaluate(t / d));
            trans.rotation = Quaternion.Lerp(Quaternion.LookRotation(aim - trans.position), orgRot, CutsceneInCurve.Evaluate(t / d));
            cam.fieldOfView = Mathf.Lerp(CutsceneFov, orgFov, CutsceneInCurve.Evaluate(t / d));
            yield return new WaitForEndOfFrame();
        }
        cutsceneFlag = false;
    }

    #endregion
}
