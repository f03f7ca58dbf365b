/*
 * Targeting helpers added as extensions to GameObject. The Enemy or Player tag of the looking
 * object decides which layer counts as its opponent and which colliders it may target. Other
 * helpers test whether an angle lies inside a forward arc and whether the nearest thing a ray
 * meets is something other than cover or an obstacle. getTargetMask supplies the opponent layer to
 * checkLineOfSight's raycast.
 */
using UnityEngine;

public static class TargetFunctions
{
    /// <summary>
    /// Returns the local offset of the first child SpriteRenderer. If that sprite sits one level
    /// deeper, its parent's offset is added too, and only that one extra level counts. It returns
    /// zero for a null object, when there is no sprite, or when the sprite is on go itself.
    /// </summary>
    public static Vector2 getSpriteOffset(this GameObject go)
    {
        if (go == null)
            return new Vector2();

        SpriteRenderer sprite = go.GetComponentInChildren<SpriteRenderer>();

        if (sprite != null && sprite.gameObject != go)
        {
            Vector2 result = new Vector2(
                sprite.gameObject.transform.localPosition.x,
                sprite.gameObject.transform.localPosition.y);

            if (sprite.gameObject.transform.parent != go.transform)
            {
                result.x += sprite.gameObject.transform.parent.localPosition.x;
                result.y += sprite.gameObject.transform.parent.localPosition.y;
            }

            return result;
        }
        return new Vector2();
    }

    /// <summary>
    /// An Enemy looks for the Players layer and a Player for the Enemies layer. Any other tag gives
    /// 0, so checkLineOfSight then adds no target layer.
    /// </summary>
    public static int getTargetMask(this GameObject go)
    {
        return 
            (go.tag == "Enemy") ? 1 << LayerMask.NameToLayer("Players") : 
            (go.tag == "Player") ? 1 << LayerMask.NameToLayer("Enemies") :
            0;
    }

    public static bool isValidTarget(this GameObject go, Collider2D target, bool intercept = true)
    {
        if (target == null)
            return false;

        // Only box colliders can be targets.
        bool isCollider = (target != null) && (target as BoxCollider2D);

        if (go.tag == "Enemy")
        { //Only valid for a player
            return
                isCollider && 
                target.gameObject.tag == "Player";

        }
        else if (go.tag == "Player")
        {
            Bullet bullet = target.gameObject.GetComponent<Bullet>();
            bool isEnemy =
                target.gameObject.GetComponent<Entity>() != null &&
                target.gameObject.GetComponent<Entity>().enabled;
            // && binds tighter than ||, so intercept gates only the bullet-source test, and a
            // target tagged Enemy counts whatever intercept is.
            bool isEnemyBullet =
                target.gameObject.tag == "Enemy" ||
                (bullet != null && bullet.Source != null && bullet.Source.tag == "Enemy") &&
                intercept;

            isCollider &=
                isEnemy ||
                isEnemyBullet;
            return isCollider;
        }
        else return false;
    }

    public static bool isValidAngle(this GameObject go, float angleDeg, float angleArc)
    {
        //Flip angle if sprite is flipped.
        SpriteRenderer sprite = go.GetComponentInChildren<SpriteRenderer>();
        // The arc is centred on 0 degrees, and flipX turns the angle by 180. For example, 270 with
        // flipX becomes 450 and then 90. With an arc of 60, only angles above 330 or below 30
        // pass.
        if (sprite.flipX)
        {
            angleDeg += 180;
            if (angleDeg > 360)
            {
                angleDeg -= 360;
            }
        }

        if (angleDeg < 0)
            angleDeg += 360;

        return angleDeg > 360 - angleArc * 0.5f || angleDeg < 0 + angleArc * 0.5f;
    }

    public static bool checkLineOfSight(this GameObject go, Collider2D c, Vector2 source, float angle, float length)
    {
        //Don't allow to see behind cover or obstacles.

        int MASK_HIT_DETECTIOIN = (1 << LayerMask.NameToLayer("Cover")); //Raycast will not ignore cover.
        MASK_HIT_DETECTIOIN |= (1 << LayerMask.NameToLayer("Obstacles")); //Raycast will not ignore obstacles.
        MASK_HIT_DETECTIOIN |= getTargetMask(go);


        RaycastHit2D[] hit = Physics2D.RaycastAll(source, 
            new Vector2(
                Mathf.Cos(angle * Mathf.Deg2Rad) * length,
                Mathf.Sin(angle * Mathf.Deg2Rad) * length
            ),
            length, MASK_HIT_DETECTIOIN);

        if (hit.Length == 0)
            return false;

        bool outcome = false;

        //Check that the first hit is not a wall.
        for (int x = 0; x < 1 && x < hit.Length; ++x)
        {
            // RaycastAll returns hits ordered by distance, and only the first is examined. The
            // result is true when the nearest hit is neither cover nor an obstacle.
            outcome |= hit[x].collider.gameObject.layer != LayerMask.NameToLayer("Cover") &&
                hit[x].collider.gameObject.layer != LayerMask.NameToLayer("Obstacles");
        }
        return outcome;
    }
}
