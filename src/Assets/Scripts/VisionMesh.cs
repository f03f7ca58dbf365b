/*
 * Draws a sweeping fan-shaped vision cone as a runtime mesh and uses the same raycasts to find
 * targets on the Players layer. Start creates a child "Vision" object holding the mesh. Each
 * Update, if within 30 units of the camera and no lock timeout is running, updateAngle turns the
 * facing and updateMesh rebuilds the fan. Taking a target starts the Timeout countdown, spawns an
 * effect and sends OnVisionLocked. OnVisionLost is sent when the target leaves range or line of
 * sight. EntityOnDeath stops further rebuilds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Vert = UnityEngine.Vector3;
using VertList = System.Collections.Generic.List<UnityEngine.Vector2>;


public class VisionMesh : MonoBehaviour
{
    public Material VisionMat;


    /// <summary>
    /// Degrees per second added to _facing. Its sign flips to bounce the cone between MinAngle and
    /// MaxAngle.
    /// </summary>
    public float Speed = 30;
    public float Arc = 20;
    public float Range = 8;
    public float Timeout = 2;
    public float StartAngle = 0;
    /// <summary>
    /// A value of -1 in either limit turns the bounce off, so the cone spins a full circle.
    /// </summary>
    public float MinAngle = -1;
    public float MaxAngle = -1;

    /// <summary>
    /// Cleared by EntityOnDeath so Update stops rebuilding the mesh.
    /// </summary>
    private bool _willUpdate = true;


    private GameObject _cone;
    private GameObject _currentTarget;
    private GameObject _camera;

    MeshFilter _meshFilter;
    MeshRenderer _meshRenderer;


    /// <summary>
    /// Fan points in this object's local space, rebuilt on every updateMesh call. After the apex is
    /// inserted, index 0 is the apex.
    /// </summary>
    VertList _vertex;
    Vert[] _vArray;

    private int[] _tris;
    private Vector2[] _uvs;

    /// <summary>
    /// Centre direction of the cone in degrees, counterclockwise from +x. It is wrapped back below
    /// 360 only while increasing.
    /// </summary>
    private float _facing;

    //Time until target can be found.
    private float _curTime;

    // Use this for initialization
    void Awake()
    {
    }

    protected void Start()
    {
        _cone = new GameObject();
        _cone.name = "Vision";
        _cone.transform.SetParent(gameObject.transform);
        _cone.transform.localPosition = new Vector3();

        Mesh mesh = new Mesh();
        // The mesh is filled before the filter exists, so the first frame already shows a cone.
        updateMesh(mesh);

        _meshFilter = _cone.AddComponent<MeshFilter>();
        _meshRenderer = _cone.AddComponent<MeshRenderer>();

        _meshFilter.mesh = mesh;

        _meshRenderer.material = VisionMat;
        _meshRenderer.material.color = new Color(1, 0, 0, 0.5f);

        _meshRenderer.receiveShadows = false;
        _meshRenderer.useLightProbes = false;
        _meshRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        _meshRenderer.reflectionProbeUsage = UnityEngine.Rendering.ReflectionProbeUsage.Off;

        Color oldcolor = _cone.GetComponent<Renderer>().material.color;
        Color newcolor = oldcolor;

        _cone.GetComponent<Renderer>().material.color = newcolor;

        _facing = StartAngle;
        
        // Sorting order -1 draws the cone just behind order-0 sprites on the Characters layer.
        _cone.GetComponent<Renderer>().sortingLayerName = "Characters";
        _cone.GetComponent<Renderer>().sortingOrder = -1;

        // Used by Update to skip work when this object is far from the camera.
        _camera = GameObject.FindGameObjectWithTag("MainCamera");
    }

    bool approxPoint(Vert v1, Vert v2)
    {
        float m1 = Mathf.Sqrt(Mathf.Pow(v1.y, 2) + Mathf.Pow(v1.x, 2)),
            m2 = Mathf.Sqrt(Mathf.Pow(v2.y, 2) + Mathf.Pow(v2.x, 2));

        return Mathf.Abs(m1 - m2) < 0.2f;
    }

    void updateMesh(Mesh mesh)
    {
        mesh.Clear();

        
        _vertex = new VertList();

        // Rays stop at obstacles, cover and players. resList[2] holds the Players layer index,
        // which is used to recognise targets.
        int MASK_HIT_DETECTIOIN = (1 << LayerMask.NameToLayer("Obstacles"));
        MASK_HIT_DETECTIOIN |= (1 << LayerMask.NameToLayer("Cover"));

        int[] resList = new int[] { LayerMask.NameToLayer("Obstacles"), LayerMask.NameToLayer("Cover"), LayerMask.NameToLayer("Players") };

        MASK_HIT_DETECTIOIN |= (1 << LayerMask.NameToLayer("Players"));


        Vector2 source = new Vector2(gameObject.transform.position.x, gameObject.transform.position.y);
        float length = this.Range;
        float arc = this.Arc;

        // Finds one collider on those layers within Range; its corners may be added to the cone
        // below.
        Collider2D closeObject = Physics2D.OverlapCircle(source, length, MASK_HIT_DETECTIOIN);

        // One ray every 5 degrees, counting both ends. For example, Arc 20 gives 4 steps, so 5
        // rays at -10, -5, 0, 5 and 10 around _facing.
        float angleCount = Mathf.Ceil(arc / 5.0f);

        for (int i = 0; i <= angleCount; ++i)
        {
            float curAngle = arc / angleCount * i;
            Vector2 point = new Vector2(
                Mathf.Cos((_facing + curAngle - arc * 0.5f) * Mathf.Deg2Rad) * length,
                Mathf.Sin((_facing + curAngle - arc * 0.5f) * Mathf.Deg2Rad) * length
            );

            // point serves as the direction; distance is capped at Range.
            RaycastHit2D hit = Physics2D.Raycast(source, point, length, MASK_HIT_DETECTIOIN);
            if (hit.collider != null)
            {
                // Blocked rays end at the hit, converted to local space. Unblocked rays use point,
                // an offset from the source, directly.
                _vertex.Add(base.transform.InverseTransformPoint(hit.point));

                // The first Players hit becomes the target while none is held; setCurrentTarget
                // also refuses while the timeout is running.
                if (hit.collider && hit.collider.gameObject.layer == resList[2] && _currentTarget == null)
                {
                    setCurrentTarget(hit.collider.gameObject);
                }

            }
            else
            {
                _vertex.Add(point);
            }

        }
        
        //Add game object dimensions to vis cone
        Collider2D c = closeObject;
        if (c != null && c as BoxCollider2D)
        {
            Vector3 enPos = c.gameObject.transform.position;
            float apAngleRad = Mathf.Atan2(enPos.y - gameObject.transform.position.y, enPos.x - gameObject.transform.position.x);

            float apAngleDeg = apAngleRad * Mathf.Rad2Deg;
            if (apAngleDeg < 0)
                apAngleDeg += 360;

            float angleDiff = Mathf.Abs(apAngleDeg - _facing) % 360;
            // The angular distance is folded into 0..180. For example, facing 350 and a collider
            // at 10 gives 340, folded to 20, which is inside Arc 30 because 20 < 24.
            bool inSensorAngle = Mathf.Min(angleDiff, 360 - angleDiff) < arc - 6;

            if (inSensorAngle)
            {
                // The box corners are pulled in by 0.05 and converted to local offsets, which then
                // serve as ray directions from the source.
                Vert bottomL = base.transform.InverseTransformPoint(new Vector2(c.bounds.min.x + 0.05f, c.bounds.min.y + 0.05f));
                Vert topL = base.transform.InverseTransformPoint(new Vector2(c.bounds.min.x + 0.05f, c.bounds.max.y - 0.05f));
                Vert bottomR = base.transform.InverseTransformPoint(new Vector2(c.bounds.max.x - 0.05f, c.bounds.min.y + 0.05f));
                Vert topR = base.transform.InverseTransformPoint(new Vector2(c.bounds.max.x - 0.05f, c.bounds.max.y - 0.05f));

               RaycastHit2D htbl = Physics2D.Raycast(source, bottomL, length, MASK_HIT_DETECTIOIN);
               RaycastHit2D htcl = Physics2D.Raycast(source, topL, length, MASK_HIT_DETECTIOIN);
               RaycastHit2D htbr = Physics2D.Raycast(source, bottomR, length, MASK_HIT_DETECTIOIN);
               RaycastHit2D httr = Physics2D.Raycast(source, topR, length, MASK_HIT_DETECTIOIN);
                


                // Only rays whose first hit is this collider add a vertex. These vertices come
                // after the sweep points.
                if (htbl.collider == c)
                    _vertex.Add(base.transform.InverseTransformPoint(htbl.point));

                if (htcl.collider == c)
                    _vertex.Add(base.transform.InverseTransformPoint(htcl.point));

                if (htbr.collider == c)
                    _vertex.Add(base.transform.InverseTransformPoint(htbr.point));

                if (httr.collider == c)
                    _vertex.Add(base.transform.InverseTransformPoint(httr.point));

                if (
                    htbl.collider == c ||
                    htcl.collider == c ||
                    htbr.collider == c ||
                    httr.collider == c)
                {
                    // A corner ray that reaches a Players collider can also take the target.
                    if (c.gameObject.layer == resList[2] && _currentTarget == null)
                    {
                        setCurrentTarget(c.gameObject);
                    }

                }

            }
        }

        
        


        // The apex goes first so every triangle fans out from index 0.
        _vertex.Insert(0, new Vector3(0,0));
        _vArray = new Vert[_vertex.Count];

        for (int v = 0; v < _vArray.Length; ++v)
        {
            _vArray[v] = new Vector3(_vertex[v].x, _vertex[v].y);
        }


        mesh.vertices = _vArray;

        

        // n vertices give n-2 triangles (0, k, k+1). For example, 5 rays plus the apex make 6
        // vertices, 4 triangles and 12 indices.
        int tLength = 3 * (_vArray.Length - 2);

        _tris = new int[tLength];

        int curTri = 0;
        int idx = 0;

        int i2 = 1;
        int i3 = 2;

        for (int i = 0; i < tLength; i += 3)
        {
            _tris[curTri] = idx;
            curTri++;
            _tris[curTri] = i2;
            curTri++;
            _tris[curTri] = i3;
            curTri++;

            // Outlines each triangle in the Scene view for debugging.
            Debug.DrawLine(base.transform.TransformPoint(_vArray[idx]), base.transform.TransformPoint(_vArray[i2]));
            Debug.DrawLine(base.transform.TransformPoint(_vArray[i2]), base.transform.TransformPoint(_vArray[i3]));
            Debug.DrawLine(base.transform.TransformPoint(_vArray[i3]), base.transform.TransformPoint(_vArray[idx]));

            i2++;
            i3++;
        }

        mesh.triangles = _tris;

        _uvs = new Vector2[_vertex.Count];

        for (int i = 0; i < _vertex.Count; ++i)
        {
            // UVs alternate by index, starting with the apex at (0,0).
            if (i % 2 == 0)
            {
                _uvs[i] = new Vector2(0, 0);
            }
            else
            {
                _uvs[i] = new Vector2(1, 1);
            }
        }

        mesh.uv = _uvs;

        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }


    bool clockLess(Vector2 a, Vector2 b)
    {
        Vector2 center = Vector2.zero;
        if (a.x - center.x >= 0 && b.x - center.x < 0)
            return true;
        if (a.x - center.x < 0 && b.x - center.x >= 0)
            return false;
        if (a.x - center.x == 0 && b.x - center.x == 0)
        {
            if (a.y - center.y >= 0 || b.y - center.y >= 0)
                return a.y > b.y;
            return b.y > a.y;
        }

        // compute the cross product of vectors (center -> a) x (center -> b)
        float det = (a.x - center.x) * (b.y - center.y) - (b.x - center.x) * (a.y - center.y);
        if (det < 0)
            return true;
        if (det > 0)
            return false;

        // points a and b are on the same line from the center
        // check which point is closer to the center
        float d1 = (a.x - center.x) * (a.x - center.x) + (a.y - center.y) * (a.y - center.y);
        float d2 = (b.x - center.x) * (b.x - center.x) + (b.y - center.y) * (b.y - center.y);
        return d1 > d2;
    }


    // Update is called once per frame

    protected void Update()
    {
        // Counts down to 0. While it is above 0 the cone is cleared and the facing is frozen.
        _curTime = Mathf.Max(0, _curTime - Time.deltaTime);

        // Beyond 30 units from the camera the mesh is cleared instead of rebuilt.
        if (gameObject.getDistanceTo(_camera) <= 30.0f)
        {
            if (_curTime == 0)
            {
                updateAngle();

                if (_willUpdate)
                {
                    updateMesh(_meshFilter.mesh);
                }
            }
            else
            {
                _meshFilter.mesh.Clear();
            }
            
        }
        else
        {
            _meshFilter.mesh.Clear();
        }

        // The lock is rechecked only after the timeout ends, by casting a ray toward the target up
        // to Range.
        if (_currentTarget && _curTime == 0)
        {
            float angle = gameObject.getAngleTo(_currentTarget);

            bool sight = TargetFunctions.checkLineOfSight(
                this.gameObject,
                _currentTarget.GetComponent<BoxCollider2D>(),
                gameObject.getGlobalPos(),
                angle,
                this.Range);

            // The lock drops when the distance reaches Range + 0.5 (8.5 for Range 8) or when the
            // ray is blocked.
            if (!(gameObject.getDistanceTo(_currentTarget) < this.Range + 0.5f ) || !sight)
            {
                _currentTarget = null;
                gameObject.SendMessage("OnVisionLost", null, SendMessageOptions.DontRequireReceiver);
            }
        }
    }


    void updateAngle()
    {
        if (_currentTarget == null)
        {
            // Turns only while unlocked; for example, Speed 30 moves 0.5 degrees in a 1/60 s
            // frame.
            _facing += this.Speed * Time.deltaTime;
            if (_facing > 360)
            {
                _facing -= 360;
            }

            if (MinAngle != -1.0f &&
                MaxAngle != -1.0f)
            {
                if (_facing < MinAngle ||
                    _facing > MaxAngle)
                {
                    // Reversing Speed once past a limit bounces the sweep. The facing can
                    // overshoot by one frame's step before it turns back.
                    Speed *= -1.0f;
                }
            }
        }
    }

    private void EntityOnDeath()
    {
        _willUpdate = false;

        _meshFilter.mesh.Clear();
    }

    void setCurrentTarget(GameObject go)
    {
    
        // A new lock is refused until Timeout seconds have passed since the last one.
        if (_curTime != 0)
            return;

        _curTime = Timeout;
        _currentTarget = go;

        // The effect spawns at this object, then is reparented onto the target's origin.
        GameObject particle = Instantiate(AssetManager.Instance.Load("YellowExplosion"), gameObject.transform.position, gameObject.transform.rotation) as GameObject;
        ParticleSystem ps = particle.GetComponent<ParticleSystem>();
        ps.Play();

        ps.GetComponent<Renderer>().sortingLayerName = "Animations";
        particle.AddComponent<ParticleAutoDestroy>();
        ps.transform.SetParent(_currentTarget.transform);
        ps.transform.localPosition = Vector3.zero;
        // Notifies this object's other components of the locked target; no receiver is required.
        gameObject.SendMessage("OnVisionLocked", _currentTarget, SendMessageOptions.DontRequireReceiver);
    }
}
