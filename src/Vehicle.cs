using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A vehicle built from four parts: the chassis prefab with the hood, weapon and wheel prefabs
/// placed under its "LOCATOR_Hood", "LOCATOR_Weapon" and "LOCATOR_Wheel..." nodes. Its stats are
/// the sums of the parts' stats.
/// </summary>
public class Vehicle
{
    public GameObject chassisInstance { get; private set; }
    public Animator chassisAnimator { get; private set; }

    public int health { get; private set; }
    public int speed { get; private set; }
    public int swag { get; private set; }
    public int damage { get; private set; }

    // Attached part instances with the local pose they were built with
    private class AttachedPart
    {
        public GameObject instance;
        public Transform parent;
        public Vector3 localPosition;
        public Quaternion localRotation;
    }

    private List<AttachedPart> attachedParts = new List<AttachedPart>();
    private List<GameObject> wheelInstances = new List<GameObject>();

    //-----------------------------------------------------------------------------------

    public static Vehicle Create(VehiclePart chassis, VehiclePart hood, VehiclePart weapon, VehiclePart wheel)
    {
        Vehicle vehicle = new Vehicle();

        vehicle.chassisInstance = (GameObject)Object.Instantiate(Resources.Load<GameObject>("VehicleParts/" + chassis.uuid));
        vehicle.chassisInstance.name = chassis.uuid;
        // Taken before the parts go on, so an animator inside a part is never picked.
        vehicle.chassisAnimator = vehicle.chassisInstance.GetComponentInChildren<Animator>(true);

        vehicle.AttachPart(hood);
        vehicle.AttachPart(weapon);
        vehicle.AttachPart(wheel);

        vehicle.health = chassis.Health() + hood.Health() + weapon.Health() + wheel.Health();
        vehicle.speed = chassis.Speed() + hood.Speed() + weapon.Speed() + wheel.Speed();
        vehicle.swag = chassis.Swag() + hood.Swag() + weapon.Swag() + wheel.Swag();
        vehicle.damage = chassis.Damage() + hood.Damage() + weapon.Damage() + wheel.Damage();

        return vehicle;
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Places one copy of the part's prefab under every locator node for its type.
    /// </summary>
    private void AttachPart(VehiclePart part)
    {
        GameObject prefab = Resources.Load<GameObject>("VehicleParts/" + part.uuid);

        HashSet<GameObject> locators = new HashSet<GameObject>();
        CollectNodes(ref locators, "LOCATOR_" + part.type, chassisInstance);
        foreach (GameObject locator in locators)
        {
            GameObject instance = (GameObject)Object.Instantiate(prefab, locator.transform);
            instance.name = part.uuid;

            AttachedPart attached = new AttachedPart();
            attached.instance = instance;
            attached.parent = locator.transform;
            attached.localPosition = instance.transform.localPosition;
            attached.localRotation = instance.transform.localRotation;
            attachedParts.Add(attached);

            if (part.type == VehiclePart.Type.Wheel)
            {
                wheelInstances.Add(instance);
            }
        }
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Adds every node below target (not target itself) whose name starts with prefix.
    /// </summary>
    public static void CollectNodes(ref HashSet<GameObject> nodes, string prefix, GameObject target)
    {
        foreach (Transform child in target.transform)
        {
            if (child.name.StartsWith(prefix))
            {
                nodes.Add(child.gameObject);
            }
            CollectNodes(ref nodes, prefix, child.gameObject);
        }
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Plays the chassis animator's build state for the part type just changed, e.g. "Build_Hood".
    /// </summary>
    public void PlayBuildAnimation(VehiclePart.Type type)
    {
        chassisAnimator.Play("Build_" + type, 0, 0.0f);
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Puts every part back on its locator as built, active, so knocks from a previous ride are
    /// undone.
    /// </summary>
    public void ResetCollisionState()
    {
        foreach (AttachedPart attached in attachedParts)
        {
            attached.instance.transform.SetParent(attached.parent, false);
            attached.instance.transform.localPosition = attached.localPosition;
            attached.instance.transform.localRotation = attached.localRotation;
            attached.instance.SetActive(true);
        }
    }

    //-----------------------------------------------------------------------------------

    /// <summary>
    /// Spins the wheels about their local x axis at the given degrees per second of track time.
    /// </summary>
    public void UpdateWheelRotation(float degreesPerSecond)
    {
        Quaternion spin = Quaternion.Euler(degreesPerSecond * Track.deltaTime, 0.0f, 0.0f);
        foreach (GameObject wheel in wheelInstances)
        {
            wheel.transform.localRotation = wheel.transform.localRotation * spin;
        }
    }
}
