using System;
using System.Collections.Generic;

//Runs LeanTween tweens and actions one step after another: each step starts when the tweens of the one before are over
public class Sequence
{
	//A pushed tween waits on this delay until its step comes
	private const float HOLD_DELAY = float.MaxValue;
	
	private List<LTDescr[]> _tweenSteps = new List<LTDescr[]>();
	private List<Action> _actionSteps = new List<Action>();
	private int _step;
	
	public void PushBack(LTDescr tween)
	{
		// Wraps a single tween as a step of its own.
		PushBack(new LTDescr[]{ tween });
	}
	
	//Tweens of one step run together
	public void PushBack(LTDescr[] tweens)
	{
		foreach(LTDescr tween in tweens)
		{
			// Holds the tweens until runStep reaches their step.
			tween.setDelay(HOLD_DELAY);
		}
		_tweenSteps.Add(tweens);
		// Both lists stay the same length; each step has a tween array or an action, and the other
		// entry is null.
		_actionSteps.Add(null);
	}
	
	public void PushBack(Action action)
	{
		_tweenSteps.Add(null);
		_actionSteps.Add(action);
	}
	
	public void Run()
	{
		_step = 0;
		runStep();
	}
	
	public void RunActions(LTDescr tween)
	{
		PushBack(tween);
		Run();
	}
	
	private void runStep()
	{
		// Consecutive actions run at once in the same call; only tween steps wait for frames.
		while(_step < _actionSteps.Count && _actionSteps[_step] != null)
		{
			_actionSteps[_step]();
			_step++;
		}
		
		if(_step >= _tweenSteps.Count)
		{
			return;
		}
		
		foreach(LTDescr tween in _tweenSteps[_step])
		{
			tween.setDelay(0f);
		}
		waitStep();
	}
	
	//Checks once a frame whether the tweens of the step are over
	private void waitStep()
	{
		// Polls on the next frame. An empty tween array lets its step pass after one frame.
		LeanTween.delayedCall(0f, delegate() {
			foreach(LTDescr tween in _tweenSteps[_step])
			{
				if(!tween.isDone)
				{
					waitStep();
					return;
				}
			}
			_step++;
			runStep();
		});
	}
}
