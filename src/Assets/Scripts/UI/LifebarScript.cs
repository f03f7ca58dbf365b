/*
 * Drives an entity's floating life bar. Awake finds the named children. Init resets the bar
 * colours, hides the bar and shows the parent Entity's health and shield. Callers then push values
 * through RefreshDisplay, RefreshDisplayText and RefreshAmmo. The two stat icons play a pulse
 * tween one second after Init and again the first time the bar is shown.
 */
using UnityEngine;
using System.Collections.Generic;

public class LifebarScript : MonoBehaviour {

    GameObject _dim;
    GameObject _aHP;
    GameObject _aSH;
    GameObject _tHP;
    GameObject _tSH;
    GameObject _ammo;
    List<GameObject> _pips;
    /// <summary>
    /// Loaded once in Awake. RefreshAmmo instantiates it on demand, and _pips keeps every pip it
    /// creates without ever shrinking.
    /// </summary>
    Object _pipPrefab;

    bool _didAnimate;

    // Use this for initialization
    void Awake () {
        _dim = transform.Find("Dim").gameObject;
        _aHP = transform.Find("Anchor_H").gameObject;
        _aSH = transform.Find("Anchor_S").gameObject;
        _tHP = transform.Find("HP").gameObject;
        _tSH = transform.Find("SH").gameObject;
        _ammo = transform.Find("Ammo").gameObject;

        _ammo.SetScale(0.8f, 0.8f, 1);
        
        _pips = new List<GameObject>();

        _pipPrefab = AssetManager.Instance.Load("Sprites/Lifebar/Ammo");

    }

	void Start () {
	}

    void animate(GameObject icon, float time)
    {
        // The icon starts at 1.2 scale and tweens down to half scale and opaque white over the
        // given time.
        icon.SetScale(1.2f, 1.2f, 1);
        icon.SetColor(256, 256, 256, 160);

        LeanTween.scale(icon, new Vector3(0.5f, 0.5f, 0.5f), time);
        LeanTween.color(icon, new Color(1.0f, 1.0f, 1.0f, 1.0f), time);
    }
    public void Init()
    {
        //init stats
        _aSH.transform.Find("Shield").gameObject.SetColor(000, 255, 255, 255);
        _aHP.transform.Find("HP").gameObject.SetColor(255, 000, 000, 255);

        gameObject.SetScale(1f, 1f, 1f);
        SetVisible(false);

        _aSH.gameObject.SetActive(false);
        _aHP.gameObject.SetActive(false);

        Entity myEntity = this.transform.parent.GetComponent<Entity>();

        if (myEntity != null)
        {
            RefreshDisplayText(myEntity.GetHealth(),myEntity.GetShield());
        }

        _didAnimate = false;

        LeanTween.delayedCall(1.0f, () =>
        {
            // The callback runs a second later, so the bar may have been destroyed in the
            // meantime; Unity's overloaded null comparison catches that case.
            if (this != null && _tSH != null && _tHP != null)
            {
                animate(_tSH.transform.Find("Icon").gameObject, 1.0f);
                animate(_tHP.transform.Find("Icon").gameObject, 1.0f);
            }
            
        });
    }

    public void SetVisible(bool b)
    {
        // Icons animate only on the first show after Init, because Init resets _didAnimate.
        if (b && !_didAnimate)
        {
            _didAnimate = true;

            animate(_tSH.transform.Find("Icon").gameObject, 0.33f);
            animate(_tHP.transform.Find("Icon").gameObject, 0.33f);
        }
        gameObject.SetVisible(b);
    }
	// Update is called once per frame
	void Update () {
	
	}


    public void RefreshDisplay(float percHP, float percS)
    {
        GameObject go = _aHP.gameObject;
        // The bars stretch along x by the given fractions; for example, 0.5 halves the health bar.
        go.SetScale(percHP, 1, 1);
        go = _aSH.gameObject;
        go.SetScale(percS, 1, 1);
    }

    public void RefreshDisplayText(int HP, int S)
    {
        GameObject hp = _tHP;
        hp.GetComponent<TextMesh>().text = HP.ToString();
        GameObject sh = _tSH.gameObject;
        sh.GetComponent<TextMesh>().text = S.ToString();

        // The health text and Dim are switched only when the text's visibility would change; at 0
        // HP both hide.
        if (hp.activeSelf != (HP > 0))
        {
            hp.SetActive(HP > 0);
            _dim.gameObject.SetActive(HP > 0);
        }

        // With no shield, the shield text hides and the health text moves in to 0.3 to take its
        // place. Otherwise the health text sits at 0.9.
        if (S <= 0)
        {
            sh.SetActive(false);
            hp.transform.localPosition = new Vector3(0.3f, 0, 0);
        }
        else
        {
            sh.SetActive(true);
            hp.transform.localPosition = new Vector3(0.9f, 0, 0);
        }
       
    }

    public void RefreshAmmo(int num)
    {
        // Pips are created lazily and kept. For example, after calls with 5 and then 3, five pips
        // exist with the last two inactive.
        while (_pips.Count < num)
        {
            GameObject go = (GameObject)GameObject.Instantiate(_pipPrefab);
            go.transform.SetParent(_ammo.transform);
            go.SetScale(1, 1, 1);
            _pips.Add(go);
        }

        for (int x = 0; x < _pips.Count; ++x)
        {
            _pips[x].SetActive(x < num);
        }

        // Dim shows only at zero ammo. RefreshDisplayText also switches Dim, so whichever call
        // runs last decides.
        _dim.gameObject.SetActive(num == 0);
    }
}
