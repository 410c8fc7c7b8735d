/*
 * Toggles a light when the player clicks a collider tagged "LightSwitch" within 10 units of the
 * main camera. Update latches a click and records the pointer position. FixedUpdate then raycasts
 * once per latched click, flips the handle and light object, and clears the latch.
 */
using UnityEngine;

public class InteriorManager : MonoBehaviour
{
    [SerializeField] UnityEngine.InputSystem.InputActionAsset iaa;
    UnityEngine.InputSystem.InputAction clickAction;
    UnityEngine.InputSystem.InputAction positionAction;
    [SerializeField] GameObject lightHandle;
    [SerializeField] GameObject lightObject;
    bool lights;
    bool clicked;
    Vector2 pos;
    
    void Awake()
    {
        iaa.Enable();
        clickAction = iaa.FindAction("Click");
        positionAction = iaa.FindAction("Position");
    }

    // Update is called once per frame
    void Update()
    {
        if (!clicked)
        {
            // The latch holds a click until FixedUpdate consumes it; plain assignment would let
            // the next Update reset it before a physics step ran.
            clicked = clickAction.triggered;
        }
        pos = positionAction.ReadValue<Vector2>();
    }

    void FixedUpdate()
    {
        if (clicked)
        {
            if (Physics.Raycast(Camera.main.ScreenPointToRay(pos), out RaycastHit hit, 10)){
                if (hit.transform.gameObject.CompareTag("LightSwitch"))
                {
                    if (!lights)
                    {
                        lightHandle.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -10));
                        lightObject.SetActive(true);
                        lights = true;
                    }
                    else
                    {
                        lightHandle.transform.localRotation = Quaternion.Euler(Vector3.zero);
                        lightObject.SetActive(false);
                        lights = false;
                    }
                }
            }
            clicked = false;
        }
    }
}
