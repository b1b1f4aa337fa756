using UnityEngine;

/// <summary>
/// Simulator scene of the overtaking mini-game: OvertakingManager places the barrier car this far
/// ahead when a run starts.
/// </summary>
public class OvertakingSimulator : SimulatorManager {
	public float prepareDistance;
}
