/*
 * Unity component that deactivates its own GameObject as soon as it wakes.
 */
using UnityEngine;

public class GameCircleRankings : MonoBehaviour
{
	void Awake()
	{
            gameObject.SetActive(false);
	}

	void OnClick()
	{
	}
}
