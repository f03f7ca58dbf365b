/*
 * Sets a saga-map level button to either its unlocked or its locked look. UpdateStars shows three
 * star images, fills as many as the level's saved star count, and enables the button, while
 * LockStars hides the stars, shows the lock and disables the button.
 */
using UnityEngine;

public class LevelButtonHandler : MonoBehaviour
{
    /// <summary>
    /// Both values are 1-based, so Sector 2, Level 3 reads Sectors[1].levels[2].
    /// </summary>
    public int Sector = 0;
    public int Level = 0;
	// Use this for initialization
	void Start ()
    {
	    
	}
	
	// Update is called once per frame
	void Update ()
    {
	    
	}

    public void UpdateStars()
    {
        string path = GameManager.Instance.GetCampaignPath(Sector, Level);
        SagaMapManager.SectorData sector = SagaMapManager.Instance.Sectors[Sector - 1];
        SagaMapManager.LevelData level = sector.levels[Level - 1];

        // All three stars are reset to empty first, so a lower count than before leaves no stale
        // full stars.
        gameObject.transform.Find("1").gameObject.SetActive(true);
        gameObject.transform.Find("2").gameObject.SetActive(true);
        gameObject.transform.Find("3").gameObject.SetActive(true);
        gameObject.transform.Find("Lock").gameObject.SetActive(false);
        gameObject.transform.Find("1").gameObject.GetComponent<UnityEngine.UI.Image>().sprite = AssetManager.Instance.LoadSprite("UI/Map/asset_star_empty");
        gameObject.transform.Find("2").gameObject.GetComponent<UnityEngine.UI.Image>().sprite = AssetManager.Instance.LoadSprite("UI/Map/asset_star_empty");
        gameObject.transform.Find("3").gameObject.GetComponent<UnityEngine.UI.Image>().sprite = AssetManager.Instance.LoadSprite("UI/Map/asset_star_empty");

        // Star children are named by their number, so stars = 2 fills "1" and "2" and leaves "3"
        // empty; the count is expected to be between 0 and 3.
        for (int i = 0; i < level.stars; ++i)
        {
            string path0 = (i + 1).ToString();
            gameObject.transform.Find(path0).gameObject.GetComponent<UnityEngine.UI.Image>().sprite = AssetManager.Instance.LoadSprite("UI/Map/asset_star_full");
        }
        gameObject.GetComponent<UnityEngine.UI.Button>().interactable = true;

    }
    public void LockStars()
    {
        gameObject.transform.Find("1").gameObject.SetActive(false);
        gameObject.transform.Find("2").gameObject.SetActive(false);
        gameObject.transform.Find("3").gameObject.SetActive(false);
        gameObject.transform.Find("Lock").gameObject.SetActive(true);
        gameObject.GetComponent<UnityEngine.UI.Button>().interactable = false;
    }

}
