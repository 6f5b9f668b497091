using UnityEngine;

/// <summary>
/// One sprite animation of a billboard: its frames for one weapon category, shown at a fixed rate.
/// A billboard holds one of these for each animation and category it can show.
/// </summary>
public class BillboardAnimation : MonoBehaviour {
	public enum AnimationName {
		Standing,
		Walking,
		Shooting,
		Attacking,
		Dying
	}
	
	public AnimationName animationName;
	public Weapon.WeaponCategory weaponCategory = Weapon.WeaponCategory.None;
	public Texture2D[] frames;
	public float framesPerSecond = 8f;
	public bool loop = true;
	
	/// <summary>
	/// The frame shown after the given time; a looping animation starts over, any other stays on
	/// its last frame.
	/// </summary>
	public Texture2D FrameAt(float elapsedTime) {
		int frame = (int)(elapsedTime * framesPerSecond);
		if (loop) {
			frame %= frames.Length;
		}
		else if (frame >= frames.Length) {
			frame = frames.Length - 1;
		}
		return frames[frame];
	}
}
