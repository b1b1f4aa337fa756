/*
 * Shows a candidate driver beside the current one. RefreshDriver stores both, sets the mesh
 * material from the candidate's school, fills the compared skills and the candidate's data under
 * FloatingSkillsRoot, then opens the rotating stats.
 */
using UnityEngine;

using common.model;
using viewer.model;


public class TalentScoutDataManager : MonoBehaviour
{
	public FinderBaseClass FloatingSkillsRoot;
	public GameObject DriverMesh;
	public RotatingStats rotatingStats;
	
	MDriver currentDriver;
	MDriver possibleDriver;
	
	public void RefreshDriver( MDriver newPossibleDriver, MDriver newCurrentDriver )
	{
		possibleDriver = newPossibleDriver;
		currentDriver = newCurrentDriver;
		RefreshDriverSkin();
		RefreshSkills();
		rotatingStats.Open( true );
	}
	
	void RefreshDriverSkin()
	{
		DriverMesh.renderer.material = CompDriverParameters.getDriverMaterialBySchool( possibleDriver.School );
	}
	
	void RefreshSkills()
	{
		Utils.refreshCompareDriverSkill( this.FloatingSkillsRoot, string.Empty, currentDriver, possibleDriver );
		Utils.refreshDriverData( this.FloatingSkillsRoot, string.Empty, possibleDriver );
	}
}
