/*
 * Adds decorative child images to a UI element at Awake. One is a tiled hexagon pattern that fills
 * the parent. The other is a glow strip whose colour comes from the first true flag among Green,
 * Red and Yellow. Both ignore raycasts, so clicks still reach the parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIHexPattern : MonoBehaviour
{
	public bool Hexes = true;
	public bool GreenGlow = true, RedGlow = false, YellowGlow = false;

	private GameObject _hexes, _glow;

	private void Awake()
	{
		if (Hexes) drawHex();
		// The glow is created if any colour flag is set.
		if (GreenGlow || RedGlow || YellowGlow) drawGlow();
	}

	private void Start()
	{

	}

	private void drawHex()
	{
		_hexes = new GameObject();
		_hexes.transform.SetParent(gameObject.transform);
		_hexes.AddComponent<Image>();
		_hexes.name = "Hexes";

		_hexes.GetComponent<RectTransform>().localPosition = Vector3.zero;
		_hexes.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		GOMacros.SetScale(_hexes, 1f, 1f, 1f);
		
		// Anchors at 0..1 with a sizeDelta of zero make the child exactly the size of its parent.
		_hexes.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 0f);
		_hexes.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
		
		_hexes.GetComponent<RectTransform>().sizeDelta = new Vector2(0f, 0f);


		Image hexImage = _hexes.GetComponent<Image>();
		hexImage.sprite = AssetManager.Instance.LoadSprite("UI/Version6/asset_hexagon_pattern");
		hexImage.material = AssetManager.Instance.LoadMaterial("Particles/buttonHexes");
		hexImage.type = Image.Type.Tiled;
		hexImage.raycastTarget = false;
	}

	private void drawGlow()
	{
		_glow = new GameObject();
		_glow.transform.SetParent(gameObject.transform);
		_glow.AddComponent<Image>();
		_glow.name = "Glow";
		
		_glow.GetComponent<RectTransform>().localPosition = Vector3.zero;
		// The glow sits 15 units up. With stretched anchors, a sizeDelta of 66 by 5 makes it 66
		// wider and 5 taller than the parent.
		_glow.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 15f);
		GOMacros.SetScale(_glow, 1f, 1f, 1f);
		
		_glow.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 0f);
		_glow.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
		
		_glow.GetComponent<RectTransform>().sizeDelta = new Vector2(66f, 5f);
		
		Image glowImage = _glow.GetComponent<Image>();
		// The sprite comes from Resources.Load, while the material goes through AssetManager.
		glowImage.sprite = Resources.Load<Sprite>("Particles/GalakZ/glow");
		glowImage.material = AssetManager.Instance.LoadMaterial("Particles/GalakZ/glow");
		// Green takes precedence over Red, and Red over Yellow. Each colour has alpha 0.5.
		if (GreenGlow)
		{
			glowImage.color = new Color(0f, .71f, .54f, .5f);
		}
		else if (RedGlow)
		{
			glowImage.color = new Color(.71f, 0f, 0f, .5f);
		}
		else if (YellowGlow)
		{
			glowImage.color = new Color(1f, .6f, 0f, .5f);
		}
		glowImage.raycastTarget = false;
	}
}
