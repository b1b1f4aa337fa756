/// <summary>
/// Eleven steering modes, from Wander and Seek to FollowPath and OrbitAround.
/// </summary>
public enum SteeringBehaviour
{
	Wander,
	Idle,
	WanderSomeRandomTime,
	SeekSomeRandomTime,
	Seek,
	Flee,
	Arrive,
	Shadow,
	FollowPath,
	Attack,
	OrbitAround
}
