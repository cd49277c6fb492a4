// The scene, built in code with the real classes of src/, as the engine would load it from the scene
// file: every object is made under an inactive root with its fields set, then the root is activated,
// so that each Awake sees its fields set. Prefabs are inactive templates outside the scene.
using System.Reflection;
using EZObjectPools;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps the boosters and ball skins it creates, in creation order, so the command loop can pick a
/// booster by number: the command boost 2 takes boosters[1].
/// </summary>
public class GameScene
{
    public GameObject root = new GameObject("Scene");
    public BoosterItem[] boosters = new BoosterItem[3];
    public Player[] skins = new Player[3];
    public CharacterStoreController store;

    public static GameScene Build(string prefsFile)
    {
        // Clear comes before the scene object is constructed, since the constructor already makes
        // the root object and Clear marks every object the host lists as destroyed.
        Host.Clear();
        // Preferences are loaded before any script wakes, so saved values are there for Awake; a
        // missing file starts with none.
        Host.UsePrefs(prefsFile);
        // Set before the root is activated, so every Awake and Start already reads Android.
        Application.platform = RuntimePlatform.Android;
        var scene = new GameScene();
        scene.root.SetActive(false);
        scene.Make();
        scene.root.SetActive(true);
        return scene;
    }

    /// <summary>
    /// A null parent means the root, so every top-level object is made under the inactive root;
    /// with active false the object stays inactive by itself, hidden even after the root is
    /// switched on, as the panels CharacterSelect and InGame are.
    /// </summary>
    GameObject Obj(string name, GameObject parent, bool active = true)
    {
        var g = new GameObject(name);
        g.transform.SetParent((parent ?? root).transform);
        g.SetActive(active);
        return g;
    }

    T Child<T>(string name, GameObject parent) where T : Component, new() => Obj(name, parent).AddComponent<T>();

    /// <summary>
    /// Writes a non-public instance field by reflection; with no matching field GetField returns
    /// null and the call throws a NullReferenceException.
    /// </summary>
    static void Set(object target, string field, object value) =>
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);

    /// <summary>
    /// Prefabs get no parent, so they stay outside the root, and they are inactive, so their
    /// scripts never wake; copies made from them start inactive as well.
    /// </summary>
    static GameObject Prefab(string name, string tag, int layer)
    {
        var g = new GameObject(name) { tag = tag, layer = layer };
        g.SetActive(false);
        return g;
    }

    void Make()
    {
        // Prefabs
        GameObject groundPrefab = Prefab("Ground", "Ground", 11);
        groundPrefab.AddComponent<BoxCollider>();
        groundPrefab.AddComponent<Rigidbody>().isKinematic = true;
        groundPrefab.AddComponent<MeshRenderer>().materials = new[] { new Material(), new Material() };
        groundPrefab.AddComponent<Ground>();

        GameObject cubePrefab = Prefab("Cube", "Block", 10);
        // A little narrower than a tile, so that blocks side by side do not touch.
        cubePrefab.AddComponent<BoxCollider>().size = new Vector3(0.95f, 1, 0.95f);
        cubePrefab.AddComponent<Rigidbody>();
        cubePrefab.AddComponent<MeshRenderer>();
        // The digit texts are children of the prefab, made before Block is added, so Block.digits
        // refers to objects that are copied along with the block.
        var digits = new TextMeshPro[2];
        for (int i = 0; i < 2; i++)
        {
            var digit = new GameObject("Digit" + i);
            digit.transform.SetParent(cubePrefab.transform);
            digits[i] = digit.AddComponent<TextMeshPro>();
        }
        cubePrefab.AddComponent<Block>().digits = digits;

        GameObject diamondPrefab = Prefab("Diamond", "Coin", 0);
        diamondPrefab.AddComponent<SphereCollider>().isTrigger = true;
        diamondPrefab.AddComponent<Diamond>();
        diamondPrefab.AddComponent<Coin>();

        // Ball skins
        string[] names = { "Red", "Blue", "Green" };
        // Three balls, one per name, all active under the root and alike but for name and price:
        // price is 100 * i, so Red costs 0, Blue 100 and Green 200.
        for (int i = 0; i < skins.Length; i++)
        {
            GameObject ball = Obj("Ball" + names[i], null);
            ball.tag = "Player";
            ball.layer = 9;
            ball.AddComponent<Rigidbody>();
            Player player = skins[i] = ball.AddComponent<Player>();
            player.startPos = new Vector3(1, 15, 1);
            player.startHeight = 15;
            player.startDir = Dir.Up;
            player.movementSpeed = 2;
            player.playerCollider = ball.AddComponent<SphereCollider>();
            ((SphereCollider)player.playerCollider).radius = 0.3f;
            player.psSpeed = Child<ParticleSystem>("SpeedParticles", ball);
            ball.AddComponent<PlayerCollision>();
            CharacterInfo info = ball.AddComponent<CharacterInfo>();
            info.name = names[i];
            info.price = 100 * i;
        }

        // Camera rig
        GameObject rig = Obj("CameraRig", null);
        rig.AddComponent<CameraRotation>();
        rig.transform.position = new Vector3(-2, 3, 1);
        GameObject cam = Obj("MainCamera", rig);
        Camera camera = cam.AddComponent<Camera>();
        LookAt look = cam.AddComponent<LookAt>();
        look._offset = new Vector3(-3, 3, 0);
        look.freezePos = new Vector3(0, 1, 0);
        look.boundX = look.boundZ = 0.5f;
        look.speed = 0.1f;

        // UI
        UI ui = Obj("UI", null).AddComponent<UI>();
        // The menu container and menu stay active, so the menu is the only panel showing when the
        // root wakes; every other panel below is made inactive.
        GameObject menuContainer = ui.menuContainerPanel = Obj("MenuContainer", null);
        ui.menuPanel = Obj("Menu", menuContainer);
        GameObject characterPanel = ui._CharacterSelectPanel = Obj("CharacterSelect", null, false);
        ui.CharPreviews = new GameObject[skins.Length];
        // One preview per skin, in the same order as skins, each starting inactive.
        for (int i = 0; i < skins.Length; i++) ui.CharPreviews[i] = Obj("Preview" + names[i], characterPanel, false);
        // Scripts on the inactive character panel get no Awake when the root wakes; the host wakes
        // a script only once it is active in the hierarchy, so these wake when the panel is first
        // shown.
        store = characterPanel.AddComponent<CharacterStoreController>();
        store.charName = Child<TextMeshProUGUI>("CharacterName", characterPanel);
        characterPanel.AddComponent<CharacterSwipe>();
        ui.InGamePanel = Obj("InGame", null, false);
        ui.PreGameOverPanel = Obj("PreGameOver", null, false);

        GameObject boosterPanel = ui.ChooseBoosterPanel = Obj("ChooseBooster", null, false);
        SelectBoost select = ui.boostItems = boosterPanel.AddComponent<SelectBoost>();
        select.activatedItems = Obj("ActivatedItems", boosterPanel);
        // Three slots under ActivatedItems, one per booster, each with its Image on a child named
        // SlotImage rather than on the slot.
        for (int i = 0; i < 3; i++) Obj("SlotImage", Obj("Slot" + i, select.activatedItems)).AddComponent<Image>();
        select.descriptionText = Child<TextMeshProUGUI>("Description", boosterPanel);
        // types and descriptions are read by the same index, so item i pairs ExtraTime with the
        // extra-time description and so on; prices come out as 30, 40 and 50 and ids as boost0 to
        // boost2.
        BoosterType[] types = { BoosterType.ExtraTime, BoosterType.SpawnSpecials, BoosterType.Turbo };
        string[] descriptions = { "Extra time on every countdown", "More rubic blocks", "Turbo speed" };
        for (int i = 0; i < 3; i++)
        {
            GameObject item = Obj(types[i].ToString(), boosterPanel);
            item.AddComponent<Image>();
            BoosterItem booster = boosters[i] = item.AddComponent<BoosterItem>();
            booster.type = types[i];
            booster.img = Child<Image>("Icon", item);
            booster._priceTxt = Child<TextMeshProUGUI>("Price", item);
            booster._priceTxt.text = (30 + 10 * i).ToString();
            booster.id = "boost" + i;
            booster.description = descriptions[i];
        }

        GameObject gameOverPanel = ui.GameOverPanel = Obj("GameOver", null, false);
        GameOverUI gameOver = gameOverPanel.AddComponent<GameOverUI>();
        gameOver.scene1 = Obj("ContinueOffer", gameOverPanel);
        gameOver.scene2 = Obj("Final", gameOverPanel);
        // The NoThanks button sits under the continue offer, starts inactive, and one object is
        // shared by GameOverUI and UI.
        gameOver.btnNoThanks = ui.btnNoThanks = Obj("NoThanks", gameOver.scene1, false);
        GameObject currencyPanel = ui.UniversalCurrencyPanel = Obj("Currency", null, false);
        ui.currencyText = Child<TextMeshProUGUI>("Diamonds", currencyPanel);
        ui.UniversalSideBannerPanel = Obj("SideBanner", null, false);

        // Managers
        GameManager gm = Obj("GameManager", null).AddComponent<GameManager>();
        // Skins are passed as their GameObjects, in the same order as the skins array.
        gm.playerSkins = System.Array.ConvertAll(skins, p => p.gameObject);
        gm.mainCam = camera;
        gm.ui = ui;
        gm.score = Child<TextMeshProUGUI>("Score", ui.InGamePanel);
        gm.multiplierText = Child<TextMeshProUGUI>("Multiplier", ui.InGamePanel);
        gm.GO_score = Child<TextMeshProUGUI>("GameOverScore", gameOverPanel);
        gm.bestScore = Child<TextMeshProUGUI>("BestScore", gameOverPanel);
        gm._LowCapContinue = 3;

        Obj("PlayerDataManager", null).AddComponent<PlayerDataManager>().ui = ui;
        SoundManager sound = Obj("SoundManager", null).AddComponent<SoundManager>();
        GameObject s = sound.gameObject;
        sound._IngameMusicSource = s.AddComponent<AudioSource>();
        sound._MenuMusicSource = s.AddComponent<AudioSource>();
        sound._TransformToGroundEffect = s.AddComponent<AudioSource>();
        sound._ExplosionEffect = s.AddComponent<AudioSource>();
        sound._TransformRubicEffect = s.AddComponent<AudioSource>();
        sound._DiamondEffect = s.AddComponent<AudioSource>();
        AdManager ads = Obj("AdManager", null).AddComponent<AdManager>();
        // Android_App_ID is not public, so it is set through Set.
        Set(ads, "Android_App_ID", "example-app-id");
        Obj("InAppManager", null).AddComponent<InAppManager>();
        Obj("BackButton", null).AddComponent<BackButton>();
        Obj("Effects", null).AddComponent<Effects>();
        ObjectPooler pooler = Obj("ObjectPooler", null).AddComponent<ObjectPooler>();
        // The pooler gets the three inactive prefabs from the top of Make, which live outside the
        // scene root.
        pooler.groundPrefab = groundPrefab;
        pooler.cubePrefab = cubePrefab;
        pooler.diamondPrefab = diamondPrefab;
        Obj("Grid", null).AddComponent<Grid>();
    }
}
