/*
 * Each LateUpdate, eases this object toward a target position plus offpos. The target either
 * follows Game's camera position after SetGamePos, or is a fixed end point set by SetLerp.
 */
using UnityEngine;

public class CameraMove : MonoBehaviour {
    bool c4game = false;
    public Camera MainCamer;
    public Vector3 offpos = new Vector3(-0.5f, 5f, -8.99f);
    private Vector3 endpos = Vector3.zero;
    private float lep = 0.2f;

    void LateUpdate() {
        if (c4game) {
            Vector3 cumpos = Game.GetInstence().CamMovePos();
            // A zero position from Game counts as no data, so the frame is skipped and the last
            // target is kept.
            if (cumpos == Vector3.zero) return;
            endpos = cumpos;
        }

        if (endpos != Vector3.zero) {
            // Closes the fraction lep of the remaining gap each frame; with 0.2, 80% of the
            // distance is left after one frame, so the speed depends on frame rate.
            this.transform.position = Vector3.LerpUnclamped(this.transform.position, endpos + offpos, lep);
        }
    }

    public void SetGamePos(float _lep = 0.2f) {
        c4game = true;
        this.lep = _lep;
        endpos = Game.GetInstence().CamMovePos();
    }

    //a开始点
    //b结束点
    public void SetLerp(Vector3 a, Vector3 b, float _lep) {
        //第一次移动
        if (a == Vector3.zero) {
            this.transform.position = Game.GetInstence().CamMovePos() + offpos;
        } else {
            this.transform.position = a;
        }
        // Stops following Game so LateUpdate heads for the fixed point b; a b of zero halts all
        // motion.
        c4game = false;
        endpos = b;
        this.lep = _lep;
    }

}
