/*
 * Opens a door after a delay. Start enables the child NavMeshObstacle and starts a coroutine that
 * waits delayAmt seconds and then fires the Animator's "Trigger". When the opening state exits,
 * OnDoorFinish sends OnDoorOpen, which disables the obstacle so agents can path through.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

public class OpenDelay : MonoBehaviour
{
    Animator animator;
    public float delayAmt = 5f;
    private NavMeshObstacle block;

    public AudioSource doorSound;

    Animation animn;

    // Start is called before the first frame update
    void Start()
    {
        // Run Setup and Delay
        animator = GetComponent<Animator>();
        block = GetComponentInChildren<NavMeshObstacle>();
        // The obstacle is switched on at start so agents route around the door until the open
        // animation has finished.
        block.enabled = true;

        // With the default delayAmt of 5, the trigger fires five seconds of scaled time after
        // Start.
        StartCoroutine(OpenAfterDelay());
    }

    IEnumerator OpenAfterDelay(){
        // At the animated time, start delay by this amount
        yield return new WaitForSeconds(delayAmt);

        // Play Animation manually
        animator.SetTrigger("Trigger");        

        print("Open!");

        // Waiting for the end of the frame lets the animator begin its transition before the state
        // length is logged.
        yield return new WaitForEndOfFrame();
        print(animator.GetCurrentAnimatorStateInfo(0).length);
        print("Done with animation!");

    }
    
    // This method is called by the OnDoorFinish script when the animation completes
    void OnDoorOpen() {
        // Disable the nav mesh blocker
        block.enabled = false;
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void PlayDoorSound()
    {
        doorSound.Play();
    }
}
