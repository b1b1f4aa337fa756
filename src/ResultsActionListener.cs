/*
 * Keeps a static flag, shared by all instances, set when a press starts and cleared on release.
 */
using UnityEngine;

public class ResultsActionListener : MonoBehaviour
{
	public static bool mIsPressing;

	private void OnPress(bool isDown)
	{
		if (isDown && !ResultsActionListener.mIsPressing)
		{
			ResultsActionListener.mIsPressing = true;
		}
		if (!isDown)
		{
			ResultsActionListener.mIsPressing = false;
		}
	}
}
