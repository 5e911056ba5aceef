// The example's level scene, built in code as the scene file would hold it (no scene file is written):
// the game's own components, wired and named as the scripts look them up. Prefabs stay out of the scene.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class LevelScene
{
    public const int Index = 2; // Scenes/Level1

    /// <summary>
    /// Creates a named object; the parent is set before the position, so x and y are local to the
    /// parent, or world coordinates when parent is null.
    /// </summary>
    static GameObject Make(string name, Transform parent = null, float x = 0, float y = 0)
    {
        var g = new GameObject(name);
        g.transform.parent = parent;
        g.transform.localPosition = new Vector3(x, y, 0);
        return g;
    }

    /// <summary>
    /// Adds a component and returns it, so its fields can be set in the same expression, as in
    /// With&lt;BlockInfo&gt;(block).length = length.
    /// </summary>
    static T With<T>(GameObject g) where T : Component => g.AddComponent<T>();

    /// <summary>
    /// Builds one level block as a prefab kept out of the scene, with its length on BlockInfo; only
    /// a start block also gets BlockStart, whose ball start point is a child two units above the
    /// block's origin.
    /// </summary>
    static GameObject Block(int length, bool start)
    {
        GameObject block = Engine.Prefab(Make("Block" + length));
        With<BlockInfo>(block).length = length;
        if (start)
        {
            BlockStart blockStart = With<BlockStart>(block);
            blockStart.ballStartPosition = Make("StartPosition", block.transform, 0, 2);
            blockStart.gravityType = 1;
        }
        return block;
    }

    /// <summary>
    /// Fills the scene list in build order, marks Level1 as the active scene and creates its
    /// objects with their references already wired.
    /// </summary>
    public static void Build()
    {
        // With Manager.NUM_LEVELS at 30, this gives Menu 0, LevelSelect 1, Level1 to Level30 at 2
        // to 31 and GameModes at 32, so Index 2 is Level1.
        SceneManager.scenes = new List<string> { "Scenes/Menu", "Scenes/LevelSelect" };
        for (int i = 1; i <= Manager.NUM_LEVELS; i++) SceneManager.scenes.Add("Scenes/Level" + i);
        SceneManager.scenes.Add("Scenes/GameModes");
        SceneManager.active = Index;

        // The consent dialog is a prefab, so Engine.Find does not see it; AdsController reaches it
        // only through consentDialog.
        GameObject consent = Engine.Prefab(Make("ConsentDialog"));
        consent.tag = "Consent";
        AdsController ads = With<AdsController>(Make("AdsController"));
        ads.appId = "example-app";
        ads.securityToken = "example-token";
        ads.consentDialog = consent;
        With<AnalyticsManager>(Make("AnalyticsManager"));
        With<BannerController>(Make("BannerController"));

        // The MainCamera tag and the enabled Camera component are what Camera.main looks for, so
        // the camera must keep both.
        GameObject camera = Make("Main Camera");
        camera.tag = "MainCamera";
        With<Camera>(camera);
        CameraFollow follow = With<CameraFollow>(camera);
        follow.maxX = 20;
        GameObject ball = Make("TheBall");
        ball.tag = "Ball";
        With<Rigidbody2D>(ball);
        With<CircleCollider2D>(ball);
        With<Animator>(ball);

        // The drawn path is a prefab on the OnDraw layer that DrawingManager receives through its
        // path field; Engine.Find does not see it.
        GameObject path = Engine.Prefab(Make("Path"));
        path.layer = LayerMask.NameToLayer("OnDraw");
        With<LineRenderer>(path);
        With<Rigidbody2D>(path);
        With<EdgeCollider2D>(path);
        With<PolygonCollider2D>(path);
        // Each frame the engine moves an active object with a TargetJoint2D straight to the
        // joint's target, so this trigger pointer follows wherever that target is set.
        GameObject pointer = Make("MousePointer");
        pointer.layer = LayerMask.NameToLayer("OnDraw");
        With<CircleCollider2D>(pointer).isTrigger = true;
        With<Rigidbody2D>(pointer);
        With<TargetJoint2D>(pointer);
        DrawingManager drawing = With<DrawingManager>(Make("DrawingManager"));
        drawing.path = path;
        drawing.massCenter = Engine.Prefab(Make("MassCenter"));
        drawing.verticesDistance = 0.1f;
        // A mask with only the Drawing layer's bit set: if that layer were 8, the mask would be 1
        // << 8, which is 256.
        drawing.layerMask = 1 << LayerMask.NameToLayer("Drawing");
        drawing.colorStart = drawing.colorEnd = new Color(0, 0, 0);
        drawing.material = new PhysicsMaterial2D();
        drawing.DrawVisible = new Material();

        // The no-ads button starts inactive and is handed to the ShopManager on the object named
        // OpenIABEventManager before it is moved under the canvas.
        GameObject noAds = Make("NoAdsButton");
        noAds.SetActive(false);
        With<ShopManager>(Make("OpenIABEventManager")).noAdsButton = noAds;

        Transform canvas = Make("Canvas").transform;
        noAds.transform.parent = canvas;
        GameObject erase = Make("EraseButton", canvas);
        With<Image>(erase);
        With<EraseButton>(erase);
        ChangeLineWidth width = With<ChangeLineWidth>(Make("LineWidth", canvas));
        width.slider = With<Slider>(Make("Slider", width.transform));
        width.line = Make("LinePreview", width.transform);
        With<Image>(width.line);
        With<RectTransform>(width.line).sizeDelta = new Vector2(100, 10);
        With<RotateObjects1>(Make("RotateLeft", canvas)).type = 0;
        With<RotateObjects1>(Make("RotateRight", canvas)).type = 1;
        With<RotateObjects>(Make("Rotate", canvas));
        With<ShopButton>(Make("ShopButton", canvas));
        SkipPanel skip = With<SkipPanel>(Make("SkipButton", canvas));
        skip.panel = Make("SkipPanel", canvas);
        skip.loadingPanel = Make("LoadingPanel", canvas);
        skip.errorPanel = Make("ErrorPanel", canvas);
        // All three skip panels start hidden.
        foreach (GameObject panel in new[] { skip.panel, skip.loadingPanel, skip.errorPanel }) panel.SetActive(false);
        With<RawImage>(Make("OwnAd", canvas)).enabled = false;

        GameObject level = Make("Level");
        ProceduralLevel procedural = With<ProceduralLevel>(level);
        procedural.levelId = "0:1:2";
        procedural.blocks = new[] { Block(10, true), Block(6, false), Block(8, false) };
        // The background quad sits two levels down, under a Background child of Level.
        procedural.backgroundQuad = Make("BackgroundQuad", Make("Background", level.transform).transform);
        With<MeshRenderer>(procedural.backgroundQuad);
        procedural.borderRight = Make("BorderRight", level.transform);
        // Visible top and bottom borders sit 6 units from the level's origin and their colliders
        // 8.5, that is 2.5 units farther out.
        procedural.borderTop = Make("BorderTop", level.transform, 0, 6);
        procedural.borderBottom = Make("BorderBottom", level.transform, 0, -6);
        procedural.borderRightCollider = Make("BorderRightCollider", level.transform);
        procedural.borderTopCollider = Make("BorderTopCollider", level.transform, 0, 8.5f);
        procedural.borderBottomCollider = Make("BorderBottomCollider", level.transform, 0, -8.5f);
        With<BoxCollider2D>(procedural.borderRightCollider);
        With<BoxCollider2D>(procedural.borderTopCollider);
        With<BoxCollider2D>(procedural.borderBottomCollider);
        procedural.camera = camera;

        GameObject spinner = Make("Spinner", null, 5, 2);
        spinner.tag = "AlwaysSpinObjects";
        AlwaysSpin spin = With<AlwaysSpin>(spinner);
        spin.animationTime = 1;
        spin.enabled = false;
        PressButton button = With<PressButton>(Make("PressButton", null, 12, -4));
        button.sound = new AudioClip { name = "click", length = 0.5f };
        button.door = Make("Door", null, 14, 0);
        With<OpenDoor>(button.door);
        Bounce bounce = With<Bounce>(Make("Bouncer", null, 8, -4));
        bounce.magnitude = 10;
        bounce.clip = new AudioClip { name = "boing", length = 0.5f };
        With<BounceHorizontal>(Make("Platform", null, 0, -3));
        GameObject switcher = Make("GravityBlock", null, 16, 0);
        With<Rigidbody2D>(switcher);
        With<SpriteRenderer>(switcher);
        With<ChangeGravity>(switcher);
        // The press starts at its own minX, -6.35, so its travel runs from where it stands to x =
        // -2.
        Press press = With<Press>(Make("Press", null, -6.35f, 3));
        press.minX = -6.35f;
        press.maxX = -2;
        press.speed = 5;
        With<BallTransformGravity>(Make("GravityZone", null, 18, 0)).toBlue = true;
    }
}
