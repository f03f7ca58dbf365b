/*
 * Points an on-screen marker at the nearest Enemy-tagged object. A coroutine picks the enemy
 * nearest the main camera once a second while AutoUpdate is on; Update rotates the marker by the
 * camera-to-target angle, places it on the edge of a 768 by 432 rectangle through edgeOfView, and
 * shows it only while the target's renderer is off screen and over 10 units away. With AutoUpdate
 * off, the marker destroys itself once its target is gone or its Entity is disabled.
 */
using UnityEngine;
using System.Collections;

public class EnemyLocator : MonoBehaviour
{
    public GameObject Camera;
    public GameObject Target;
    public bool AutoUpdate = true;

    private Vector2 _screenArea;

    private void Awake()
    {
        Camera = GameObject.FindGameObjectWithTag("MainCamera");
        Target = null;
        _screenArea = new Vector2(768.0f, 432.00003f);
    }

    void Start()
    {
        StartCoroutine(searchTarget());
    }

    IEnumerator searchTarget()
    {
        while (gameObject != null && AutoUpdate)
        {
            GameObject[] gos = GameObject.FindGameObjectsWithTag("Enemy");
            // Only enemies closer than 999 units can be picked; when none are, Target keeps its
            // previous value.
            float closest = 999;

            foreach (GameObject go in gos)
            {
                float distance = GOMacros.getDistanceTo(go, Camera);
                if (distance < closest)
                {
                    Target = go;
                    closest = distance;
                }
            }

            yield return new WaitForSeconds(1.0f);
        }
    }

    // Update is called once per frame
    void Update()
    {
        bool isActive = Target != null && Target.GetComponent<Entity>() != null && Target.GetComponent<Entity>().enabled;
        if (Camera != null && isActive)
        {
            Vector3 angleVector = gameObject.transform.eulerAngles;

            // Update our angle.
            angleVector.z = GOMacros.getAngleTo(Camera, Target);
            gameObject.transform.eulerAngles = angleVector;
            gameObject.GetComponent<RectTransform>().anchoredPosition = edgeOfView(_screenArea, angleVector.z);

            bool a = !Target.GetComponentInChildren<Renderer>().isVisible;
            a = a && GOMacros.getDistanceTo(Target, Camera) > 10;

            gameObject.GetComponent<UnityEngine.UI.Image>().enabled = a;
        }

        // Hidden rather than destroyed while searching continues, so it can reappear once a new
        // target is found.
        if (AutoUpdate && !isActive)
        {
            gameObject.GetComponent<UnityEngine.UI.Image>().enabled = false;
        }

        if (!AutoUpdate && !isActive)
        {
            Destroy(gameObject);
        }

    }

    /// <summary>
    /// Projects a ray from the rectangle's centre at the given angle onto its border. With 768 by
    /// 432, a is about 29.4 degrees; 0 degrees gives (384, 0), 90 gives about (0, 216) and 180
    /// gives about (-384, 0).
    /// </summary>
    Vector2 edgeOfView(Vector2 rect, float deg)
    {
        float PI = Mathf.PI;
        float twoPI = PI * 2;
        float rad = Mathf.Deg2Rad * deg;

        while (rad < -PI) rad += twoPI;
        while (rad > PI) rad -= twoPI;

        float w = rect.x;
        float h = rect.y;
        float a = Mathf.Atan2(h, w);
        float t = Mathf.Tan(rad);

        int quadrant;

        // Quadrants 1 and 3 hit the right and left sides and use x = ±w/2, y = x·tan; quadrants 4
        // and 2 hit the top and bottom and use y = ±h/2, x = y/tan.
        if (rad > -a && rad <= a)
        {
            quadrant = 1;
        }
        else if (rad > a && rad <= PI - a)
        {
            quadrant = 4;
        }
        else if (rad > PI - a || rad <= -(PI - a))
        {
            quadrant = 3;
        }
        else
        {
            quadrant = 2;
        }

        Vector2 result = Vector2.zero;

        float sideX = 1;
        float sideY = -1;

        switch (quadrant)
        {
            case 1: sideY = 1; break;
            case 2: sideX = -1; break;
            case 3: sideX = -1; break;
            case 4: sideY = 1; break;
        }

        if (quadrant == 1 || quadrant == 3)
        {
            result.x += sideX * (w / 2);
            result.y += sideY * (w / 2) * t;
        }
        else
        {
            result.x += sideX * (h / (2 * t));
            result.y += sideY * (h / 2);
        }

        return result;
    }
}
