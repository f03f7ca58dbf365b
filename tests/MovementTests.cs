using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;
using static Prefabs;

/// <summary>
/// Positions asserted in these tests follow from Room's boxes. A standing alien's centre is at y
/// 0.5, which is the floor top 0 plus half its height. It stops at x ±7.5, half a unit inside the
/// wall faces at ±8, and a 0.5 body stops at ±7.75.
/// </summary>
public class MovementTests : GameTest
{
    // The run's scene: camera, stage, HUD power list, audio and a room (Rooms layer, y -1 to 21) with a floor (top y = 0) and walls
    // (inner faces x = ±8) on the Obstacles layer; the starter alien spawned by the game at the checkpoint (0, 2).
    // Aliens 6-11 carry no weapon script (their CharData lists no components): movement is tested on them.
    // With rescues: the in-game UI with its power-up screen, the weapons' art, and aliens 1 and 2 unlocked (0 is from the start).
    static GameObject Room(bool rescues = false)
    {
        Prefabs.Register();
        // The alien's prefabs must be registered before Leader spawns the starter from them.
        Prefabs.RegisterAlien();
        PlayScene();
        if (rescues)
        {
            // PowerUpScreen replaces the CanvasUI that PlayScene made, so it has to come after
            // PlayScene.
            Prefabs.PowerUpScreen();
            Prefabs.RegisterBullet();
            Prefabs.RegisterWeaponArt();
            SaveManager.Instance.SetUnitUnlocked(1, true);
            SaveManager.Instance.SetUnitUnlocked(2, true);
        }
        // The floor is 1 thick and centred at -0.5, so its top is 0. The walls are 1 wide at ±8.5
        // and 12 high, so they rise from y -1 to 11.
        Box("Room", "Rooms", 0f, 10f, 20f, 22f);
        Box("Floor", "Obstacles", 0f, -0.5f, 20f, 1f);
        Box("WallLeft", "Obstacles", -8.5f, 5f, 1f, 12f);
        Box("WallRight", "Obstacles", 8.5f, 5f, 1f, 12f);
        // The spawn point is 2 above the floor, so tests let the alien fall for a second before
        // asserting.
        return Leader(6, new Vector3(0f, 2f, 0f));
    }

    // CanvasGamepad/Controls (the in-game UI's, if there): VirtualPadHandler with the Left and Right buttons (EventTriggers).
    static VirtualPadHandler Pad()
    {
        // This reuses the in-game UI's CanvasGamepad and Controls when Room(rescues: true) made
        // them; Node only creates the parts that are missing.
        GameObject controls = Node(GameObject.Find("CanvasGamepad") ?? new GameObject("CanvasGamepad"), "Controls");
        // Node adds an EventTrigger on every call, so Pad is called once per test.
        foreach (string side in new[] { "Left", "Right" }) Node(controls, side, typeof(EventTrigger));
        return controls.GetComponent<VirtualPadHandler>() ?? controls.AddComponent<VirtualPadHandler>();
    }

    static CollisionControl2D Body(GameObject alien) { return alien.GetComponent<CollisionControl2D>(); }

    /// <summary>
    /// The key is released without running another frame, so the press lasts exactly one frame and
    /// the release is seen on the next frame the test runs.
    /// </summary>
    static void Press(string key)
    {
        Host.SetKey(key, true);
        Host.RunFrame();
        Host.SetKey(key, false);
    }

    // A loose body (a drop, a coin) moved by CollisionControl2D alone.
    static GameObject Body(string name, float x, float y)
    {
        GameObject body = Box(name, "Default", x, y, 0.5f, 0.5f);
        // The mask is one bit per layer, and it holds only Obstacles, the layer of the floor and
        // walls.
        body.AddComponent<CollisionControl2D>().CollisionMask = 1 << LayerMask.NameToLayer("Obstacles");
        body.GetComponent<CollisionControl2D>().setUseGravity(true);
        return body;
    }

    // A rescue chosen on the power-up screen, opened for the leader until it offers one.
    static GameObject Rescue(GameObject leader)
    {
        // The popup is looked up once, because the same popup is reopened on every pass.
        Transform popup = GameObject.Find("CanvasTransition").transform.Find("Popup").Find("PowerUpPopup");
        int pick = 0;
        // The screen is reopened until one of its three selections is a rescue. Choice returns 0
        // when none is, and the loop has no bound.
        while (pick == 0)
        {
            GameObject.Find("CanvasUI").GetComponent<PowerUpScreenHandler>().ShowPopUp(leader);
            pick = Choice(popup, "power_rescue");
        }
        popup.Find("Selection" + pick).GetComponent<EventTrigger>().Fire(EventTriggerType.PointerClick);
        Host.RunSeconds(0.5f);
        // The rescue is read as the last entry of the leader's CloneList, so a second call returns
        // the second rescue.
        return leader.GetComponent<CharControl>().CloneList[^1];
    }

    [Theory]
    [InlineData("d", 7.5f)]
    [InlineData("left", -7.5f)]
    public void GravityStandsTheAlienOnTheFloorAndKeysWalkItToAWall(string key, float stopX)
    {
        GameObject alien = Room();
        Pad();
        // One second lets the starter fall from y 2 and settle on the floor.
        Host.RunSeconds(1f);
        Assert.Equal(0.5f, alien.transform.position.y, 2);
        Assert.Equal(0f, alien.transform.position.x, 2);

        Host.SetKey(key, true);
        Host.RunSeconds(2f);
        // Two seconds at the walk speed of 8 covers more than the 7.5 to the wall, so the alien
        // ends pressed against it.
        Assert.Equal(stopX, alien.transform.position.x, 2);
        Assert.Equal(0.5f, alien.transform.position.y, 2);

        Host.SetKey(key, false);
        Host.RunSeconds(0.5f);
        Assert.Equal(0f, alien.GetComponent<CollisionControl2D>().GetVelocity().x, 1);
    }

    // Mouse: left button drag on the screen; touch: a finger on the left 66 %. Both move the joystick knob (clamped to 40).
    [Theory]
    [InlineData(false)]
    [InlineData(true)]
    public void DragWalksTheAlienAndMovesTheJoystickKnob(bool touch)
    {
        GameObject alien = Room();
        var joy = new GameObject("Joy", typeof(RectTransform));
        ((RectTransform)joy.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
        foreach (string knob in new[] { "Start", "End" })
            new GameObject(knob, typeof(RectTransform)).transform.SetParent(joy.transform, false);
        joy.AddComponent<JoyPadTracking>();
        Host.RunSeconds(1f);

        void Finger(TouchPhase phase, float x)
        {
            // For the mouse, the button is held through Began and Moved and released on Ended.
            if (touch) Host.SetTouches(new Touch { fingerId = 0, phase = phase, position = new Vector2(x, 300f) });
            else { Host.SetMousePosition(new Vector3(x, 300f, 0f)); Host.SetMouseButton(0, phase != TouchPhase.Ended); }
        }
        Finger(TouchPhase.Began, 400f);
        Host.RunFrame();
        // This is a 200 px drag to the right. The End knob is clamped to 40 from the press point,
        // so it sits at (440, 300) while the alien walks at 8.
        Finger(TouchPhase.Moved, 600f);
        Host.RunSeconds(0.5f);
        Assert.Equal(8f, Body(alien).GetVelocity().x, 1);
        Assert.True(alien.transform.position.x > 3f);
        Assert.Equal(new Vector2(440f, 300f), ((RectTransform)joy.transform.Find("End")).anchoredPosition);

        Finger(TouchPhase.Ended, 600f);
        Host.RunFrame();
        // Setting no touches clears the ended finger so it is not read again.
        Host.SetTouches();
        Host.RunSeconds(0.5f);
        Assert.Equal(0f, Body(alien).GetVelocity().x, 1);
        // On release, End returns to the press point (400, 300).
        Assert.Equal(new Vector2(400f, 300f), ((RectTransform)joy.transform.Find("End")).anchoredPosition);
    }

    // The on-screen pad: DoRight walks; sliding onto Left (PointerEnter) turns; StopMove stops; DoJump jumps.
    [Fact]
    public void OnScreenPadWalksTurnsStopsAndJumps()
    {
        GameObject alien = Room();
        VirtualPadHandler pad = Pad();
        Host.RunSeconds(1f);

        pad.DoRight();
        Host.RunSeconds(0.3f);
        Assert.Equal(8f, Body(alien).GetVelocity().x, 1);
        // PointerEnter on Left while walking right turns the walk to -8 with no stop in between.
        pad.transform.Find("Left").GetComponent<EventTrigger>().Fire(EventTriggerType.PointerEnter);
        Host.RunSeconds(0.3f);
        Assert.Equal(-8f, Body(alien).GetVelocity().x, 1);
        pad.StopMove();
        Host.RunSeconds(0.5f);
        Assert.Equal(0f, Body(alien).GetVelocity().x, 1);

        pad.DoJump();
        Host.RunSeconds(0.3f);
        Assert.True(alien.transform.position.y > 3f);
    }

    // calculateGravity: g = -2h/t^2, v = |g|t (h 7, t 0.5); a jump starts at 0.8 v, a double jump at 0.8 v (1 - 0.55 jumps/MaxJumps),
    // and no more than MaxJumps; landing resets the count.
    [Theory]
    [InlineData(1, 1, 4.48f)]
    [InlineData(2, 2, 16.24f)]
    public void JumpsUpToMaxJumpsAndLandingResetsThem(int maxJumps, int jumps, float secondVelocity)
    {
        GameObject alien = Room();
        CharControl control = alien.GetComponent<CharControl>();
        // MaxJumps is set on the spawned alien; the prefab's 1 stays the default.
        control.MaxJumps = maxJumps;
        Host.RunSeconds(1f);
        // -2 · 7 / 0.5² = -56, and 56 · 0.5 = 28.
        Assert.Equal(-56f, Body(alien).gravity, 3);
        Assert.Equal(28f, Body(alien).jumpVelocity, 3);

        Press("space");
        // The first jump starts at 0.8 · 28 = 22.4.
        Assert.Equal(22.4f, Body(alien).GetVelocity().y, 1);
        Host.RunSeconds(0.3f);
        Press("space");
        // With MaxJumps 2, the second jump starts at 22.4 · (1 - 0.55 · 1/2) = 16.24. With
        // MaxJumps 1 no jump is taken, and 4.48 is the first jump's 22.4 less 56 over 0.32 s: 22.4
        // - 17.92.
        Assert.Equal(secondVelocity, Body(alien).GetVelocity().y, 1);
        // CurrentJumps stays 1 when the second press is refused.
        Assert.Equal(jumps, control.CurrentJumps);

        // Two seconds is enough to fall back to the floor, and landing resets the count.
        Host.RunSeconds(2f);
        Assert.Equal(0, control.CurrentJumps);
        Assert.Equal(0.5f, alien.transform.position.y, 2);
    }

    // In the air against a wall the indicator shows; pressing toward the wall sticks (slides at -2); a jump off the wall is
    // a full jump away from it, though MaxJumps is spent.
    [Fact]
    public void WallStickSlidesAndWallJumpLeapsAway()
    {
        GameObject alien = Room();
        Pad();
        Host.SetKey("d", true);
        // At 8 a second, 1.5 s (12 units) is more than the 7.5 to the right wall.
        Host.RunSeconds(1.5f);
        Press("space");
        // 0.8 s after the jump the alien is still in the air beside the wall, with "d" still held
        // toward it.
        Host.RunSeconds(0.8f);

        CharControl control = alien.GetComponent<CharControl>();
        Assert.True(alien.transform.Find("WallJumpIndicator(Clone)").gameObject.activeSelf);
        Assert.True(control.WallStick);
        Assert.Equal(-2f, Body(alien).GetVelocity().y, 2);
        Assert.Equal(7.5f, alien.transform.position.x, 2);

        Host.SetKey("space", true);
        Host.RunFrame();
        // A wall jump starts at the full 22.4 even though the single jump allowed by MaxJumps 1 is
        // spent, and it pushes away from the wall (negative x).
        Assert.Equal(22.4f, Body(alien).GetVelocity().y, 1);
        Assert.True(Body(alien).GetVelocity().x < 0f);
        Host.SetKey("d", false);
        // Both keys are released so the drift that follows is the wall jump's alone.
        Host.SetKey("space", false);
        Host.RunSeconds(0.3f);
        Assert.True(alien.transform.position.x < 7.5f);
    }

    // Holding jump glides on the jetpack (35/s up, a trail after 0.1 s); letting go detaches the trail, which goes after 1 s.
    [Fact]
    public void HoldingJumpGlidesOnTheJetpack()
    {
        GameObject alien = Room();
        Host.RunSeconds(1f);
        Host.SetKey("space", true);
        float top = 0f;
        for (int i = 0; i < 60; i++) { Host.RunFrame(); top = Mathf.Max(top, alien.transform.position.y); }
        Transform trail = alien.transform.Find("PlayerJetTrail");
        Assert.NotNull(trail);
        // A plain jump peaks 22.4² / (2 · 56) = 4.48 above the standing 0.5, so a top above 8
        // takes the jetpack.
        Assert.True(top > 8f);

        Host.SetKey("space", false);
        Host.RunFrame();
        // Letting go detaches the trail from the alien and stops its emission.
        Assert.Null(trail.parent);
        Assert.False(trail.GetComponent<ParticleSystem>().emission.enabled);
        Host.RunSeconds(1.1f);
        // Unity's == reports a destroyed object as null; Assert.Null would only see the C#
        // reference, which is still set.
        Assert.True(trail == null);
    }

    // Knockback (as ShootBase.DoKnockback gives it) overrides the walk until it runs out or a wall stops it; SetCanMove(false)
    // brings the walk to a stop.
    [Fact]
    public void KnockbackAndSetCanMoveOverrideTheWalk()
    {
        GameObject alien = Room();
        Pad();
        Host.RunSeconds(1f);
        Host.SetKey("a", true);
        // The alien is walking left at -8 when the knockback comes.
        Host.RunSeconds(0.3f);

        alien.GetComponent<CharControl>().AddKnockback(5f);
        Body(alien).setVelocityY(4f);
        Body(alien).setVelocityX(20f);
        Host.RunSeconds(0.2f);
        // While the knockback lasts, the held walk does not replace the x velocity of 20 that was
        // set.
        Assert.Equal(20f, Body(alien).GetVelocity().x, 1);
        Host.RunSeconds(1f);
        // Afterwards the held "a" walks again at -8, and x below 6 shows the alien has come back
        // left.
        Assert.Equal(-8f, Body(alien).GetVelocity().x, 1);
        Assert.True(alien.transform.position.x < 6f);

        alien.GetComponent<CharControl>().SetCanMove(false);
        // One second lets the walk come to a stop; the next half second checks that the alien
        // stays put.
        Host.RunSeconds(1f);
        float x = alien.transform.position.x;
        Host.RunSeconds(0.5f);
        Assert.Equal(x, alien.transform.position.x, 2);
        Assert.Equal(0f, Body(alien).GetVelocity().x, 1);
    }

    // A MovingPlatform (ObstacleMove) at x that goes dx along after 1 s, in 1 s, and rests there 5 s.
    static GameObject Lift(float x, float dx)
    {
        // The lift is 3 wide and 0.5 high, centred at y 0.25, so it rests on the floor with its
        // top at 0.5.
        GameObject lift = Box("Lift", "Obstacles", x, 0.25f, 3f, 0.5f);
        lift.tag = "MovingPlatform";
        lift.transform.SetParent(new GameObject("Platforms").transform);
        ObstacleMove move = lift.AddComponent<ObstacleMove>();
        // EndPoint is an offset from the start: Lift(-3, -3) ends at x -6 and Lift(0, 4) ends at x
        // 4.
        move.EndPoint = new Vector3(dx, 0f, 0f);
        move.Delay = 1f;
        move.Period = 1f;
        move.RestTime = 5f;
        return lift;
    }

    // A MovingPlatform (ObstacleMove) under the alien carries it along.
    [Fact]
    public void MovingPlatformCarriesTheAlienStandingOnIt()
    {
        GameObject alien = Room();
        GameObject lift = Lift(0f, 4f);
        Host.RunSeconds(1f);
        // Standing on the lift's top (0.5), the alien's centre is at 1.
        Assert.Equal(1f, alien.transform.position.y, 2);

        // By 2.5 s the lift has waited 1 s and moved for 1 s, and it rests at its end point for 5
        // s.
        Host.RunSeconds(1.5f);
        Assert.Equal(4f, lift.transform.position.x, 2);
        Assert.Equal(4f, alien.transform.position.x, 1);
        Assert.Equal(1f, alien.transform.position.y, 1);
    }

    // ... and a body whose mask holds its own layer: a crate on the Obstacles layer.
    [Fact]
    public void MovingPlatformCarriesACrateOnTheObstaclesLayer()
    {
        Room();
        GameObject lift = Lift(-3f, -3f);
        GameObject crate = Body("Crate", -3f, 1f);
        crate.layer = LayerMask.NameToLayer("Obstacles");
        Host.RunSeconds(2.5f);
        Assert.Equal(-6f, lift.transform.position.x, 2);
        Assert.Equal(-6f, crate.transform.position.x, 1);
        // The crate is 0.5 high, so it rests 0.25 above the lift's top: 0.25 + 0.5 = 0.75.
        Assert.Equal(lift.transform.position.y + 0.5f, crate.transform.position.y, 2);
    }

    /// <summary>
    /// This receives the CCWallJump message by its method name, so renaming the method stops the
    /// count.
    /// </summary>
    class WallProbe : MonoBehaviour
    {
        public int WallJumps;
        void CCWallJump() { WallJumps++; }
    }

    // CCWallJump goes to a body that meets a wall in the air, not to one pushing into it on the floor.
    [Fact]
    public void WallJumpMessageOnlyInTheAir()
    {
        Room();
        GameObject ball = Body("Ball", 6f, 0.25f);
        WallProbe probe = ball.AddComponent<WallProbe>();
        ball.GetComponent<CollisionControl2D>().setVelocityX(10f);
        Host.RunSeconds(0.5f);
        // Starting on the floor at x 6 (a 0.5 body rests at y 0.25), the ball stops at 8 - 0.25 =
        // 7.75 against the wall, and no message is sent.
        Assert.Equal(7.75f, ball.transform.position.x, 2);
        Assert.Equal(0, probe.WallJumps);

        // Moved up to y 5 at the same x, the ball falls along the wall in the air.
        ball.transform.position = new Vector3(7.75f, 5f, 0f);
        Host.RunSeconds(0.2f);
        Assert.True(probe.WallJumps > 0);
    }

    // A body with bounce 0.5 comes off a wall at half its speed; one that does not update off camera sleeps more than
    // 30 units away, and falls once the camera comes to it.
    [Fact]
    public void BodiesBounceOffWallsAndSleepFarFromTheCamera()
    {
        Room();
        GameObject ball = Body("Ball", 6f, 0.25f);
        ball.GetComponent<CollisionControl2D>().bounce = 0.5f;
        ball.GetComponent<CollisionControl2D>().setVelocityX(10f);
        // At x 50, this body is more than 30 units from the camera over the room.
        GameObject far = Body("Far", 50f, 5f);
        far.GetComponent<CollisionControl2D>().UpdateOffCamera = false;
        Host.RunSeconds(0.5f);
        // Bounce 0.5 turns 10 into -5 off the wall.
        Assert.Equal(-5f, ball.GetComponent<CollisionControl2D>().GetVelocity().x, 2);
        // With gravity on, y still exactly 5 after half a second shows the body was not updated.
        Assert.Equal(5f, far.transform.position.y, 3);
        Assert.True(far.GetComponent<Rigidbody2D>().IsSleeping());

        // Pointing the camera at the far body brings it into range.
        GameObject.Find("Main Camera").GetComponent<CameraTarget>().targetObject = far;
        Host.RunSeconds(2f);
        Assert.False(far.GetComponent<Rigidbody2D>().IsSleeping());
        Assert.True(far.transform.position.y < 5f);
    }

    [Fact]
    public void RescuedAliensFollowTheLeaderAndRepeatItsJumps()
    {
        GameObject leader = Room(rescues: true);
        Pad();
        Host.RunSeconds(1f);
        // Each Rescue reopens the screen until a rescue is offered; the two rescues get
        // CloneNumbers 1 and 2 in order.
        GameObject first = Rescue(leader), second = Rescue(leader);
        Assert.Equal(new[] { 1, 2 }, new[] { first.GetComponent<CharControl>().CloneNumber, second.GetComponent<CharControl>().CloneNumber });
        Assert.Equal(leader, second.GetComponent<CharControl>().CloneParent);
        Assert.Equal(-2, second.GetComponent<SpriteRenderer>().sortingOrder);

        Host.SetKey("d", true);
        Host.RunSeconds(2f);
        Host.SetKey("d", false);
        // The leader is pressed against the right wall, with the followers within 2.5 units behind
        // it.
        Assert.Equal(7.5f, leader.transform.position.x, 2);
        Assert.InRange(first.transform.position.x, 5f, 7.5f);
        Assert.InRange(second.transform.position.x, 5f, 7.5f);

        Press("space");
        Host.RunSeconds(0.3f);
        // The followers jump too, although only the leader received the press.
        Assert.True(first.transform.position.y > 2f);
        Assert.True(second.transform.position.y > 2f);
    }

    // Switching makes the next alien (up) or the last one (down) the leader; the old leader joins the chain behind it, and
    // the camera and the power list follow the new leader. The same press does not swap again at once; a held key swaps once.
    [Theory]
    [InlineData("mouse button 2", 1)]
    [InlineData("swipe down", 1)]
    [InlineData("swipe up", 0)]
    [InlineData("pad switch up", 0)]
    [InlineData("key s", 1)]
    [InlineData("key s held", 1)]
    public void SwitchingHandsTheLeadAlongTheChain(string input, int newLeader)
    {
        bool buttons = input.StartsWith("pad") || input.StartsWith("key");
        SaveManager.Instance.SetGamepad(buttons ? 1 : 0);   // else the joystick: touch and mouse drive the leader
        GameObject leader = Room(rescues: true);
        VirtualPadHandler pad = buttons ? Pad() : null;
        Host.RunSeconds(1f);
        GameObject[] rescued = { Rescue(leader), Rescue(leader) };
        Host.RunSeconds(0.5f);

        if (input == "mouse button 2") { Host.SetMouseButton(2, true); Host.RunFrame(); Host.SetMouseButton(2, false); }
        else if (input == "pad switch up") pad.DoSwitchUp();
        else if (input.StartsWith("key s")) { Host.SetKey("s", true); Host.RunFrames(input == "key s" ? 3 : 30); Host.SetKey("s", false); }
        else
        {
            // A swipe puts a finger down at (400, 300) and lifts it 100 px higher or lower 0.1 s
            // later. Screen y grows upward, so 200 is down.
            Host.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Began, position = new Vector2(400f, 300f) });
            Host.RunFrame();
            Host.SetTouches(new Touch { fingerId = 0, phase = TouchPhase.Ended, position = new Vector2(400f, input == "swipe up" ? 400f : 200f), deltaTime = 0.1f });
            Host.RunFrame();
            Host.SetTouches();
        }
        Host.RunFrame();

        // Down, mouse button 2 and S pick the last rescue (index 1); up picks the next one (index
        // 0).
        GameObject lead = rescued[newLeader], other = rescued[1 - newLeader];
        CharControl control = lead.GetComponent<CharControl>();
        // CloneNumber -1 marks the leader. Its chain holds the other rescue and the old leader.
        Assert.Equal(-1, control.CloneNumber);
        Assert.True(control.ReceivePlayerInput);
        Assert.Null(control.CloneParent);
        Assert.Equal(2, control.CloneList.Count);
        Assert.False(leader.GetComponent<CharControl>().ReceivePlayerInput);
        Assert.Equal(lead, leader.GetComponent<CharControl>().CloneParent);
        Assert.Equal(lead, other.GetComponent<CharControl>().CloneParent);
        Assert.Equal(lead, GameObject.Find("Main Camera").GetComponent<CameraTarget>().targetObject);
        Assert.Equal(lead, GameObject.Find("Power List").GetComponent<PowerListHandler>().Source);

        Press("space");
        Host.RunSeconds(0.3f);
        Assert.True(lead.transform.position.y > 2f);
    }

    // When the leader dies, the first alien of the chain takes over (cloneInherit) with the rest of the chain.
    [Fact]
    public void WhenTheLeaderDiesTheNextAlienTakesOver()
    {
        GameObject leader = Room(rescues: true);
        Host.RunSeconds(1f);
        GameObject first = Rescue(leader), second = Rescue(leader);
        Host.RunSeconds(0.5f);

        // 10000 is far over the alien's 30 health, so one hit kills it.
        leader.GetComponent<Entity>().TakeDamage(10000, null, new GameObject("Soldier(Clone)"));
        Host.RunFrame();
        CharControl control = first.GetComponent<CharControl>();
        Assert.True(leader.GetComponent<Entity>().IsDead());
        Assert.Equal(-1, control.CloneNumber);
        Assert.True(control.ReceivePlayerInput);
        Assert.Equal(new[] { second }, control.CloneList.ToArray());
        Assert.Equal(first, second.GetComponent<CharControl>().CloneParent);
        // The remaining follower keeps its number 1 under its new parent.
        Assert.Equal(1, second.GetComponent<CharControl>().CloneNumber);
        Assert.Equal(first, GameObject.Find("Main Camera").GetComponent<CameraTarget>().targetObject);
        Assert.Equal(first, GameObject.Find("Power List").GetComponent<PowerListHandler>().Source);

        Host.RunSeconds(3f);
        // Unity's == is needed here as well: the destroyed leader's reference is not C# null.
        Assert.True(leader == null);
        Press("space");
        Host.RunSeconds(0.3f);
        Assert.True(first.transform.position.y > 2f);
    }
}
