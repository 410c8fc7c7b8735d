/*
 * Plays its audio on wake. Each ExplodeBubble call costs one life and shrinks the bubble. Once
 * lives run out or scale reaches minSize, it is removed after the pop animation or after a
 * scripted shrink.
 */
using System.Collections;
using UnityEngine;

public class ExplodingBubble : MonoBehaviour
{
    public float shrinkAmount = 0.3f; // Cantidad a reducir el tamaño al hacer clic
    public float minSize = 0.1f; // Tamaño mínimo antes de explotar

    public int bubbleLife;
    public Animator popAnim;
    bool pop = false;
    private void Awake()
    {
        GetComponent<AudioSource>().Play();
    }
    public void ExplodeBubble()
    {
        bubbleLife -= 1;
        if(this.transform.localScale.x > minSize)
        {
            print("A");
            this.transform.localScale -= new Vector3(shrinkAmount, shrinkAmount, 0f);
        }

        // Either condition ends the bubble, so it can pop from clicks even while still larger than
        // minSize.
        if (bubbleLife <= 0 || this.transform.localScale.x <= minSize)
        {
            if(popAnim != null)
            {
                popAnim.SetBool("pop", true);
                StartCoroutine(Wait());
            }
            else
            {
                StartCoroutine(WaitLerp());
            }
            
        }
    }

    public IEnumerator Wait()
    {
        yield return new WaitForSeconds(0.3f);
        Destroy(gameObject);
    }

    public IEnumerator WaitLerp()
    {
        Vector3 iniScale = transform.localScale;
        float elapsedTime = 0f;

        while (elapsedTime < 0.2f)
        {
            float t = elapsedTime / 0.2f;
            // Vector3.zero * 120 is zero, so the scale falls linearly to nothing over 0.2 seconds
            // before the extra 0.3 second wait.
            transform.localScale = Vector3.Lerp(iniScale, Vector3.zero * 120, t);
            elapsedTime += Time.deltaTime;
            yield return null;
        }
        
        yield return new WaitForSeconds(0.3f);
        Destroy(gameObject);
    }
}
