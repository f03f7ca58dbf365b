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
		
		//The old leader joins the chain last (up) or first (down), then the lead passes on as when a leader dies
		if(up)
		{
			CloneList.Add(gameObject);
		}
		else
		{
			CloneList.Insert(0, gameObject);
		}
		// CloneNumber gives the old leader's place in the chain; cloneInit renumbers the new
		// leader's clones.
		CloneNumber = up ? CloneList.Count - 1 : 1;
		ReleaseInput();
		_touchTime = -1;
		cloneInherit(up);
		
		// Those clones now follow the new leader.
		CloneList = new List<GameObject>();
		ReceivePlayerInput = false;
		ReceiveButtonInput = false;
	}
}
