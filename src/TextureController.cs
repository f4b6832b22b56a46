/*
 * Picks texture resolutions from three device lock filters, loads ground, tree, foliage and skybox
 * textures from Resources, and binds them to shared materials. It also writes height thresholds
 * from NatureController into the ground materials and calls OnEnable last, after every material is
 * set. Init must run before GetSkyBoxTexture, because Init fills the skybox array.
 */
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
		// Each suffix is appended to a base name. For example, a passed HighResTextureLock loads
		// "Textures/Nature/grassTexture01_2048", and otherwise the _1024 file is loaded.
		string groundSuffix = (HighResTextureLock.Passed ? "_2048" : "_1024");
		string skyboxSuffix = (HighResSkyboxTextureLock.Passed ? "_4096" : "_2048");
		string treeSuffix = (SuperHighResTextureLock.Passed ? "_4096" : "_2048");
		int mainTexId = Shader.PropertyToID("_MainTex");
		int snowTexId = Shader.PropertyToID("_SnowTex");
		int sandTexId = Shader.PropertyToID("_SandTex");
		int edgeLevelId = Shader.PropertyToID("_EdgeLevel");
		int edgeLevel2Id = Shader.PropertyToID("_EdgeLevel2");
		Texture2D grassTexture = Resources.Load(BASE_PATH + "Nature/grassTexture01" + groundSuffix, typeof(Texture2D)) as Texture2D;
		Texture2D sandTexture = Resources.Load(BASE_PATH + "Nature/sandTexture01" + groundSuffix, typeof(Texture2D)) as Texture2D;
		Texture2D snowTexture = Resources.Load(BASE_PATH + "Nature/snowTexture01" + groundSuffix, typeof(Texture2D)) as Texture2D;
		Texture2D borderTexture = Resources.Load(BASE_PATH + "Nature/borderTexture01" + groundSuffix, typeof(Texture2D)) as Texture2D;
		// Tree and sub-foliage textures follow SuperHighResTextureLock, not the ground lock.
		Texture2D treeTexture = Resources.Load(BASE_PATH + "Nature/treeTexture01" + treeSuffix, typeof(Texture2D)) as Texture2D;
		Texture2D subFoliageTexture = Resources.Load(BASE_PATH + "Nature/subFoliageTexture01" + treeSuffix, typeof(Texture2D)) as Texture2D;
		// The loaded array keeps the order of SkyboxTextures, so an index passed to
		// GetSkyBoxTexture matches the name at that position.
		_skyboxTextures = new Texture2D[SkyboxTextures.Length];
		for (int i = 0; i < SkyboxTextures.Length; i++)
		{
			_skyboxTextures[i] = Resources.Load(BASE_PATH + "Skybox/" + SkyboxTextures[i] + skyboxSuffix, typeof(Texture2D)) as Texture2D;
		}
		GroundMaterial.SetTexture(mainTexId, grassTexture);
		GroundSand.SetTexture(mainTexId, grassTexture);
		GroundSand.SetTexture(sandTexId, sandTexture);
		GroundSnow.SetTexture(mainTexId, grassTexture);
		GroundSnow.SetTexture(snowTexId, snowTexture);
		GroundSnowSand.SetTexture(mainTexId, grassTexture);
		GroundSnowSand.SetTexture(snowTexId, snowTexture);
		GroundSnowSand.SetTexture(sandTexId, sandTexture);
		// Sand blending starts at water level plus beach offset; for example, WaterLevel 1 and
		// BeachOffset 0.5 give 1.5. Snow uses MountainLevel, and GroundSnowSand gets both
		// thresholds.
		GroundSand.SetFloat(edgeLevelId, nc.WaterLevel + nc.BeachOffset);
		GroundSnow.SetFloat(edgeLevelId, nc.MountainLevel);
		GroundSnowSand.SetFloat(edgeLevelId, nc.MountainLevel);
		GroundSnowSand.SetFloat(edgeLevel2Id, nc.WaterLevel + nc.BeachOffset);
		EdgeMaterial.SetTexture(mainTexId, borderTexture);
		TreeMaterial.SetTexture(mainTexId, treeTexture);
		FadeTreeMaterial.SetTexture(mainTexId, treeTexture);
		SubFoilageMaterial.SetTexture(mainTexId, subFoliageTexture);
		OnEnable();
	}

	public Texture2D GetSkyBoxTexture(int i)
	{
		// Throws if Init has not run yet or if i is outside the SkyboxTextures range.
		return _skyboxTextures[i];
	}
}
