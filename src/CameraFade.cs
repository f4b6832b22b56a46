using UnityEngine;

/// <summary>
/// The flash of the photo camera, on the GUI camera: FadeRenderer covers its view in FadeColor.
/// ShowFade shows it at full strength, StartFadeOut lets it fade away and hides it at the end.
/// </summary>
public class CameraFade : MonoBehaviour
{
	public Renderer FadeRenderer;
	public Color FadeColor = Color.white;

	bool fadingOut;
	float fadeTime;
	float fadeDuration;

	void Start()
	{
		FadeRenderer.enabled = false;
	}

	public void ShowFade()
	{
		fadingOut = false;
		SetAlpha(1);
		FadeRenderer.enabled = true;
	}

	public void StartFadeOut(float duration)
	{
		fadeDuration = duration;
		fadeTime = 0;
		fadingOut = true;
	}

	void Update()
	{
		if (!fadingOut)
			return;

		fadeTime += Time.deltaTime;
		SetAlpha(1 - Mathf.Clamp01(fadeTime / fadeDuration));

		if (fadeTime >= fadeDuration)
		{
			fadingOut = false;
			FadeRenderer.enabled = false;
		}
	}

	void SetAlpha(float alpha)
	{
		Color c = FadeColor;
		c.a = alpha;
		FadeRenderer.material.color = c;
	}
}
