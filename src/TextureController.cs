using UnityEngine;

public class TextureController : SingleBehaviour<TextureController>
{
	public DeviceLockFilter HighResTextureLock;

	public DeviceLockFilter HighResSkyboxTextureLock;

	public DeviceLockFilter SuperHighResTextureLock;

	public Material TreeMaterial;

	public Material FadeTreeMaterial;

	public Material EdgeMaterial;

	public Material SubFoilageMaterial;

	public Material GroundMaterial;

	public Material GroundSand;

	public Material GroundSnow;

	public Material GroundSnowSand;

	public string[] SkyboxTextures;

	private Texture2D[] _skyboxTextures;

	private string BASE_PATH = "Textures/";

	public void Init(NatureController nc)
	{
		// The suffix chooses a resource variant per device filter. Each suffixed file must exist,
		// e.g. "Textures/Nature/grassTexture01_2048".
		string text = ((!HighResTextureLock.Passed) ? "_1024" : "_2048");
		string text2 = ((!HighResSkyboxTextureLock.Passed) ? "_2048" : "_4096");
		// Tree and sub-foliage textures follow the super-high lock, not the high-res one.
		string text3 = ((!SuperHighResTextureLock.Passed) ? "_2048" : "_4096");
		int nameID = Shader.PropertyToID("_MainTex");
		int nameID2 = Shader.PropertyToID("_SnowTex");
		int nameID3 = Shader.PropertyToID("_SandTex");
		int nameID4 = Shader.PropertyToID("_EdgeLevel");
		int nameID5 = Shader.PropertyToID("_EdgeLevel2");
		Texture2D texture2D = Resources.Load(BASE_PATH + "Nature/grassTexture01" + text, typeof(Texture2D)) as Texture2D;
		Texture2D texture2D2 = Resources.Load(BASE_PATH + "Nature/sandTexture01" + text, typeof(Texture2D)) as Texture2D;
		Texture2D texture2D3 = Resources.Load(BASE_PATH + "Nature/snowTexture01" + text, typeof(Texture2D)) as Texture2D;
		Texture2D texture2D4 = Resources.Load(BASE_PATH + "Nature/borderTexture01" + text, typeof(Texture2D)) as Texture2D;
		Texture2D texture2D5 = Resources.Load(BASE_PATH + "Nature/treeTexture01" + text3, typeof(Texture2D)) as Texture2D;
		Texture2D texture2D6 = Resources.Load(BASE_PATH + "Nature/subFoliageTexture01" + text3, typeof(Texture2D)) as Texture2D;
		_skyboxTextures = new Texture2D[SkyboxTextures.Length];
		for (int i = 0; i < SkyboxTextures.Length; i++)
		{
			// Skybox textures keep the order of SkyboxTextures, so GetSkyBoxTexture indices match
			// that array.
			_skyboxTextures[i] = Resources.Load(BASE_PATH + "Skybox/" + SkyboxTextures[i] + text2, typeof(Texture2D)) as Texture2D;
		}
		// Grass is _MainTex on all four ground materials. Sand and snow layers are added only to
		// the materials that blend them.
		GroundMaterial.SetTexture(nameID, texture2D);
		GroundSand.SetTexture(nameID, texture2D);
		GroundSand.SetTexture(nameID3, texture2D2);
		GroundSnow.SetTexture(nameID, texture2D);
		GroundSnow.SetTexture(nameID2, texture2D3);
		GroundSnowSand.SetTexture(nameID, texture2D);
		GroundSnowSand.SetTexture(nameID2, texture2D3);
		GroundSnowSand.SetTexture(nameID3, texture2D2);
		// Sand starts at water level plus beach offset. On snow materials _EdgeLevel holds the
		// mountain level instead, so GroundSnowSand takes the sand edge through _EdgeLevel2.
		GroundSand.SetFloat(nameID4, nc.WaterLevel + nc.BeachOffset);
		GroundSnow.SetFloat(nameID4, nc.MountainLevel);
		GroundSnowSand.SetFloat(nameID4, nc.MountainLevel);
		GroundSnowSand.SetFloat(nameID5, nc.WaterLevel + nc.BeachOffset);
		EdgeMaterial.SetTexture(nameID, texture2D4);
		TreeMaterial.SetTexture(nameID, texture2D5);
		FadeTreeMaterial.SetTexture(nameID, texture2D5);
		SubFoilageMaterial.SetTexture(nameID, texture2D6);
		OnEnable();
	}

	/// <summary>
	/// Valid only after Init has run, and only for an index within SkyboxTextures.
	/// </summary>
	public Texture2D GetSkyBoxTexture(int i)
	{
		return _skyboxTextures[i];
	}
}
