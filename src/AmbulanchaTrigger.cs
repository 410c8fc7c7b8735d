/*
 * When a "Coche"-tagged collider enters, spawns an ambulance 30 units behind that car on the
 * spline, in a randomly chosen offset. It adds a bubble picked by anger level and speeds up
 * traffic sharing that offset.
 */
using BezierSolution;
using UnityEngine;

public class AmbulanchaTrigger : MonoBehaviour
{
    [SerializeField] GameObject ambulancia;
    [SerializeField] BezierSpline line;
    [SerializeField] GameObject[] burbujon;
    [SerializeField] float[] spawnOffsetsPositive;
    [SerializeField] FollowSpline fs;
    Canvas c;

    private void Awake()
    {
        c = FindObjectOfType<Canvas>(); 
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Coche"))
        {
            Ambulancia ambulance = Instantiate(ambulancia).GetComponent<Ambulancia>();
            // The entering car's travelled distance minus 30 places the ambulance behind it.
            ambulance.spawnDist = other.gameObject.GetComponent<FollowSpline>().getPositionInSpline() - 30;
            ambulance.line = line;
            float posicion = spawnOffsetsPositive[Random.Range(0, spawnOffsetsPositive.Length)];
            ambulance.offset = posicion;

            MoveTraffic[] cars = FindObjectsOfType<MoveTraffic>();
            ambulance.Commence();
            ambulance.burbujilla = Instantiate(burbujon[AngerLevel.GetAngerLevel()], c.transform);
            ambulance.fs = fs;

            foreach (MoveTraffic car in cars)
            {
                // Exact float equality, so only cars whose offset matches the chosen
                // spawnOffsetsPositive entry accelerate.
                if (car.offset == posicion)
                {
                    car.Accelerate(ambulance.moveSpeed);
                }
            }
        }
    }
}
