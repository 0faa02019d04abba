/*
 * Drives the player car. Keys W/S/A/D or UI buttons call Throttle, Brake, Rotate and StopRotate,
 * which only set flags. Update turns those flags into a signed MovSpeed each frame, FixedUpdate
 * moves the rigidbody along its forward axis by that speed, and LateUpdate eases the yaw toward
 * desiredRot. Boost tweens the speed up to boostSpeed and back down, while boostTime counts the
 * cooldown that enables boostButton. Input stops acting once LevelController.Instance.playing is
 * false, and all sounds go through the SoundsManager singleton.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class CarMovement : MonoBehaviour
{
    public float MovSpeed;
    public float MaxSpeed;
    public float MinSpeed;
    public float ChangeSpeedRate = 1f;
    private float _changeSpeedRate;
    /// <summary>
    /// _isBraking picks which rules Update applies: forward rules when false, brake and reverse
    /// rules when true. The two Pressed flags hold whether each input is held.
    /// </summary>
    private bool _isBraking;
    private bool _isThrottlePressed;
    private bool _isBrakePressed;
    public Sprite throttleSprite;
    public Sprite brakeSprite;
    public Image switcher;

    public float rotSpeed = 250f;
    public float MaxRotSpeed;
    private float _rotSpeed;

    /// <summary>
    /// Wheels are the steered wheels turned to ±35 degrees; AllWheels are all the wheels spun by
    /// the current speed.
    /// </summary>
    public GameObject[] Wheels;
    public GameObject[] AllWheels;
    public GameObject[] Cameras;
    private int cameraIndex;

    private bool _isRotating;
    private bool _isRotatingRight;
    public float damping = 10f;

    private Rigidbody _rigidbody;

    private bool brake;

    void Awake()
    {
        _rigidbody = GetComponent<Rigidbody>();
    }

    // Use this for initialization
    void Start()
    {
        SoundsManager.Instance.PlaySound(SoundsManager.sounds.arranque, 0.75f);
        DOVirtual.DelayedCall(2.1f, () => SoundsManager.Instance.PlaySound(SoundsManager.sounds.motor, 1f));
    }

    public void Bocina()
    {
        SoundsManager.Instance.PlaySound(SoundsManager.sounds.bocina, 1f);
    }

    public void SwitchBrake()
    {
        brake = !brake;
        switcher.sprite = brake ? brakeSprite : throttleSprite;
    }

    public void SwitchCamera()
    {
        // Boost tweens the current camera's local Z, and its completion callback reads cameraIndex
        // when it fires. Switching cameras mid-boost would make it move a different camera back.
        if (boosting)
            return;

        Cameras[cameraIndex].SetActive(false);
        cameraIndex++;
        cameraIndex %= Cameras.Length;
        Cameras[cameraIndex].SetActive(true);
    }

    /// <summary>
    /// boostTime starts equal to boostRate, so the button is usable at once. After each boost it
    /// counts up from zero, and the button re-enables after 12 seconds.
    /// </summary>
    private float boostTime = 12f;
    private float boostRate = 12f;
    private float boostSpeed = 32f;
    public float boostLast = 4f;
    public bool boosting;
    public Button boostButton;

    public GameObject boostParticle;

    // Update is called once per frame
    public void Update()
    {
        // Outside play, held inputs and speed are cleared so the car is stopped when play resumes.
        if (!LevelController.Instance.playing)
        {
            _isThrottlePressed = false;
            _isBrakePressed = false;
            _isRotating = false;
            MovSpeed = 0;
            return;
        }

        foreach (var wheel in AllWheels)
            wheel.transform.Rotate(Vector3.right, MovSpeed);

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

        // The clamp runs before this frame's change, so speed can pass a bound by one frame's step
        // until the next Update clamps it.
        MovSpeed = Mathf.Clamp(MovSpeed, MinSpeed, boosting ? boostSpeed : MaxSpeed);
        // Acceleration grows with speed: with ChangeSpeedRate 1 and MovSpeed 10, the rate is 1 + 2
        // = 3 units per second, or 0.06 in a 0.02 s frame.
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
                // Coasting only decays toward zero, and a leftover reverse speed snaps straight to
                // 0 here.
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
                // is cut to 0 at once.
                MovSpeed = Mathf.Min(0, MovSpeed);
            }
        }

        if(_isRotating && !rotateSound)
        {
            rotateTime += Time.deltaTime;
            if (rotateTime >= 0.5f)
            {
                SoundsManager.Instance.PlaySound(SoundsManager.sounds.marchatras, 1f);
                rotateSound = true;
            }
        }

        boostTime += Time.deltaTime;
        boostButton.interactable = boostTime >= boostRate;
    }

    bool rotateSound;
    float rotateTime;
    public void FixedUpdate()
    {
        //Check if the speed is not 0
        if (MovSpeed == 0)
            return;

        //Move car forward
        Vector3 position = transform.position + transform.forward * MovSpeed * Time.fixedDeltaTime;
        
        _rigidbody.MovePosition(position);
    }

    /// <summary>
    /// Steering only works while moving. The yaw target grows by rotSpeed degrees per second, and
    /// the direction flips when reversing. The Lerp closes a Time.deltaTime × damping share of the
    /// gap each frame, e.g. 0.02 × 10 = 20%.
    /// </summary>
    public void LateUpdate()
    {
        //Check if we're not stopped or we're not rotating
        if (MovSpeed == 0 || !_isRotating)
            return;
        //Check if we're moving forward
        if (MovSpeed > 0)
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

        // In brake mode, the throttle input drives the brake and reverse flags instead.
        if (!brake)
        {
            _isBraking = false;
            _isThrottlePressed = pressed;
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
        // Steering restarts from the car's current yaw, so the target begins from where the car
        // faces.
        desiredRot = transform.eulerAngles.y;

        foreach (var item in Wheels)
            item.transform.DOLocalRotate(right ? new Vector3(0, 35, 0) : new Vector3(0, -35, 0), 1f);
    }

    public void StopRotate()
    {
        DOTween.To(() => _rotSpeed, x => _rotSpeed = x, 0f, 2f);
        _isRotating = false;
        rotateTime = 0f;
        if (rotateSound)
            SoundsManager.Instance.StopMarcha();

        rotateSound = false;
        foreach (var item in Wheels)
            item.transform.DOLocalRotate(Vector3.zero, 1f);
    }

    public void Boost()
    {
        if (!LevelController.Instance.playing)
            return;

        // Speed rises to boostSpeed over the first half of boostLast and falls back to MaxSpeed
        // over the second half; with 4 s, that is two 2-second tweens.
        boosting = true;
        boostTime = 0;
        DOTween.To(() => MovSpeed, x => MovSpeed = x, boostSpeed, boostLast / 2).OnComplete(() =>
        {
            DOTween.To(() => MovSpeed, x => MovSpeed = x, MaxSpeed, boostLast / 2);
        });

        if (cameraIndex != 2)
            Cameras[cameraIndex].transform.DOLocalMoveZ(Cameras[cameraIndex].transform.localPosition.z - 2.5f, boostLast / 2).OnComplete(() => Cameras[cameraIndex].transform.DOLocalMoveZ(Cameras[cameraIndex].transform.localPosition.z + 2.5f, boostLast / 2));
        
        // boosting clears after boostLast, which restores normal collisions, camera switching and
        // the MaxSpeed clamp.
        DOVirtual.DelayedCall(boostLast, () => boosting = false);

        boostParticle.SetActive(true);
        DOVirtual.DelayedCall(boostLast, () => boostParticle.SetActive(false));

        SoundsManager.Instance.PlaySound(SoundsManager.sounds.boost, 1f);
    }

    void OnCollisionEnter(Collision collision)
    {
        // Hitting anything not tagged Floor or Trozo stops the car dead, unless it is boosting.
        if (collision.gameObject.tag.Equals("Floor") || collision.gameObject.tag.Equals("Trozo") || boosting)
            return;
        MovSpeed = 0;
    }
}
