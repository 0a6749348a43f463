/*
 * Places and turns a tutorial pointer along the light beam and plays a left or right hint
 * depending on which side of the beam the target lies. When enabled, it waits frame by frame for
 * the player's initial beam, then runs Direct once, while the hand keeps facing its target every
 * frame. Flags select the mode: the player's own beam, the beam leaving the first or second
 * mirror, or a prism's right axis.
 */
using System.Collections;
using UnityEngine;

public class TutorDirectionHelper : CustomBehaviour {
    public Transform target;
    public Transform handHelper;
    public Transform handTarget;
    public Transform prismRotationTarget;
    public Animation rayAnimation;
    public TutorialStep tutorStep;
    public bool isMirror;
    public bool isDoubleMirror;
    public bool isPrism;

    private void OnEnable() {
        if (SingleScript<Player>.instance.initialBeam) {
            Direct();
        }
        else {
            StartCoroutine(DirectRoutine());
        }
    }

    private IEnumerator DirectRoutine() {
        while (!SingleScript<Player>.instance.initialBeam) {
            yield return null;
        }

        yield return null; // wait for reflect emitter
        Direct();
    }

    private void Update() {
        handHelper.LookAt(handTarget.position);
    }

    private void Direct() {
        Vector3 cross;
        Vector3 dir;
        if (!isMirror && !isPrism) {
            transform.position = new Vector3(
                SingleScript<Player>.instance.transform.position.x,
                transform.position.y,
                SingleScript<Player>.instance.transform.position.z);

            // A zero direction means the beam has no aim yet, so the vector from the pointer to
            // the level's initial-direction marker is used instead.
            if (SingleScript<Player>.instance.initialBeam.direction == Vector3.zero) {
                dir = SingleScript<LevelDummyHolder>.instance.
                      InitialPlayerDirection.position - transform.position;
            }
            else {
                dir = SingleScript<Player>.instance.initialBeam.direction;
            }

            // Dropping y keeps the pointer and the side test in the horizontal plane.
            dir.y = 0f;
            Quaternion look = transform.rotation;
            look.SetLookRotation(dir);
            transform.rotation = look;
            cross = target.position - SingleScript<Player>.instance.transform.position;
        }
        else if (!isPrism) {
            // Double-mirror mode starts one reflection further along the beam. If the beam after
            // that mirror does not exist, the step is hidden and no hint plays.
            var baseBeam = isDoubleMirror ?
                SingleScript<Player>.instance.initialBeam.reflection :
                SingleScript<Player>.instance.initialBeam;

            var nextBeam = baseBeam != null ? baseBeam.reflection : null;
            if (nextBeam == null) {
                tutorStep.Hide();
                return;
            }

            transform.position = new Vector3(baseBeam.
                currentHitInfo.point.x, transform.position.y,
                baseBeam.currentHitInfo.point.z);
            dir = nextBeam.direction;
            dir.y = 0f;
            Quaternion look = transform.rotation;
            look.SetLookRotation(dir);
            transform.rotation = look;
            cross = target.position - nextBeam.origin;
        }
        else {
            dir = prismRotationTarget.right;
            dir.y = 0f;
            Quaternion look = transform.rotation;
            look.SetLookRotation(dir);
            transform.rotation = look;
            cross = target.position - prismRotationTarget.position;
        }

        cross.y = 0f;

        // The sign of the cross product's y gives the side. Example: dir (0,0,1) and cross (1,0,0)
        // give y = 1, so "Right" plays; cross (-1,0,0) gives -1, so "Left" plays.
        if (Vector3.Cross(dir, cross).y < 0) {
            rayAnimation.Play("Left");
        }
        else {
            rayAnimation.Play("Right");
        }

        handHelper.LookAt(handTarget.position);
    }
}
