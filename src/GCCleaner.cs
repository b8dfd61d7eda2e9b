using System;
using UnityEngine;

public class GCCleaner : MonoBehaviour
{
	// Fields
	int currentFrame;

	public int cleanFrameInterval = 30;


	// Methods
	// Update is called once per frame
	void Update()
	{
		// Collects every cleanFrameInterval + 1 frames; the default 30 gives one every 31 frames.
		if (++this.currentFrame > this.cleanFrameInterval)
		{
			this.currentFrame = 0;
			GC.Collect();
		}
	}
}
