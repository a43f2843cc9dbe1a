/*
 * Runs queued actions strictly in sequence: each action must call ChainComplete to start the next
 * one, and Stop blocks any further step.
 */
using System;
using System.Collections.Generic;

public class CallChain
{
	private int completeChains;
	private List<Action> list = new List<Action>();
	private Action completeCallback;
	private bool _stopTrigger;

	public CallChain(Action complete = null)
	{
		completeCallback = complete;
	}

	public void AddChain(Action action)
	{
		list.Add(action);
	}

	public void Start()
	{
		StartNextChain();
	}

	public void ChainComplete()
	{
		completeChains++;
		StartNextChain();
	}

	public void Stop()
	{
		_stopTrigger = true;
	}

	private void StartNextChain()
	{
		if(_stopTrigger)
		{
			return;
		}

		// completeChains indexes the next action; once it reaches Count, the list is cleared, the
		// counter reset and the callback fired.
		if(list.Count > completeChains)
		{
			list[completeChains].Invoke();
		}
		else
		{
			list.Clear();
			completeChains = 0;
			if(completeCallback != null)
				completeCallback.Invoke();
		}
	}
}
