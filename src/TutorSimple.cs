/*
 * Tags a tutorial object with one of four tutorial kinds chosen in the inspector.
 */
using UnityEngine;

public class TutorSimple : CustomBehaviour
{
    public enum TutorType
    {
        TutorQuest,
        TutorTap,
        TutorRotate,
        TutorMove
    }

    public TutorType type;
}
