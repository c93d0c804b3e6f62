/*
 * Makes a placed rune collectable: touching the player spawns particles, records the rune through
 * the RuneController found by tag, and removes the rune.
 */
using UnityEngine;

public class RuneIndividualCode : MonoBehaviour
{
    [SerializeField] GameObject particlesPrefab;
    
    Tutorial tutorial;
    RuneController runeController;

    void Start()
    {
        tutorial = GameObject.FindGameObjectWithTag("Tutorial").GetComponent<Tutorial>();
        // Found by tag, so the scene needs an object tagged RuneController.
        runeController = GameObject.FindGameObjectWithTag("RuneController").GetComponent<RuneController>();
    }

    void OnTriggerEnter(Collider other)
    {
        if(other.tag == "Player")
        {
            Instantiate(particlesPrefab, transform.position, Quaternion.identity);
            runeController.NewRuneCollected();
            Destroy(gameObject);
        }
    }
}
