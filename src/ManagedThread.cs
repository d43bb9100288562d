/*
 * Waits on a Unity AsyncOperation from a coroutine on its own GameObject that survives scene
 * loads, and calls a callback when the operation finishes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

/*
 * This class waits for an AsyncOperation on a persistent object
 * and calls a callback once the operation has completed.
 */
public class ManagedThread : MonoBehaviour
{
    /* The operation being waited on.
     */
    private AsyncOperation activeTask;

    /* Creates a persistent object that waits for the operation
     * and then calls onComplete.
     */
    public static ManagedThread Create( AsyncOperation op, UnityAction onComplete )
    {
        GameObject threadObject = new GameObject("Threaded Call - " + op.ToString());
        // Keeps the host alive if the operation is itself a scene load that would otherwise unload
        // the coroutine's object.
        MonoBehaviour.DontDestroyOnLoad(threadObject);
        ManagedThread thread = threadObject.AddComponent<ManagedThread>();
        thread.StartTask( op, onComplete );

        return thread;
    }
    
    void StartTask( AsyncOperation op, UnityAction onComplete )
    {
        activeTask = op;
        StartCoroutine(PerformTask( op, onComplete ));
    }

    /* Waits for the operation, then invokes the callback.
     */
    IEnumerator PerformTask( AsyncOperation op, UnityAction onComplete )
    {
        yield return op;
        onComplete.Invoke();
        Destroy(gameObject);
    }
}
