/*
 * Builds one rectangular room of a chained level: its size, door openings, placement next to the
 * previous room, walls, crates, props, lights, traps, and any enemies, alarms or reactor. A create
 * overload (or createPregenerated) must run first. It normalises Size, picks candidate door points
 * in initDoors, shifts the room onto the previous room's exit in alignPrevious, and raycasts for
 * free exits in addOpenDoors. It then sets Manager.RegenFlag whenever rooms overlap or doors
 * cannot be placed. The later public builders read DoorPositions, _doorLocs and _walls and raycast
 * against wall tiles that already exist, so they depend on that order. Door pieces stay hidden in
 * _doorObjects until SetDoorsEnabled tweens them in or out.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class RoomBehaviour : MonoBehaviour
{
    /// <summary>
    /// Names the side of the room a door or wall piece lies on. ALL is only passed to isInDoorRange
    /// as a wildcard that matches doors on any side.
    /// </summary>
    public enum WallLoc
    {
        ALL = -1,
        TOP,
        BOTTOM,
        LEFT,
        RIGHT,
    }

    /// <summary>
    /// One candidate door point per wall, local to the room centre, plus list, which holds the
    /// candidates addOpenDoors may choose from. Filled by initDoors.
    /// </summary>
    public struct DoorLocations
    {
        public Vector3 top;
        public Vector3 bottom;
        public Vector3 left;
        public Vector3 right;
        public List<Vector3> list;
    }

    /// <summary>
    /// Supplies biases, enemy limits, the enemy list and RegenFlag. getDoorBiased reads it on every
    /// create path, so it must be assigned before any create overload runs.
    /// </summary>
    public RoomManager Manager;

    /// <summary>
    /// Door points actually opened in this room, local to its centre. The entry door added by
    /// alignPrevious comes first, then exits from addOpenDoors. MakeWalls leaves gaps around these.
    /// </summary>
    public List<Vector3> DoorPositions;

    /// <summary>
    /// These flags are only read here. IsFirst suppresses enemies, alarms and the reactor, and
    /// IsLast stops the chained create from opening an exit.
    /// </summary>
    public bool  IsFirst           = false;
    public bool  IsLast            = false;
    /// <summary>
    /// Pregenerated removes top and bottom from the exit candidates in initDoors. TrapRoom skips
    /// alarms and the reactor in the positional create.
    /// </summary>
    public bool  Pregenerated      = false;
    public bool  TrapRoom          = false;

    /// <summary>
    /// World position of the room centre. It is floored in the positional create and shifted by
    /// alignPrevious so the entry door meets the previous room's exit.
    /// </summary>
    public Vector2  CenterPosition;
    /// <summary>
    /// Room size in tiles. ManageSize makes both sides even, so half-sizes are whole and the tiles
    /// at ±half + 0.5 fall on the half-unit grid.
    /// </summary>
    public Vector2 Size;
    /// <summary>
    /// Counts opened doors, the entry door included. addOpenDoors loops until it reaches _maxDoors.
    /// </summary>
    public int     DoorCount;

    /// <summary>
    /// Exit is the last door addOpenDoors accepted and ExitLoc is its wall. The next room's
    /// alignPrevious reads both.
    /// </summary>
    public WallLoc ExitLoc;
    public Vector3 Exit;

    /// <summary>
    /// Set by SpawnExit and SpawnEntrance. HasEntranceDoor makes SpawnEnemy do nothing in this
    /// room.
    /// </summary>
    public bool     HasExitDoor;
    public bool     HasEntranceDoor;

    /// <summary>
    /// Given to spawned enemies' AI as their target when teleportEnemy creates them.
    /// </summary>
    public GameObject Player = null;

    /// <summary>
    /// Incremented together with Manager.EnemiesCurrent, both for enemies spawned at once and for
    /// each deferred RoomSpawnRuntime.
    /// </summary>
    public int EnemyCount;

    /// <summary>
    /// Wall tiles made by MakeWalls. Crates, destructibles and traps are placed only where a
    /// raycast hits one of these, so those builders must run after MakeWalls.
    /// </summary>
    private List<GameObject> _walls       = new List<GameObject>();
    /// <summary>
    /// Door pieces shown and hidden by SetDoorsEnabled. This includes the pieces a neighbouring
    /// room hands over through addDoor.
    /// </summary>
    private List<GameObject> _doorObjects = new List<GameObject>();

    private DoorLocations    _doorLocs;
    /// <summary>
    /// Target for DoorCount in addOpenDoors. It is 1 for a starting room and 2 for a chained room,
    /// whose entry door already counts as one.
    /// </summary>
    private int              _maxDoors;

    /// <summary>
    /// Counts wall tiles found inside another room's collider. At 14, isInOtherRoomRange sets
    /// RegenFlag.
    /// </summary>
    private int              _RoomErrors = 0;

    /// <summary>
    /// The room this one was attached to, or null for the first room. ManageSize and alignPrevious
    /// read it.
    /// </summary>
    private RoomBehaviour    _prevRoom;
    private UnityEngine.Object       _spawnParticle;


    /// <summary>
    /// Called by a neighbouring room's CleanUpHangingWalls to give this room a hidden door piece
    /// that it created on a shared wall.
    /// </summary>
    public void addDoor(GameObject go)
    {
        _doorObjects.Add(go);
    }

    public void Awake()
    {
        // Loaded once per room so the delayed callback in teleportEnemy can instantiate it without
        // loading again.
        _spawnParticle = AssetManager.Instance.Load("Particles/teleport/teleport_anim");
    }

    /// <summary>
    /// Maps sprite names to sprites from the tile atlas. Wall, crate, prop, light and trap sprites
    /// are all looked up here by name.
    /// </summary>
    private Dictionary<string, Sprite> _atlas;

    /// <summary>
    /// Rebuilds _atlas from Manager.TileAtlas, or from the Stage1Tiles atlas when there is no
    /// manager or the path is empty. Dictionary.Add throws on a repeated key, so sprite names in
    /// the atlas must be unique. MakeWalls calls this again and replaces the dictionary.
    /// </summary>
    private void initSpriteSheet()
    {
        _atlas = new Dictionary<string, Sprite>();

        Sprite[] sprites;

        if (Manager != null && Manager.TileAtlas.Length > 0)
        {
            sprites = AssetManager.Instance.LoadSpriteAtlas(Manager.TileAtlas);
        }

        else
        {
            sprites = AssetManager.Instance.LoadSpriteAtlas("Atlases/Stage1Tiles");
        }


        foreach (Sprite s in sprites)
        {
            _atlas.Add(s.name, s);
        }
    }

    /// <summary>
    /// Builds the first room of a chain at a world position. The order matters: Size must be
    /// clamped before initDoors derives door points from it, and the trigger collider from
    /// initParentObject must exist before checkRoomOverlap reads its bounds.
    /// </summary>
    public void create(Vector2 position, Vector2 size)
    {
        initSpriteSheet();

        // Flooring keeps the centre on whole units, so tile positions computed from even sizes
        // land on the same half-unit grid in every room.
        position.x = Mathf.Floor(position.x);
        position.y = Mathf.Floor(position.y);

        CenterPosition = position;
        Size           = size;

        // Cleared before ManageSize, which only swaps sides when there is a previous room.
        _prevRoom      = null;

        ManageSize();
        DoorPositions = new List<Vector3>();
        initDoors();
        // No entry door is counted here, so a single accepted exit reaches the target.
        _maxDoors = 1;
        addOpenDoors();

        initParentObject();
        makeBackground();

        checkRoomOverlap();

        // Only rooms wider than tall get enemies. For example, 16×8 qualifies but 8×12 does not.
        if (!IsFirst && Size.x > Size.y)
            initEnemies();
        if (!TrapRoom)
        {
            if (!IsFirst)
                initAlarms();
            if (!IsFirst)
                initReactor();
        }
    }


    /// <summary>
    /// Builds a room attached to prevRoom. It starts at the previous centre and alignPrevious then
    /// shifts it so the entry door meets the previous exit. The entry door counts toward DoorCount,
    /// so _maxDoors = 2 asks for exactly one more exit. A room flagged IsLast opens no exit.
    /// </summary>
    public void create(RoomBehaviour prevRoom, Vector2 size)
    {
        initSpriteSheet();

        _prevRoom = prevRoom;
        CenterPosition = _prevRoom.CenterPosition;

        Size         = size;

        ManageSize();
        DoorPositions = new List<Vector3>();
        initDoors();
        alignPrevious();


        if (!IsLast)
        {
            _maxDoors = 2;
            addOpenDoors();
        }

        initParentObject();
        makeBackground();

        checkRoomOverlap();

        // Enemies are also skipped when the previous exit is at the bottom, which is the case
        // where this room's entry door is in its top wall.
        if (!IsFirst && Size.x > Size.y && prevRoom.ExitLoc != WallLoc.BOTTOM)
            initEnemies();
        if (!IsFirst)
            initAlarms();
        if (!IsFirst)
            initReactor();
    }

    /// <summary>
    /// Attaches an already sized room to prevRoom. ManageSize and initSpriteSheet are not called,
    /// so Size is used as given and _atlas is only built later by MakeWalls or MakeDestructibles.
    /// </summary>
    public void createPregenerated(RoomBehaviour prevRoom)
    {
        _prevRoom = prevRoom;
        CenterPosition = _prevRoom.CenterPosition;

        DoorPositions = new List<Vector3>();
        initDoors();
        alignPrevious();
        _maxDoors = 2;
        addOpenDoors();

        // Removed immediately rather than with Destroy, because initParentObject and
        // checkRoomOverlap fetch the collider with GetComponent, which would otherwise still
        // return the old one during this frame.
        DestroyImmediate(this.gameObject.GetComponent<BoxCollider2D>());
        initParentObject();
        makeBackground();
        checkRoomOverlap();
    }

    /// <summary>
    ///   This is a blatant hack to hide an issue whereby StaticBatchingUtility doesn't like containing a child rendered child parent subtree,
    ///   so we're just promoting all children of the Static transform to having the same static flag as that transform
    /// </summary>
    public void MakeStatic()
    {
        // Needs a child named Static. Walls, crates and spikes are parented there, so this should
        // run only after they have all been built, since Combine bakes what is present at the
        // time.
        var stat = this.gameObject.transform.Find("Static").gameObject;

        stat.isStatic = true;

        foreach (var t in stat.GetComponentsInChildren<Transform>())
        { 
            t.gameObject.isStatic = true;
        }

        StaticBatchingUtility.Combine(stat);
    }

    /// <summary>
    /// Moves CenterPosition so the door on the wall facing the previous exit lines up with it.
    /// Example: the previous top exit is at (2, 5) and this room's bottom door is at (−3, −4), so
    /// pos = (5, 9), and y − 1 gives (5, 8). This room's bottom wall row (local −3.5) and the
    /// previous room's top row (local 4.5) then both sit at prevCenter.y + 4.5, sharing one row.
    /// </summary>
    private void alignPrevious()
    {
        Vector3 pos = new Vector3();

        switch (_prevRoom.ExitLoc)
        {
            case WallLoc.TOP:
                pos = (_prevRoom.Exit - _doorLocs.bottom);
                pos.y-=1;
                DoorPositions.Add(_doorLocs.bottom);
                break;
            case WallLoc.BOTTOM:
                pos = (_prevRoom.Exit - _doorLocs.top);
                pos.y+=1;
                DoorPositions.Add(_doorLocs.top);
                break;
            case WallLoc.RIGHT:
                pos = (_prevRoom.Exit - _doorLocs.left);
                pos.x+=1;
                DoorPositions.Add(_doorLocs.left);
                break;
            case WallLoc.LEFT:
                pos = (_prevRoom.Exit - _doorLocs.right);
                pos.x-=1;
                DoorPositions.Add(_doorLocs.right);
                break;
        }

        // The entry door counts toward DoorCount, which is why chained rooms use _maxDoors = 2.
        DoorCount++;
        CenterPosition.x += pos.x;
        CenterPosition.y += pos.y;
    }

    /// <summary>
    /// Forces even sides and then clamps them. A height above 10 is capped at 12 with width at most
    /// 8. Otherwise height is raised to at least 8. If the room is still taller than 8 after a tall
    /// previous room, the sides are swapped and the width capped at 16. Example: (15, 13) → (14,
    /// 12) → (8, 12), and after a tall previous room → (12, 8).
    /// </summary>
    private void ManageSize()
    {
        if (Size.x % 2 == 1)
            Size.x--;
        if (Size.y % 2 == 1)
            Size.y--;

        if (Size.y > 10)
        {
            Size.y = Mathf.Min(12, Size.y);
            Size.x = Mathf.Min(8, Size.x);
        }
        else
        {
            Size.y = Mathf.Max(8, Size.y);
        }

        if (Size.y > 8 && _prevRoom != null && _prevRoom.Size.y > 8)
        {
            float temp = Size.y;
            Size.y = Size.x;
            Size.x = temp;
            Size.x = Mathf.Min(16, Size.x);
        }
    }

    /// <summary>
    /// Places the room and gives it a trigger BoxCollider2D of Size on the Rooms layer. Every
    /// overlap check and door raycast in this class finds rooms through this layer and collider.
    /// </summary>
    private void initParentObject()
    {
        this.gameObject.transform.localPosition = CenterPosition;
        this.gameObject.AddComponent<BoxCollider2D>().size                                       = Size;
        this.gameObject.GetComponent<BoxCollider2D>().isTrigger                                  = true;
        this.gameObject.layer                                                                    = LayerMask.NameToLayer("Rooms");
        this.name                                                                                = "Room";
    }

    private void makeBackground()
    {
        // The background is added as the first child and set at z = 2, placing it behind the
        // room's other sprites.
        GameObject background      = (GameObject)Instantiate(AssetManager.Instance.Load("RoomBackground"));

        background.transform.SetParent(this.gameObject.transform);
        background.transform.SetAsFirstSibling();
        background.transform.localPosition = new Vector3(0, 0, 2);

        float dx = 0.6f;
        float dy = 0.6f;

        // Scale is Size divided by 0.6. For example, a 16×8 room gives about (26.67, 13.33).
        background.transform.localScale = new Vector3(Size.x / dx, Size.y / dy, 1);
    }

    /// <summary>
    /// Searches for room colliders in this room's bounds grown by one unit on each side. Two
    /// results are tolerated, this room and one touching neighbour such as the room it was aligned
    /// to. Three or more set RegenFlag.
    /// </summary>
    private void checkRoomOverlap()
    {
        Collider2D[] results = Physics2D.OverlapAreaAll(this.gameObject.GetComponent<BoxCollider2D>().bounds.min - new Vector3(1, 1),
                                   this.gameObject.GetComponent<BoxCollider2D>().bounds.max + new Vector3(1, 1),
                                   1 << LayerMask.NameToLayer("Rooms"));

        if (results.Length > 2)
        {
            Manager.RegenFlag = true;
        }
    }

    /// <summary>
    /// Runs only when the EnemyBias roll passes and EnemiesCurrent is below EnemiesMax. Then 40%
    /// spawn a batch now, 30% defer one spawn to entry and 30% defer it to exit through
    /// RoomSpawnRuntime. A deferred spawn counts one enemy toward the budget immediately.
    /// </summary>
    private void initEnemies()
    {
        if (UnityEngine.Random.Range(0f, 1f) < Manager.EnemyBias && Manager.EnemiesCurrent < Manager.EnemiesMax)
        {
            float rand = UnityEngine.Random.Range(0f, 1f);


            if (rand <= 0.4f)
            {
                // Integer Random.Range excludes its maximum, so the + 1 makes SpawnMax itself a
                // possible count.
                int amt = UnityEngine.Random.Range(Manager.SpawnMin, Manager.SpawnMax + 1);
                for (int i = 0; i < amt; i++)
                {
                    SpawnEnemy();
                }
            }
            else if (rand <= 0.7f)
            {
                Manager.EnemiesCurrent++;
                EnemyCount ++;
                this.gameObject.AddComponent<RoomSpawnRuntime>().SpawnOnEnter = true;
            }
            else
            {
                Manager.EnemiesCurrent++;
                EnemyCount ++;
                this.gameObject.AddComponent<RoomSpawnRuntime>().SpawnOnExit = true;
            }
        }
    }

    /// <summary>
    /// Replaces every spawn entry whose path contains Scout with a soldier entry of the same
    /// chance. EnemyList belongs to the manager, so all rooms sharing it are affected.
    /// </summary>
    public void RemoveScouts()
    {
        for (int i = 0; i < Manager.EnemyList.Count; i++)
        {
            if (Manager.EnemyList[i].path.Contains("Scout"))
            {
                Manager.EnemyList[i] = new RoomManager.EnemySpawn(Manager.EnemyList[i].chance, "Enemies/Soldier");
            }
        }
    }

    /// <summary>
    /// Does nothing in the room holding the entrance.
    /// </summary>
    public void SpawnEnemy()
    {
        if (!HasEntranceDoor)
        {
            teleportEnemy();
        }
    }

    /// <summary>
    /// Chooses an enemy by adding up EnemyList chances until the running total exceeds a roll in
    /// [0, 1]. For example, chances 0.5, 0.3 and 0.2 with a roll of 0.65 stop at the second entry.
    /// </summary>
    private void teleportEnemy()
    {
        string enemy = "";

        var rand = UnityEngine.Random.Range(0f, 1f);

        float p = 0;


        foreach (var e in Manager.EnemyList)
        {
            p += e.chance;

            if (rand < p)
            {
                enemy = e.path;
                break;
            }
        }

        // Vector3.zero signals that MakeObjectiveLoc gave up. In that case nothing is spawned or
        // counted.
        Vector3 spawnPos = MakeObjectiveLoc(0.5f);

        if (spawnPos == Vector3.zero)
            return;

        spawnPos.y += 0.35f;

        //check for cover
        var results = Physics2D.OverlapCircleAll(spawnPos + this.gameObject.transform.position, 1, 1 << LayerMask.NameToLayer("Cover"));

        foreach (var r in results)
        {
            if (r.gameObject.name.Contains("Crate"))
            {
                spawnPos.y += 2;
                break;
            }
        }
          

        // The particle appears after about one frame and the enemy after 0.6 s, so the teleport
        // effect plays first. Each callback checks the room with Unity's destroyed-object
        // comparison, since the room may be removed before it fires.
        LeanTween.delayedCall(0.016f, () => {
            if (this != null && this.gameObject != null)
            {
                GameObject particle = (GameObject)Instantiate(_spawnParticle, (spawnPos + this.gameObject.transform.position), Quaternion.identity);

                particle.transform.SetParent(GameObject.Find("GameStage").transform);
            }
        });

        LeanTween.delayedCall(0.6f, () => {
            if (this != null && this.gameObject != null)
            {
                GameObject inst = (GameObject)Instantiate(AssetManager.Instance.Load(enemy));

                inst.GetComponent<Entity>().timeOut = -1;

                inst.transform.SetParent(this.gameObject.transform);
                inst.transform.localPosition = spawnPos;

                // Starts the new enemy moving downward as it appears.
                inst.GetComponent<CollisionControl2D>().AddVelocity(new Vector3(0, -1, 0));

                var ai = inst.GetComponent<EnemyAIBase>();

                if (ai != null)
                {
                    ai.SetCurrentTarget(Player);
                }
            }
        });


        // The budget counters are updated at once, before the delayed enemy actually exists.
        Manager.EnemiesCurrent++;
        EnemyCount ++;
    }

    /// <summary>
    /// Places a rescued unit half a unit above the room-local newPos with gravity on, then destroys
    /// crates and traps whose colliders overlap its box.
    /// </summary>
    public void SpawnRescue(Vector3 newPos)
    {
        GameObject rescue = (GameObject)Instantiate(AssetManager.Instance.Load("RescuedUnit"));

        rescue.transform.SetParent(this.gameObject.transform);
        rescue.transform.localPosition = newPos + new Vector3(0, 0.5f, 0);
        rescue.GetComponent<CollisionControl2D>().setUseGravity(true);


        //hacky solution but whatever
        Collider2D[] results = Physics2D.OverlapAreaAll(rescue.GetComponent<BoxCollider2D>().bounds.min,
            rescue.GetComponent<BoxCollider2D>().bounds.max);

        foreach (Collider2D c in results)
        {
            if (c.name == "Crate" || c.name.Contains("Trap"))
            {
                Destroy(c.gameObject);
            }
        }
    }

    /// <summary>
    /// Places the entrance two units above newPos. It removes every civilian, crate, enemy-tagged
    /// object and trap in the room, plus any deferred RoomSpawnRuntime, and records the entrance's
    /// world position on the manager. Setting HasEntranceDoor stops later SpawnEnemy calls here.
    /// </summary>
    public void SpawnEntrance(Vector3 newPos)
    {
        GameObject entr = (GameObject)Instantiate(AssetManager.Instance.Load("Entrance"));

        entr.transform.SetParent(this.gameObject.transform);
        entr.transform.localPosition = newPos + new Vector3(0, 2, 0);
        entr.name = "Entrance";

        foreach (Transform t in this.gameObject.GetComponentsInChildren<Transform>())
        {
            if (t.gameObject.name.Contains("Civilian") || t.gameObject.name.Contains("Crate") || t.gameObject.tag == "Enemy" ||
                 t.gameObject.name.Contains("Trap"))
            {
                Destroy(t.gameObject);
            }
        }

        if (this.gameObject.GetComponent<RoomSpawnRuntime>())
        {
            Destroy(this.gameObject.GetComponent<RoomSpawnRuntime>());
        }

        Manager.EntrancePos = entr.transform.position;
        HasEntranceDoor = true;
    }

    /// <summary>
    /// Places the exit 1.3 units above newPos. Only objects named exactly Crate or containing Trap
    /// are removed, so civilians and enemies stay.
    /// </summary>
    public void SpawnExit(Vector3 newPos)
    {
        GameObject exit = (GameObject)Instantiate(AssetManager.Instance.Load("ExitDoor"));

        exit.transform.SetParent(this.gameObject.transform);
        exit.transform.localPosition = newPos + new Vector3(0, 1.3f, 0);
        exit.name = "Exit";

        foreach (Transform t in this.gameObject.GetComponentsInChildren<Transform>())
        {
            if (t.gameObject.name == "Crate" || t.gameObject.name.Contains("Trap"))
            {
                Destroy(t.gameObject);
            }
        }

        HasExitDoor = true;
    }

    /// <summary>
    /// Makes up to 15 tries at a random point two units above the room's bottom edge and at least 3
    /// units from each side wall. A point is accepted when three 2.5-unit downward rays, starting
    /// one unit below it at −radius, 0 and +radius, all hit wall pieces whose parent's name
    /// contains ROOM_. Example: for a 16×8 room, x lies in [−5, 5] and y = −2, and the rays span −3
    /// to −5.5 and cross the bottom row at −3.5.
    /// </summary>
    public Vector3 MakeObjectiveLoc(float radius)
    {
        Vector2 offset = new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y);

        Vector3 pos = new Vector3();


        RaycastHit2D leftCast;
        RaycastHit2D centerCast;
        RaycastHit2D rightCast;

        bool insideObstacle = false;

        int sentry = 0;

        do
        {
            sentry++;
            pos = new Vector3(UnityEngine.Random.Range(3f - Size.x / 2, -3f + Size.x / 2), 2 - Size.y / 2);

            leftCast = Physics2D.Raycast(new Vector2(pos.x - radius, pos.y - 1) + offset, Vector3.down, 2.5f, 1 << LayerMask.NameToLayer("Obstacles"));
            centerCast = Physics2D.Raycast(new Vector2(pos.x, pos.y - 1) + offset, Vector3.down, 2.5f, 1 << LayerMask.NameToLayer("Obstacles"));
            rightCast = Physics2D.Raycast(new Vector2(pos.x + radius, pos.y - 1) + offset, Vector3.down, 2.5f, 1 << LayerMask.NameToLayer("Obstacles"));

            if (leftCast.collider == null || centerCast.collider == null || rightCast.collider == null)
                continue;

            var left = leftCast.collider.gameObject;
            var center = centerCast.collider.gameObject;
            var right = rightCast.collider.gameObject;

            insideObstacle = left != null && center != null && right != null;
            insideObstacle = insideObstacle && (left.GetComponent<WallProperties>() != null && center.GetComponent<WallProperties>() != null && right.GetComponent<WallProperties>() != null);
            // Contains is case-sensitive, so a parent named Room, as initParentObject names rooms,
            // does not match here.
            insideObstacle = insideObstacle && (left.GetComponent<WallProperties>().Parent.gameObject.name.Contains("ROOM_") &&
                            center.GetComponent<WallProperties>().Parent.gameObject.name.Contains("ROOM_") && right.GetComponent<WallProperties>().Parent.gameObject.name.Contains("ROOM_"));
        } while (!insideObstacle && sentry < 15);


        // After 15 rejected tries the caller receives Vector3.zero, which teleportEnemy treats as
        // failure.
        if (sentry >= 15)
        {
            return Vector3.zero;
        }
         
                    

        Debug.DrawRay(new Vector2(pos.x - radius, pos.y) + offset, Vector2.down, Color.green, 10000);
        Debug.DrawRay(new Vector2(pos.x, pos.y) + offset, Vector2.down, Color.green, 10000);
        Debug.DrawRay(new Vector2(pos.x + radius, pos.y) + offset, Vector2.down, Color.green, 10000);

        return pos;
    }

    /// <summary>
    /// With probability ReactorBias, places one reactor at the room's centre height and a random x
    /// at least 3 units from each side wall, and lets it fall under gravity.
    /// </summary>
    private void initReactor()
    {
        if (UnityEngine.Random.Range(0f, 1f) < Manager.ReactorBias)
        {
            GameObject reactor = (GameObject)Instantiate(AssetManager.Instance.Load("Sprites/Reactor/Reactor"));

            reactor.GetComponent<Entity>().timeOut = -1;
            reactor.transform.SetParent(this.gameObject.transform);
            reactor.transform.localPosition = new Vector3(UnityEngine.Random.Range(3f - Size.x / 2, -3f + Size.x / 2), 0f);
            reactor.GetComponent<CollisionControl2D>().setUseGravity(true);
        }
    }

    /// <summary>
    /// With probability SensorBias, adds one alarm type, each chosen with about one-third chance,
    /// floating without gravity. It stays at least 3 units from the side walls and 4 from the top
    /// and bottom, so in an 8-tall room its y is always 0.
    /// </summary>
    private void initAlarms()
    {
        if (UnityEngine.Random.Range(0f, 1f) < Manager.SensorBias)
        {
            GameObject go = null;

            float rand = UnityEngine.Random.Range(0f, 1f);

            if (rand <= 0.33f)
            {
                go = (GameObject)Instantiate(AssetManager.Instance.Load("Enemies/Alarm"));
            }
            else if (rand <= 0.66f)
            {
                go = (GameObject)Instantiate(AssetManager.Instance.Load("Enemies/AlarmDrone"));
            }
            else
            {
                go = (GameObject)Instantiate(AssetManager.Instance.Load("Enemies/AlarmLaser"));
            }

            go.GetComponent<Entity>().timeOut = -1;
            go.transform.SetParent(this.gameObject.transform);
            go.transform.localPosition = new Vector3(UnityEngine.Random.Range(3f - Size.x / 2, -3f + Size.x / 2), 
                UnityEngine.Random.Range(4f - Size.y / 2, -4f + Size.y / 2));
            go.GetComponent<CollisionControl2D>().setUseGravity(false);
            
        }
    }


    /// <summary>
    /// Picks one candidate point per wall in room-local units, then rounds all of them up with
    /// Ceil. Example for 16×8: bottom x is random in [−5, 5] at y = −4, left is at x = −7 (from
    /// −7.5) and right at x = 7. The left and right y range is [0, 0] here, so side doors sit at y
    /// = 0.
    /// </summary>
    private void initDoors()
    {
        Vector2 half   = Size / 2;
        _doorLocs        = new DoorLocations();
        _doorLocs.bottom = new Vector3(UnityEngine.Random.Range(-half.x + 3, half.x - 3), -half.y);
        _doorLocs.top    = new Vector3(UnityEngine.Random.Range(-half.x + 3, half.x - 3),  half.y);

        _doorLocs.left  = new Vector3(-half.x + 0.5f, UnityEngine.Random.Range(-half.y + 4, half.y - 4));
        _doorLocs.right = new Vector3(half.x - 1,     UnityEngine.Random.Range(-half.y + 4, half.y - 4));

        // In rooms 10 or fewer tall, top and bottom doors are pushed to 4 units from the corner on
        // whichever side they fell. For example, bottom.x = −2.3 becomes −4 when the width is 16,
        // and an x of exactly 0 stays 0.
        if (Size.y <= 10)
        {
            if (_doorLocs.bottom.x < 0)
                _doorLocs.bottom.x = - (Size.x / 2) + 4;
            if (_doorLocs.bottom.x > 0)
                _doorLocs.bottom.x = (Size.x / 2) - 4;
            if (_doorLocs.top.x < 0)
                _doorLocs.top.x = - (Size.x / 2) + 4;
            if (_doorLocs.top.x > 0)
                _doorLocs.top.x = (Size.x / 2) - 4;
        }

        _doorLocs.bottom.x = Mathf.Ceil(_doorLocs.bottom.x);
        _doorLocs.bottom.y = Mathf.Ceil(_doorLocs.bottom.y);
        _doorLocs.top.x    = Mathf.Ceil(_doorLocs.top.x);
        _doorLocs.top.y    = Mathf.Ceil(_doorLocs.top.y);
        _doorLocs.left.x   = Mathf.Ceil(_doorLocs.left.x);
        _doorLocs.left.y   = Mathf.Ceil(_doorLocs.left.y);
        _doorLocs.right.x  = Mathf.Ceil(_doorLocs.right.x);
        _doorLocs.right.y  = Mathf.Ceil(_doorLocs.right.y);

        _doorLocs.list     = new List<Vector3>();

        // Pregenerated rooms offer only side doors as candidates.
        if (!Pregenerated)
            _doorLocs.list.Add(_doorLocs.bottom);
        
        if (!Pregenerated)
            _doorLocs.list.Add(_doorLocs.top);
        
        _doorLocs.list.Add(_doorLocs.left);
        _doorLocs.list.Add(_doorLocs.right);
    }

    /// <summary>
    /// Splits the candidates into horizontal (left and right) and vertical (top and bottom) and
    /// picks from the horizontal group with probability HorizontalRoomBias. If the chosen group is
    /// empty it returns Vector3.zero, which addOpenDoors rejects.
    /// </summary>
    private Vector3 getDoorBiased()
    {
        List<Vector3> horz = new List<Vector3>();
        List<Vector3> vert = new List<Vector3>();

        if (_doorLocs.list.Contains(_doorLocs.left))  horz.Add(_doorLocs.left);
        if (_doorLocs.list.Contains(_doorLocs.right)) horz.Add(_doorLocs.right);
        if (_doorLocs.list.Contains(_doorLocs.top))   vert.Add(_doorLocs.top);
        if (_doorLocs.list.Contains(_doorLocs.bottom)) vert.Add(_doorLocs.bottom);

        if (UnityEngine.Random.Range(0f, 1f) < Manager.HorizontalRoomBias)
        {
            if (horz.Count == 0)
            {
                return Vector3.zero;
            }
            return horz[UnityEngine.Random.Range(0, horz.Count)];
        }
        else
        {
            if (vert.Count == 0)
            {
                return Vector3.zero;
            }
            return vert[UnityEngine.Random.Range(0, vert.Count)];
        }
    }

    /// <summary>
    /// Repeatedly draws a candidate and casts a 60-unit ray from the room centre toward it on the
    /// Rooms layer. A hit on any other room rejects the door, as do a repeat and the zero vector.
    /// Each accepted door becomes the current Exit. After six passes it sets RegenFlag and returns,
    /// skipping the ExitLoc step.
    /// </summary>
    private void addOpenDoors()
    {
        int sentry = 0;

        do
        {
            Vector3 door = getDoorBiased();

            Vector2 origin = CenterPosition;

            var hits = Physics2D.RaycastAll(origin, new Vector2(door.x, door.y), 60f, 1 << LayerMask.NameToLayer("Rooms"));

            var crashFlag = false;

            foreach(var h in hits)
            {
                if (h.collider.gameObject != this.gameObject)
                {
                    crashFlag = true;
                }
            }

            if (door != Vector3.zero && !DoorPositions.Contains(door) && !crashFlag)
            {
                DoorPositions.Add(door);
                DoorCount++;
                Exit = door;
            }

            sentry++;

            if (sentry > 5)
            {
                Manager.RegenFlag = true;
                return;
            }
        }

        while (DoorCount < _maxDoors);

        // ExitLoc comes from which candidate equals Exit. The next room's alignPrevious switches
        // on it.
        if (Exit == _doorLocs.bottom)
        {
            ExitLoc = WallLoc.BOTTOM;
        }
        else if (Exit == _doorLocs.top)
        {
            ExitLoc = WallLoc.TOP;
        }
        else if (Exit == _doorLocs.left)
        {
            ExitLoc = WallLoc.LEFT;
        }
        else if (Exit == _doorLocs.right)
        {
            ExitLoc = WallLoc.RIGHT;
        }
    }

    /// <summary>
    /// Sets the order of floor tile variants: 1 is followed by 4, 4 by 5, and anything else by a
    /// random 1–3. A run might go 0 → 2 → 3 → 1 → 4 → 5 → 2.
    /// </summary>
    private int floorRandomizer(int last)
    {
        if (last == 1)
        {
            return 4;
        }
        else if (last == 4)
        {
            return 5;
        }
        else
        {
            return UnityEngine.Random.Range(1, 4);
        }
    }

    /// <summary>
    /// Lays the border one tile at a time in four passes: bottom row, left column, top row, right
    /// column. The side columns skip the corner rows the other two passes cover. Tiles within 3
    /// units of an opened door on that wall become RoomDoor pieces instead, and tiles within 4 of
    /// any door get the corner sprite. Example: width 16 with a bottom door at x = −4 gives six
    /// door pieces, at x = −6.5 to −1.5.
    /// </summary>
    public void MakeWalls()
    {
        initSpriteSheet();

        Vector2 half = Size / 2;

        int wallCount = 0;

        Vector3 Pos = new Vector3(-half.x + 0.5f,
                                  -half.y + 0.5f, 0);
        for (int i = 0; i < Size.x; i++)
        {
            bool cornerFlag = i == 0 || i == Size.x - 1;
            bool doorFlag   = isInDoorRange(Pos, 3, WallLoc.BOTTOM) && !cornerFlag;
            // Top and bottom tiles that lie inside another room get no drop shadow. Each call also
            // adds to _RoomErrors, including the calls made in the side passes.
            bool roomFlag   = isInOtherRoomRange(Pos);

            if (!doorFlag)
            {
                GameObject wall = (GameObject)Instantiate(AssetManager.Instance.Load("RoomWall"));

                // Walls go under the Static child for batching. Door pieces are parented directly
                // to the room.
                wall.transform.SetParent(this.gameObject.transform.Find("Static"));
                wall.transform.localPosition = Pos;
                wall.GetComponent<WallProperties>().Parent      = this;
                wall.GetComponent<WallProperties>().Location = WallLoc.BOTTOM;

                if (cornerFlag)
                {
                    wall.GetComponent<SpriteRenderer>().sprite = _atlas["corner"];
                    wall.GetComponent<WallProperties>().IsCorner = true;
                }
                else if (isInDoorRange(Pos,4,WallLoc.ALL))
                {
                    wall.GetComponent<SpriteRenderer>().sprite = _atlas["corner"];
                }
                else
                {
                    // wallCount carries across the bottom and top passes, so the floor variant
                    // sequence continues from one row to the other.
                    wallCount = floorRandomizer(wallCount);
                    wall.GetComponent<SpriteRenderer>().sprite = _atlas["floor" + wallCount];
                }

                _walls.Add(wall);

                if (!roomFlag)
                {
                    GameObject shadow = (GameObject)Instantiate(AssetManager.Instance.Load("RoomShadow"));
                    shadow.transform.SetParent(wall.transform);
                    shadow.transform.localPosition = new Vector3(0, -1, 0);
                }

            }
            else if (doorFlag)
            {
                GameObject door = (GameObject)Instantiate(AssetManager.Instance.Load("RoomDoor"));

                door.transform.SetParent(this.gameObject.transform);
                door.transform.localPosition = Pos;
                door.GetComponent<WallProperties>().Parent = this;
                door.GetComponent<WallProperties>().Location = WallLoc.BOTTOM;
                door.GetComponent<WallProperties>().IsDoor = true;

                _doorObjects.Add(door);
            }

            Pos.x += 1;
        }


        Pos = new Vector3(-half.x + 0.5f,
                                   -half.y + 1 + 0.5f, 0);
        for (int i = 1; i < Size.y - 1; i++)
        {
            bool doorFlag   = isInDoorRange(Pos, 3, WallLoc.LEFT);
            bool roomFlag   = isInOtherRoomRange(Pos);


            if (!doorFlag)
            {
                GameObject wall = (GameObject)Instantiate(AssetManager.Instance.Load("RoomWall"));

                wall.transform.SetParent(this.gameObject.transform.Find("Static"));
                wall.transform.localPosition = Pos;
                wall.GetComponent<WallProperties>().Parent      = this;
                wall.GetComponent<WallProperties>().Location = WallLoc.LEFT;

                if (isInDoorRange(Pos, 4, WallLoc.ALL))
                {
                    wall.GetComponent<SpriteRenderer>().sprite = _atlas["corner"];
                }
                else
                {
                    wall.GetComponent<SpriteRenderer>().sprite = _atlas["left"];
                }

                _walls.Add(wall);
            }
            else if (doorFlag)
            {
                GameObject door = (GameObject)Instantiate(AssetManager.Instance.Load("RoomDoor"));

                door.transform.SetParent(this.gameObject.transform);
                door.transform.localPosition = Pos;
                _doorObjects.Add(door);
                door.GetComponent<WallProperties>().Parent = this;
                door.GetComponent<WallProperties>().Location = WallLoc.LEFT;
                door.GetComponent<WallProperties>().IsDoor = true;
            }

            Pos.y += 1;
        }

        Pos = new Vector3(-half.x + 0.5f,
                           half.y - 1 + 0.5f, 0);
        for (int i = 0; i < Size.x; i++)
        {
            bool cornerFlag = i == 0 || i == Size.x - 1;
            bool doorFlag   = isInDoorRange(Pos, 3, WallLoc.TOP) && !cornerFlag;
            bool roomFlag   = isInOtherRoomRange(Pos);

            if (!doorFlag)
            {
                GameObject wall = (GameObject)Instantiate(AssetManager.Instance.Load("RoomWall"));

                wall.transform.SetParent(this.gameObject.transform.Find("Static"));
                wall.transform.localPosition = Pos;
                wall.GetComponent<WallProperties>().Parent      = this;
                wall.GetComponent<WallProperties>().Location = WallLoc.TOP;

                if (cornerFlag)
                {
                    wall.GetComponent<SpriteRenderer>().sprite = _atlas["corner"];
                    wall.GetComponent<WallProperties>().IsCorner = true;
                }
                else if (isInDoorRange(Pos, 4, WallLoc.ALL))
                {
                    wall.GetComponent<SpriteRenderer>().sprite = _atlas["corner"];
                }
                else
                {
                    wallCount = floorRandomizer(wallCount);
                    wall.GetComponent<SpriteRenderer>().sprite = _atlas["floor" + wallCount];
                }

                _walls.Add(wall);

                if (!roomFlag)
                {
                    GameObject shadow = (GameObject)Instantiate(AssetManager.Instance.Load("RoomShadow"));
                    shadow.transform.SetParent(wall.transform);
                    shadow.transform.localPosition = new Vector3(0, -1, 0);
                }
            }
            else if (doorFlag)
            {
                GameObject door = (GameObject)Instantiate(AssetManager.Instance.Load("RoomDoor"));

                door.transform.SetParent(this.gameObject.transform);
                door.transform.localPosition = Pos;
                door.GetComponent<WallProperties>().Parent = this;
                door.GetComponent<WallProperties>().Location = WallLoc.TOP;
                door.GetComponent<WallProperties>().IsDoor = true;

                _doorObjects.Add(door);
            }

            Pos.x += 1;
        }


        Pos = new Vector3( half.x - 1 + 0.5f,
                          -half.y + 1 + 0.5f, 0);
        for (int i = 1; i < Size.y - 1; i++)
        {
            bool doorFlag   = isInDoorRange(Pos, 3, WallLoc.RIGHT);
            bool roomFlag   = isInOtherRoomRange(Pos);

            if (!doorFlag)
            {
                GameObject wall = (GameObject)Instantiate(AssetManager.Instance.Load("RoomWall"));

                wall.transform.SetParent(this.gameObject.transform.Find("Static"));
                wall.transform.localPosition = Pos;
                wall.GetComponent<WallProperties>().Parent      = this;
                wall.GetComponent<WallProperties>().Location = WallLoc.RIGHT;

                if (isInDoorRange(Pos, 4, WallLoc.ALL))
                {
                    wall.GetComponent<SpriteRenderer>().sprite = _atlas["corner"];
                }
                else
                {
                    wall.GetComponent<SpriteRenderer>().sprite = _atlas["right"];
                }

                _walls.Add(wall);
            }
            else if (doorFlag)
            {
                GameObject door = (GameObject)Instantiate(AssetManager.Instance.Load("RoomDoor"));

                door.transform.SetParent(this.gameObject.transform);
                door.transform.localPosition = Pos;
                door.GetComponent<WallProperties>().Parent = this;
                door.GetComponent<WallProperties>().Location = WallLoc.RIGHT;
                door.GetComponent<WallProperties>().IsDoor = true;
                _doorObjects.Add(door);
            }

            Pos.y += 1;
        }

        // Every door piece starts invisible, at zero scale and inactive. SetDoorsEnabled(true)
        // later scales them back to 1.
        foreach (GameObject go in _doorObjects)
        {
            GOMacros.SetVisible(go,false);
            GOMacros.SetScale(go, 0, 0, 0);
            go.SetActive(false);
        }

        MakeLights();
    }

    /// <summary>
    /// Returns at once when ObstacleBias is zero. Builds about Size.x / 1.5 − 2 stack heights in
    /// 0–3. Three min-with-right passes make each height the minimum of itself and the next three,
    /// so stacks come in runs. Columns 3 to Count − 4, 1.5 apart, are stacked. Example for width
    /// 16: 9 heights, with columns 3, 4 and 5 placed at x = −3, −1.5 and 0.
    /// </summary>
    public void MakeCrates()
    {
        Vector2 half = Size / 2;

        if (Manager.ObstacleBias == 0f)
            return;

        List<int> heightRand = new List<int>();

        for (int i = 0; i < (Size.x / 1.5f) - 2; i++)
        {
            heightRand.Add(UnityEngine.Random.Range(0, 4));
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }
        for (int i = 3; i < heightRand.Count - 3; i++)
        {
            for (int j = 0; j < heightRand[i]; j++)
            {
                Vector3 Pos = new Vector3((i) * 1.5f - half.x + 0.5f, j - half.y + 1.75f);
                Vector2 offset = new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y);
                RaycastHit2D cast = Physics2D.Raycast(new Vector2(Pos.x, Pos.y) + offset, Vector2.down, 1, 1 << LayerMask.NameToLayer("Obstacles"));
                // A crate is placed only when a one-unit downward ray from its spot hits one of
                // this room's wall tiles.
                if (cast.collider != null && _walls.Contains(cast.collider.gameObject))
                {
                    GameObject go = (GameObject)Instantiate(AssetManager.Instance.Load("Crate"));
                    go.name = "Crate";
                    go.GetComponent<SpriteRenderer>().sprite     = _atlas["crate" + UnityEngine.Random.Range(1, 4)];
                    go.transform.SetParent(this.gameObject.transform.Find("Static"));
                    go.transform.localPosition = Pos;
                }
            }
        }
    }

    /// <summary>
    /// Builds the atlas only if it is missing. Takes one height in 0–5 per unit of width and keeps
    /// each as the minimum with its right neighbour. Every second column from 2 to Count − 3 whose
    /// height is above 1 gets a prop on the floor, which happens with probability (4/6)² ≈ 0.44 for
    /// a column. With title false, three downward rays 1.5 apart must all hit, and the centre one
    /// must hit a wall tile of this room.
    /// </summary>
    public void MakeDestructibles(bool title = false)
    {
        if (_atlas == null)
        {
            initSpriteSheet();
        }

        Vector2 half = Size / 2;

        List<int> heightRand = new List<int>();

        for (int i = 0; i < Size.x; i++)
        {
            heightRand.Add(UnityEngine.Random.Range(0, 6));
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 2; i < heightRand.Count - 2; i += 2)
        {
            if (heightRand[i] > 1)
            {
                Vector3 Pos = new Vector3(i + Mathf.Floor(1 - half.x), -half.y + 0.75f - 0.00625f);

                Vector2 offset = new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y);
                RaycastHit2D leftCast = Physics2D.Raycast(new Vector2(Pos.x - 1.5f, Pos.y + 1) + offset, Vector2.down, 1, 1 << LayerMask.NameToLayer("Obstacles"));
                RaycastHit2D centerCast = Physics2D.Raycast(new Vector2(Pos.x, Pos.y + 1) + offset, Vector2.down, 1, 1 << LayerMask.NameToLayer("Obstacles"));
                RaycastHit2D rightCast = Physics2D.Raycast(new Vector2(Pos.x + 1.5f, Pos.y + 1) + offset, Vector2.down, 1, 1 << LayerMask.NameToLayer("Obstacles"));

                bool onTopofWall = leftCast.collider != null && centerCast.collider != null && rightCast.collider != null;

                if (title || (onTopofWall && _walls.Contains(centerCast.collider.gameObject)))
                {
                    // A roll of 5 (one in five) places a civilian two units higher. Rolls of 1–4
                    // pick a destructible whose sprites are named from the roll; for example, 3
                    // gives dest_0030 intact and dest_0031 to dest_0033 as its damage sprites.
                    int rand = UnityEngine.Random.Range(1, 6);

                    if (rand >= 5)
                    {
                        GameObject go = (GameObject)Instantiate(AssetManager.Instance.Load("Civilian"));

                        go.name = "Civilian_" + i + "_" + heightRand[i];

                        go.transform.SetParent(this.gameObject.transform);

                        Pos.y += 2;

                        go.transform.localPosition = Pos;
                    }
                    else
                    {
                        GameObject go = (GameObject)Instantiate(AssetManager.Instance.Load("Destructible"));
                        go.GetComponent<SpriteRenderer>().sprite     = _atlas["dest_" + rand.ToString("D3") + "0"];
                        go.GetComponent<DestructibleLife>().Sprites.Add(_atlas["dest_" + rand.ToString("D3") + "1"]);
                        go.GetComponent<DestructibleLife>().Sprites.Add(_atlas["dest_" + rand.ToString("D3") + "2"]);
                        go.GetComponent<DestructibleLife>().Sprites.Add(_atlas["dest_" + rand.ToString("D3") + "3"]);

                        go.name = "Destructible_" + i + "_" + heightRand[i];

                        go.transform.SetParent(this.gameObject.transform);

                        go.transform.localPosition = Pos;
                        go.AddComponent<BoxCollider2D>().isTrigger = true;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses the same column scheme as MakeDestructibles, but a light needs a height above 2, so
    /// both neighbouring rolls must be 3–5, a chance of 1/4. Lights hang 2.5 units below the top
    /// edge with a flare child and need no wall check. MakeWalls calls this last.
    /// </summary>
    public void MakeLights()
    {
        Vector2 half = Size / 2;

        List<int> heightRand = new List<int>();

        for (int i = 0; i < Size.x; i++)
        {
            heightRand.Add(UnityEngine.Random.Range(0, 6));
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 2; i < heightRand.Count - 2; i+=2)
        {
            if (heightRand[i] > 2)
            {
                Vector3 Pos = new Vector3(i + Mathf.Floor(1 - half.x), half.y - 2.5f);
                Vector2 offset = new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y);



                GameObject go = (GameObject)Instantiate(AssetManager.Instance.Load("Destructible"));
                int rand = UnityEngine.Random.Range(1, 3);
                go.GetComponent<SpriteRenderer>().sprite     = _atlas["light_" + rand.ToString("D4")];
                go.name = "Light_" + i + "_" + heightRand[i];
                go.transform.SetParent(this.gameObject.transform);

                go.transform.localPosition = Pos;

                go.AddComponent<BoxCollider2D>();
                // GetComponent assumes the Destructible prefab carries a CameraParallax.
                go.GetComponent<CameraParallax>().XFactor = 0.01f;

                GameObject flare = (GameObject)Instantiate(AssetManager.Instance.Load("LightFlare"));
                flare.GetComponent<SpriteRenderer>().sprite = _atlas["light_flare"];
                flare.transform.SetParent(go.transform);
                flare.transform.localPosition = new Vector3();
            }
        }
    }

    /// <summary>
    /// The level decides which trap kinds can appear, and one roll picks among them. Vertical
    /// spikes need a roll of 0.2 or less and level 4+, horizontal spikes 0.4 or less and level 8+,
    /// lasers 0.6 or less and level 12+, and saws 0.8 or less and level 16+. A low roll whose kind
    /// is locked falls through to later kinds. Example at level 10: 0.15 gives vertical spikes,
    /// 0.35 horizontal spikes and 0.5 nothing. Boss rush counts as level 24.
    /// </summary>
    public void MakeTraps()
    {
        var roll = UnityEngine.Random.Range(0f, 1f);

        int attempts = 0;

        int level = GameManager.Instance.CurrentLevel;

        if (GameManager.Instance.Mode == GameMode.BOSSRUSH)
        {
            level = 24;
        }

        do
        { 
            roll = UnityEngine.Random.Range(0f, 1f);

            attempts = 0;

            // Each builder is called up to 11 times until it reports that it placed something.
            if (roll <= 0.2f && level >= 4)
            {
                while(!makeSpikesVertical() && attempts < 10)
                {
                    attempts++;
                }
            }
            else if(roll <= 0.4f && level >= 8)
            {
                while (!makeSpikesHorizontal() && attempts < 10)
                {
                    attempts++;
                }
            }
            else if(roll <= 0.6f && level >= 12)
            {
                while (!makeLaserVertical() && attempts < 10)
                {
                    attempts++;
                }
            }
            else if(roll <= 0.8f && level >= 16)
            {
                makeSaws();
            }
            else if (level >= 24)
            {
                // From level 24 on, the outer loop rolls again whenever attempts reaches 10:
                // either a builder failed every try, or the roll was above 0.8. Below level 24 it
                // runs once.
                attempts = 10;
            }

        } while (attempts >= 10 && level >= 24);

    }

    /// <summary>
    /// Rolls 0 or 1 for Size.x − 2 columns. Four min passes make an interior column 1 only when it
    /// and the next four all rolled 1, a 1-in-32 chance. Only columns 3–6 are tried. With 35%
    /// chance spikes sit on the floor, otherwise on the ceiling turned 180°. Each needs a one-unit
    /// ray toward its surface to hit a wall tile of this room. Returns whether any spike was
    /// placed, which drives the retries in MakeTraps.
    /// </summary>
    private bool makeSpikesVertical()
    {
        Vector2 half = Size / 2;

        List<int> heightRand = new List<int>();

        bool floorFlag;

        for (int i = 0; i < Size.x - 2; i++)
        {
            heightRand.Add(UnityEngine.Random.Range(0, 2));
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        floorFlag   = UnityEngine.Random.Range(0f, 1f) < 0.35f;
        bool generated = false;

        for (int i = 3; i < heightRand.Count - 3 && i < 7; i++)
        {
            if (heightRand[i] == 0)
                continue;
            Vector3 Pos = new Vector3(i - half.x + 0.5f, floorFlag ? -half.y + 1.4f : half.y - 1.4f);
            Vector2 offset = new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y);
            RaycastHit2D cast = Physics2D.Raycast(new Vector2(Pos.x, Pos.y) + offset, floorFlag? Vector2.down : Vector2.up, 1, 
                                1 << LayerMask.NameToLayer("Obstacles") | 1 << LayerMask.NameToLayer("Cover"));

            Debug.DrawRay(Pos, Vector2.up);

            if (cast.collider != null && _walls.Contains(cast.collider.gameObject))
            {
                GameObject go = (GameObject)Instantiate(AssetManager.Instance.Load("Traps/Spike"));
                go.name = "SpikeVertical Trap";
                go.GetComponent<SpriteRenderer>().sprite     = _atlas["Spike"];
                go.transform.SetParent(this.gameObject.transform.Find("Static"));
                go.transform.localPosition = Pos;
                go.GetComponentInChildren<ObstacleDamage>().Damage = 10;

                if (!floorFlag)
                {
                    go.transform.localEulerAngles = new Vector3(0f, 0f, 180f);
                }

                generated = true;
            }
        }

        return generated;
    }

    /// <summary>
    /// Rolls 0–3 for Size.y − 2 rows, and three min passes leave each row nonzero with probability
    /// (3/4)⁴ ≈ 0.32. Spikes go 1.5 units in from the left or right wall (50/50), turned −90° on
    /// the left and 90° on the right. Each needs a one-unit sideways ray to hit a wall tile.
    /// Example for height 8: rows 2 and 3, at y = −0.5 and 0.5.
    /// </summary>
    private bool makeSpikesHorizontal()
    {
        Vector2 half = Size / 2;

        List<int> heightRand = new List<int>();

        bool leftFlag;

        for (int i = 0; i < Size.y - 2; i++)
        {
            heightRand.Add(UnityEngine.Random.Range(0, 4));
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        leftFlag   = UnityEngine.Random.Range(0f, 1f) < 0.5f;
        bool generated = false;

        for (int i = 2; i < heightRand.Count - 2; i++)
        {
            if (heightRand[i] == 0)
                continue;
            Vector3 Pos = new Vector3(leftFlag ? -half.x + 1.5f : half.x - 1.5f, i - half.y + 1.5f);
            Vector2 offset = new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y);
            RaycastHit2D cast = Physics2D.Raycast(new Vector2(Pos.x, Pos.y) + offset, leftFlag ? Vector2.left : Vector2.right, 1, 1 << LayerMask.NameToLayer("Obstacles"));

            if (cast.collider != null && _walls.Contains(cast.collider.gameObject))
            {
                GameObject go = (GameObject)Instantiate(AssetManager.Instance.Load("Traps/Spike"));
                go.name = "SpikeHorizontal Trap";
                go.GetComponent<SpriteRenderer>().sprite     = _atlas["Spike"];
                go.transform.SetParent(this.gameObject.transform.Find("Static"));
                go.transform.localPosition = Pos;
                go.GetComponentInChildren<ObstacleDamage>().Damage = 10;

                if (!leftFlag)
                {
                    go.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
                }
                else
                {
                    go.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
                }

                generated = true;
            }
        }

        return generated;
    }

    /// <summary>
    /// Places one blade near a top corner, left or right 50/50, inset by one unit. With 66% chance
    /// it gets either a full-width horizontal EndPoint or a vertical one. Otherwise it gets a
    /// vertical one. Size.x − 2 is exactly the span between the inset corners; for width 16 that is
    /// −7 to 7, or 14. Period is 1 or 2.
    /// </summary>
    private void makeSaws()
    {
        Vector2 half    = Size / 2;
        half.x      -= 1;
        half.y      -= 1;

        var leftFlag    = UnityEngine.Random.Range(0f, 1f) < 0.5f;
        var startFlag   = UnityEngine.Random.Range(0f, 1f) < 0.66f;

        GameObject go = (GameObject)Instantiate(AssetManager.Instance.Load("Traps/Blade"));
        go.name = "Saw Trap";
        go.transform.SetParent(this.gameObject.transform);
        go.transform.localPosition = new Vector3(leftFlag? -half.x : half.x, startFlag ? half.y : half.y);
        go.GetComponent<DragonBonesSprite>().DragonBonesPath = "Sprites/Stages/Stage" + GameManager.Instance.TileSet + "/Traps/saw";

        ObstacleMove move = go.GetComponent<ObstacleMove>();
        move.Period = (UnityEngine.Random.Range(0f, 1f) < 0.5f ? 1 : 2);

        go.GetComponentInChildren<ObstacleDamage>().Damage = 10;

        if (startFlag)
        {
            if (UnityEngine.Random.Range(0f, 1f) < 0.5f) //full horizontal
            {
                if (leftFlag)
                {
                    move.EndPoint = new Vector3(Size.x - 2, 0f, 0f);
                }
                else
                {
                    move.EndPoint = new Vector3(-Size.x + 2, 0f, 0f);
                }
            }
            else //full vertical
            {
                move.EndPoint = new Vector3(0f, -Size.y + 2, 0f);
            }
        }
        else
        {
            move.EndPoint = new Vector3(0f, -(Size.y - 2), 0f);
        }
    }

    /// <summary>
    /// Rolls 0–2 for each column. Seven min passes mean a column counts only if it and the next
    /// seven all rolled nonzero, (2/3)⁸ ≈ 4%. Only columns 3–5 are tried. Floor or ceiling is
    /// 50/50, with the laser turned ±90° and nudged 0.1 off the wall. One Delay of 3–6, drawn
    /// before the loop, is shared by all lasers placed in this call.
    /// </summary>
    private bool makeLaserVertical()
    {
        Vector2 half = Size / 2;

        List<int> heightRand = new List<int>();

        bool floorFlag;

        for (int i = 0; i < Size.x - 2; i++)
        {
            heightRand.Add(UnityEngine.Random.Range(0, 3));
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        for (int i = 0; i < heightRand.Count - 1; i++)
        {
            heightRand[i] = Mathf.Min(heightRand[i], heightRand[i + 1]);
        }

        floorFlag   = UnityEngine.Random.Range(0f, 1f) < 0.5f;
        int delay = UnityEngine.Random.Range(3, 7);
        bool generated = false;

        for (int i = 3; i < heightRand.Count - 3 && i < 6; i++)
        {
            if (heightRand[i] == 0)
                continue;
            Vector3 Pos = new Vector3(i - half.x + 0.5f, floorFlag ? -half.y + 1.4f : half.y - 1.4f);
            Vector2 offset = new Vector2(this.gameObject.transform.position.x, this.gameObject.transform.position.y);
            RaycastHit2D cast = Physics2D.Raycast(new Vector2(Pos.x, Pos.y) + offset, floorFlag? Vector2.down : Vector2.up, 1, 
                                1 << LayerMask.NameToLayer("Obstacles") | 1 << LayerMask.NameToLayer("Cover"));

            Debug.DrawRay(Pos, Vector2.up);

            if (cast.collider != null && _walls.Contains(cast.collider.gameObject))
            {
                GameObject go = (GameObject)Instantiate(AssetManager.Instance.Load("Traps/LaserVariable"));
                go.name = "Laser Trap";
                go.transform.SetParent(this.gameObject.transform);

                if (!floorFlag)
                {
                    go.transform.localEulerAngles = new Vector3(0f, 0f, -90f);
                    go.transform.localPosition = Pos + new Vector3(0f,0.1f,0f);

                }
                else
                {
                    go.transform.localEulerAngles = new Vector3(0f, 0f, 90f);
                    go.transform.localPosition = Pos + new Vector3(0f, -0.1f, 0f);
                }

                go.GetComponent<ObstacleLaser>().ActiveTime = 2;

                go.GetComponent<ObstacleLaser>().Delay = delay;

                //scale beam
                go.transform.Find("Beam").localScale = new Vector3((Size.y*3) - 7, 1.7f);

                go.GetComponentInChildren<ObstacleDamage>().Damage = 10;

                generated = true;
            }
        }

        return generated;
    }

    /// <summary>
    /// True when pos is within radius of an opened door along the door's wall and within 0.5 across
    /// it. Top and bottom doors are tested only for TOP, BOTTOM or ALL, and side doors only for
    /// LEFT, RIGHT or ALL. The 0.5 allows for the half-unit gap between door points and tile
    /// centres; for example, the bottom door is at y = −half.y and bottom tiles at −half.y + 0.5.
    /// </summary>
    private bool isInDoorRange(Vector3 pos, float radius, WallLoc w)
    {
        foreach (Vector3 d in DoorPositions)
        {
            bool isTopBottom = d == _doorLocs.bottom || d == _doorLocs.top;
            bool isLeftRight = d == _doorLocs.left || d == _doorLocs.right;
            bool isTopBotWall = w == WallLoc.TOP || w == WallLoc.BOTTOM;
            bool isLeftRightWall = w == WallLoc.LEFT || w == WallLoc.RIGHT;


            if (isTopBottom && (isTopBotWall || w == WallLoc.ALL))
            {
                if (Mathf.Abs(pos.x - d.x) <= radius && Mathf.Abs(pos.y - d.y) <= 0.5f)
                    return true;
            }
            else if (isLeftRight && (isLeftRightWall || w == WallLoc.ALL))
            {
                if (Mathf.Abs(pos.y - d.y) <= radius && Mathf.Abs(pos.x - d.x) <= 0.5f)
                    return true;
            }

        }

        return false;
    }

    private bool isInDoorRangeExit(Vector3 pos, float radius)
    {
        foreach (Vector3 d in DoorPositions)
        {
            if (d == Exit && (d == _doorLocs.bottom || d == _doorLocs.top))
                if (Mathf.Abs(pos.x - d.x) <= radius && Mathf.Abs(pos.y - d.y) <= 0.5f)
                    return true;
        }

        return false;
    }

    /// <summary>
    /// Counts room colliders at the tile's world position. More than one means the tile lies inside
    /// a neighbour as well as this room. Each such hit adds to _RoomErrors. Tiles in the two
    /// outermost columns, x = ±(Size.x/2 − 0.5), still return false, so they keep their shadow.
    /// </summary>
    private bool isInOtherRoomRange(Vector3 pos)
    {
        int layerMask = 1 << LayerMask.NameToLayer("Rooms");

        Collider2D[] results = Physics2D.OverlapPointAll(new Vector2(pos.x + this.gameObject.transform.position.x, pos.y + this.gameObject.transform.position.y), layerMask);

        if (results.Length > 1)
        {
            _RoomErrors++;

            if (_RoomErrors >= 14)
            {
                Manager.RegenFlag = true;
            }

            if (pos.x == Size.x/2 - 0.5f || pos.x == -Size.x / 2 + 0.5f)
                return false;
            else
                return true;
        }
        else
            return false;
    }

    /// <summary>
    /// Gathers Obstacles and Traps colliders inside the room's area. It skips pieces without
    /// WallProperties, doors, and pieces whose parent name holds neither ROOM_ nor Room. A piece is
    /// cut if it lies in two rooms and is not a corner, in three or more rooms, or deals damage.
    /// Every Rooms-layer collider it meets must carry a RoomBehaviour.
    /// </summary>
    public void CleanUpHangingWalls()
    {
        Vector2 half = Size / 2;

        int mask = 1 << LayerMask.NameToLayer("Obstacles");
        mask = mask | 1 << LayerMask.NameToLayer("Traps");

        Collider2D[] results = Physics2D.OverlapAreaAll(new Vector2(this.gameObject.transform.position.x - half.x, this.gameObject.transform.position.y - half.y),
                                 new Vector2(this.gameObject.transform.position.x + half.x, this.gameObject.transform.position.y + half.y),
                                 mask);

        bool horzFlag = Exit.x < 0;

        int c = 0;
        int cut = 0;

        foreach (Collider2D r in results)
        {
            WallProperties prop = r.gameObject.GetComponent<WallProperties>();
            if (prop == null)
                continue;

            if (prop != null && prop.IsDoor)
                continue;
            if (!prop.Parent.gameObject.name.Contains("ROOM_") && !prop.Parent.gameObject.name.Contains("Room"))
                continue;
            c++;

            int layerMask = 1 << LayerMask.NameToLayer("Rooms");

            Collider2D[] other = Physics2D.OverlapPointAll(r.transform.position, layerMask);

            if ((other.Length > 1 && !r.gameObject.GetComponent<WallProperties>().IsCorner) || other.Length > 2 || r.GetComponent<ObstacleDamage>() != null)
            {
                cut++;

                bool foundFlag = false;
                // Rooms are visited in the order OverlapPointAll returns them. Each one before a
                // room sharing this CenterPosition.x receives a hidden door at the piece's
                // position. Reaching such a room stops the loop and keeps the piece. Otherwise the
                // piece is destroyed immediately after the loop.
                foreach (Collider2D o in other)
                {
                    if (this.CenterPosition.x == o.gameObject.GetComponent<RoomBehaviour>().CenterPosition.x)
                    {
                        foundFlag = true;
                        cut--;
                        break;
                    }

                    GameObject door = (GameObject)Instantiate(AssetManager.Instance.Load("RoomDoor"));

                    door.transform.position = r.gameObject.transform.position;

                    door.transform.SetParent(o.gameObject.transform);

                    door.GetComponent<WallProperties>().IsDoor = true;

                    GOMacros.SetVisible(door, false);
                    GOMacros.SetScale(door, 0, 0, 0);
                    door.SetActive(false);

                    o.gameObject.GetComponent<RoomBehaviour>().addDoor(door);
                    door.GetComponent<WallProperties>().Parent = o.gameObject.GetComponent<RoomBehaviour>();

                    if (r.gameObject.GetComponent<ObstacleDamage>() != null)
                    {
                        Destroy(r.gameObject);
                    }
                }

                if(!foundFlag)
                    DestroyImmediate(r.gameObject);

            }
        }
        _walls.TrimExcess();
    }


    /// <summary>
    /// Enabling shows and activates each door and then tweens it to full scale over 0.3 s.
    /// Disabling tweens it to zero and only deactivates and hides it in the completion callback, so
    /// the shrink stays visible.
    /// </summary>
    public void SetDoorsEnabled(bool b)
    {
        if (b)
        {
            foreach (GameObject go in _doorObjects)
            {
                GOMacros.SetVisible(go, true);
                LeanTween.scale(go, new Vector3(1, 1, 1), 0.3f);
                go.SetActive(true);
            }
        }
        else
        {
            foreach(GameObject go in _doorObjects)
            { 
                LeanTween.scale(go, new Vector3(0, 0, 0), 0.3f).setOnComplete(() =>
                {
                    go.SetActive(false);
                    GOMacros.SetVisible(go, false);
                });
            }
        }
    }
}
