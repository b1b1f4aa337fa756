/*
 * Defines only an empty constructor; the class holds no state.
 */
using System;
using UnityEngine;
using common.model;

using Object = UnityEngine.Object;

public class TalentScoutMain {
	public TalentScoutMain () {
	}
}
