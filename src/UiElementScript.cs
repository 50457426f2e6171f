/*
 * Runs one entry of a horizontally scrolled UI list. Each frame it checks whether the element sits
 * near the screen's horizontal centre. On the frame it enters that band, it plays a tick and
 * flash, reports its sibling index as the selection to the managers its type flags name, and
 * consumes its "new" badge. Leaving the band resets the animators and re-arms the trigger.
 * ClickListElement forwards taps to the same managers.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiElementScript : MonoBehaviour {

	/// <summary>
	/// The type flags are checked independently, so if several are set, every matching branch in
	/// Update and ClickListElement runs.
	/// </summary>
	public bool thisElementHasWeapon = false;
	public bool thisElementHasItem = false;
	public bool thisElementHasIapStoreItem = false;
	public bool thisElementHasDiamondStoreItem = false;
	public bool thisElementHasProgressElement = false;
	public bool thisElementHasMap = false;
	public bool thisElementHasItemStoreItem = false;
	public bool thisElementHasGearItem = false;
	public bool thisElementHasUnlockElement = false;
	public bool thisElementHasModifierMark = false;

	/// <summary>
	/// Compared by exact text against "Head", "Body" and "Leg"; any other value equips nothing on
	/// centring.
	/// </summary>
	public string gearType = "Head";

	public string backgroundRequirementString = "";
	public int backgroundRequirementAmount = 0;
	/// <summary>
	/// Edge trigger for the centring effects: it is cleared when they fire and set again on every
	/// frame outside the band, so they fire once per entry.
	/// </summary>
	public bool playAnim = false;


	private float middleOfScreen;
	private float distanceLimit;

	public int siblingIndexi;

	public Animator imageFlashAnimator;

	public Animator unlockElementAnimator;

	public GameObject newObject;
	private int newIndex;

	public GameObject perk1dotsHolder;
	public GameObject perk2dotsHolder;
	public GameObject perk3dotsHolder;

	public bool claimedNewStatusOfThisElement;

	public GameObject weaponUpgradeAnimationHolder;


	void Awake()
	{
		claimedNewStatusOfThisElement = false;
		siblingIndexi = gameObject.transform.GetSiblingIndex();
		playAnim = false;
		// Only the first sibling starts armed, so of the elements already inside the band on the
		// first frame, only index 0 fires; the others are armed once they leave it.
		if(siblingIndexi == 0)
		{
			playAnim = true;
		}
	
		// Screen.width is an int, so this halving is integer division; at width 1080 the centre is
		// 540 and the band is 540/3.3333, about 162 pixels either side.
		middleOfScreen = Screen.width/2;
		distanceLimit = middleOfScreen/3.3333f;

		if(thisElementHasGearItem)
		{
			distanceLimit = middleOfScreen/6;
		}

		if(thisElementHasModifierMark)
		{
			// Modifier marks use a centre shifted right by a sixth of the screen: at width 1080
			// that is 540 + 180 = 720, with a band of 720/6 = 120.
			middleOfScreen = middleOfScreen + (Screen.width/6);
			distanceLimit = middleOfScreen/6;
		}

		if(thisElementHasItem)
		{
			newIndex = 0;
		}
		if(thisElementHasWeapon)
		{
			newIndex = 6;
		}
		if(thisElementHasIapStoreItem)
		{
			newIndex = 0;
		}

	}

	void Update()
	{	
		if(Mathf.Abs(this.transform.position.x - middleOfScreen) < distanceLimit)
		{

			if(playAnim == true)
			{
				AudioManager.instance.UiTickSound();
				playAnim = false;
				if(imageFlashAnimator != null)
				{
					imageFlashAnimator.SetInteger("State", 1);
				}
				if(thisElementHasUnlockElement == false)
				{
					gameObject.GetComponent<Animator>().SetInteger ("State", 1);
				}
				else
				{
					unlockElementAnimator.SetInteger ("State", 1);
				}

				if(thisElementHasWeapon == true)
				{
					GameManager.currentSelectetWeaponInList = siblingIndexi;

					// The weapon guide is only considered for the element at index 1, and only
					// once weapon 1 is unlocked.
					if(siblingIndexi == 1)
					{
						if(WeaponManager.instance.IsRequestedWeaponUnlocked(1) == true)
						{
							GameManager.instance.ActivateSmallGuide("Weapon");
						}
					}


				}

				if(thisElementHasGearItem == true)
				{
					if(gearType == "Head")
					{
						CharacterManager.instance.EquipHeadGear(siblingIndexi);
						CharacterManager.highlightedHeadPieceIndex = siblingIndexi;
					}
					if(gearType == "Body")
					{
						CharacterManager.instance.EquipBodyGear(siblingIndexi);
						CharacterManager.highlightedBodyPieceIndex = siblingIndexi;
					}
					if(gearType == "Leg")
					{
						CharacterManager.instance.EquipLegGear(siblingIndexi);
						CharacterManager.highlightedLegPieceIndex = siblingIndexi;
					}
				}

				if(thisElementHasItem == true)
				{
					ItemManager.currentSelectetItemInList = siblingIndexi;

					// The unlock query uses the index plus one, so sibling 0 asks about item 1.
					if(ItemManager.instance.IsRequestedItemUnlocked(siblingIndexi+1) == true)
					{
					GameManager.instance.ActivateSmallGuide("Item");
					}

				}



				if(thisElementHasIapStoreItem == true)
				{
					ShopManager.currentSelectedShopItem = siblingIndexi;
				}
					

				if(thisElementHasMap == true)
				{
					MapManager.currentSelectedMapInlist = siblingIndexi;
				}


				if(newObject != null && newObject.activeSelf == true && thisElementHasModifierMark == false && claimedNewStatusOfThisElement == false)
				{
					// The claim is set before the badge animator is checked, so a badge already
					// past state 0 is claimed without any counter being decremented.
					claimedNewStatusOfThisElement = true;
				
					if(newObject.GetComponent<Animator>().GetInteger("State") == 0)
					{

						newObject.GetComponent<Animator>().SetInteger("State", 1);

					if(thisElementHasWeapon == true)
					{
						GameManager.newWeaponsGlobal--;
					}
					if(thisElementHasItem == true)
					{
						GameManager.newItemsGlobal--;
					}
					if(thisElementHasGearItem == true)
					{
						GameManager.newGearPiecesGlobal--;
					}
					if(thisElementHasMap == true)
					{
						GameManager.newMapsGlobal--;
					}

					GameManager.instance.HandleNewBalls();
					}

				}
			}
		}
		else
		{
			if(thisElementHasUnlockElement == false)
			{
				gameObject.GetComponent<Animator>().SetInteger ("State", 0);
			}
			else
			{
				// Unlock elements use their own animator and go to state 2, not 0, when leaving
				// the band.
				unlockElementAnimator.SetInteger ("State", 2);
			}
			if(imageFlashAnimator != null)
			{
				imageFlashAnimator.SetInteger("State", 0);
			}
			playAnim = true;
		}
	}

	public void ClickListElement()
	{
		if(thisElementHasWeapon)
		{
			WeaponManager.instance.PressedWeaponElement(siblingIndexi);
		}

		if(thisElementHasIapStoreItem)
		{
			ShopManager.instance.PressedShopElement(siblingIndexi);
		}

		if(thisElementHasItem)
		{
			ItemManager.instance.PressedItemElement(siblingIndexi);
		}

		if(thisElementHasGearItem)
		{
			CharacterManager.instance.PressedCharacterElement(siblingIndexi, gearType);
			AudioManager.instance.ClickSound();
		}

		if(thisElementHasMap)
		{
			MapManager.instance.PressedMapElementOnList(siblingIndexi);
		}

		if(thisElementHasModifierMark)
		{
			CharacterManager.instance.SetMarkToItem(siblingIndexi);
			// Modifier marks are skipped by the centring claim in Update and consume their badge
			// here on the first tap instead, with the same claim-then-check order.
			if(newObject != null && newObject.activeSelf == true && claimedNewStatusOfThisElement == false)
			{
				claimedNewStatusOfThisElement = true;
			
				if(newObject.GetComponent<Animator>().GetInteger("State") == 0)
				{
					newObject.GetComponent<Animator>().SetInteger("State", 1);
					if(thisElementHasModifierMark == true)
					{
						GameManager.newModifiersGlobal--;
					}
					GameManager.instance.HandleNewBalls();
				}
			}
		}

		if(thisElementHasProgressElement)
		{
			ProgressManager.instance.PressedProgressPathElement(siblingIndexi);
		}
	}

}
