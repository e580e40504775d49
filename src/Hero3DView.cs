/*
 * Renders a hero model with its equipment through a dedicated camera inside a UI rectangle.
 * SetContent picks one camera from the profile and disables the others. It then clears earlier
 * content, maps the screen sprite to a viewport or a render texture, and builds the equipment list
 * from either a hero instance or a hero pack. Next it spawns the model and its extra item models,
 * optionally attaches a FingerRotator, assigns the layer and starts animations. HandleUnfreeze
 * rebuilds the equipment on the existing model. Update replays the animation set every 20 seconds.
 * OnDestroy detaches the rotator, clears the skybox and releases the texture.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class Hero3DView : MonoBehaviour
{
	public enum HeroAnimations
	{
		Idle,
        LevelUp,
        Demonstration,
    }

    public class Profile
    {
        public SimpleSprite     screenRect;
        public Hero             hero;        
        public HeroPackRef      heroPack;
        public int              cameraIndex;
        public HeroAnimations   animations;
        public bool             useFingerRotation;
        public LayerMask        layerMask;
        /// <summary>
        /// SetContent reads useBackground and useRenderTexture with .Value, so a null in either
        /// throws InvalidOperationException.
        /// </summary>
        public bool?            useBackground       = true;
        public float            cameraDepth         = 75f;
        public bool?            useRenderTexture    = false;
    }
	
	public Material			        skyboxMaterial;
	public Camera[]			        cameras;
	public Light[]			        lights;
    public GameObject               background;

    /// <summary>
    /// Holds one model per dummy type. A new model for a type already in use replaces the old one.
    /// </summary>
    private Dictionary<DummyMgr.Type, GameObject> extraModelsInstantiated = new Dictionary<DummyMgr.Type, GameObject>();
    private ClassHeroRef            heroRef;
    private List<IEquippable>       heroItems;
    private List<ExtraModelData>    extraModels;

    private GameObject              heroGO;
    public GameObject               spawnPoint;
    private DummyMgr                equipDummiesMgr;
    private Rect          	        viewArea;
    private FingerRotator           rotator;
    private Profile                 pfl;
    private App                     _app;    
    private Camera                  spectator;
    private float                   animationsTimer;

    public void SetContent(App app, Profile profile)
    {
        _app = app;
		
		pfl = profile;
        // cameraIndex must be a valid index into cameras. Every other camera is deactivated.
        spectator = cameras[pfl.cameraIndex];
        foreach (var otherCamera in cameras)
            if (otherCamera != spectator)
                otherCamera.gameObject.active = false;

        spectator.depth = pfl.cameraDepth;

		// Clearing runs before the viewport is set and the model is spawned, so a repeated
		// SetContent replaces the previous hero.
		DestroyInstantiatedContent();
        AdjustViewport(pfl.screenRect);
        SetupHeroEquippment(app.coreCtx);		
		SpawnHeroView();
		SpawnHeroItems();

        // The rotator is created only on the first call that asks for finger rotation. Later calls
        // keep its original area and anchor but reset its rotation.
        if (rotator == null && pfl.useFingerRotation)
        {
            rotator = new FingerRotator();
            rotator.Attach(_app, viewArea, UnityUtils.FindChild(gameObject, "CharacterSpawn", false).transform, spectator);
        }

        if (rotator != null)
            rotator.ResetRotation();

        LayerTagSticker tagSticker  = GetComponent<LayerTagSticker>();
        tagSticker.LayerTag         = pfl.layerMask;
        tagSticker.UpdateHierarchy();

        // The LayerMask's value is used as a layer number and shifted into a single-bit mask. For
        // example, 8 becomes 256, so the camera and lights see only layer 8.
        spectator.cullingMask = 1 << pfl.layerMask.value;

        foreach (var light in lights)
        {
            light.cullingMask = 1 << pfl.layerMask.value;
        }

        // The background is only ever switched off here; nothing here switches it back on.
        if (!pfl.useBackground.Value)
            background.SetActiveRecursively(false);
        
        StartAnimations();
    }

    public void HandleUnfreeze(CoreContext core)
    {
        UpdateHeroEquipment(core);
        StartAnimations();
    }

	private void DestroyInstantiatedContent()
	{
		if (heroGO != null)
			DestroyImmediate(heroGO);

        // Clearing the dictionary drops the references to the extra models without passing them to
        // GameObjectCache.
        extraModelsInstantiated.Clear();
		equipDummiesMgr = null;
	}
    
	private void SetupBackground()
    {
        if (skyboxMaterial != null)
        {
            RenderSettings.skybox = skyboxMaterial;
            spectator.clearFlags = CameraClearFlags.Skybox;
        }
        else
        {
            RenderSettings.skybox = null;
            spectator.clearFlags = CameraClearFlags.Nothing;
        }
    }

    private void AdjustViewport(SimpleSprite boundingSprite)
    {
        // The rect starts in UI units from the sprite's corners. Adding the sprite's position and
        // half the EZ screen size moves the origin to the bottom-left. With a 960×640 EZ screen, a
        // sprite at the origin with TopLeft.x -100, BottomRight.y -50 and size 200×100 gives (380,
        // 270, 200, 100). That becomes the viewport rect (0.396, 0.422, 0.208, 0.156).
        var v = new Rect(boundingSprite.TopLeft.x, boundingSprite.BottomRight.y, boundingSprite.width, boundingSprite.height);

        v.x += boundingSprite.transform.position.x + UIScreen.GetEZWidth() / 2f;
        v.y += boundingSprite.transform.position.y + UIScreen.GetEZHeight() / 2f;

        float width = UIScreen.GetEZWidth();
        float height = UIScreen.GetEZHeight();

        var rect = new Rect(v.x / width, v.y / height, v.width / width, v.height / height);

        if (pfl.useRenderTexture.Value)
        {
            // The texture is created once, sized to the sprite in units with a 16-bit depth
            // buffer. The sprite shows the whole texture, and the camera renders to the texture's
            // full area.
            if (spectator.targetTexture == null)
            {
                spectator.targetTexture = new RenderTexture((int)boundingSprite.width, (int)boundingSprite.height, 16, RenderTextureFormat.ARGB32, RenderTextureReadWrite.Linear);
                boundingSprite.SetUVs(new Rect(0f, 0f, 1f, 1f));
                boundingSprite.renderer.material.mainTexture = spectator.targetTexture;
            }
            spectator.rect = new Rect(0f, 0f, 1f, 1f);
        }
        else
        {
            spectator.rect = rect;
        }
        // viewArea is always in screen pixels from the viewport rect, even in render-texture mode.
        // FingerRotator tests touch positions against it.
        viewArea = new Rect(rect.x * Screen.width, rect.y * Screen.height, rect.width * Screen.width, rect.height * Screen.height);
    }

    private void SetupHeroEquippment(CoreContext core)
    {
        // A hero instance takes precedence over the hero pack.
        if (pfl.hero != null)
            CreateEquippedHeroUsingHeroInstance(pfl.hero);
        else
            CreateEquippedHeroUsingHeroBundleInfo(pfl.heroPack, core);
    }

    private void UpdateHeroEquipment(CoreContext core)
    {
        SetupHeroEquippment(core);
		SpawnHeroItems();

        GetComponent<LayerTagSticker>().UpdateHierarchy();
    }
    
    private void CreateEquippedHeroUsingHeroBundleInfo(HeroPackRef heroBundle, CoreContext core)
    {
        heroRef         = Reference.Get<ClassHeroRef>(heroBundle.heroRef);
        heroItems       = ActorViewHelper.GetDefaultItemsForPack(heroBundle, null, core);
    }

    private void CreateEquippedHeroUsingHeroInstance(Hero hero)
    {
        heroRef         = hero.GetReference();
        // Equipment comes from the app's core context for this hero's refId, not from the context
        // passed to SetupHeroEquippment.
        heroItems       = _app.coreCtx.EquipedItems(hero.refId).Values.ToList();
    }

    private void PrecacheRequiredAssets()
    {
    }

	private void SpawnHeroItems()
    {
        // A new dummy manager is built for every spawn because heroGO may have been replaced.
        equipDummiesMgr	= new DummyMgr(heroGO.transform);

        foreach (var oldModel in extraModelsInstantiated.Values)
        {
            if (oldModel != null)
            {
                // Old models are detached before being handed to GameObjectCache.
                oldModel.transform.parent = null;
                GameObjectCache.Destroy(oldModel);
            }
        }
        extraModelsInstantiated.Clear();

        foreach (var model in ActorViewHelper.GetExtraModels(heroItems))
            EquipExtraModel(model);
    }

    private void EquipExtraModel(ExtraModelData modelData)
    {
        // This guard handles two extra models in one list that share a dummy type: the later one
        // replaces the earlier.
        if (extraModelsInstantiated.ContainsKey(modelData.dummyType) && extraModelsInstantiated[modelData.dummyType] != null)
        {
            extraModelsInstantiated[modelData.dummyType].transform.parent = null;
            GameObjectCache.Destroy(extraModelsInstantiated[modelData.dummyType]);
            extraModelsInstantiated[modelData.dummyType] = null;
        }
        
        GameObject prefab   = ActorViewHelper.GetModelPrefab(modelData.prefabName, false);
        // The model is placed under the dummy for its slot and named "Item" plus the dummy type.
        var go              = UnityUtils.InstantiatePrefabAsChildCached(equipDummiesMgr.Get(modelData.dummyType).gameObject, prefab, "Item" + modelData.dummyType);

        extraModelsInstantiated[modelData.dummyType] = go;

        if (modelData.vfxRef != null)
            VFX.Add(go.transform, modelData.vfxRef);
    }

    private void SpawnHeroView()
    {
        // The prefab is loaded from dungeonCharactersPath plus the reference's model name and
        // spawned under spawnPoint.
        heroGO = UnityUtils.InstantiatePrefabAsChildCached(spawnPoint, AssetBundlesUtils.LoadPrefab(App.dungeonCharactersPath + heroRef.modelPrefabName), "Character");
    }
        
	private void StartAnimations()
	{
		// The first clip starts with Mix and the rest are queued, so each set plays in order and
		// ends on idle1.
		switch (pfl.animations)
		{
			case(HeroAnimations.Demonstration):
			{
				heroGO.animation.Play("attack1", AnimationPlayMode.Mix);
                heroGO.animation.Play("critical_hit", AnimationPlayMode.Queue);
                heroGO.animation.Play("idle_random1", AnimationPlayMode.Queue);
                heroGO.animation.Play("idle1", AnimationPlayMode.Queue);
				break;
			}
            case(HeroAnimations.Idle):
            {
                heroGO.animation.Play("idle1", AnimationPlayMode.Mix);
                break;
            }
            case(HeroAnimations.LevelUp):
            {
                heroGO.animation.Play("level_up", AnimationPlayMode.Mix);
				heroGO.animation.Play("idle1", AnimationPlayMode.Queue);
                break;
            }
		}
	}
    
    public void Update()
    {
        animationsTimer += Time.deltaTime;
        // Resetting to 0 rather than subtracting 20 drops the frame's overshoot, so replays come
        // slightly more than 20 seconds apart.
        if (animationsTimer > 20f)
        {
            StartAnimations();
            animationsTimer = 0f;
        }
    }

    public void OnDestroy()
    {
        if (rotator != null)
            rotator.Dettach(_app);

        // The global skybox is cleared only when this view has its own skybox material.
        if (skyboxMaterial != null)
            RenderSettings.skybox = null;

        if (spectator != null && spectator.targetTexture != null)
        {
            // The texture is released and unset from the camera.
            spectator.targetTexture.Release();
            spectator.targetTexture = null;
        }

	    DestroyInstantiatedContent();
        _app = null;
    }
    
    public GameObject GetHeroObject()
    {
        return heroGO;
    }
}
