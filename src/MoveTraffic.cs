/*
 * Moves one traffic car along a spline road: Start places it startDist from the start, then each
 * Update moves it on by moveSpeed times the frame time, with t carrying its place between calls;
 * Drive sets it offset sideways from the curve and facing along it.
 */
using BezierSolution;
using UnityEngine;

public class MoveTraffic : MonoBehaviour
{
    [SerializeField] float moveSpeed;
    [SerializeField] float startDist;
    public BezierSpline line;
    public float offset;
    float t;

    void Start()
    {
        // Empieza donde la escena lo pone en la carretera
        Drive(startDist);
    }

    void Update()
    {
        Drive(moveSpeed * Time.deltaTime);
    }

    void Drive(float distance)
    {
        Vector3 pos = line.MoveAlongSpline(ref t, distance);
        var dir = line.GetTangent(t);
        transform.position = pos + (Vector3.Cross(dir, Vector3.up).normalized * offset);
        transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
    }

    /// <summary>
    /// Replaces the speed outright; the next Update already moves by the new value.
    /// </summary>
    public void Accelerate(float speed)
    {
        moveSpeed = speed;
    }
}
