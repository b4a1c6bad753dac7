/*
 * Spins the first child of this UI object around the world up axis as the mouse drags
 * horizontally, easing out after release. The collider lets mouse events reach it, and Update
 * waits until that child holds content before tilting it and handling drags.
 */
using UnityEngine;

public class DragModel : MonoBehaviour {
    Transform rot;

    float rotag;
    bool is_down, is_move;
    public float speed = 8f;
    public float lerp = 0.05f;
    public float rotx;
    public float rotz;
    bool havechild;
    public bool islock;

    void Start() {
        BoxCollider2D col = gameObject.transform.gameObject.AddComponent<BoxCollider2D>();
        RectTransform rt = gameObject.transform.GetComponent<RectTransform>();
        col.size = rt.sizeDelta;

        if(rot!=null){
            rot.eulerAngles = new Vector3(rotx,0,rotz);
        }
    }

    void DoStart() {
        is_move = false;
        Reset(true);
    }

    void OnEnable() {
        Reset(false);
    }

    /// <summary>
    /// True applies the rotx/rotz tilt; false zeroes the rotation and clears havechild so Update
    /// searches for content again.
    /// </summary>
    void Reset(bool isshow = true) {
        rotag = 0;
        if (rot != null) {
            if (isshow) {
                rot.eulerAngles = new Vector3(rotx,0,rotz);
            } else {
                havechild = false;
                rot.eulerAngles = new Vector3(0, 0, 0);
            }
        }
    }

    void OnMouseExit() {
        is_move = false;
        is_down = false;
    }

    void OnMouseDown() {
        is_down = true;
    }

    void OnMouseUp() {
        is_move = false;
        is_down = false;
    }

    void OnMouseDrag() {
        if (is_down) {
            is_move = true;
        }
    }

    void OnDisable() {
        Reset(false);
    }

    void Update() {
        if(rot != null &&  rot.childCount == 0){
            havechild = false;
            return;
        }
        if (havechild) {
            // islock freezes spinning but keeps rotag for later.
            if(islock){
                return;
            }
            if (is_move) {
                // A Mouse X of -0.5 at speed 8 turns 4 degrees this frame; after release, the
                // angle decays toward zero by lerp each frame.
                rotag = -Input.GetAxis("Mouse X") * speed;
            } else {
                rotag = Mathf.Lerp(rotag, 0, lerp);
            }
            rot.Rotate(Vector3.up, rotag);

        } else {
            // GetChild(0) needs at least one child on this object.
            rot = this.transform.GetChild(0);
            if (rot.childCount != 0) {
                havechild = true;
                DoStart();
            }
        }
    }

}
