using BezierSolution;
using UnityEngine;

public class Ambulancia : MonoBehaviour
{
    // Faster than the car, so it comes up from behind and overtakes it.
    public float moveSpeed;
    public float spawnDist;
    public BezierSpline line;
    public float offset;
    public GameObject burbujilla;
    public FollowSpline fs;
    float t;

    public void Commence()
    {
        t = 0;
        Drive(spawnDist);
    }

    void Update()
    {
        Drive(moveSpeed * Time.deltaTime);
        // Once it has overtaken the car the marker goes; at the road's end the ambulance goes.
        if (burbujilla != null && t * line.length > fs.getPositionInSpline())
        {
            Destroy(burbujilla);
            burbujilla = null;
        }
        if (t >= 1)
        {
            Destroy(gameObject);
        }
    }

    void Drive(float distance)
    {
        Vector3 pos = line.MoveAlongSpline(ref t, distance);
        var dir = line.GetTangent(t);
        transform.position = pos + (Vector3.Cross(dir, Vector3.up).normalized * offset);
        transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
    }
}
