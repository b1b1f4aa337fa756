/*
 * When the vehicle starts, it loads the hull using the selected car's current livery model,
 * texture and colour, plus the driver's school.
 */
using UnityEngine;
using common.model;

[RequireComponent (typeof (VehicleV3))]
public class GetLiveryScript : MonoBehaviour {
    public bool withReflection = true;

    void Start()
    {
        MCarLivery livery = ChiefMechanic.getInstance().CurrentCar.CurrentLivery;
        VehicleV3 v = base.GetComponent<VehicleV3>();

        v.LoadHull(MTalentScout.getInstance().getDriver().School, withReflection, livery.model, livery.texture, livery.GetSelectedColorHex());
    }

}
