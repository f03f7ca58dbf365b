/*
 * Shows the buffs of a source object as a row of icons under this UI object, refreshing every
 * frame once Source is set by AddSource or in the inspector. Icons are made from Prefab and kept
 * in a pool that only grows, and surplus icons are hidden rather than destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class PowerListHandler : MonoBehaviour
{
    public GameObject Source = null;
    public GameObject Prefab = null;

    private GameObject _list = null;
    /// <summary>
    /// Pooled icon instances. The first buffs.Count of them are shown and the rest are hidden.
    /// </summary>
    private List<GameObject> _icons = null;

    void Start()
    {
        _list = gameObject.transform.Find("Text").gameObject;
        _icons = new List<GameObject>();
    }

    public void AddSource(GameObject source)
    {
        Source = source;
    }

    void Update()
    {
        if (Source != null)
        {
            UpdatePowerList();
        }
    }

    public void UpdatePowerList()
    {
        // Source must carry a BuffList. A null list leaves the icons as they were.
        List<BuffBase> buffs = Source.GetComponent<BuffList>()._list;

        if (buffs == null)
        {
            return;
        }

        while (_icons.Count < buffs.Count)
        {
            GameObject m = GameObject.Instantiate(Prefab, Vector3.zero, new Quaternion());
            m.transform.SetParent(gameObject.transform);
            GOMacros.SetScale(m, 1, 1, 1);
            _icons.Add(m);
        }

        // Icons are placed left to right, 80 units apart at z 10, so three buffs land at x 0, 80
        // and 160.
        Vector3 newPos = new Vector3(0, 0, 10);
        for (int i = 0; i < buffs.Count; ++i)
        {
            _icons[i].SetActive(true);
            // Each Prefab instance needs an Icon child with an Image and an Ammo/Text child with a
            // Text.
            _icons[i].transform.Find("Icon").gameObject.GetComponent<Image>().sprite = buffs[i].DisplayIcon;
            _icons[i].transform.Find("Ammo").Find("Text").gameObject.GetComponent<Text>().text = buffs[i].DisplayText;
            _icons[i].GetComponent<RectTransform>().anchoredPosition3D = newPos;
            newPos.x += 80;
        }

        for (int i = buffs.Count; i < _icons.Count; ++i)
        {
            _icons[i].SetActive(false);
        }
    }
}
