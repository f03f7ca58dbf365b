using UnityEngine;
using System.Collections.Generic;

public partial class CharControl
{
	//This function hands the lead to the next clone (up) or the last one (down); the leader joins the chain.
	//A leader that has just swapped in does not swap again (the same press reaches it in the same frame)
	public void cloneSwap(bool up)
	{
		if(CloneList.Count == 0 || _didSwap)
		{
			return;
		}
		
		GameObject newParent;
		List<GameObject> newCloneList = new List<GameObject>();
		if(up)
		{
			newParent = CloneList[0];
			for(int i = 1; i < CloneList.Count; i++)
			{
				newCloneList.Add(CloneList[i]);
			}
			newCloneList.Add(gameObject);
		}
		else
		{
			newParent = CloneList[CloneList.Count-1];
			newCloneList.Add(gameObject);
			for(int i = 0; i < CloneList.Count-1; i++)
			{
				newCloneList.Add(CloneList[i]);
			}
		}
		
		newParent.GetComponent<CharControl>().DidSwap();
		newParent.GetComponent<CollisionControl2D>().setVelocityX(0f);
		foreach(GameObject clone in newCloneList)
		{
			clone.GetComponent<CharControl>().DidSwap();
			clone.GetComponent<CollisionControl2D>().setVelocityX(0f);
		}
		
		//The old leader becomes a clone
		ReleaseInput();
		_touchTime = -1;
		CloneList = new List<GameObject>();
		CloneNumber = newCloneList.IndexOf(gameObject) + 1;
		
		newParent.GetComponent<CharControl>().CloneParent = null;
		newParent.GetComponent<CharControl>().CloneList = newCloneList;
		newParent.GetComponent<CharControl>().CloneNumber = -1;
		newParent.GetComponent<CharControl>().cloneInit();
		newParent.GetComponent<CharControl>().ReceivePlayerInput = true;
		newParent.GetComponent<CharControl>().ReceiveButtonInput = ReceiveButtonInput;
		
		ReceivePlayerInput = false;
		ReceiveButtonInput = false;
		
		GameObject cameraObj = GameObject.FindWithTag("MainCamera");
		CameraTarget camTarget = cameraObj.GetComponent<CameraTarget>();
		if(camTarget != null)
		{
			camTarget.targetObject = newParent;
		}
		
		//Toggle Style
		Sequence swapSequence = new Sequence();
		swapSequence.PushBack(LeanTween.scale(newParent.GetComponent<CharControl>().AlienRig.PivotObject, new Vector3(1.2f, 1.2f, 1.0f), 0.2f));
		swapSequence.PushBack(LeanTween.scale(newParent.GetComponent<CharControl>().AlienRig.PivotObject, new Vector3(1.0f, 1.0f, 1.0f), 0.2f));
		swapSequence.Run();
		
		GameObject.Find("CanvasUI").transform.Find("Power List").GetComponent<PowerListHandler>().AddSource(newParent);
	}
}
