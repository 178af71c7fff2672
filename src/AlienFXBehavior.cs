using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AlienFXManagedWrapper;

public class AlienFXBehavior : MonoBehaviour {
	bool isRed;

	/// <summary>
	/// Alpha is in the high byte, so 0xFF is fully opaque.
	/// </summary>
	uint red = 0xFFFF0000; // color codes in ARGB format 
	uint blue = 0xFF00D8FF;
	void Start ()
	{
		// Calls LFX initiation method 
		// This function must be called before any other functions 
		LFX_Result r = AlienFXWrapperMap.LFX_Initialize ();

		// Checks if initiation function was sucessful 
		if (r != LFX_Result.LFX_Success) 
		{ 
			print ("AlienFX Not Initiated");
		} 
		else
		{
			print ("AlienFX Initiated");

			//sets the color of all lights to blue 
			StartCoroutine(SetColorBlue());
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		if (PointSystem.instance)
		{
			// Red while any redOnGround count is positive or Baro has died, blue otherwise.
			if (PointSystem.instance.redOnGround > 0 || PointSystem.instance.baroDied)
			{
				// The isRed check starts a coroutine only on a state change. The flag flips at the
				// end of that same frame, so the next Update sees it.
				if (!isRed)
				{
					StartCoroutine(SetColorRed());
				}
			}
			else
			{
				if (isRed)
				{
					StartCoroutine(SetColorBlue());
				}
			}
		}
	}

	/// <summary>
	/// Sends the update once now and again after the frame ends.
	/// </summary>
	IEnumerator SetColorBlue ()
	{
		AlienFXWrapperMap.LFX_Light (LFX_Position.LFX_All, blue);
		// updates the device, finalizes all light changes 
		AlienFXWrapperMap.LFX_Update ();
		yield return new WaitForEndOfFrame();
		AlienFXWrapperMap.LFX_Update ();
		isRed = false;
	}

	IEnumerator SetColorRed ()
	{
		AlienFXWrapperMap.LFX_Light (LFX_Position.LFX_All, red);
		// updates the device, finalizes all light changes 
		AlienFXWrapperMap.LFX_Update ();
		yield return new WaitForEndOfFrame();
		AlienFXWrapperMap.LFX_Update ();
		isRed = true;
	}

	/// <summary>
	/// Releases the SDK that Start initialised, once this object is gone.
	/// </summary>
	void OnDestroy()
	{
		AlienFXWrapperMap.LFX_Release ();
	}
}
