/*
 * Plain object holding one availability flag, true by default.
 */
using UnityEngine;

public class RoadDisponibility
{
    public bool disponible = true;
}
