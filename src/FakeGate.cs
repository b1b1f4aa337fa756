/*
 * Declares an empty OnClick on a gate building, so clicks reaching this component run no code of
 * their own.
 */
using UnityEngine;

public class FakeGate : GateBuilding 
{
	void OnClick(){}
}
