/*
 * Keeps this object at the car's z position and rotation, and reports whether each neighbouring
 * lane index is open.
 */
using System.Collections.Generic;
using UnityEngine;

public class RoadMove : MonoBehaviour
{
    [SerializeField] Transform car;
    public List<bool> roads = new List<bool>() { false, false, false, true, true, true };
    // Update is called once per frame
    void Update()
    {
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, car.localPosition.z);
        transform.rotation = car.rotation;
    }

    public bool GetLeftMovement(int currentRoad)
    {
        if(currentRoad <= 0)
        {
            return false;
        }
        else
        {
            // Index 0 has no left neighbour; e.g. lane 3 returns roads[2], false with the default
            // list.
            return roads[currentRoad - 1];
        }
    }
    public bool GetRightMovement(int currentRoad)
    {
        if (currentRoad >= roads.Count - 1)
        {
            return false;
        }
        else
        {
            return roads[currentRoad + 1];
        }
    }

    public void ModifyRoads(List<bool> newRoads)
    {
        if (newRoads.Count == roads.Count)
        {
            // Other lengths are rejected so neighbour lookups stay in range; the caller's list is
            // stored by reference.
            roads = newRoads;
        }
        else
        {
            Debug.Log("ERROR CANTIDAD DE CARRETERAS ERRONEAS");
        }
    }
}
