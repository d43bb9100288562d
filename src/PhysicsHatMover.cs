/*
 * Attaches a hat to a character's head. On enable it finds the object named "head_joint", adds a
 * PhysicsHatLink there that points back to this object (once), and reparents maskJoint1 under the head.
 * Every frame it detaches hatPrefab from any parent, keeping it at the root. Because maskJoint1
 * lives under the head, OnDestroy destroys it explicitly.
 */
using UnityEngine;

public class PhysicsHatMover : MonoBehaviour
{
    public GameObject pHead;
    public GameObject maskJoint1;
    public GameObject hatPrefab;
    
    void Start() {
        
    }

    // Update is called once per frame
    void Update()
    {   
        // Parent hatPrefab, should not be parented anywhere, as all parenting is handled in the prefab
        if(hatPrefab.transform.parent != null) {
            hatPrefab.transform.parent = null;
        }
    }

    private void OnEnable() {
        // Find joints to attach hat to
        pHead = GameObject.Find("head_joint");
        if(pHead == null) {
            return;
        }

        // Add hat link, once: a later enable finds the link it added before
        var link = System.Array.Find(pHead.GetComponents<PhysicsHatLink>(), l => l.Link == gameObject) ?? pHead.AddComponent<PhysicsHatLink>();
        link.Link = gameObject;

        // Offset the position of the attached ragdoll with the hat relative to the head bone
        if(pHead != null) {
            // With worldPositionStays false, maskJoint1 keeps its local offset and is placed
            // relative to the head bone.
            maskJoint1.transform.SetParent(pHead.transform, false);
        }

        maskJoint1.transform.SetParent(pHead.transform, false);
    }

    private void OnDestroy() {
        // maskJoint1 is no longer a child of this object, so it would not be destroyed along with
        // it.
        Destroy(maskJoint1);
    }
}
