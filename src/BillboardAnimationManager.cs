using UnityEngine;

/// <summary>
/// Plays the current animation of a billboard, picking the BillboardAnimation on the same object
/// that has the current name and weapon category, or else that name with no category.
/// </summary>
public class BillboardAnimationManager : MonoBehaviour {
	private Weapon.WeaponCategory weaponCategory = Weapon.WeaponCategory.None;
	private BillboardAnimation.AnimationName currentAnimation = BillboardAnimation.AnimationName.Standing;
	private float animationStartTime;
	
	public Weapon.WeaponCategory WeaponCategory {
		get { return weaponCategory; }
		set { weaponCategory = value; }
	}
	
	/// <summary>
	/// A new animation starts from its first frame; setting the one already playing changes nothing.
	/// </summary>
	public BillboardAnimation.AnimationName CurrentAnimation {
		get { return currentAnimation; }
		set {
			if (currentAnimation != value) {
				currentAnimation = value;
				animationStartTime = Time.time;
			}
		}
	}
	
	public void Update() {
		BillboardAnimation animation = FindAnimation(weaponCategory);
		if (animation == null) {
			animation = FindAnimation(Weapon.WeaponCategory.None);
		}
		if (animation != null && animation.frames != null && animation.frames.Length > 0) {
			renderer.material.mainTexture = animation.FrameAt(Time.time - animationStartTime);
		}
	}
	
	private BillboardAnimation FindAnimation(Weapon.WeaponCategory category) {
		foreach (BillboardAnimation animation in GetComponents(typeof(BillboardAnimation))) {
			if (animation.animationName == currentAnimation && animation.weaponCategory == category) {
				return animation;
			}
		}
		return null;
	}
}
