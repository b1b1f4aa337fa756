// Stand-in for UnitySteer's Radar (steering library not rebuilt): only a parameter type of the game's IRadarReceiver; global, as that file names it without a using.
using UnityEngine;

public class Radar : MonoBehaviour
{
}
