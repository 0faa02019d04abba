using UnityEngine;

/// <summary>
/// Trigger collider of a target spot: the action the dino plays there, and whether it is the
/// current target.
/// </summary>
public class ActionTriggerer : MonoBehaviour
{
    public DinoMovement.Actions action;
    public bool isTarget;
}
