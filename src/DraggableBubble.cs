using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class DraggableBubble : MonoBehaviour
{
    public float dragSpeed = 100f; // Adjust the speed of dragging
    public float decayRate = 0.98f; // How fast the bubble slows down after release
    public float minVelocity = 0.05f; // When the bubble should stop
    private Canvas canvas;
    private RectTransform canvasRectTransform;
    private RectTransform bubbleRectTransform;
    private bool isBeingDragged = false;
    private bool hasBeenDragged = false;
    private Vector2 lastDragPosition;
    private Vector2 releaseVelocity;
    private Vector2 currentVelocity; // The velocity applied to the bubble's current position
    private bool outOfBounds; // Whether the bubble was out of the Canvas bounds at the last check
    private void Start()
    {
        canvas = FindObjectOfType<Canvas>(); // Find the canvas in the scene
        if (canvas == null)
        {
            Debug.LogError("No se encontró un Canvas en la escena.");
        }
        // If no Canvas was found this still throws after the error log.
        canvasRectTransform = canvas.GetComponent<RectTransform>();
        bubbleRectTransform = GetComponent<RectTransform>(); // Get the RectTransform of this bubble
        if (bubbleRectTransform == null)
        {
            Debug.LogError("Este objeto no tiene un RectTransform.");
        }
    }

    private void Update()
    {
        // If the bubble is not being dragged and has a velocity, move it with the force
        if (!isBeingDragged && currentVelocity.magnitude > minVelocity)
        {
            MoveWithLaunchForce();
        }
        // Stop movement when velocity is low
        else if (currentVelocity.magnitude <= minVelocity)
        {
            currentVelocity = Vector2.zero;
        }
        // Check if the bubble is out of the Canvas bounds after being dragged
        if (hasBeenDragged)
        {
            CheckIfOutOfBounds();
        }
    }

    /// Handle pointer down event
    public void OnPointerDown(BaseEventData data)
    {
        PointerEventData pointerEventData = data as PointerEventData;
        isBeingDragged = true;
        lastDragPosition = pointerEventData.position; // Store the initial drag position
    }

    /// Handle drag movement
    public void OnDrag(BaseEventData data)
    {
        PointerEventData pointerEventData = data as PointerEventData;

        // Convert drag position to the local position within the Canvas
        Vector2 localPoint;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(
            (RectTransform)canvas.transform,
            pointerEventData.position,
            canvas.worldCamera,
            out localPoint);

        // Move the bubble according to the local point in the Canvas
        transform.position = canvas.transform.TransformPoint(localPoint);

        lastDragPosition = pointerEventData.position; // Update the last drag position
        hasBeenDragged = true; // Mark that the bubble has been dragged
    }

    /// Handle pointer release event
    public void OnPointerUp(BaseEventData data)
    {
        PointerEventData pointerEventData = data as PointerEventData;

        // Calculate the release velocity based on the direction of the last drag
        Vector2 currentPosition = pointerEventData.position;
        // Uses the last pointer delta between the final drag event and release, so a slow release
        // before letting go yields almost no throw.
        releaseVelocity = (currentPosition - lastDragPosition) * dragSpeed; // Velocity based on drag direction

        // Set the current velocity to the release velocity, so the bubble continues moving
        currentVelocity = releaseVelocity;

        isBeingDragged = false;
    }

    /// Move the bubble based on its release velocity
    private void MoveWithLaunchForce()
    {
        // Decay per frame, not per second: with 0.98 the velocity halves after about 34 frames, so
        // slowdown depends on frame rate.
        if (currentVelocity != Vector2.zero)
        {
            // Apply the velocity to move the bubble, adjusting for time
            bubbleRectTransform.position += (Vector3)currentVelocity * Time.deltaTime;

            // Apply deceleration over time
            currentVelocity *= decayRate;
        }
    }
    /// Check if the bubble has moved out of the Canvas bounds after being dragged
    private void CheckIfOutOfBounds()
    {
        if (bubbleRectTransform == null || canvasRectTransform == null)
        {
            return;
        }
        // World corners come in order bottom-left, top-left, top-right, bottom-right, so index 0
        // is the minimum and 2 the maximum.
        Vector3[] bubbleCorners = new Vector3[4];
        bubbleRectTransform.GetWorldCorners(bubbleCorners); // Get the four corners of the bubble's RectTransform
        Vector3[] canvasCorners = new Vector3[4];
        canvasRectTransform.GetWorldCorners(canvasCorners); // Get the four corners of the Canvas
        outOfBounds = false;
        // Check if any corner of the bubble is outside the Canvas bounds
        foreach (var corner in bubbleCorners)
        {
            if (corner.x < canvasCorners[0].x || corner.x > canvasCorners[2].x ||
                corner.y < canvasCorners[0].y || corner.y > canvasCorners[2].y)
            {
                outOfBounds = true;
                break;
            }
        }
        // If the bubble is out of bounds, start waiting for destruction
        if (outOfBounds)
        {
            // This runs every frame while out of bounds, so several coroutines may be started; any
            // of them that still finds the bubble out after its wait destroys it.
            StartCoroutine(WaitAndDestroy());
        }
    }
    /// Wait for 2 seconds and destroy the bubble if it hasn't been dragged back in
    private IEnumerator WaitAndDestroy()
    {
        if (!isBeingDragged)
        {
            yield return new WaitForSeconds(2f); // Wait for two seconds

            if (outOfBounds && !isBeingDragged)
            {
                Destroy(gameObject); // Destroy the bubble after the wait
            }
        }
    }
}
