using UnityEngine;

/// <summary>
/// Counts the outstanding requests to hide its GameObject; callers hide it while the count is
/// above 0 and show it again when it falls back to 0.
/// </summary>
public class GOState : MonoBehaviour
{
	public int counter = 0;
}
