/*
 * Makes an object glow and pulse. Each frame its alpha follows noise clamped to [0.4, 1], and its
 * uniform scale follows |sin(time) * 0.3| clamped to [0.2, 0.3].
 */
using UnityEngine;

/// <summary>
/// Demon eye red glower.
/// </summary>
public class EvilGlower : MonoBehaviour {
    private PerlinNoise perlinNoiseGenerator = new PerlinNoise ();
    private float alphaPerlinTime;
    private Color color = new Color (1, 1, 1, 0);
    private Vector3 scale = new Vector3 (.2f, .2f, .2f);

    public EvilGlower () {
    }

    public void Start () {
        // A random start offset of up to 1300 keeps instances out of step.
        alphaPerlinTime = Random.value * 1300f;
    }

    public void Update () {
        float useAlphaPerlinOutput = Mathf.Clamp (
                perlinNoiseGenerator.Function (alphaPerlinTime * 0.05f),
                -1, 1);
        color.a = Mathf.Clamp ((useAlphaPerlinOutput + 1) / 2, 0.4f, 1);
        renderer.material.color = color;
        alphaPerlinTime += Time.deltaTime * 4;

        scale.x =
                scale.y =
                scale.z = Mathf.Clamp (Mathf.Abs (Mathf.Sin (Time.time) * 0.3f), 0.2f, 0.3f);

        transform.localScale = scale;
    }
}
