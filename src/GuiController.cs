using UnityEngine;

/// <summary>
/// The on-screen GUI, seen by its own camera. It shows the tool bar in the overview and the back
/// button, the camera button and the food bar in the zoom view (it follows NatureController's view
/// mode), opens the tree-kind bar when the tree tool is chosen, and shows the photo the camera tool
/// takes until the back button closes it.
/// </summary>
public class GuiController : SingleBehaviour<GuiController> {
	public Camera GuiCamera;

	public AnimationCurve buttonIntroCurve;
	public AnimationCurve buttonOutroCurve;

	public ToolBar toolBar;
	public MagnifyingGlass magnifyingGlass;

	public TreeTool treeTool;
	public GuiElement treeBar;
	public Button[] treeButtons = new Button[0];
	public TreeCategory[] treeKinds = new TreeCategory[0];
	public CloseButton closeButton;

	public BackButton backButton;
	public CameraButton cameraButton;
	public FoodBar foodBar;

	/// <summary>The photo, shown over the zoom view once it is taken.</summary>
	public Renderer photoPreview;

	private NatureController natureController;
	private ToolController toolController;
	private NatureViewMode shownView;
	private NatureTool lastTool;
	private GuiElement openBar;
	private bool previewShowing;

	public bool PreviewPhotoIsShowing {
		get { return previewShowing; }
	}

	private void Start() {
		natureController = NatureController.Instance;
		toolController = ToolController.Instance;
		CloseTreeBar();
		ShowView(natureController.ViewMode);
	}

	private void Update() {
		if (openBar == treeBar) {
			for (int i = 0; i < treeButtons.Length; i++) {
				if (treeButtons[i].OnPressRelease) {
					treeTool.SelectBrush(treeKinds[i]);
				}
				treeButtons[i].Selected = treeKinds[i] == treeTool.SelectedBrush;
			}
		}
	}

	/// <summary>
	/// Late, so the bars follow a view switch or a tool choice made in this frame's updates.
	/// </summary>
	private void LateUpdate() {
		if (natureController.ViewMode != shownView) {
			ShowView(natureController.ViewMode);
		}

		// The tree-kind bar opens each time the tree tool is chosen.
		if (toolController.currentTool != lastTool) {
			lastTool = toolController.currentTool;
			if (lastTool != null && lastTool == treeTool) {
				ShowTreeBar();
			}
		}
	}

	private void ShowView(NatureViewMode mode) {
		shownView = mode;
		if (mode == NatureViewMode.ZoomView) {
			toolBar.Hide();
			HideTreeBar();
			toolController.SelectTool(null, false);
			backButton.Show();
			cameraButton.Show();
			if (foodBar != null)
				foodBar.Show();
		} else {
			HidePhotoPreview();
			backButton.Hide();
			cameraButton.Hide();
			if (foodBar != null)
				foodBar.Hide();
			toolController.SelectTool(null, false);
			toolBar.Show();
		}
	}

	private void ShowTreeBar() {
		treeBar.Show();
		foreach (Button button in treeButtons) {
			button.Enable();
		}
		closeButton.Show();
		openBar = treeBar;
	}

	public void HideTreeBar() {
		if (openBar == treeBar)
			CloseTreeBar();
	}

	/// <summary>The close button shuts whichever sub-bar is open: the tree-kind bar is the only one.</summary>
	public void CloseCurrentToolBar() {
		HideTreeBar();
	}

	private void CloseTreeBar() {
		treeBar.Hide();
		foreach (Button button in treeButtons) {
			button.Disable();
		}
		closeButton.Hide();
		openBar = null;
	}

	/// <summary>Gets the preview ready for the photo about to be taken; it shows with ShowPhotoPreview.</summary>
	public void EnablePhotoPreview() {
		photoPreview.gameObject.SetActive(true);
		photoPreview.enabled = false;
	}

	public void ShowPhotoPreview() {
		photoPreview.gameObject.SetActive(true);
		photoPreview.material.mainTexture = ScreenShotCameraController.Instance.Photo;
		photoPreview.enabled = true;
		previewShowing = true;
	}

	/// <summary>Closes the photo; the camera tool may take the next one.</summary>
	public void HidePhotoPreview() {
		photoPreview.gameObject.SetActive(false);
		previewShowing = false;
		CameraTool cameraTool = toolController.currentTool as CameraTool;
		if (cameraTool != null) {
			cameraTool.EnablePhotoCapture();
		}
	}
}
