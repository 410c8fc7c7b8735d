using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;

public class EventTrigger : MonoBehaviour
{
    public GameObject[] bubblePrefabs;   // Prefabs de las burbujas
    public Canvas canvas;                // Canvas donde se generarán las burbujas
    public int numBubbles = 5;           // Número de burbujas a generar
    public float spawnRadius = 300f;     // Radio de generación de burbujas
    public float minSize = 70f;          // Tamaño mínimo de las burbujas
    public float maxSize = 150f;         // Tamaño máximo de las burbujas
    public float spawnInterval = 1f;     // Tiempo entre cada aparición

    private RectTransform canvasRectTransform;  // RectTransform del Canvas

    // Listas de frases para las burbujas
    public string[] randomPhrasesLasai;
    public string[] randomPhrasesHasarre;
    public string[] randomPhrasesJmj;
    string[] randomPhrases;

    void Start()
    {
        // Obtener el RectTransform del Canvas
        canvasRectTransform = canvas.GetComponent<RectTransform>();

        if (canvasRectTransform == null)
        {
            Debug.LogError("El Canvas no tiene un RectTransform.");
        }
    }

    // Método que se ejecuta cuando el objeto cruza el área del trigger
    void OnTriggerEnter(Collider other)
    {
        // Verificar si el objeto que colisiona es el coche
        if (other.CompareTag("Coche"))
        {
            // Raising anger first means the phrase set for these bubbles reflects the new level.
            AngerLevel.Call();
            Debug.Log("Trigger activado, iniciando generación de burbujas...");
            StartCoroutine(SpawnBubbles());
        }
    }

    // Corrutina para generar las burbujas en intervalos
    IEnumerator SpawnBubbles()
    {
        if (bubblePrefabs == null || bubblePrefabs.Length == 0)
        {
            Debug.LogError("El array 'bubblePrefabs' está vacío o no ha sido asignado.");
            yield break; // Detener la ejecución si el array está vacío
        }

        Debug.Log($"Número de elementos en bubblePrefabs: {bubblePrefabs.Length}");

        // Bubbles appear one per spawnInterval; reentering the trigger starts another parallel
        // sequence.
        for (int i = 0; i < numBubbles; i++)
        {
            Debug.Log($"Generando burbuja {i + 1} de {numBubbles}...");

            int randomIndex = Random.Range(0, bubblePrefabs.Length);
            Debug.Log($"Índice aleatorio generado: {randomIndex}");

            // Random.Range with int bounds never returns out of range here, so this branch cannot
            // fire.
            if (randomIndex < 0 || randomIndex >= bubblePrefabs.Length)
            {
                Debug.LogError($"Índice aleatorio fuera de rango: {randomIndex}. Tamaño del array: {bubblePrefabs.Length}");
                continue;
            }
            // Verificar si el prefab es válido
            GameObject bubble = bubblePrefabs[randomIndex];
            if (bubble == null)
            {
                Debug.LogError($"El prefab en bubblePrefabs[{randomIndex}] es nulo.");
                continue; // Saltar esta burbuja si el prefab es nulo
            }

            Debug.Log($"Accediendo a bubblePrefabs[{randomIndex}]...");

            // Generar una posición aleatoria dentro del canvas
            Vector3 randomPosition = GetRandomSpawnPosition();

            // Instanciar la burbuja en el Canvas
            GameObject newBubble = Instantiate(bubble, canvas.transform);

            // Acceder al RectTransform de la burbuja recién instanciada
            RectTransform bubbleRect = newBubble.GetComponent<RectTransform>();

            // Asignar la posición en el Canvas
            bubbleRect.anchoredPosition = randomPosition;
            
            // Levels 0, 1 and 2 or above pick increasingly angry phrase lists; a negative level
            // keeps the previous list, which is null before any assignment.
            if (AngerLevel.GetAngerLevel() == 0)
            {
                randomPhrases = randomPhrasesLasai;
            }
            else if (AngerLevel.GetAngerLevel() == 1)
            {
                randomPhrases = randomPhrasesHasarre;
            }
            else if (AngerLevel.GetAngerLevel() >= 2)
            {
                randomPhrases = randomPhrasesJmj;
            }
            AssignRandomSize(bubbleRect);  // Asignar un tamaño aleatorio a la burbuja
            AssignRandomPhrase(newBubble); // Asignar una frase aleatoria
            AdjustTextSizeToFit(bubbleRect);

            // Esperar un intervalo antes de generar la siguiente burbuja
            yield return new WaitForSeconds(spawnInterval);
        }
    }

    // Método para obtener una posición aleatoria dentro del área del canvas
    Vector3 GetRandomSpawnPosition()
    {
        // Obtener el tamaño del Canvas
        Vector2 canvasSize = canvasRectTransform.sizeDelta;

        // Calcular el rango máximo y mínimo para la posición en X e Y
        float minX = -canvasSize.x / 2 + spawnRadius;
        // spawnRadius is kept free on each side; if it exceeds half the canvas size, min and max
        // swap and positions land outside the margin.
        float maxX = canvasSize.x / 2 - spawnRadius;
        float minY = -canvasSize.y / 2 + spawnRadius;
        // Uses sizeDelta, which equals the canvas size only when its anchors coincide.
        float maxY = canvasSize.y / 2 - spawnRadius;

        // Generar posiciones aleatorias dentro del área del canvas
        float randomX = Random.Range(minX, maxX);
        float randomY = Random.Range(minY, maxY);

        // Retornar la posición generada en coordenadas del Canvas
        return new Vector3(randomX, randomY, 0);
    }

    // Método para asignar un tamaño aleatorio a la burbuja
    void AssignRandomSize(RectTransform rectTransform)
    {
        // Generar un tamaño aleatorio entre el mínimo y máximo especificados
        float randomSize = Random.Range(minSize, maxSize);
        rectTransform.sizeDelta = new Vector2(randomSize, randomSize);  // Ancho y alto iguales para mantener proporciones
    }

    // Método para asignar una frase aleatoria
    void AssignRandomPhrase(GameObject bubble)
    {
        // Buscar el componente TextMeshProUGUI dentro de la burbuja
        TextMeshProUGUI bubbleTextComponent = bubble.GetComponentInChildren<TextMeshProUGUI>();
        if (bubbleTextComponent != null)
        {
            // Elegir una frase aleatoria de la lista
            int randomPhraseIndex = Random.Range(0, randomPhrases.Length);
            bubbleTextComponent.text = randomPhrases[randomPhraseIndex];
        }
        else
        {
            Debug.LogWarning("No se encontró un componente TextMeshProUGUI en la burbuja.");
        }
    }

    void AdjustTextSizeToFit(RectTransform bubbleRect)
    {
        TextMeshProUGUI textComponent = bubbleRect.GetComponentInChildren<TextMeshProUGUI>();
        if (textComponent != null)
        {
            RectTransform textRect = textComponent.GetComponent<RectTransform>();
            if (textRect != null)
            {
                float padding = 10f;
                // Example: a 100 unit bubble gives a 90 by 90 text box, with 5 units margin inside
                // it.
                float maxTextWidth = bubbleRect.sizeDelta.x - padding;
                float maxTextHeight = bubbleRect.sizeDelta.y - padding;

                textRect.sizeDelta = new Vector2(maxTextWidth, maxTextHeight);
                textRect.localPosition = Vector3.zero;

                // Forzar auto-ajuste del tamaño de fuente
                textComponent.enableAutoSizing = true; // Habilitar auto-ajuste del tamaño de fuente
                textComponent.rectTransform.sizeDelta = new Vector2(maxTextWidth, maxTextHeight);
                textComponent.margin = new Vector4(5, 5, 5, 5); // Margen del texto
                textComponent.alignment = TextAlignmentOptions.Center; // Alinear en el centro

                // Si el texto sigue desbordando, ajusta manualmente
                if (textComponent.isTextOverflowing)
                {
                    Debug.LogWarning("El texto sigue desbordando a pesar de los ajustes.");
                }
            }
        }
    }

}
