/*
 * On wake, places its RectTransform at a random local point within the min/max X and Y ranges and
 * plays one randomly chosen clip.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms.Impl;

public class SpawnRandomPos : MonoBehaviour
{
    [SerializeField] float minX;
    [SerializeField] float minY;
    [SerializeField] float maxX;
    [SerializeField] float maxY;
    [SerializeField] AudioClip[] audios;
    void Awake()
    {
        GetComponent<RectTransform>().localPosition = new Vector3(Random.Range(minX, maxX), Random.Range(minY, maxY), 0);
        AudioSource audiolli = GetComponent<AudioSource>();
        audiolli.clip = audios[Random.Range(0, audios.Length)];
        audiolli.Play();
    }
}
