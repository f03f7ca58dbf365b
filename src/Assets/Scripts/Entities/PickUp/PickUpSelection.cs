/*
 * Shows a floating localized label over this pickup and runs the base class's fixed-step logic
 * until something collects it. On pickup it stops that logic, zooms the camera onto itself, plays
 * a sound, hides the label, opens the power-up popup for the collector, plays its "Destroyed"
 * animation and counts an upgrade achievement. Start must run before doPickup, because Start sets
 * both the label and the popup handler.
 */
using UnityEngine;

public class PickUpSelection : PickUpBase
{
    bool _willUpdate;
    PowerUpScreenHandler powerHandler;
    GameObject _alienText;

    void Start()
    {
        _willUpdate = true;
        _alienText = (GameObject)GameObject.Instantiate(AssetManager.Instance.Load("UI/InGame/FloatingText"),
                                                            gameObject.transform.position + new Vector3(0, 0, 0), new Quaternion());
        _alienText.GetComponent<FloatingTextScript>().Initialize(gameObject, LocalizableText.getLocalTextAt("game_rescue"), -1);  
        powerHandler = GameObject.Find("CanvasUI").GetComponent<PowerUpScreenHandler>();
    }

    void Update ()
    {

    }

    void FixedUpdate()
    {
        if(_willUpdate)
            base.FixedUpdate();

    }

    protected override void doPickup(GameObject go) 
    {
        gameObject.tag = "Untagged";
        // Clearing the flag stops FixedUpdate from calling base.FixedUpdate, so the base logic no
        // longer runs for this object once it has been collected.
        _willUpdate = false;

        GameObject.FindGameObjectWithTag("MainCamera").GetComponent<CameraTarget>().ZoomCamera(4, 0.33f, gameObject);
        _owner = go;
        AudioManager.Instance.PlayOneShot((AudioClip)AssetManager.Instance.Load("Audio/powerup"), 1.0f);
        GOMacros.SetVisible(_alienText, false);
        powerHandler.ShowPopUp(_owner, false);
        gameObject.GetComponentInChildren<Animator>().Play("Destroyed");
        AchievementManager.Instance.AddAchievementCounter(AchievementManager.ACHIEVEMENT_UPGRADES, 1);
    }
}
