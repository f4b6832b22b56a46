/*
 * Shows an on-screen shutter button while the tool is selected and, on its press-release, runs one
 * capture until EnablePhotoCapture or the next selection clears the lock. The capture fades the
 * GUI camera and picks a subject. The subject is the zoom camera's current target, or else the
 * nearest animal in a sphere cast along the view, preferring its top head bone. It then enables
 * the preview, asks the screenshot controller to shoot that subject, fades out over half a second
 * and shows the preview.
 */
using UnityEngine;
using System.Collections;

public class CameraTool : NatureTool
{
    public GameObject CameraIndicatorPrefab;
    Button cameraIndicator;
    bool lockFlag;
    GuiController guiController;

    public LayerMask AnimalMask;

    CameraFade cameraFade;
    /// <summary>
    /// Selected calls this each time, but the indicator is instantiated only once; later selections
    /// reuse it, and cameraFade is looked up only at that first creation.
    /// </summary>
    void Init()
    {
        guiController = GuiController.Instance;

        if (cameraIndicator == null)
        {
            cameraIndicator = ((GameObject)Instantiate(CameraIndicatorPrefab)).GetComponent<Button>();

            Camera guiCam = CameraController.Instance.guiCamera;

            cameraFade = guiCam.GetComponent<CameraFade>();

        }
    }

    public override void Selected(bool selectedByUser = true)
    {
        Init();

        cameraIndicator.gameObject.SetActive(true);
        cameraIndicator.Enable();

        // Clearing the lock here re-arms capture every time the tool is selected.
        lockFlag = false;
        if(selectedByUser)
            SimplyAudio.Instance.PlayEffect(AudioHub.Instance.SelectCamera);
    }

    public override void Unselected()
    {
        cameraIndicator.gameObject.SetActive(false);
        cameraIndicator.Disable();
    }

    void Update()
    {
        // lockFlag stops repeated captures while the button keeps reporting a release; it stays
        // set until EnablePhotoCapture or Selected clears it.
        if(!lockFlag && cameraIndicator != null && cameraIndicator.OnPressRelease)
        {
            lockFlag = true;
            TakePhoto();
        }
	}

    void TakePhoto()
    {
        StartCoroutine(WaitToCapture());
        SimplyAudio.Instance.PlayEffect(AudioHub.Instance.TakePhoto);
    }

    public void EnablePhotoCapture()
    {
        lockFlag = false;
    }

    IEnumerator WaitToCapture()
    {
        cameraFade.ShowFade();
        // Wait until the end of Unity's render cycle
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        Transform target = CameraController.Instance.zoomviewCamera.GetTarget();
        if(target == null)
        {
            var camPos = CameraController.Instance.zoomviewCamera.transform.position;
            var camForward = CameraController.Instance.zoomviewCamera.transform.forward;
            var r = new Ray(camPos, camForward);
            Debug.DrawRay(r.origin, r.direction, Color.red, 1);
            //select closest one
            var hits = Physics.SphereCastAll(r.origin, 4, r.direction, 20, AnimalMask.value);

            Collider colli = null;
            // Start value above any reachable hit distance (cast length 20 plus radius 4), so the
            // first hit that passes the facing test replaces it.
            var closest = 99999f;
            foreach (var hit in hits)
            {
                // The vector points from the animal back to the camera, so an animal straight
                // ahead gives -1 and one beside the camera gives 0; only hits below -0.78, about
                // 39 degrees off the view axis, are kept.
                var dot = Vector3.Dot((camPos - hit.collider.transform.position).normalized, camForward);
                if (dot > -0.78f)
                    continue;

                var dst = (hit.collider.transform.position - camPos).magnitude;
                if (dst < closest)
                {
                    colli = hit.collider;
                    closest = dst;
                }
            }
            
            if (colli != null)
            {
                var bones = colli.GetComponent<AnimalGameObject>().ActiveBones;
                if (bones != null && bones.TopHeadBone != null)
                {
                    target = bones.TopHeadBone;
                }
                else
                {
                    target = colli.transform;
                }
            }
        }

        guiController.EnablePhotoPreview();

        ScreenShotCameraController.Instance.TakeScreenShot(target);

        // Several frame ends pass after the screenshot request before the fade-out starts.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();

        cameraFade.StartFadeOut(0.5f);

        yield return new WaitForSeconds(0.5f);

        guiController.ShowPhotoPreview();

    }
}
