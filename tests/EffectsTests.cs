/*
 * Plays visual effects and UI widgets frame by frame through the test host and checks what each
 * one shows at chosen frames or seconds. Each test builds bare GameObjects with just the
 * components an effect needs, runs the host, and asserts on colours, scales, positions, active
 * flags or destruction. The film tests share the Film, Items and Drag helpers, which build the
 * Scroll View shape, list its items and replay a touch. SnapReport counts the snap and auto-select
 * messages a film layer sends.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// Visual effects and UI widgets: each runs in the player loop, changes what it shows, and ends or loops as written.
public class EffectsTests : GameTest
{
    /// <summary>
    /// Builds one object per sprite effect, then checks all of them after 9 frames, 36 frames and
    /// 62 frames in all.
    /// </summary>
    [Fact]
    public void SpriteEffectsChangeTheirSpriteThenEndOrLoop()
    {
        var drone = new GameObject("Drone", typeof(SpriteRenderer));
        // Only this flash is given a duration, so it alone ends, while the bullet's flash keeps
        // looping.
        drone.AddComponent<FlashSpriteColor>().SetDuration(0.4f);
        var bullet = new GameObject("Bullet", typeof(SpriteRenderer));
        bullet.AddComponent<FlashSpriteColor>();
        var warning = new GameObject("Image", typeof(SpriteRenderer));
        warning.AddComponent<PulseSprite>().SetDuration(1f);
        var soldier = new GameObject("Soldier", typeof(SpriteRenderer));
        soldier.GetComponent<SpriteRenderer>().sprite = new Sprite("soldier", new Vector2(1f, 1f));
        GameObject dust = Child(soldier, "Disintegrate", typeof(SpriteRenderer), typeof(DisintegrateAnim));
        var walker = new GameObject("Walker", typeof(PlayWalkAnim));
        Animator rig = Child(walker, "Rig", typeof(Animator)).GetComponent<Animator>();
        var trail = new GameObject("Trail", typeof(ParticleSystem), typeof(TrailFalloff));
        // Each object is inactive while its chance is set, so the enabler sees the chance only
        // when the object is switched on again. Chance 0 leaves its object off and chance 1 keeps
        // its object on.
        GameObject[] sparks = new[] { 0f, 1f }.Select(chance =>
        {
            var g = new GameObject("Sparks");
            g.SetActive(false);
            g.AddComponent<RandomEnabler>().EnableChance = chance;
            g.SetActive(true);
            return g;
        }).ToArray();
        // The colour both flashes show at frame 9.
        Color active = new Color(1f, 127 / 255f, 63 / 255f);

        Host.RunFrames(9);
        Assert.Equal(active, drone.GetComponent<SpriteRenderer>().color);
        Assert.Equal(active, bullet.GetComponent<SpriteRenderer>().color);
        Assert.Equal(new Vector3(1f, 1f, 1f), warning.transform.localScale);
        Assert.Same(soldier.GetComponent<SpriteRenderer>().sprite, dust.GetComponent<SpriteRenderer>().sprite);
        Assert.Equal("disInMask", soldier.GetComponent<SpriteRenderer>().material.name);
        Assert.Equal("Walk", rig.PlayedState);
        // Start size falls 0.016 a frame: 1 − 9 × 0.016 = 0.856.
        Assert.Equal(1f - 9 * 0.016f, trail.GetComponent<ParticleSystem>().startSize, 4);
        // Lifetime falls 0.001 a frame: 5 − 0.009 = 4.991.
        Assert.Equal(5f - 9 * 0.001f, trail.GetComponent<ParticleSystem>().startLifetime, 4);
        Assert.False(sparks[0].activeSelf);
        Assert.True(sparks[1].activeSelf);

        Host.RunFrames(27);   // frame 36: the timed flash has ended, the other has gone round once
        // When the timed flash ends, its component is removed and the sprite is back to white.
        Assert.Null(drone.GetComponent<FlashSpriteColor>());
        Assert.Equal(Color.white, drone.GetComponent<SpriteRenderer>().color);
        Assert.Equal(active, bullet.GetComponent<SpriteRenderer>().color);
        // The pulse is mid-swell here, so x is above 1.2.
        Assert.True(warning.transform.localScale.x > 1.2f);

        // At frame 62 in all, the pulse has ended, removed itself and put the scale back to 1.
        Host.RunFrames(26);
        Assert.Null(warning.GetComponent<PulseSprite>());
        Assert.Equal(new Vector3(1f, 1f, 1f), warning.transform.localScale);
    }

    /// <summary>
    /// Each effect is checked partway through, then again once it has removed itself. The weld
    /// outlives the reticle and the shot.
    /// </summary>
    [Fact]
    public void OneShotEffectsPlayThenRemoveThemselves()
    {
        // A camera tagged MainCamera is in the scene for the effects.
        MainCamera();
        var trail = new GameObject("Trail", typeof(BoxCollider2D), typeof(CollisionControl2D));
        Child(trail, "Particles", typeof(ParticleSystem), typeof(ParticleSystemRenderer), typeof(TrailFalloff));
        Host.RegisterAsset("Particles/GalakZ/Trail", trail);   // GalakZExp's trail prefab
        var weld = new GameObject("Weld");
        GameObject decal = Child(weld, "decal", typeof(SpriteRenderer));
        decal.SetActive(false);
        GameObject galakZ = Child(weld, "GalakZ");
        galakZ.SetActive(false);
        // GalakZ gets the trail object as its prefab and is inactive, so the weld must switch it
        // on.
        galakZ.AddComponent<GalakZExp>()._trailPrefab = trail;
        weld.AddComponent<WeldBehaviourTP>();
        var reticle = new GameObject("Reticle");
        foreach (string arm in new[] { "Left", "Down", "Right", "Up" })
            Child(Child(reticle, arm, typeof(SpriteRenderer)), "Glow", typeof(SpriteRenderer));
        var aim = reticle.AddComponent<ReticleAnimations>();
        var shot = new GameObject("EnemyShootParticle", typeof(ParticleSystem));
        shot.GetComponent<ParticleSystem>().Play();
        shot.AddComponent<ParticleAutoDestroy>();

        // At 0.65 s the decal is on and nearly faded out, and GalakZ is not yet on.
        Host.RunSeconds(0.65f);
        Assert.True(decal.activeSelf);
        Assert.InRange(decal.GetComponent<SpriteRenderer>().color.a, 0.01f, 0.2f);
        Assert.False(galakZ.activeSelf);
        // At this point the reticle's left arm sits 0.7 left of the centre at full alpha.
        Assert.Equal(-0.7f, reticle.transform.Find("Left").localPosition.x, 3);
        Assert.Equal(1f, reticle.transform.Find("Left").GetComponent<SpriteRenderer>().color.a, 3);

        // By 0.75 s GalakZ is on and has spawned between 5 and 7 children.
        Host.RunSeconds(0.1f);
        Assert.True(galakZ.activeSelf);
        Assert.InRange(galakZ.transform.childCount, 5, 7);
        // Every particle renderer under GalakZ sorts at 9 or 10.
        Assert.All(galakZ.GetComponentsInChildren<ParticleSystemRenderer>(), r => Assert.InRange(r.sortingOrder, 9, 10));
        // A playing system keeps its object alive.
        Assert.False(shot == null);

        aim.RemoveSelf();
        shot.GetComponent<ParticleSystem>().Stop();
        // Once the system is stopped, one frame is enough for ParticleAutoDestroy to destroy its
        // object.
        Host.RunFrame();
        Assert.True(shot == null);
        // Half a second after RemoveSelf, the reticle is destroyed. The weld needs a further 8 s.
        Host.RunSeconds(0.5f);
        Assert.True(reticle == null);
        Assert.False(weld == null);
        Host.RunSeconds(8f);
        Assert.True(weld == null);
    }

    /// <summary>
    /// Two pointers are checked: one set by hand with AutoUpdate off, and one that picks its own
    /// target.
    /// </summary>
    [Fact]
    public void EnemyPointerPointsAtItsEnemyUntilItGoes()
    {
        InGame();
        GameObject far = Enemy("Soldier", new Vector3(20f, 5f, 0f), 10, 0);
        GameObject near = Enemy("Drone", new Vector3(0f, -15f, 0f), 10, 0);
        GameObject locators = Prefabs.Node(new GameObject("CanvasUI", typeof(RectTransform), typeof(Canvas)), "Locators");
        Host.RegisterAsset("UI/InGame/EnemyPointer", new GameObject("EnemyPointer", typeof(RectTransform), typeof(Image), typeof(EnemyLocator)));
        // As RoomSpawnRuntime places a pointer on the enemy it spawns.
        var pointer = (GameObject)Object.Instantiate(AssetManager.Instance.Load("UI/InGame/EnemyPointer"));
        pointer.transform.SetParent(locators.transform);
        // With AutoUpdate off, the pointer keeps the far soldier as its target.
        pointer.GetComponent<EnemyLocator>().AutoUpdate = false;
        pointer.GetComponent<EnemyLocator>().Target = far;
        GameObject auto = Prefabs.Node(locators, "Locator", typeof(Image), typeof(EnemyLocator));

        Host.RunFrame();
        // The angle is atan(5 / 20) ≈ 14.036°, the direction to the far soldier at (20, 5).
        Assert.Equal(14.036f, pointer.transform.eulerAngles.z, 2);
        // The position has the same 384 : 96 = 4 : 1 ratio as the 20 : 5 offset.
        Assert.True(new Vector2(384f, 96f) == pointer.GetComponent<RectTransform>().anchoredPosition);
        Assert.False(pointer.GetComponent<Image>().enabled);   // its enemy is seen
        // The self-updating pointer took the drone, 15 away, over the soldier, about 20.6 away.
        Assert.Same(near, auto.GetComponent<EnemyLocator>().Target);

        // Hiding the target's sprite is enough to bring the pointer image back.
        far.GetComponent<SpriteRenderer>().enabled = false;
        Host.RunFrame();
        Assert.True(pointer.GetComponent<Image>().enabled);

        Object.Destroy(far);
        Object.Destroy(near);
        // After the targets are destroyed, the hand-set pointer destroys itself. The auto pointer
        // stays but hides its image.
        Host.RunFrames(2);
        Assert.True(pointer == null);
        Assert.False(auto == null);
        Assert.False(auto.GetComponent<Image>().enabled);
    }

    [Fact]
    public void UiWidgetsAnimateAndReport()
    {
        // Registers the shared prefabs and the notification icon, and sets the scene to MainMenu,
        // which the analytics line carries.
        Prefabs.Register();
        Prefabs.RegisterNotifIcon();
        Host.SetActiveScene("MainMenu");
        var canvas = new GameObject("CanvasUI", typeof(RectTransform), typeof(Canvas));
        GameObject play = Prefabs.Node(canvas, "Play", typeof(Image), typeof(Button), typeof(EventTrigger), typeof(GenericButton));
        GameObject boost = Prefabs.Node(canvas, "Menu/Boost", typeof(Image), typeof(NotifIconHandler));
        boost.GetComponent<RectTransform>().sizeDelta = new Vector2(100f, 60f);
        boost.GetComponent<RectTransform>().anchoredPosition = new Vector2(20f, 30f);
        GameObject panel = Prefabs.Node(canvas, "Panel", typeof(Image), typeof(UIHexPattern));
        GameObject doodad = Prefabs.Node(canvas, "Doodad", typeof(Image), typeof(DoodadMoveScreen));
        doodad.GetComponent<RectTransform>().anchoredPosition = new Vector2(6f, 0f);
        var move = doodad.GetComponent<DoodadMoveScreen>();
        // The doodad moves 3 per frame and wraps inside −10 to 10.
        move.Speed = new Vector2(3f, 0f); move.MinX = -10f; move.MaxX = 10f;
        string[] names = { "Ehdi", "Matta", "Queen", "Lucy", "Ballsy", "Raffa" };
        GameObject spinner = Prefabs.Node(canvas, "Loading");
        Image[] dots = names.Select(n => Prefabs.Node(spinner, n, typeof(Image)).GetComponent<Image>()).ToArray();
        spinner.AddComponent<ProgressDotsHandler>();
        GameObject scrollbar = Prefabs.Node(canvas, "Scrollbar", typeof(Scrollbar), typeof(ScrollbarScaleFix));
        GameObject cheat = Prefabs.Node(canvas, "Cheat", typeof(Button), typeof(DisableCheatButton));
        Prefabs.Node(canvas, "Blur", typeof(Image), typeof(BlurPlatformDependent));

        Host.RunFrame();
        // After one frame the cheat button is off, the scrollbar size is 0, and the hex panel has
        // made its Hexes and Glow children.
        Assert.False(cheat.activeSelf);
        Assert.Equal(0f, scrollbar.GetComponent<Scrollbar>().size);
        Image hexes = panel.transform.Find("Hexes").GetComponent<Image>();
        Assert.Equal(Image.Type.Tiled, hexes.type);
        Assert.Equal("asset_hexagon_pattern", hexes.sprite.name);
        Assert.Equal(new Color(0f, .71f, .54f, .5f), panel.transform.Find("Glow").GetComponent<Image>().color);
        // After one frame the doodad is at 6 + 3 = 9. On the next frame 12 passes MaxX 10, so it
        // wraps to MinX −10.
        Assert.Equal(9f, doodad.GetComponent<RectTransform>().anchoredPosition.x);
        Host.RunFrame();
        Assert.Equal(-10f, doodad.GetComponent<RectTransform>().anchoredPosition.x);

        // Pressing the button grows it to 1.05 and plays one "target" sound at volume 0.05.
        // Releasing it and clicking shrinks it back and logs an analytics line.
        play.GetComponent<EventTrigger>().Fire(EventTriggerType.PointerDown);
        Host.RunSeconds(0.2f);
        Assert.Equal(new Vector3(1.05f, 1.05f, 1.05f), play.transform.localScale);
        Assert.Equal(("target", 0.05f), play.GetComponent<AudioSource>().OneShots.Select(s => (s.clip.name, s.volumeScale)).Single());
        play.GetComponent<EventTrigger>().Fire(EventTriggerType.PointerUp);
        play.GetComponent<Button>().onClick.Invoke();
        Host.RunSeconds(0.2f);
        Assert.Equal(new Vector3(1f, 1f, 1f), play.transform.localScale);
        Assert.Contains("[Analytics] ButtonPress > MainMenu_Play", Host.LogLines);

        boost.GetComponent<NotifIconHandler>().AddIcon();
        Transform icon = boost.transform.GetChild(0);
        // x 50 is half the icon holder's 100 width.
        Assert.True(new Vector3(50f, 19.8f, 0f) == icon.localPosition);
        boost.GetComponent<NotifIconHandler>().RemoveIcon();
        // The removed icon is gone after one frame.
        Host.RunFrame();
        Assert.Equal(0, boost.transform.childCount);

        // the dots light up one after the other, 0.128 s apart, and go round again; each hovers up and down
        Host.RunSeconds(3f);
        // After 3 s at least one dot is fully lit and at least one is dark.
        float[] lit = dots.Select(d => d.color.a).ToArray();
        Assert.Contains(1f, lit);
        Assert.Contains(0f, lit);
        // 48 frames is one full round of six dots, so each dot's alpha is the same as before.
        Host.RunFrames(48);   // six steps of 0.128 s, each waited out in 8 frames
        Assert.Equal(lit, dots.Select(d => d.color.a));
        // Samples dot 0's height over 240 frames. It must reach 10 and come back to 0.
        float[] hover = Enumerable.Range(0, 240).Select(_ => { Host.RunFrame(); return dots[0].GetComponent<RectTransform>().anchoredPosition.y; }).ToArray();
        Assert.Equal(10f, hover.Max(), 3);   // up 10 and back down in its 4 s round
        Assert.Equal(0f, hover.Min(), 3);
    }

    [Fact]
    public void CarouselSnapsToTheNextItemWrappingRoundAndReportsIt()
    {
        // Four items start on item 0. Its wrapping neighbours 1 and 3 are shown and item 2 is
        // hidden. The start counts as one auto-select.
        GameObject film = Film<CarouselFilmLayer>(4);
        GameObject[] items = Items(film);
        Host.RunFrame();
        Assert.Same(items[0], film.GetComponent<CarouselFilmLayer>().GetCurrentItem());
        Assert.Equal(new[] { true, true, false, true }, items.Select(i => i.activeSelf));
        Assert.Equal(1, film.GetComponent<SnapReport>().AutoSelects);

        Drag(film, 100f);   // back from the first: the last
        Host.RunSeconds(1f);
        Assert.Same(items[3], film.GetComponent<CarouselFilmLayer>().GetCurrentItem());
        // Now item 3 is current, so its neighbours 2 and 0 are shown and item 1 is hidden.
        Assert.Equal(new[] { true, false, true, true }, items.Select(i => i.activeSelf));
        Assert.Equal(450f, items[3].GetComponent<RectTransform>().anchoredPosition.x);

        Drag(film, -100f);  // on from the last: the first
        Host.RunSeconds(1f);
        Assert.Same(items[0], film.GetComponent<CarouselFilmLayer>().GetCurrentItem());
        // Each drag adds one snap and one auto-select to the first auto-select, giving 2 and 3.
        Assert.Equal((2, 3), (film.GetComponent<SnapReport>().Snaps, film.GetComponent<SnapReport>().AutoSelects));
        // After snapping, touch input and scrolling are on again.
        Assert.True(film.GetComponent<EventTrigger>().enabled && film.GetComponent<ScrollRect>().enabled);
    }

    [Fact]
    public void ScrollFilmSnapsToTheItemDraggedToAndReportsIt()
    {
        // Six items laid out 100 apart from x 50. The content is 800 wide, 600 of items plus 100
        // at each side.
        GameObject film = Film<ScrollFilmLayer>(6);
        film.GetComponent<ScrollFilmLayer>().IsAutoSelect = true;
        GameObject[] items = Items(film);
        Host.RunFrame();
        Assert.Equal(new[] { 50f, 150f, 250f, 350f, 450f, 550f }, items.Select(i => i.GetComponent<RectTransform>().anchoredPosition.x));
        Assert.Equal(800f, film.transform.Find("Viewport").Find("Content").GetComponent<RectTransform>().sizeDelta.x);

        // With an 800-wide content in a 300 viewport, Drag moves the normalized position by 230 /
        // 500 = 0.46.
        Drag(film, -230f);  // 2.3 items on
        Host.RunSeconds(1f);
        var layer = film.GetComponent<ScrollFilmLayer>();
        Assert.Same(items[3], layer.GetCurrentItem());
        Assert.Same(items[3], layer.GetAutoItem());
        // The position is the item index over count − 1: 3 / 5 = 0.6.
        Assert.Equal(0.6f, film.GetComponent<ScrollRect>().horizontalNormalizedPosition, 2);

        // A drag past the end snaps to the last item, at position 5 / 5 = 1.
        Drag(film, -400f);  // past the last: the last
        Host.RunSeconds(1f);
        Assert.Same(items[5], layer.GetCurrentItem());
        Assert.Equal(1f, film.GetComponent<ScrollRect>().horizontalNormalizedPosition, 2);
        // Snaps and AutoSelects count the messages the layer sent during these two drags.
        Assert.Equal((3, 2), (film.GetComponent<SnapReport>().Snaps, film.GetComponent<SnapReport>().AutoSelects));
    }

    // Drawn again after an item is added, a film lists each item once, in order.
    [Fact]
    public void FilmsDrawnAgainListEachItemOnce()
    {
        GameObject scroll = Film<ScrollFilmLayer>(3), carousel = Film<CarouselFilmLayer>(3);
        Host.RunFrame();
        Prefabs.Node(scroll, "Viewport/Content/Item3", typeof(Image));
        Prefabs.Node(carousel, "Viewport/Content/Item3", typeof(Image));
        // Redrawing after a fourth item is added must list it once, in child order.
        scroll.GetComponent<ScrollFilmLayer>().DrawItems();
        carousel.GetComponent<CarouselFilmLayer>().DrawItems();
        Assert.Equal(Items(scroll), scroll.GetComponent<ScrollFilmLayer>().GetItems());
        Assert.Equal(Items(carousel), carousel.GetComponent<CarouselFilmLayer>().GetItems());
    }

    // The receiver of the film layers' OnScrollSnap / OnAutoSelect messages.
    class SnapReport : MonoBehaviour
    {
        /// <summary>
        /// Counts of the two messages the film layers send.
        /// </summary>
        public int Snaps, AutoSelects;
        void OnScrollSnap() { Snaps++; }
        void OnAutoSelect() { AutoSelects++; }
    }

    // A film layer: ScrollRect and EventTrigger, Viewport (300 x 400)/Content with its items.
    static GameObject Film<T>(int count) where T : MonoBehaviour
    {
        // A RectTransform root with ScrollRect, EventTrigger and a SnapReport to count what the
        // layer sends.
        var film = new GameObject("Scroll View", typeof(RectTransform), typeof(ScrollRect), typeof(EventTrigger), typeof(SnapReport));
        Prefabs.Node(film, "Viewport").GetComponent<RectTransform>().sizeDelta = new Vector2(300f, 400f);
        for (int i = 0; i < count; i++) Prefabs.Node(film, "Viewport/Content/Item" + i, typeof(Image));
        // The layer is added after its items exist under Viewport/Content.
        film.AddComponent<T>();
        return film;
    }

    static GameObject[] Items(GameObject film)
    {
        Transform content = film.transform.Find("Viewport").Find("Content");
        // Items in child order, the order the film layers are compared against.
        return Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).gameObject).ToArray();
    }

    // A touch that drags the content by dx, as the ScrollRect moves it, with the calls the film's EventTrigger makes.
    static void Drag(GameObject film, float dx)
    {
        // Moves the content by dx and shifts the normalized position to match. Over an 800 content
        // and a 300 viewport, dx −230 adds 230 / 500 = 0.46, so a leftward drag moves the position
        // on.
        RectTransform view = film.transform.Find("Viewport").GetComponent<RectTransform>();
        RectTransform content = view.transform.Find("Content").GetComponent<RectTransform>();
        var scroll = film.GetComponent<ScrollRect>();
        film.SendMessage("OnTouchBegan");
        content.anchoredPosition += new Vector2(dx, 0f);
        scroll.horizontalNormalizedPosition -= dx / (content.rect.width - view.rect.width);
        film.SendMessage("OnTouchMoved");
        film.SendMessage("OnTouchEnded");
    }

    static GameObject Child(GameObject parent, string name, params System.Type[] components)
    {
        var go = new GameObject(name, components);
        // Passing false keeps the child's local transform as made, not its world placement.
        go.transform.SetParent(parent.transform, false);
        return go;
    }

    static GameObject MainCamera()
    {
        var camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraTarget));
        // The tag lets the code that looks up the main camera find this one.
        camera.tag = "MainCamera";
        return camera;
    }

    // A level under way: the camera, the lifebar prefab, the game started.
    static void InGame()
    {
        MainCamera();
        Prefabs.RegisterLifebar();
        // GameStarted is set last, after the camera and the lifebar prefab are in place.
        GameManager.Instance.GameStarted = true;
    }

    static GameObject Enemy(string name, Vector3 position, int health, int shield)
    {
        // Each enemy is tagged Enemy and has a sprite, a collider, collision control and an Entity
        // with the given health and shield.
        var enemy = new GameObject(name, typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(CollisionControl2D));
        enemy.tag = "Enemy";
        enemy.transform.position = position;
        Entity entity = enemy.AddComponent<Entity>();
        entity.health = health;
        entity.shield = shield;
        entity.timeOut = -1f;
        return enemy;
    }
}
