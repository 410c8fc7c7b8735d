/*
 * Drives the player car along a Bezier spline: a speed action changes forward speed and a turn
 * action shifts a sideways offset from the centreline. Each frame, Update spawns bubbles on offset
 * thresholds, clamps the offset and reads input. It then moves the camera and field of view by
 * speed. DoSpine places the car, and VisualRotation tilts the body and steering wheel. Hitting
 * traffic, an ambulance or a cone sets end, which stops input-driven movement, knocks the bodies
 * loose and loads the main menu four seconds later.
 */
using System.Collections;
using System.Collections.Generic;
using BezierSolution;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UIElements;

public class FollowSpline : MonoBehaviour
{
    [SerializeField] float moveSpeed;
    [SerializeField] float turnSpeed;
    [SerializeField] float cameraRotationMax;
    [SerializeField] float cameraRotationSpeed;
    [SerializeField] float carRotationSpeed = 5;
    [SerializeField] float accelSpeed = 4;
    [SerializeField] UnityEngine.InputSystem.InputActionAsset iaa;
    [SerializeField] float maxSpeed;
    [SerializeField] float minSpeed;
    UnityEngine.InputSystem.InputAction turnAction;
    UnityEngine.InputSystem.InputAction accelAction;
    float turnValue;
    float accelValue;
    float ogSpeed;
    bool end = false;
    [SerializeField] AudioSource explosion;
    [SerializeField] AudioSource chillido;
    [SerializeField] Transform initialPos;
    [SerializeField] Transform endPos;
    [SerializeField] Camera cam;
    [SerializeField] float minFOV;
    [SerializeField] float maxFOV;
    /// <summary>
    /// Sideways distance from the spline, starting at -7.5 and kept near ±15.5 by Update; positive
    /// values trigger the median bubbles.
    /// </summary>
    float offset = -7.5f;
    public BezierSpline line;
    /// <summary>
    /// Normalized spline position advanced by MoveAlongSpline; getPositionInSpline scales it by the
    /// road length.
    /// </summary>
    float t;
    [SerializeField] GameObject[] medianaBubbles;
    [SerializeField] GameObject[] lateralBubbles;
    bool median, lateral;
    float lateralRot;
    float verticalRot;
    float wheelRot;
    [SerializeField] GameObject meshes;
    [SerializeField] GameObject volante;

    float roadLength;
    [SerializeField] GameObject[] burbujaCuidao;
    void Awake()
    {
        iaa.Enable();
        turnAction = iaa.FindAction("Turn");
        accelAction = iaa.FindAction("Speed");
        ogSpeed = moveSpeed;
    }

    void Update()
    {
        // median and lateral latch so each bubble spawns once per crossing: median resets only
        // when offset goes negative, lateral only when |offset| drops below 15.
        if(!median && offset > 0)
        {
            median = true;
            AngerLevel.Call();
            Instantiate(medianaBubbles[AngerLevel.GetAngerLevel()], FindObjectOfType<Canvas>().transform);
        }
        if(offset < 0)
        {
            median = false;
        }
        if(Mathf.Abs(offset) > 15 && !lateral)
        {
            lateral = true;
            AngerLevel.Call();
            Instantiate(lateralBubbles[AngerLevel.GetAngerLevel()], FindObjectOfType<Canvas>().transform);
        }
        if(Mathf.Abs(offset) < 15)
        {
            lateral = false;
        }

        if (offset >= 15.5f)
        {
            offset = 15.5f;
        }
        if(offset < -15.5f)
        {
            offset = -15.5f;
        }
        if (!end)
        {
            turnValue = turnAction.ReadValue<float>();
            accelValue = accelAction.ReadValue<float>();
            if(accelValue != 0)
            {
                // At maxSpeed or minSpeed only input back toward the other bound still changes speed.
                if((moveSpeed < maxSpeed || accelValue < 0) && (moveSpeed > minSpeed || accelValue > 0))
                {
                    moveSpeed += accelValue * accelSpeed * Time.deltaTime;
                }
                
            }
            else
            {
                // With no input, speed eases back toward its starting value ogSpeed instead of
                // holding.
                moveSpeed = Mathf.Lerp(moveSpeed, ogSpeed, accelSpeed * Time.deltaTime);
            }

            // Example: minSpeed 10, maxSpeed 30, moveSpeed 20 gives 0.5, putting the camera
            // halfway between initialPos and endPos and the FOV midway.
            float normalizedSpeed = Mathf.Clamp((moveSpeed - minSpeed) / (maxSpeed - minSpeed), 0, 1);
            cam.transform.localPosition = Vector3.Lerp(initialPos.localPosition, endPos.localPosition, normalizedSpeed);
            cam.fieldOfView = Mathf.Lerp(minFOV, maxFOV, normalizedSpeed);

            // Positive turn input lowers offset; the ±15.5 clamp on this change only applies next
            // frame.
            offset -= (turnSpeed * turnValue) * Time.deltaTime;
            DoSpine();
            VisualRotation();
        }
    }

    void VisualRotation()
    {
        if (turnValue != 0)
        {
            lateralRot = Mathf.Clamp(lateralRot + (turnValue * cameraRotationSpeed * Time.deltaTime), -cameraRotationMax, cameraRotationMax);
            verticalRot = Mathf.Clamp(verticalRot + (turnValue * carRotationSpeed * Time.deltaTime), -cameraRotationMax, cameraRotationMax);
            // The wheel turns 50 times faster than the body roll and is held within ±360 degrees;
            // without input it returns at 40 times the rate.
            wheelRot = Mathf.Clamp(wheelRot - (turnValue * cameraRotationSpeed * Time.deltaTime * 50), -360, 360);
        }
        else
        {
            lateralRot = Mathf.MoveTowards(lateralRot, 0, cameraRotationSpeed * Time.deltaTime); // Regresa a 0 gradualmente
            verticalRot = Mathf.MoveTowards(verticalRot, 0, carRotationSpeed * Time.deltaTime);
            wheelRot = Mathf.MoveTowards(wheelRot, 0, cameraRotationSpeed * Time.deltaTime * 40);
        }

        meshes.transform.localRotation = Quaternion.Euler(Vector3.forward * lateralRot + Vector3.up * verticalRot);
        volante.transform.localRotation = Quaternion.Euler(Vector3.forward * wheelRot);
    }
    void DoSpine()
    {
        roadLength = line.length;
        // The anger level is added to forward speed, so level 2 moves the car 2 units per second
        // faster.
        Vector3 pos = line.MoveAlongSpline(ref t, (moveSpeed + AngerLevel.GetAngerLevel()) * Time.deltaTime);
        var dir = line.GetTangent(t);

        // The tangent crossed with up gives a horizontal side vector; shifting along it moves the
        // car off the centreline without changing its heading.
        var right = Vector3.Cross(dir, Vector3.up).normalized;
        var destination = pos + (right * offset);
        transform.position = destination;
        transform.rotation = Quaternion.LookRotation(dir, Vector3.up);
    }

    public float getPositionInSpline()
    {
        // t scaled by the road length cached in the last DoSpine call.
        return t * roadLength;
    }
    private void OnCollisionEnter(Collision collision)
    {
        if(collision.gameObject.CompareTag("Traffic") || collision.gameObject.CompareTag("Ambulancia") || collision.gameObject.CompareTag("Cono"))
        {
            // Only the first qualifying collision applies forces and starts the return-to-menu
            // coroutine.
            if (!end)
            {
                end = true;
                Rigidbody rb = GetComponent<Rigidbody>();
                Rigidbody other = collision.rigidbody;

                MoveTraffic mt = collision.gameObject.GetComponent<MoveTraffic>();
                if (mt != null)
                {
                    mt.enabled = false;
                }

                Vector3 dir = (collision.transform.position - transform.position).normalized;
                // Adding 1 to the vertical component pushes the other body upward as well as away.
                dir.y++;
                if (other != null)
                {
                    other.constraints = RigidbodyConstraints.None;
                    other.AddForce(dir * 100, ForceMode.Impulse);
                }
                rb.constraints = RigidbodyConstraints.None;
                rb.AddForce(Vector3.up * 10, ForceMode.Force);
                explosion.Play();
                StartCoroutine(chillar());
            }
        }
    }
    void OnTriggerEnter(Collider other)
    {
        if (other.gameObject.CompareTag("Traffic"))
        {
            AngerLevel.Call();
            Instantiate(burbujaCuidao[AngerLevel.GetAngerLevel()], FindObjectOfType<Canvas>().transform);
        }
    }

    public float GetOffset()
    {
        return offset;
    }

    public float GetAccelInput()
    {
        return accelValue;
    }

    IEnumerator chillar()
    {
        yield return new WaitForSeconds(1f);
        chillido.Play();
        yield return new WaitForSeconds(3f);
        SceneManager.LoadScene("MainMenu");
    }
}
