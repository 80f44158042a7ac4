using System;
using System.Collections.Generic;
using UnityEngine;

// The two on-screen sticks of a match: the left one moves the local character, the right one aims and attacks.
public class JoystickController : Singleton<JoystickController>
{
    public static bool isPressingMovement;
    public static bool isPressingAttack;
    public static Vector3 joystickDirection_Movement;
    public static Vector3 joystickDirection_Shoot;
    public static Quaternion targetRotation_Movement = Quaternion.identity;
    public static Quaternion targetRotation_Shoot = Quaternion.identity;

    private List<Action> onAttackPointerDown = new List<Action>();
    private List<Action> onAttackPointerUp = new List<Action>();

    void Awake()
    {
        ResetSticks();
    }

    void OnDestroy()
    {
        ResetSticks();
        onAttackPointerDown.Clear();
        onAttackPointerUp.Clear();
    }

    public void AddAttackPointerDownEvent(Action onPointerDown)
    {
        onAttackPointerDown.Add(onPointerDown);
    }

    public void AddAttackPointerUpEvent(Action onPointerUp)
    {
        onAttackPointerUp.Add(onPointerUp);
    }

    // Movement stick held at (x, y): x is right on screen, y is up; the length is capped at 1.
    public void Move(float x, float y)
    {
        Vector3 direction = ToDirection(x, y);
        if (direction == Vector3.zero)
        {
            Release();
            return;
        }

        joystickDirection_Movement = direction;
        targetRotation_Movement = Quaternion.LookRotation(direction);
        isPressingMovement = true;
    }

    // Movement stick let go.
    public void Release()
    {
        isPressingMovement = false;
        joystickDirection_Movement = Vector3.zero;
    }

    // Attack stick pressed, pointing at (x, y); zero attacks the way the character faces.
    public void AttackDown(float x = 0, float y = 0)
    {
        Aim(x, y);
        isPressingAttack = true;
        Raise(onAttackPointerDown);
    }

    // Attack stick dragged while held.
    public void Aim(float x, float y)
    {
        joystickDirection_Shoot = ToDirection(x, y);
        if (joystickDirection_Shoot != Vector3.zero)
        {
            targetRotation_Shoot = Quaternion.LookRotation(joystickDirection_Shoot);
        }
    }

    // Attack stick let go.
    public void AttackUp()
    {
        isPressingAttack = false;
        joystickDirection_Shoot = Vector3.zero;
        Raise(onAttackPointerUp);
    }

    private static Vector3 ToDirection(float x, float y)
    {
        Vector3 direction = new Vector3(x, 0, y);
        if (direction.magnitude > 1f)
        {
            direction = direction.normalized;
        }
        return direction;
    }

    // Handlers of characters that are gone are dropped instead of called.
    private static void Raise(List<Action> handlers)
    {
        handlers.RemoveAll(handler => handler.Target is UnityEngine.Object owner && owner == null);
        foreach (Action handler in handlers.ToArray())
        {
            handler();
        }
    }

    private static void ResetSticks()
    {
        isPressingMovement = false;
        isPressingAttack = false;
        joystickDirection_Movement = Vector3.zero;
        joystickDirection_Shoot = Vector3.zero;
    }
}
