/*
 * Turns presses and drags on a joystick image into an input vector clamped to length 1, and a knob
 * position. The flags make it a movement stick or a shooting stick. OnDrag computes the vector,
 * and Update eases the knob toward it and copies it into GameManager's movement or aim values. The
 * pointer down and up handlers start and stop running, aiming, firing and their sounds.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class VirtualJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler{
	public Image backgroundImage;
	public Image joystickImage;
	Vector3 inputVector;
	public bool movementStick = false;
	public bool shootingStick = false;
	private Vector3 stickTargetPos;

	public RectTransform shootingGuideTap;
	public RectTransform shootingGuideTapTarget;
	public RectTransform shootingGuideTapTargetToRotate;


	public virtual void OnDrag(PointerEventData ped){
		Vector2 pos;
		if (RectTransformUtility.ScreenPointToLocalPointInRectangle(backgroundImage.rectTransform, ped.position, ped.pressEventCamera, out pos)) {
			// Dividing by the background size and doubling gives about -1 to 1 per axis when the
			// pivot is centred: 50 units right on a 200-wide background gives 50/200*2 = 0.5.
			pos.x = (pos.x / backgroundImage.rectTransform.sizeDelta.x);
			pos.y = (pos.y / backgroundImage.rectTransform.sizeDelta.y);


			inputVector = new Vector3(pos.x * 2, pos.y * 2, 0);
			// A corner drag of (1, 1), length 1.414, becomes (0.707, 0.707).
			if(inputVector.magnitude > 1.0f){
				inputVector = inputVector.normalized;
			}
		
			// The knob travels at most a third of the background size from centre, about 66.7
			// units on a 200-wide background.
			stickTargetPos = new Vector3((inputVector.x*(backgroundImage.rectTransform.sizeDelta.x/3)),(inputVector.y*(backgroundImage.rectTransform.sizeDelta.y/3)));
		}
	}

	void Update()
	{
		if(movementStick == true)
		{
			if(GameManager.ableToExitTree == true)
			{
				GameManager.movementSpeedX = Horizontal();
				GameManager.movementSpeedY = Vertical();
			}
			// Each frame the knob closes a fraction of 20 times the frame time of the gap, about a
			// third at 60 frames per second.
			joystickImage.rectTransform.anchoredPosition = Vector3.Lerp(joystickImage.rectTransform.anchoredPosition, stickTargetPos, 20*Time.deltaTime);

		}

		if(shootingStick == true)
		{
			// Below a 0.15 dead zone on both axes the previous aim is kept.
			if(Mathf.Abs(Horizontal()) > 0.15f || Mathf.Abs(Vertical()) > 0.15f)
			{
				GameManager.aimX = Horizontal();
				GameManager.aimY = Vertical();
			}
			joystickImage.rectTransform.anchoredPosition = Vector3.Lerp(joystickImage.rectTransform.anchoredPosition, stickTargetPos, 20*Time.deltaTime);


			if(TutorialManager.shootingTapTutorialEnabled == true)
			{
				Vector3 lookingDirection = TutorialManager.currentShootingTarget.transform.position - GameManager.instance.playerHolder.transform.position;
				
				var angle = Mathf.Atan2(lookingDirection.y, lookingDirection.x) * Mathf.Rad2Deg;
				
				// Atan2 measures from +x, so subtracting 90 degrees gives zero rotation for a
				// target straight above.
				shootingGuideTapTargetToRotate.transform.rotation = Quaternion.Euler(0, 0, angle-90);


				shootingGuideTap.position = Vector3.Lerp(shootingGuideTap.position, shootingGuideTapTarget.position, 20*Time.deltaTime);

				TutorialManager.secondsFromHit = TutorialManager.secondsFromHit + 1*Time.deltaTime;


				// After more than 3 seconds in a phase whose name contains "Dummy", the tap hint
				// animation starts.
				if(TutorialManager.currentTutorialPhaseString.Contains("Dummy") && TutorialManager.secondsFromHit > 3)
				{
					TutorialManager.instance.tapAlphaAnimator.SetInteger("State", 1);
				}

			}

		}
	}

	/// <summary>
	/// Moves the parent only for points in the lower-right area: viewport (0.8, 0.3) becomes (0.6,
	/// -0.4), which passes, because x above 0.5 means viewport x above 0.75.
	/// </summary>
	public void SetStickPos(Vector3 input)
	{
		float xMove;

		Vector3 view;
		view = Camera.main.ScreenToViewportPoint(input);
		xMove = view.x - 0.5f;
		
		float yMove = Camera.main.ScreenToViewportPoint(input).y - 0.5f;
		
		xMove = xMove * 2;
		yMove = yMove * 2;
		
		Vector2 movementVector;
		movementVector = new Vector2(xMove, yMove);

		if(movementVector.x > 0.5f && movementVector.y < 0)
		{
			gameObject.transform.parent.GetComponent<RectTransform>().position = input;
		}
	}

	public virtual void OnPointerDown(PointerEventData ped){
		// Routing the press through OnDrag lets a tap without any drag set the input at once.
		OnDrag(ped);

		if(shootingStick == true)
		{
			// A cooldown below 0.05 is raised to 0.05; larger ones are left as they are.
			if(GameManager.playerFireRateCooldown < 0.05f)
			{
				GameManager.playerFireRateCooldown = 0.05f;
			}

			GameManager.aiming = true;

			if(WeaponManager.currentWeaponInHand == -10)
			{
				if(GameManager.grenadeAmount > 0)
				{
					AudioManager.instance.GrenadePinSound();
					WeaponManager.instance.grenadeHands.GetComponent<Animator>().SetInteger ("State", 1);
				}
				else
				{
					AudioManager.instance.ErrorSound2();
				}
			}

			if(TutorialManager.tutorialIsOn == true)
			{
				TutorialManager.instance.UsedAimStick();
			}

			if(WeaponManager.playerMinigunIsActive == true)
			{
				AudioManager.instance.PlayPlayerMinigun();
			}
		}

		if(movementStick == true)
		{
			GameManager.instance.feetAnimator.SetInteger ("State", 1);
			GameManager.instance.playerRunAnimator.SetInteger("State", 1);
			AudioManager.instance.Footsteps(true);


			GameManager.ableToExitTree = true;

			if(TutorialManager.tutorialIsOn == true)
			{
				TutorialManager.instance.UsedMoveStick();
			}
		}

	}

	public virtual void OnPointerUp(PointerEventData ped){


		if(shootingStick == true)
		{
			// Fire-rate type 0 fires once, here on release.
			if(WeaponManager.currentWeaponFireRateType == 0)
			{
				GameManager.instance.PlayerFire();
			}


			GameManager.aiming = false;

			if(TutorialManager.tutorialIsOn == true)
			{
				TutorialManager.instance.Shot();
			}

			if(WeaponManager.playerMinigunIsActive == true)
			{
				AudioManager.instance.StopPlayerMinigun();
			}
		}

		// Only the movement stick clears its vector on release; the shooting stick keeps its last
		// value until ResetStick.
		if(movementStick == true)
		{
			GameManager.instance.feetAnimator.SetInteger ("State", 0);
			GameManager.instance.playerRunAnimator.SetInteger("State", 0);
			AudioManager.instance.Footsteps(false);

			inputVector = Vector3.zero;
			stickTargetPos = Vector3.zero;
		}
	}

	public float Horizontal(){
		// Exactly zero counts as no stick input, so the Horizontal input axis is used instead.
		if(inputVector.x != 0)
			return inputVector.x;
		else
			return Input.GetAxis("Horizontal");
	}

	public float Vertical(){
		if(inputVector.y != 0)
			return inputVector.y;
		else
			return Input.GetAxis ("Vertical");
	}

	public void ResetStick()
	{
		inputVector = Vector3.zero;
		stickTargetPos = Vector3.zero;
	}

}
