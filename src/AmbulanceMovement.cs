/*
 * Slides a UI element sideways to follow the gap between the player's spline offset and the
 * ambulance's offset, and plays one randomly chosen clip on wake.
 */
using UnityEngine;

public class AmbulanceMovement : MonoBehaviour
{
    FollowSpline fs;
    Ambulancia ambu;
    [SerializeField] float minSide;
    [SerializeField] float maxSide;
    [SerializeField] float multiplier = 70;
    RectTransform rt;
    
    [SerializeField] AudioClip[] audios;
    float zPos;
    void Awake()
    {
        fs = FindObjectOfType<FollowSpline>();
        ambu = FindObjectOfType<Ambulancia>();
        rt = GetComponent<RectTransform>();
        AudioSource audiolli = GetComponent<AudioSource>();
        audiolli.clip = audios[Random.Range(0, audios.Length)];
        audiolli.Play();
    }

    // Update is called once per frame
    void Update()
    {
        // Example: player offset 4 and ambulance offset 2 give 2, times multiplier 70 is 140, then
        // clamped to the side limits.
        float currentZ = fs.GetOffset() - ambu.offset;

        zPos = Mathf.Clamp(currentZ * multiplier, minSide, maxSide);

        rt.localPosition = new Vector3(zPos, rt.localPosition.y, 0);
    }
    
}
