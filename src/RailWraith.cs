/*
 * Spawns Hellspawn objects along the tendril splines in turn, and ends the run when the player
 * touches this object. Start finds the player and the audio manager by tag, then starts an endless
 * spawn coroutine. The collision handler uses both of those lookups to freeze the player, stop the
 * sounds and show the end screen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RailWraith : MonoBehaviour
{
    public TendrilBuilder tendrils;
    public GameObject hellspawnPrefab;
    public Vector3[] possibleOffsets;
    public GameObject endScreen;
    public GameObject randy;
    public AudioManager audioManager;

    public float spawnDelay = 1.0f;

    private void Start()
    {
        randy = GameObject.FindGameObjectWithTag("Player");
        audioManager = GameObject.FindGameObjectWithTag("AudioManager").GetComponent<AudioManager>();
        StartCoroutine(SpawnHellspawn());
    }

    private IEnumerator SpawnHellspawn()
    {
        int tendrilIndex = 0;

        while (true)
        {
            GameObject newSpawn = Instantiate(hellspawnPrefab);
            // Both tendrilData and possibleOffsets must be non-empty. Each spawn gets one offset
            // chosen at random.
            newSpawn.GetComponent<Hellspawn>().Go(tendrils.tendrilData[tendrilIndex].spline, possibleOffsets[Random.Range(0, possibleOffsets.Length)]);
            tendrilIndex++;
            // Spawns go round-robin over the tendrils: with 3 tendrils the order is 0, 1, 2, 0,
            // and so on.
            if (tendrilIndex >= tendrils.tendrilData.Length) tendrilIndex = 0;
            yield return new WaitForSeconds(spawnDelay);
        }
    }

    private void OnCollisionEnter(Collision col)
    {
        print("YES");
        if (col.gameObject.tag == "Player")
        {
            randy.GetComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezePosition;
            audioManager.StopSounds();
            endScreen.SetActive(true);
        }
    }
}
