using UnityEngine;

public class CameraFollow : MonoBehaviour
{
    public Transform target;         // El objetivo que la cámara seguirá (el coche)
    public Vector3 offset;           // El offset de la cámara con respecto al coche
    public float smoothSpeed = 0.125f; // La velocidad de suavizado del movimiento de la cámara

    /// <summary>
    /// Runs after the car moves in Update so the camera follows this frame's position.
    /// </summary>
    private void LateUpdate()
    {
        // Define la posición deseada de la cámara sumando el offset a la posición del coche
        Vector3 desiredPosition = target.position + offset;

        // Aplica un movimiento suavizado hacia la posición deseada
        Vector3 smoothedPosition = Vector3.Lerp(transform.position, desiredPosition, smoothSpeed);
        transform.position = smoothedPosition;

        // Opcional: La cámara siempre mira hacia el coche
        transform.LookAt(target);
    }
}
