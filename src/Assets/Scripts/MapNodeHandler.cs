/*
 * Controls the dotted path from this map node to NextNode. AnimateDots attaches a staggered
 * MapDotHandler blinker to each dot under NextDots. VisitedDots sets a fixed alternating pattern,
 * and StopDots turns every dot off. The on and off sprites are loaded in Start, so these calls
 * made before Start has run assign null sprites. createDots can lay dots on a straight line to
 * NextNode, each pulsing in scale.
 */
using UnityEngine;
using UnityEngine.UI;

public class MapNodeHandler : MonoBehaviour {

	// Use this for initialization
	void Start () {
		_inactiveDot = Resources.Load<Sprite>("UI/Map/asset_tube_glow_off");
		_activeDot = Resources.Load<Sprite>("UI/Map/asset_tube_glow_on");
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void createDots()
	{
		GameObject go1 = gameObject;
		GameObject go2 = NextNode.gameObject;

		RectTransform rt1 = go1.GetComponent<RectTransform>();
		RectTransform rt2 = go2.GetComponent<RectTransform>();

		Vector2 v1 = rt1.anchoredPosition;
		Vector2 v2 = rt2.anchoredPosition;

		//spawn dots!
		float d = Mathf.Sqrt(Mathf.Pow(v1.y-v2.y, 2f) + Mathf.Pow(v1.x-v2.x, 2f));
		// Places one dot per 90 units of distance, plus one: a 200-unit gap gives ceil(2.22)+1 = 4
		// dots.
		int count = (int)Mathf.Ceil(d/90f)+1;

		Vector2 oldPos = v1;
		for (int i = 0; i < count; i++)
		{
			// t takes the values 0, 1/count and so on up to (count-1)/count. The first dot sits on
			// this node and the last stops short of NextNode; with 4 dots, t is 0, 0.25, 0.5 and
			// 0.75.
			float t = 1/(float)count * i;

			GameObject goDot = (GameObject)GameObject.Instantiate(Resources.Load("UI/MapNodeDot"), Vector3.zero, default(Quaternion));
			RectTransform rtDot = goDot.GetComponent<RectTransform>();
			rtDot.SetParent(gameObject.transform.parent);
			rtDot.localScale = new Vector3(1f,1f,1f);

			Vector2 newPos = getBezierLine(t, v1, v2);

			rtDot.anchoredPosition = newPos;

			// Each dot points from the previous dot toward itself. For the first dot oldPos equals
			// newPos, so Atan2(0,0) gives 0 degrees.
			float rotation_z = Mathf.Atan2((newPos.y - oldPos.y), (newPos.x - oldPos.x)) * Mathf.Rad2Deg;
			rtDot.localEulerAngles = new Vector3(0f, 0f, rotation_z);

			oldPos = newPos;

			// Both actions are declared before they are assigned because each one's completion
			// starts the other, which makes an endless grow-and-shrink cycle.
			System.Action mUp = () => {};
			System.Action mDown = () => {};
			mUp = () => {
				LeanTween.scale(rtDot, new Vector3(2f, 2f, 2f), 0.3f).setDelay(0.2f*i).setOnComplete(mDown);
			};
			mDown = () => {
				LeanTween.scale(rtDot, new Vector3(1f, 1f, 1f), 0.3f).setOnComplete(mUp);
			};
			mUp();
		}

		// Moving the node to the last sibling position draws it above the dots that were just
		// added to the same parent.
		gameObject.transform.SetAsLastSibling();
	}

	//BEZIER

	Vector2 getBezierLine(float t, Vector2 p0, Vector2 p1)
	{
		// Straight-line interpolation: t = 0.25 between (0,0) and (100,0) gives (25,0).
		float u = 1-t;
		Vector2 bp = u * p0;
		bp += t * p1;
		return bp;
	}

	Vector2 getBezierQuad(float t, Vector2 p0, Vector2 p1, Vector2 p2)
	{
		float u = 1-t;
		float tt = t*t;
		float uu = u*u;

		// Quadratic form (1-t)²·p0 + 2(1-t)t·p1 + t²·p2, where p1 pulls the curve without being
		// passed through.
		Vector2 bp = uu * p0;
		bp += 2 * u * t * p1;
		bp += tt * p2;

		return bp;
	}

	Vector2 getBezierCube(float t, Vector2 p0, Vector2 p1, Vector2 p2, Vector2 p3)
	{
		float u = 1-t;
		float uu = u*u;
		float uuu = uu*u;
		float tt = t*t;
		float ttt = tt*t;

		Vector2 bp = uuu * p0;
		bp += 3 * uu * t * p1;
		bp += 3 * u * tt * p2;
		bp += ttt * p3;

		return bp;
	}

	public void AnimateDots() 
	{
		Transform[] dots = NextDots.GetComponentsInChildren<Transform>();

		for (int i = 0; i < dots.Length; i++)
		{
			// The returned array includes NextDots itself, which is skipped. Delays therefore
			// follow each dot's array index, one second apart.
			if (dots[i].gameObject != NextDots)
			{
				MapDotHandler dh = dots[i].gameObject.AddComponent<MapDotHandler>();
				dh.ActiveDot = _activeDot;
				dh.InactiveDot = _inactiveDot;
				dh.Delay = i*1f;
			}
		}
	}

	public void VisitedDots()
	{
		if (NextDots == null) {
			return;
		}

		Transform[] dots = NextDots.GetComponentsInChildren<Transform>();

		for (int i = 0; i < dots.Length; i++)
		{
			if (dots[i].gameObject != NextDots)
			{
				// Parity is taken from the array index, which counts the root, so the path
				// alternates between on and off sprites.
				if (i % 2 == 0) {
					dots[i].gameObject.GetComponent<Image>().sprite = _activeDot;
				}
				else {
					dots[i].gameObject.GetComponent<Image>().sprite = _inactiveDot;
				}
			}
		}
	}

	public void StopDots() 
	{
		if (NextDots == null) {
			return;
		}

		Transform[] dots = NextDots.GetComponentsInChildren<Transform>();

		for (int i = 0; i < dots.Length; i++)
		{
			if (dots[i].gameObject != NextDots)
			{
				dots[i].gameObject.GetComponent<Image>().sprite = _inactiveDot;
			}
		}
	}

	public MapNodeHandler PrevNode;
	public MapNodeHandler NextNode;
	public GameObject NextDots;

	Sprite _inactiveDot;
	Sprite _activeDot;
}
