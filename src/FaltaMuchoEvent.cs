using UnityEngine;

public class FaltaMuchoEvent : MonoBehaviour
{
    public GameObject[] bubblePrefab;
    void OnTriggerEnter(Collider other)
    {
        // Verifica si el objeto que colisiona es el coche
        if (other.CompareTag("Coche"))
        {
            // Genera la burbuja
            GameObject newBubble = Instantiate(bubblePrefab[AngerLevel.GetAngerLevel()]);
            if(newBubble.GetComponent<RectTransform>() != null)
            {
                // Obtén el Canvas
                Canvas canvas = FindObjectOfType<Canvas>();
                if (canvas != null)
                {
                    // Establece el parent para que la burbuja se renderice dentro del Canvas
                    newBubble.transform.SetParent(canvas.transform, false); // 'false' conserva la posición local
                }
                else
                {
                    Debug.LogError("No se encontró un Canvas en la escena.");
                }
            }
        }
    }
}
