using System.Linq;
using UnityEngine;

// The prefab objects the tests register at their Resources paths (prefabs are Unity assets, not in the source):
// built from the game's own components with just the children the code looks up.
public static class Prefabs
{
    public static void Register()
    {
        Host.RegisterAsset("UI/GAv4", new GameObject("GAv4", typeof(GoogleAnalyticsV4)));
    }

    // UI/Popup/PopupNotif, PopupConfirm: PopupConfirmHandler with Image/{Title, Text} and Dim.
    public static GameObject Popup(string name)
    {
        // The popup is returned unregistered, so callers register it under their own path and may
        // swap its handler first.
        var popup = new GameObject(name, typeof(RectTransform));
        var image = new GameObject("Image", typeof(RectTransform), typeof(UnityEngine.UI.Image));
        image.transform.SetParent(popup.transform, false);
        foreach (string text in new[] { "Title", "Text" })
            new GameObject(text, typeof(RectTransform), typeof(UnityEngine.UI.Text)).transform.SetParent(image.transform, false);
        new GameObject("Dim", typeof(RectTransform), typeof(UnityEngine.UI.Button)).transform.SetParent(popup.transform, false);
        popup.AddComponent<PopupConfirmHandler>();
        return popup;
    }

    // UI/Dialog/Dialog: DialogBoxHandler (a button) with Dim and Box/{Avatar, Text, Arrow}.
    public static void RegisterDialog()
    {
        var dialog = new GameObject("Dialog", typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button), typeof(GenericButton));
        new GameObject("Dim", typeof(RectTransform), typeof(UnityEngine.UI.Image)).transform.SetParent(dialog.transform, false);
        var box = new GameObject("Box", typeof(RectTransform), typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button));
        box.transform.SetParent(dialog.transform, false);
        new GameObject("Avatar", typeof(RectTransform), typeof(UnityEngine.UI.Image)).transform.SetParent(box.transform, false);
        new GameObject("Text", typeof(RectTransform), typeof(UnityEngine.UI.Text)).transform.SetParent(box.transform, false);
        new GameObject("Arrow", typeof(RectTransform)).transform.SetParent(box.transform, false);
        dialog.AddComponent<DialogBoxHandler>();
        Host.RegisterAsset("UI/Dialog/Dialog", dialog);
    }

    // Particles/GalakZ/StarPop: a particle burst that removes itself.
    public static void RegisterStarPop()
    {
        Host.RegisterAsset("Particles/GalakZ/StarPop", new GameObject("StarPop", typeof(ParticleSystem), typeof(ParticleAutoDestroy)));
    }

    // A UI node at a path under parent ("A/B/C"), made of RectTransforms as needed, with the components on its last part.
    public static GameObject Node(GameObject parent, string path, params System.Type[] components)
    {
        // Existing parts are reused, so calls with a shared prefix build one tree. Components are
        // added on every call, so calling again with components on the same node adds them twice.
        Transform t = parent.transform;
        foreach (string part in path.Split('/'))
        {
            Transform child = t.Find(part);
            // SetParent with false keeps the new child's local position instead of its world
            // position.
            if (child == null) (child = new GameObject(part, typeof(RectTransform)).transform).SetParent(t, false);
            t = child;
        }
        foreach (System.Type c in components) t.gameObject.AddComponent(c);
        return t.gameObject;
    }

    // UI/Popup/PopupShop: PopupShopHandler with Image/{Coins, Scroll View/Viewport/Content (ListPositionCtrl) with
    // ShopSlot1-6/{Text, Button/Text}} and Spinner (hidden). The handler is added once registered: its Awake runs on the copy.
    public static void RegisterPopupShop()
    {
        var shop = new GameObject("PopupShop", typeof(RectTransform));
        Node(shop, "Image/Coins", typeof(UnityEngine.UI.Text));
        Node(shop, "Spinner").SetActive(false);
        for (int i = 1; i <= 6; i++)
        {
            Node(shop, "Image/Scroll View/Viewport/Content/ShopSlot" + i + "/Text", typeof(UnityEngine.UI.Text));
            Node(shop, "Image/Scroll View/Viewport/Content/ShopSlot" + i + "/Button", typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button), typeof(GenericButton));
            Node(shop, "Image/Scroll View/Viewport/Content/ShopSlot" + i + "/Button/Text", typeof(UnityEngine.UI.Text));
        }
        // Content gets ListPositionCtrl once, after its slots exist; inside the loop, Node would
        // add it six times.
        Node(shop, "Image/Scroll View/Viewport/Content", typeof(ListPositionCtrl));
        Host.RegisterAsset("UI/Popup/PopupShop", shop);
        shop.AddComponent<PopupShopHandler>();
    }

    // UI/Popup/PopupRate: PopupRateHandler (added once registered: its Awake may destroy the copy) with Image/{Title, Text} and Dim.
    public static void RegisterPopupRate()
    {
        GameObject popup = Popup("PopupRate");
        // Removed at once, before registering, so the template carries only PopupRateHandler;
        // Destroy would wait until the end of the frame.
        Object.DestroyImmediate(popup.GetComponent<PopupConfirmHandler>());
        Host.RegisterAsset("UI/Popup/PopupRate", popup);
        popup.AddComponent<PopupRateHandler>();
    }

    // Sprites/Lifebar/Lifebar: LifebarScript (added once registered: its Awake runs on the copy) with Dim, Ammo,
    // Anchor_H/HP, Anchor_S/Shield, and the TextMeshes HP and SH, each with an Icon.
    public static void RegisterLifebar()
    {
        var bar = new GameObject("Lifebar");
        GameObject Child(GameObject parent, string name, params System.Type[] c) { var g = new GameObject(name, c); g.transform.SetParent(parent.transform, false); return g; }
        Child(bar, "Dim", typeof(SpriteRenderer));
        Child(bar, "Ammo");
        Child(Child(bar, "Anchor_H"), "HP", typeof(SpriteRenderer));
        Child(Child(bar, "Anchor_S"), "Shield", typeof(SpriteRenderer));
        Child(Child(bar, "HP", typeof(TextMesh), typeof(MeshRenderer)), "Icon", typeof(SpriteRenderer));
        Child(Child(bar, "SH", typeof(TextMesh), typeof(MeshRenderer)), "Icon", typeof(SpriteRenderer));
        Host.RegisterAsset("Sprites/Lifebar/Lifebar", bar);
        bar.AddComponent<LifebarScript>();
    }

    // UI/NotifIcon: a red-dot image.
    public static void RegisterNotifIcon()
    {
        Host.RegisterAsset("UI/NotifIcon", new GameObject("NotifIcon", typeof(RectTransform), typeof(UnityEngine.UI.Image)));
    }

    // Bullet (layer Bullets): SpriteRenderer, Animator (off), BoxCollider2D, CollisionControl2D (no collision mask) and
    // Bullet (added once registered: its Awake finds the children on the copy), with Glow, Smoke and Trail; and what every
    // ShootBase loads beside it: the Lifebar (its cooldown bar) and Ammo pip, the Reticle (ReticleAnimations with four arms
    // and their Glow), the impacts Particles/AlienImpact (with Sparks) and Particles/GalakZ/EnemyBulletExp.
    public static void RegisterBullet()
    {
        RegisterLifebar();
        GameObject Child(GameObject parent, string name, params System.Type[] c) { var g = new GameObject(name, c); g.transform.SetParent(parent.transform, false); return g; }
        var bullet = new GameObject("Bullet", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D));
        bullet.layer = LayerMask.NameToLayer("Bullets");
        // The Animator is kept on the bullet but switched off.
        bullet.GetComponent<Animator>().enabled = false;
        bullet.GetComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
        Child(bullet, "Glow", typeof(SpriteRenderer));
        Child(bullet, "Smoke", typeof(ParticleSystem));
        Child(bullet, "Trail", typeof(ParticleSystem));
        Host.RegisterAsset("Bullet", bullet);
        bullet.AddComponent<CollisionControl2D>();
        bullet.AddComponent<Bullet>();
        Host.RegisterAsset("Sprites/Lifebar/Ammo", new GameObject("Ammo", typeof(SpriteRenderer)));
        var reticle = new GameObject("Reticle");
        foreach (string arm in new[] { "Left", "Down", "Right", "Up" })
            Child(Child(reticle, arm, typeof(SpriteRenderer)), "Glow", typeof(SpriteRenderer));
        Host.RegisterAsset("Sprites/Reticle/Reticle", reticle);
        reticle.AddComponent<ReticleAnimations>();
        var impact = new GameObject("AlienImpact", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
        Child(impact, "Sparks", typeof(ParticleSystem), typeof(ParticleSystemRenderer));
        Host.RegisterAsset("Particles/AlienImpact", impact);
        Host.RegisterAsset("Particles/GalakZ/EnemyBulletExp", new GameObject("EnemyBulletExp", typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
    }

    // What Entity spawns on a death: Particles/disintegrate/Disintegrate (DisintegrateAnim), Coins (PickUpCoin) and PowerUp
    // (PickupPowerup with its Icon), both moved by CollisionControl2D (added once registered), and UI/InGame/FloatingText.
    public static void RegisterDrops()
    {
        Host.RegisterAsset("Particles/disintegrate/Disintegrate", new GameObject("Disintegrate", typeof(SpriteRenderer), typeof(DisintegrateAnim)));
        var coin = new GameObject("Coins", typeof(SpriteRenderer), typeof(BoxCollider2D));
        Host.RegisterAsset("Coins", coin);
        coin.AddComponent<CollisionControl2D>();
        coin.AddComponent<PickUpCoin>();
        var power = new GameObject("PowerUp", typeof(SpriteRenderer), typeof(BoxCollider2D));
        new GameObject("Icon", typeof(SpriteRenderer)).transform.SetParent(power.transform, false);
        Host.RegisterAsset("PowerUp", power);
        power.AddComponent<CollisionControl2D>();
        power.AddComponent<PickupPowerup>();
        Host.RegisterAsset("Particles/CoinGet", new GameObject("CoinGet", typeof(ParticleSystem)));
        Host.RegisterAsset("UI/InGame/FloatingText", new GameObject("FloatingText", typeof(TextMesh), typeof(MeshRenderer), typeof(FloatingTextScript)));
    }

    // Alien: the body GameManager.CreateAlien builds every alien on (tag Player, layer Players): a box moved by
    // CollisionControl2D over the Obstacles layer, Entity (with its Lifebar), BuffList, AnimatorBase, PreloadInterface and
    // CharControl (added once registered: their Awake runs on the copy); with the effects CharControl loads.
    public static void RegisterAlien()
    {
        RegisterLifebar();
        var alien = new GameObject("Alien", typeof(SpriteRenderer), typeof(Animator), typeof(BoxCollider2D));
        alien.tag = "Player";
        alien.layer = LayerMask.NameToLayer("Players");
        Host.RegisterAsset("Alien", alien);
        // 1 << the Obstacles layer index gives a mask holding just that layer.
        alien.AddComponent<CollisionControl2D>().CollisionMask = 1 << LayerMask.NameToLayer("Obstacles");
        Entity entity = alien.AddComponent<Entity>();
        entity.health = 30;
        entity.timeOut = -1f;
        alien.AddComponent<BuffList>();
        alien.AddComponent<AnimatorBase>();
        alien.AddComponent<PreloadInterface>();
        // Tests that need more jumps set MaxJumps on the spawned alien.
        alien.AddComponent<CharControl>().MaxJumps = 1;
        alien.GetComponent<CharControl>().ReceivePlayerInput = true;
        Host.RegisterAsset("WallJumpIndicator", new GameObject("WallJumpIndicator", typeof(SpriteRenderer)));
        Host.RegisterAsset("Jetpack", new GameObject("Jetpack", typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
        Host.RegisterAsset("Particles/GalakZ/AlienDeath", new GameObject("AlienDeath", typeof(ParticleSystem)));
        var dust = new GameObject("JumpDust", typeof(ParticleSystem));
        foreach (string child in new[] { "Direction", "SpriteBot", "SpriteDirection" })
            new GameObject(child, typeof(ParticleSystem)).transform.SetParent(dust.transform, false);
        Host.RegisterAsset("Particles/JumpDust/JumpDust", dust);
    }

    // UI/AchievementSlot (also CanvasUI's AchievementNotif): the texts, icon and bar AchievementManager.UpdatePrefab fills.
    public static GameObject AchievementSlot()
    {
        var slot = new GameObject("AchievementSlot", typeof(RectTransform));
        foreach (string name in new[] { "Name", "Description", "Icon", "Coins", "CoinsBG", "Progress", "Bar" })
        {
            // Icon, CoinsBG and Bar are Images; the other four are Texts.
            bool image = name == "Icon" || name == "CoinsBG" || name == "Bar";
            new GameObject(name, typeof(RectTransform), image ? typeof(UnityEngine.UI.Image) : typeof(UnityEngine.UI.Text)).transform.SetParent(slot.transform, false);
        }
        return slot;
    }

    // Enemies/<Name>: a unit (tag Enemy, layer Enemies) with a sprite, a box moved by CollisionControl2D over the Obstacles
    // layer, Entity, BuffList and AnimatorBase, then its AI and weapon (added once registered: their Awake runs on the copy);
    // a Scout also holds its Warning text. With what the weapons load: Particles/EnemyShoot.
    public static void RegisterEnemy(string path, int health, params System.Type[] components)
    {
        RegisterBullet();
        Host.RegisterAsset("Particles/EnemyShoot", new GameObject("EnemyShoot", typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
        // The name is the part after the last '/'. With no '/', LastIndexOf gives -1 and the whole
        // path is kept.
        var enemy = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(SpriteRenderer), typeof(BoxCollider2D));
        enemy.tag = "Enemy";
        enemy.layer = LayerMask.NameToLayer("Enemies");
        // The Warning child is added before registering so that copies carry it, but only when the
        // components include EnemyAIScoutRun.
        if (System.Array.IndexOf(components, typeof(EnemyAIScoutRun)) >= 0)
            new GameObject("Warning", typeof(TextMesh), typeof(MeshRenderer)).transform.SetParent(enemy.transform, false);
        Host.RegisterAsset(path, enemy);
        enemy.AddComponent<CollisionControl2D>().CollisionMask = 1 << LayerMask.NameToLayer("Obstacles");
        Entity entity = enemy.AddComponent<Entity>();
        entity.health = health;
        entity.timeOut = -1f;
        enemy.AddComponent<BuffList>();
        enemy.AddComponent<AnimatorBase>();
        foreach (System.Type c in components) enemy.AddComponent(c);
    }

    // What the aliens' weapons load beside the Bullet: the Atlases/Projectiles sprites and their particle prefabs
    // (a ParticleSystem with its renderer, Sparks for the impacts' restyling).
    public static void RegisterWeaponArt()
    {
        var sprites = new[] { "orb", "projectile_tank", "bomb_projectile", "razor_projectile", "projectile_tron" };
        Host.RegisterAsset("Atlases/Projectiles", new Atlas { Items = System.Array.ConvertAll(sprites, n => (Object)new Sprite(n, new Vector2(0.5f, 0.3f))) });
        foreach (string path in new[] { "Particles/LucyBlast", "Particles/LucyCharge", "Particles/LucySlam", "YellowExplosion", "EnergyBlast", "CrystalBlast", "FireBlast" })
        {
            var particle = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(ParticleSystem), typeof(ParticleSystemRenderer));
            new GameObject("Sparks", typeof(ParticleSystem), typeof(ParticleSystemRenderer)).transform.SetParent(particle.transform, false);
            Host.RegisterAsset(path, particle);
        }
    }

    // What RoomManager.Generate instantiates (RoomBehaviour's Make* steps), over the stages' tile atlases Atlases/Stage<N>Tiles:
    // RoomBackground, RoomWall / RoomDoor / Crate (boxes on Obstacles / Cover with WallProperties), RoomShadow, Destructible,
    // LightFlare, the teleport an enemy comes in by, Civilian, the traps (Traps/Spike, Blade, LaserVariable with its Beam, each hurting by ObstacleDamage), the
    // pregenerated rooms (PregenRooms/Traps/Platform1-7 and the five PregenRooms/<Boss>BossEndless, each holding a child named
    // after its prefab), the enemies and alarms (plain), the reactor, RescuedUnit, Entrance and ExitDoor (PickUpExit, Text).
    public static void RegisterLevel()
    {
        RegisterDrops();
        // This local Box hides the class's six-argument Box everywhere inside RegisterLevel.
        GameObject Box(string name, string layer, params System.Type[] c)
        {
            var g = new GameObject(name, c);
            g.layer = LayerMask.NameToLayer(layer);
            g.AddComponent<SpriteRenderer>();
            g.AddComponent<BoxCollider2D>().size = new Vector2(1f, 1f);
            return g;
        }
        // The list is 7 names, floor1-5, crate1-3, and dest_00<d><k> for d 1-4 and k 0-3
        // (dest_0010 to dest_0043), which makes 31 sprites per atlas.
        string[] art = new[] { "corner", "left", "right", "light_0001", "light_0002", "light_flare", "Spike" }
            .Concat(Enumerable.Range(1, 5).Select(i => "floor" + i)).Concat(Enumerable.Range(1, 3).Select(i => "crate" + i))
            .Concat(Enumerable.Range(1, 4).SelectMany(d => Enumerable.Range(0, 4).Select(k => "dest_00" + d + k))).ToArray();
        for (int stage = 1; stage <= 5; stage++)
            Host.RegisterAsset("Atlases/Stage" + stage + "Tiles", new Atlas { Items = art.Select(n => new Sprite(n, new Vector2(1f, 1f))).ToArray() });
        Host.RegisterAsset("RoomBackground", new GameObject("RoomBackground", typeof(SpriteRenderer)));
        Host.RegisterAsset("RoomWall", Box("RoomWall", "Obstacles", typeof(WallProperties)));
        Host.RegisterAsset("RoomDoor", Box("RoomDoor", "Obstacles", typeof(WallProperties)));
        Host.RegisterAsset("Crate", Box("Crate", "Cover", typeof(CoverPlayer)));
        Host.RegisterAsset("RoomShadow", new GameObject("RoomShadow", typeof(SpriteRenderer)));
        Host.RegisterAsset("Destructible", new GameObject("Destructible", typeof(SpriteRenderer), typeof(DestructibleLife), typeof(CameraParallax)));
        Host.RegisterAsset("LightFlare", new GameObject("LightFlare", typeof(SpriteRenderer)));
        Host.RegisterAsset("Particles/teleport/teleport_anim", new GameObject("teleport_anim", typeof(SpriteRenderer)));
        GameObject civilian = Box("Civilian", "Default", typeof(CollisionControl2D), typeof(AnimatorBase));
        Host.RegisterAsset("Civilian", civilian);
        civilian.AddComponent<PickUpCivilian>();
        GameObject spike = new GameObject("Spike", typeof(SpriteRenderer));
        // The damage sits on a Hit child, not on the Spike root.
        Box("Hit", "Traps", typeof(ObstacleDamage)).transform.SetParent(spike.transform, false);
        Host.RegisterAsset("Traps/Spike", spike);
        Host.RegisterAsset("Traps/Blade", Box("Blade", "Traps", typeof(DragonBonesSprite), typeof(ObstacleMove), typeof(ObstacleDamage)));
        GameObject laser = new GameObject("LaserVariable", typeof(DragonBonesSprite));
        Box("Beam", "Traps", typeof(ObstacleDamage)).transform.SetParent(laser.transform, false);
        Host.RegisterAsset("Traps/LaserVariable", laser);
        laser.AddComponent<ObstacleLaser>();
        GameObject Pregen(string path, Vector2 size)
        {
            var room = new GameObject(path.Substring(path.LastIndexOf('/') + 1), typeof(BoxCollider2D));
            new GameObject("Static").transform.SetParent(room.transform, false);
            new GameObject(room.name).transform.SetParent(room.transform, false);
            Host.RegisterAsset(path, room);
            RoomBehaviour rb = room.AddComponent<RoomBehaviour>();
            rb.Pregenerated = true;
            rb.Size = size;
            return room;
        }
        // Platform rooms are 20 by 8, and boss rooms are 28 by 12.
        for (int i = 1; i <= 7; i++) Pregen("PregenRooms/Traps/Platform" + i, new Vector2(20, 8));
        foreach (string boss in new[] { "Drone", "Hunter", "Mech", "Gunship", "Xeno" }) Pregen("PregenRooms/" + boss + "BossEndless", new Vector2(28, 12));
        // Every enemy and alarm gets the same plain body with 10 health and no AI or weapon. Each
        // call also registers the bullet assets again.
        foreach (string e in new[] { "Scout", "Soldier", "Tank", "Alarm", "AlarmDrone", "AlarmLaser" }) RegisterEnemy("Enemies/" + e, 10);
        RegisterEnemy("Sprites/Reactor/Reactor", 10);
        Host.RegisterAsset("RescuedUnit", Box("RescuedUnit", "Default", typeof(CollisionControl2D)));
        Host.RegisterAsset("Entrance", new GameObject("Entrance", typeof(SpriteRenderer)));
        GameObject exit = Box("ExitDoor", "Destructibles");   // where CharControl's jump looks for it
        new GameObject("Text", typeof(TextMesh), typeof(MeshRenderer)).transform.SetParent(exit.transform, false);
        Host.RegisterAsset("ExitDoor", exit);
        exit.AddComponent<PickUpExit>();
    }

    // UI/InGame/RandomMissionUI (RandomMissionUILoader): CanvasGamepad/{Controls (VirtualPadHandler), Joy}; CanvasUI
    // (GamePauseHandler, GameOverHandler) with Power List/Text; CanvasTransition (LoadingTransition, doors and LoadingFade/
    // {Dim, Text, Bar, BarBG}) with Clear and Popup/{PowerUpPopup, PausePopup, GameOverPopup/{Score, Best}/{Level, Coins},
    // PostStoryPopup, PreAchievements}. Handlers are added once registered.
    public static void RegisterRandomMissionUI()
    {
        var ui = new GameObject("RandomMissionUI");
        GameObject gamepad = Node(ui, "CanvasGamepad", typeof(Canvas));
        Node(ui, "CanvasGamepad/Joy");
        GameObject canvasUI = Node(ui, "CanvasUI", typeof(Canvas));
        // Node returns Text, so its parent is the Power List itself.
        GameObject powerList = Node(ui, "CanvasUI/Power List/Text").transform.parent.gameObject;
        GameObject transition = Node(ui, "CanvasTransition", typeof(Canvas));
        // The PausePopup paths also create PausePopup, its Image, Sound and Controls along the
        // way.
        foreach (string popup in new[] { "PowerUpPopup", "PostStoryPopup", "PreAchievements", "PausePopup/Image/Sound/Image", "PausePopup/Image/Controls/Image" })
            Node(ui, "CanvasTransition/Popup/" + popup, typeof(UnityEngine.UI.Image));
        foreach (string text in new[] { "Score/Level", "Score/Coins", "Best/Level", "Best/Coins" })
            Node(ui, "CanvasTransition/Popup/GameOverPopup/" + text, typeof(UnityEngine.UI.Text));
        foreach (string part in new[] { "Dim", "Text", "Bar", "BarBG" })
            Node(ui, "CanvasTransition/LoadingFade/" + part, typeof(UnityEngine.UI.Image));
        Node(ui, "CanvasTransition/Clear");
        Host.RegisterAsset("UI/InGame/RandomMissionUI", ui);
        Node(gamepad, "Controls", typeof(VirtualPadHandler));
        canvasUI.AddComponent<GamePauseHandler>();
        canvasUI.AddComponent<GameOverHandler>();
        powerList.AddComponent<PowerListHandler>();
        LoadingTransition doors = transition.AddComponent<LoadingTransition>();
        doors.DoorLeft = Node(transition, "DoorLeft", typeof(UnityEngine.UI.Image));
        doors.DoorRight = Node(transition, "DoorRight", typeof(UnityEngine.UI.Image));
        // LoadingFade already exists from the loop above with Images only on its children; this
        // call adds an Image on LoadingFade itself.
        doors.FadeLoad = Node(transition, "LoadingFade", typeof(UnityEngine.UI.Image));
    }

    // The party leader as the game spawns it: the starter at the checkpoint (GameManager.ContinueAlien), followed by the camera.
    public static GameObject Leader(int starter, Vector3 checkpoint)
    {
        // The checkpoint has to be set before ContinueAlien, which spawns the alien there.
        GameManager.Instance.LastCheckpoint = checkpoint;
        GameManager.Instance.SetStarter(starter);
        GameManager.Instance.ContinueAlien();
        // The spawned alien is read back from the camera's target.
        return Camera.main.GetComponent<CameraTarget>().targetObject;
    }

    // The in-game UI (UI/InGame/RandomMissionUI) in place of the scene's plain CanvasUI, with the power-up screen:
    // PowerUpScreenHandler on CanvasUI, PowerUpPopup/Selection1-3 (EventTrigger) with {Image, Text}, and RescueParticle.
    public static void PowerUpScreen()
    {
        // DestroyImmediate makes sure the later Find("CanvasUI") can only meet the in-game UI's
        // canvas; Destroy would leave the old one until the end of the frame.
        Object.DestroyImmediate(GameObject.Find("CanvasUI"));
        RegisterRandomMissionUI();
        var ui = (GameObject)Object.Instantiate(AssetManager.Instance.Load("UI/InGame/RandomMissionUI"));
        // PowerUpScreenHandler goes on the instance, not on the registered template.
        GameObject.Find("CanvasUI").AddComponent<PowerUpScreenHandler>();
        for (int i = 1; i <= 3; i++)
        {
            // The EventTrigger lets Rescue fire PointerClick on a selection.
            Node(ui, "CanvasTransition/Popup/PowerUpPopup/Selection" + i, typeof(UnityEngine.EventSystems.EventTrigger));
            Node(ui, "CanvasTransition/Popup/PowerUpPopup/Selection" + i + "/Image", typeof(UnityEngine.UI.Image));
            Node(ui, "CanvasTransition/Popup/PowerUpPopup/Selection" + i + "/Text", typeof(UnityEngine.UI.Text));
        }
        Host.RegisterAsset("RescueParticle", new GameObject("RescueParticle", typeof(ParticleSystem), typeof(ParticleSystemRenderer)));
    }

    // The Selection (1-3) of the power-up screen whose text starts with one of the keys' texts, or 0.
    public static int Choice(Transform popup, params string[] keys)
    {
        // FindIndex gives -1 when no text matches, so the result is 0, and a match at index i
        // gives Selection i + 1. Each key is turned into its localized text before the StartsWith
        // test.
        return 1 + System.Array.FindIndex(Enumerable.Range(1, 3).Select(i => popup.Find("Selection" + i).Find("Text").GetComponent<UnityEngine.UI.Text>().text).ToArray(),
            t => keys.Any(k => t.StartsWith(LocalizableText.getLocalTextAt(k))));
    }

    // UI/Popup/PopupContinue: PopupContinueHandler and AppAds (added once registered) with Image/Ads (the video button)
    // and UICoins/{Coins, BuyCoins}.
    public static void RegisterPopupContinue()
    {
        var popup = new GameObject("PopupContinue", typeof(RectTransform));
        Node(popup, "Image/Ads", typeof(UnityEngine.UI.Image), typeof(UnityEngine.UI.Button), typeof(GenericButton));
        Node(popup, "UICoins/Coins", typeof(UnityEngine.UI.Text));
        Node(popup, "UICoins/BuyCoins", typeof(UnityEngine.UI.Button));
        Host.RegisterAsset("UI/Popup/PopupContinue", popup);
        popup.AddComponent<AppAds>();
        popup.AddComponent<PopupContinueHandler>();
    }

    // A box collider on a layer: a room, a floor, a wall.
    public static GameObject Box(string name, string layer, float x, float y, float w, float h)
    {
        // The position is the box's centre: Box("Floor", ..., 0, -0.5, 20, 1) spans y -1 to 0.
        var box = new GameObject(name, typeof(BoxCollider2D));
        box.layer = LayerMask.NameToLayer(layer);
        box.transform.position = new Vector3(x, y, 0f);
        box.GetComponent<BoxCollider2D>().size = new Vector2(w, h);
        return box;
    }

    // The gameplay scene's standing objects: Main Camera (CameraTarget), AudioManager, GameStage, CanvasUI with its Power List
    // and the list's icon prefab (inactive: {Icon, Ammo/Text}).
    public static GameObject PlayScene()
    {
        GameManager.Instance.GameStarted = true;
        // The MainCamera tag lets Camera.main, which Leader reads, find this camera.
        new GameObject("Main Camera", typeof(Camera), typeof(CameraTarget)).tag = "MainCamera";
        new GameObject("AudioManager", typeof(AudioManager));
        new GameObject("GameStage");
        var canvas = new GameObject("CanvasUI");
        GameObject powerList = Node(canvas, "Power List", typeof(PowerListHandler));
        Node(powerList, "Text");
        var icon = new GameObject("PowerIcon", typeof(RectTransform));
        Node(icon, "Icon", typeof(UnityEngine.UI.Image));
        Node(icon, "Ammo/Text", typeof(UnityEngine.UI.Text));
        // The icon prefab is kept inactive and handed to the list as its Prefab.
        icon.SetActive(false);
        powerList.GetComponent<PowerListHandler>().Prefab = icon;
        return canvas;
    }
}
