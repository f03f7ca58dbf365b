using UnityEngine;

// Power-up: pulls the coins within Radius to its unit
public class CoinMagnet : MonoBehaviour
{
    public float Radius = 3;

    private const float _pullSpeed = 12f;

    void FixedUpdate()
    {
        Vector3 target = transform.position + (Vector3)gameObject.getSpriteOffset();
        float step = _pullSpeed * Time.fixedDeltaTime;
        foreach (Collider2D c in Physics2D.OverlapCircleAll(target, Radius))
        {
            if (c.GetComponent<PickUpCoin>() == null)
            {
                continue;
            }
            // stop its hover so it follows the pull
            LeanTween.cancel(c.gameObject);
            Vector3 to = target - c.transform.position;
            c.transform.position = to.magnitude <= step ? target : c.transform.position + to.normalized * step;
        }
    }
}
