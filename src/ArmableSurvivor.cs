using UnityEngine;

/// <summary>
/// Holds one survivor's name, labels and current weapon, and applies consumable effects to that
/// survivor's mojo. The Weapon setter keeps the shared inventory counts in step: taking a weapon
/// lowers its NumInInventory by one, and dropping or replacing one gives that one back. The setter
/// also pushes the weapon's category to the BillboardAnimationManager found in Awake, so Awake has
/// to run before any weapon is assigned. Update rewrites the weapon label every frame. Each Accept
/// method plays its clip if one is set, then changes the mojo in Globals for the survivor whose
/// name matches exactly.
/// </summary>
public class ArmableSurvivor : MonoBehaviour
{
	public string survivorName;
	public GUIText weaponLabel;
	public GUIText nameLabel;
	public GUIText accuracyLabel;

	private Weapon weapon;
	
	// Mojo sounds
	public AudioClip acceptBeefJerkySound;
	public AudioClip acceptChocolateSound;
	public AudioClip acceptCigarettesSound;
	public AudioClip acceptEnergyDrinkSound;
	public AudioClip acceptHairCareSound;
	public AudioClip acceptSodaSound;
	public AudioClip acceptVeggiesSound;
	
	// Manages animation cycles
	private BillboardAnimationManager animationManager;

	// Set name label to the survivor's name and find the billboard animation manager
	private void Awake()
	{
		if(nameLabel != null)
		{
			nameLabel.text = survivorName;
		}
		
		// The Weapon setter uses this reference on every change, so it must be found before any
		// weapon is assigned.
		animationManager = (BillboardAnimationManager)this.GetComponent(typeof(BillboardAnimationManager));
	}
	
	// Update the weapon label to the current weapon
	private void Update()
	{
		// With no weapon the label is cleared rather than left showing the last weapon name.
		weaponLabel.text = (weapon == null ? string.Empty : weapon.weaponName);
	}
	
	public Weapon Weapon
	{
		get { return weapon; }
		set
		{
			// Setting the weapon the survivor already holds changes nothing, so the count is not
			// taken twice. For example, swapping from weapon A (count 0) to weapon B (count 2)
			// leaves A at 1 and B at 1, and setting null just returns A.
			if(weapon != value)
			{
				// Give back what we had (falls back into the inventory)
				if(weapon != null)
				{
					weapon.NumInInventory = weapon.NumInInventory + 1;
				}
				
				weapon = value;
				
				// Take the new one out of the inventory
				if(weapon != null)
				{
					weapon.NumInInventory = weapon.NumInInventory - 1;
				}
				
				// Update animations to use proper weapon type
				this.animationManager.WeaponCategory = (weapon == null ? Weapon.WeaponCategory.None : weapon.category);
			}
		}
	}
	
	public void AcceptBeefJerky()
	{
		if(acceptBeefJerkySound != null)
		{
			// The clip plays through the main camera's audio source, not through a source on this
			// survivor.
			Camera.mainCamera.audio.PlayOneShot(acceptBeefJerkySound);
		}		
		
		// Names are compared exactly and are case-sensitive, so a survivor whose name matches none
		// of the four branches gets the sound but no mojo change. In this method Zed gains 20 and
		// each of the others gains 10.
		if(survivorName == "Zed")
		{
			Globals.Instance.ZedMojo += 20;
		}
		else if(survivorName == "Candi")
		{
			Globals.Instance.CandiMojo += 10;
		}
		else if(survivorName == "Oma")
		{
			Globals.Instance.OmaMojo += 10;
		}
		else if(survivorName == "Token")
		{
			Globals.Instance.TokenMojo += 10;
		}
	}
	
	public void AcceptChocolate()
	{
		if(acceptChocolateSound != null)
		{
			Camera.mainCamera.audio.PlayOneShot(acceptChocolateSound);
		}		
		
		if(survivorName == "Zed")
		{
			Globals.Instance.ZedMojo += 2;
		}
		else if(survivorName == "Candi")
		{
			Globals.Instance.CandiMojo += 30;
		}
		else if(survivorName == "Oma")
		{
			Globals.Instance.OmaMojo += 10;
		}
		else if(survivorName == "Token")
		{
			Globals.Instance.TokenMojo += 20;
		}
	}

	public void AcceptCigarettes()
	{
		if(acceptCigarettesSound != null)
		{
			Camera.mainCamera.audio.PlayOneShot( acceptCigarettesSound);
		}		

		if(survivorName == "Zed")
		{
			Globals.Instance.ZedMojo += 40;
		}
		else if(survivorName == "Candi")
		{
			// Cigarettes lower Candi's mojo by 20 while the other branches raise it or leave it as
			// it is.
			Globals.Instance.CandiMojo -= 20;
		}
		else if(survivorName == "Oma")
		{
			Globals.Instance.OmaMojo += 10;
		}
		else if(survivorName == "Token")
		{
			Globals.Instance.TokenMojo += 0;
		}
	}

	public void AcceptEnergyDrink()
	{
		if(acceptEnergyDrinkSound != null)
		{
			Camera.mainCamera.audio.PlayOneShot( acceptEnergyDrinkSound);
		}		
	
		if(survivorName == "Zed")
		{
			Globals.Instance.ZedMojo += 10;
		}
		else if(survivorName == "Candi")
		{
			Globals.Instance.CandiMojo += 16;
		}
		else if(survivorName == "Oma")
		{
			Globals.Instance.OmaMojo += 16;
		}
		else if(survivorName == "Token")
		{
			Globals.Instance.TokenMojo += 20;
		}
	}

	public void AcceptHairCare()
	{
		if(acceptHairCareSound != null)
		{
			Camera.mainCamera.audio.PlayOneShot( acceptHairCareSound);
		}		

		if(survivorName == "Zed")
		{
			Globals.Instance.ZedMojo -= 10;
		}
		else if(survivorName == "Candi")
		{
			Globals.Instance.CandiMojo += 40;
		}
		else if(survivorName == "Oma")
		{
			Globals.Instance.OmaMojo += 10;
		}
		else if(survivorName == "Token")
		{
			Globals.Instance.TokenMojo += 20;
		}
	}

	public void AcceptSoda()
	{
		if(acceptSodaSound != null)
		{
			Camera.mainCamera.audio.PlayOneShot( acceptSodaSound);
		}		
	
		if(survivorName == "Zed")
		{
			Globals.Instance.ZedMojo += 10;
		}
		else if(survivorName == "Candi")
		{
			Globals.Instance.CandiMojo += 20;
		}
		else if(survivorName == "Oma")
		{
			Globals.Instance.OmaMojo += 10;
		}
		else if(survivorName == "Token")
		{
			Globals.Instance.TokenMojo += 20;
		}
	}

	public void AcceptVeggies()
	{
		if(acceptVeggiesSound != null)
		{
			Camera.mainCamera.audio.PlayOneShot( acceptVeggiesSound);
		}		
		
		if(survivorName == "Zed")
		{
			Globals.Instance.ZedMojo += 6;
		}
		else if(survivorName == "Candi")
		{
			Globals.Instance.CandiMojo += 10;
		}
		else if(survivorName == "Oma")
		{
			Globals.Instance.OmaMojo += 20;
		}
		else if(survivorName == "Token")
		{
			Globals.Instance.TokenMojo -= 6;
		}
	}
}
