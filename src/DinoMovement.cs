/*
 * Controls the player dinosaur with the same flag-based throttle, brake and steering scheme as the
 * car, plus animation, jumping and scripted actions. Entering a collider whose ActionTriggerer is
 * the current target stores its action, which enables actionButton. PlayAction then cuts to camera
 * 1 and fires the animator trigger named after that action. Two seconds later, FinishAction
 * advances LevelController to the next trigger and restores the camera. Jump zeroes speed and
 * starts the Jump animation, and ContJump applies the impulses. The skin material comes from a
 * saved index on Awake.
 */
using System;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class DinoMovement : MonoBehaviour
{
    public Button actionButton;
    public enum Actions
    {
        None,
        Nail,
        Eat,
        Cry,
        Wriggle,
        Massage,
        Wash,
        Drink,
        Sleep
    }

    public Actions usingAction;

    public Material[] Mats;
    public SkinnedMeshRenderer renderer;

    public float MovSpeed;
    public float MaxSpeed;
    public float MinSpeed;
    public float ChangeSpeedRate = 1f;
    private float _changeSpeedRate;
    private bool _isBraking;
    private bool _isThrottlePressed;
    private bool _isBrakePressed;

    public float rotSpeed = 250f;
    public float MaxRotSpeed;
    public float jumpForce;
    public float jumpStep;
    private bool jumping;
    private float _rotSpeed;

    public GameObject[] Cameras;
    private int cameraIndex;

    private bool _isRotating;
    private bool _isRotatingRight;
    public float damping = 10f;

    private Rigidbody _rigidbody;

    private bool brake;

    bool rotateSound;
    float rotateTime;

    Animator animator;

    void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
        animator = GetComponent<Animator>();
        SetMaterial();
    }

    void Start()
    {
        
    }

    public void SetMaterial()
    {
        // The saved index must lie within Mats for this lookup to succeed.
        renderer.material = Mats[PlayerPrefsData.GetBalloon()];
    }

    public void PlayAction()
    {
        if (usingAction == Actions.None) return;

        Cameras[cameraIndex].SetActive(false);
        Cameras[1].SetActive(true);
        DOVirtual.DelayedCall(2f, FinishAction);

        // Enum.GetName turns Actions.Eat into "Eat", so the Animator needs a trigger with each
        // member's exact name.
        animator.SetTrigger(Enum.GetName(typeof(Actions), usingAction));
        // Clearing the action disables actionButton on the next Update, so one trigger plays one
        // action.
        usingAction = Actions.None;
    }

    void FinishAction()
    {
        LevelController.Instance.NextTrigger();
        Cameras[1].SetActive(false);
        Cameras[cameraIndex].SetActive(true);
    }

    public void Jump()
    {
        // Speed stays 0 while jumping because Update forces it to 0 until ContJump clears the
        // flag.
        MovSpeed = 0f;
        jumping = true;
        animator.SetTrigger("Jump");
    }

    public void ContJump()
    {
        jumping = false;
        // Both impulses are momentum changes, so a heavier rigidbody moves less: jumpForce goes
        // upward, then jumpStep goes along the facing direction.
        _rigidbody.AddForce(transform.up * jumpForce, ForceMode.Impulse);
        _rigidbody.AddForce(transform.forward * jumpStep, ForceMode.Impulse);
    }

    public void Bocina()
    {
        animator.SetTrigger("Rugido");
        SoundsManager.Instance.PlaySound(SoundsManager.sounds.bocina, 1f);
    }

    public void Ataque()
    {
        animator.SetTrigger("Ataque");
        SoundsManager.Instance.PlaySound(SoundsManager.sounds.boost, 1f);
    }

    public void SwitchCamera()
    {
        Cameras[cameraIndex].SetActive(false);
        cameraIndex++;
        cameraIndex %= Cameras.Length;
        Cameras[cameraIndex].SetActive(true);
    }

    public void Update()
    {
        // Absolute speed drives the walk animation, so reversing animates too. actionButton is
        // refreshed before the playing check so it stays correct while paused.
        animator.SetFloat("Speed", Mathf.Abs(MovSpeed));
        actionButton.interactable = usingAction != Actions.None;

        if (!LevelController.Instance.playing)
        {
            _isThrottlePressed = false;
            _isBrakePressed = false;
            _isRotating = false;
            MovSpeed = 0;
            return;
        }

        //Checking input
        if (Input.GetKeyDown(KeyCode.W))
            Throttle(true);
        if (Input.GetKeyUp(KeyCode.W))
            Throttle(false);

        if (Input.GetKeyDown(KeyCode.S))
            Brake(true);
        if (Input.GetKeyUp(KeyCode.S))
            Brake(false);

        if (Input.GetKeyDown(KeyCode.A))
            Rotate(false);
        if (Input.GetKeyUp(KeyCode.A))
            StopRotate();

        if (Input.GetKeyDown(KeyCode.D))
            Rotate(true);
        if (Input.GetKeyUp(KeyCode.D))
            StopRotate();

        // Clamping runs before this frame's change; while jumping, speed is held at 0 instead.
        MovSpeed = jumping ? 0 : Mathf.Clamp(MovSpeed, MinSpeed, MaxSpeed);
        // Acceleration is speed-dependent: with ChangeSpeedRate 1 at speed 5, it is 1 + 1 = 2
        // units per second.
        _changeSpeedRate = ChangeSpeedRate + Mathf.Abs(MovSpeed / 5);

        if (!_isBraking)
        {
            if (_isThrottlePressed)
            {
                MovSpeed += Time.deltaTime * _changeSpeedRate;
            }
            else
            {
                MovSpeed -= Time.deltaTime * _changeSpeedRate;
                MovSpeed = Mathf.Max(0, MovSpeed);
            }
        }
        else
        {
            if (_isBrakePressed)
            {
                MovSpeed -= Time.deltaTime * _changeSpeedRate;
            }
            else
            {
                MovSpeed += Time.deltaTime * _changeSpeedRate;
                // Releasing the brake lets a reverse speed creep back to 0, while a forward speed
                // becomes 0 at once.
                MovSpeed = Mathf.Min(0, MovSpeed);
            }
        }
    }

    public void FixedUpdate()
    {
        //Check if the speed is not 0
        if (MovSpeed == 0)
            return;

        //Move forward
        Vector3 position = transform.position + transform.forward * MovSpeed * Time.fixedDeltaTime;
        
        _rigidbody.MovePosition(position);
    }

    /// <summary>
    /// Turning also works at a standstill, since speed 0 takes the forward branch below.
    /// </summary>
    public void LateUpdate()
    {
        //Check if we're not rotating
        if (!_isRotating)
            return;
        //Check if we're moving forward
        if (MovSpeed >= 0)
        {
            //Set rotation speed according to A/D pressed
            if (_isRotatingRight)
                desiredRot += rotSpeed * Time.deltaTime;
            else
                desiredRot -= rotSpeed * Time.deltaTime;

        }
        else
        {
            //When moving backwards, just invert
            if (_isRotatingRight)
                desiredRot -= rotSpeed * Time.deltaTime;
            else
                desiredRot += rotSpeed * Time.deltaTime;
        }


        //Apply
        transform.rotation = Quaternion.Lerp(transform.rotation, Quaternion.Euler(transform.eulerAngles.x, desiredRot, transform.eulerAngles.z), Time.deltaTime * damping);
    }

    //Throttle/brake functions called from the buttons
    public void Throttle(bool pressed)
    {
        if (!LevelController.Instance.playing)
            return;

        if (!brake)
        {
            _isBraking = false;
            _isThrottlePressed = pressed;
            // Letting go of the throttle stops the dinosaur at once rather than letting it coast.
            if (!pressed)
                MovSpeed = 0f;
        }
        else
        {
            _isBraking = true;
            _isBrakePressed = pressed;
        }
    }

    public void Brake(bool pressed)
    {
        _isBraking = true;
        _isBrakePressed = pressed;
    }

    private float desiredRot;

    public void Rotate(bool right)
    {
        if (!LevelController.Instance.playing)
            return;

        DOTween.To(()=>_rotSpeed, x => _rotSpeed = x, MaxRotSpeed, 2f);

        _isRotating = true;
        _isRotatingRight = right;
        // desiredRot restarts from the current yaw each time a turn key goes down.
        desiredRot = transform.eulerAngles.y;
    }

    public void StopRotate()
    {
        DOTween.To(() => _rotSpeed, x => _rotSpeed = x, 0f, 2f);
        _isRotating = false;
        rotateTime = 0f;
        if (rotateSound)
            SoundsManager.Instance.StopMarcha();

        rotateSound = false;
    }

    public void Step()
    {
        SoundsManager.Instance.PlaySound(SoundsManager.sounds.pisadas, 0.7f);
    }

    void OnTriggerEnter(Collider other)
    {
        var trigger = other.GetComponent<ActionTriggerer>();

        // Only the trigger that LevelController currently marks as target offers its action; all
        // others are ignored.
        if(trigger && trigger.isTarget)
        {
            usingAction = trigger.action;
        }
    }

    void OnTriggerExit(Collider other)
    {
        var trigger = other.GetComponent<ActionTriggerer>();

        // Only leaving the active target clears the action; other triggers are ignored.
        if (trigger && trigger.isTarget)
            usingAction = Actions.None;
    }
}
